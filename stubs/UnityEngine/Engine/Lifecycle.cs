// Stand-in for Unity's native object registry and script lifecycle (not public API): the GameObjects alive, the calls
// Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy made through reflection as Unity does, destruction, and the
// filling of blank objects' serialized references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static List<GameObject> s_Holding;

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            if (s_Holding != null)
            {
                go.m_Pending = true;
                s_Holding.Add(go);
            }
            Refresh(go);
        }

        internal static GameObject[] AllObjects() { return s_Objects.ToArray(); }

        private static bool IsRoot(GameObject go) { return go.m_Transform.m_Parent == null && !go.m_Asset && !go.m_Pending && !go.m_Destroyed; }

        internal static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_Objects) if (IsRoot(go)) roots.Add(go);
            return roots;
        }

        internal static int RootIndex(GameObject go) { return Roots().IndexOf(go); }

        internal static void SetRootIndex(GameObject go, int index)
        {
            List<GameObject> roots = Roots();
            roots.Remove(go);
            s_Objects.Remove(go);
            if (index < 0) index = 0;
            if (index >= roots.Count) s_Objects.Add(go);
            else s_Objects.Insert(s_Objects.IndexOf(roots[index]), go);
        }

        internal static bool InScene(GameObject go)
        {
            if (go.m_Destroyed) return false;
            GameObject root = go.m_Transform.root.m_GameObject;
            return !root.m_Asset && !go.m_Pending;
        }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!InScene(go) || (!includeInactive && !go.m_Live)) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        /// <summary>Objects created until EndHold wait for their lifecycle calls until then (an Instantiate or a scene being built).</summary>
        internal static List<GameObject> BeginHold()
        {
            List<GameObject> previous = s_Holding;
            s_Holding = new List<GameObject>();
            return previous;
        }

        internal static void EndHold(List<GameObject> previous)
        {
            List<GameObject> held = s_Holding;
            s_Holding = previous;
            foreach (GameObject go in held) go.m_Pending = false;
            foreach (GameObject go in held) if (!go.m_Destroyed) Refresh(go);
        }

        // ---- activity ----

        private static bool ComputeLive(GameObject go)
        {
            if (go.m_Destroyed || go.m_Dying || go.m_Pending || !go.m_ActiveSelf) return false;
            Transform p = go.m_Transform.m_Parent;
            return p == null ? !go.m_Asset : p.m_GameObject.m_Live;
        }

        /// <summary>Brings the object's and its children's scripts in line with whether it is active in the running scene.</summary>
        internal static void Refresh(GameObject go)
        {
            bool live = ComputeLive(go);
            if (live == go.m_Live) return;
            go.m_Live = live;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                if (live)
                {
                    if (!go.m_Live) break;
                    Activate(mb);
                }
                else
                {
                    Deactivate(mb);
                }
            }
            if (go.m_Live != live) return;
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
                if (mb.m_Destroyed || !mb.m_GameObject.m_Live) return;
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.m_Live || !mb.m_Awoken) return;
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.m_Enabled && mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        // ---- components ----

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (Object.IsNull(go)) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && !HasComponent(go, needed)) AddComponent(go, needed, fill);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) s_Behaviours.Add(mb);
            if (fill && go.m_Blank) Fill(c);
            if (mb != null && go.m_Live && !mb.m_Destroyed) Activate(mb);
            return c;
        }

        private static bool HasComponent(GameObject go, Type type)
        {
            foreach (Component c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return true;
            return false;
        }

        /// <summary>Adds a component made by Instantiate (no filling, no lifecycle: the copy is held until whole).</summary>
        internal static Component AddCopy(GameObject go, Component source)
        {
            Component c = (Component)Activator.CreateInstance(source.GetType(), true);
            c.m_GameObject = go;
            c.m_Name = source.m_Name;
            go.m_Components.Add(c);
            if (c is Behaviour b) b.m_Enabled = ((Behaviour)source).m_Enabled;
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            return c;
        }

        // ---- destruction ----

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform) Debug.LogError("Destroying the transform component of GameObject is not allowed.");
            else if (o is Component c) DestroyComponent(c);
            else o.m_Destroyed = true;
        }

        private static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Subtree(child.m_GameObject, into);
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Dying || go.m_Destroyed) return;
            List<GameObject> tree = new List<GameObject>();
            Subtree(go, tree);
            foreach (GameObject g in tree) g.m_Dying = true;
            Refresh(go);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) Call(mb, "OnDestroy");
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
                g.m_Destroyed = true;
                g.m_Live = false;
                s_Objects.Remove(g);
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
        }

        private static void DestroyComponent(Component c)
        {
            // Nothing here stops the removal of a component that another one's [RequireComponent]
            // needs; Unity refuses it and logs an error.
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        /// <summary>Destroys every object (Reset of the stand-in).</summary>
        internal static void DestroyAll()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObject(go);
            }
            foreach (GameObject go in s_Objects.ToArray()) DestroyGameObject(go);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Holding = null;
        }

        // ---- the frame's calls ----

        /// <summary>Start of every live behaviour not started yet, those that the Starts create included (Unity's delayed start,
        /// run before each Update pass, so an object made in this frame is started before its first Update or LateUpdate).</summary>
        internal static void RunStarts()
        {
            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Destroyed && !mb.m_Started && mb.m_Awoken && mb.m_OnEnableCalled && mb.m_GameObject.m_Live)
                    {
                        mb.m_Started = true;
                        started = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        internal static void RunUpdates(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_Started && mb.m_OnEnableCalled && mb.m_GameObject.m_Live) Call(mb, method);
            }
        }

        internal static void CallAll(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.m_Live) Call(mb, method, args);
            }
        }

        internal static void Compact()
        {
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        // ---- reflection calls ----

        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        private static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            int count = args == null ? 0 : args.Length;
            var key = (type, name, count);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && m.GetParameters().Length == count && !m.ContainsGenericParameters) { found = m; break; }
                }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Calls a script message (private ones too); an exception is logged, as Unity does.</summary>
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(mb, args == null || args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // Any message that returns an IEnumerator is started as a coroutine here; Unity does
            // so for Start but not for Awake, Update or LateUpdate.
            if (result is IEnumerator routine && mb.m_GameObject != null && mb.m_GameObject.m_Live) Coroutines.Start(mb, routine);
        }

        // ---- blank objects ----

        private static readonly List<Type> s_FillPath = new List<Type>();
        private static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static bool CanSupply(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour)
                && !typeof(Transform).IsAssignableFrom(type);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>The fields Unity serializes on a script: public or [SerializeField], not [NonSerialized], static or readonly.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_SerializedFields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(f)) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_SerializedFields[type] = fields;
            return fields;
        }

        private static bool IsObjectReferenceType(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        /// <summary>Gives a new component on a blank object the references a prefab or scene file would hold: a blank child
        /// per GameObject/Transform/Component field (none for a type already on the path, or abstract), empty arrays and lists.</summary>
        private static void Fill(Component c)
        {
            s_FillPath.Add(c.GetType());
            try
            {
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    if (f.GetValue(c) != null) continue;
                    if (ft == typeof(GameObject))
                    {
                        f.SetValue(c, NewBlankChild(c.m_GameObject, f.Name));
                    }
                    else if (typeof(Transform).IsAssignableFrom(ft))
                    {
                        f.SetValue(c, NewBlankChild(c.m_GameObject, f.Name).m_Transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(ft))
                    {
                        if (!CanSupply(ft) || s_FillPath.Contains(ft)) continue;
                        GameObject child = NewBlankChild(c.m_GameObject, f.Name);
                        f.SetValue(c, AddComponent(child, ft, true));
                    }
                    else if (ft.IsArray && ft.GetArrayRank() == 1 && IsObjectReferenceType(ft.GetElementType()))
                    {
                        f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObjectReferenceType(ft.GetGenericArguments()[0]))
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                    }
                }
                List<Type> types = new List<Type>();
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) types.Insert(0, t);
                foreach (Type t in types)
                {
                    Action<Component> data;
                    if (StandIn.PrefabData.TryGetValue(t, out data)) data(c);
                }
            }
            finally
            {
                s_FillPath.RemoveAt(s_FillPath.Count - 1);
            }
        }

        private static GameObject NewBlankChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name, true);
            child.m_Transform.SetParent(parent.m_Transform, false);
            return child;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
