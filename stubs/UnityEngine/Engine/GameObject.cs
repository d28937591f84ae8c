// Stand-in for Unity's UnityEngine.GameObject: a named node with a RectTransform, components and an active flag.
// "Blank" objects (Resources prefabs, their instances and children, and what the scene builders create) add a
// component the first time one is asked of them, standing in for what a prefab or scene file would hold.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Live;          // active in the hierarchy of the running scene: its scripts get lifecycle calls
        internal bool m_Pending;       // being built (Instantiate, scene builder): lifecycle waits until it is whole
        internal bool m_Dying;         // being destroyed: its OnDisable/OnDestroy are running
        internal bool m_Blank;
        internal bool m_Asset;         // a prefab root from Resources: not in the scene
        internal bool m_DontDestroy;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components) AddComponent(type);
        }

        internal GameObject(string name, bool blank)
        {
            m_Name = name;
            m_Blank = blank || StandIn.s_BuildingScene;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Lifecycle.Register(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return !m_Destroyed;
            }
        }

        /// <summary>
        /// Any string is taken as a tag here, where Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }

        /// <summary>
        /// Any int is kept as the layer here; Unity takes only 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            // On a destroyed object this returns quietly; Unity throws a MissingReferenceException
            // when a destroyed GameObject is used.
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Lifecycle.AllObjects())
            {
                // Only a whole name matches here, so a path such as "Parent/Child", which Unity
                // resolves through the hierarchy, finds nothing unless an object bears that exact
                // name.
                if (go.m_Live && go.name == name) return go;
            }
            return null;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            return Lifecycle.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return SupplyBlank(type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && IsNull(o));
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(m_Transform, type, includeInactive, found, true);
            return found.Count > 0 ? found[0] : SupplyBlank(type);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(m_Transform, typeof(T), includeInactive, found, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)(object)found[i];
            return result;
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(m_Transform, type, includeInactive, found, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
                }
            }
            return SupplyBlank(type);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && c is T found1) found.Add(found1);
                }
            }
            return found.ToArray();
        }

        private static void Collect(Transform t, Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in t.m_Children.ToArray())
            {
                Collect(child, type, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0) return;
            }
        }

        /// <summary>On a blank object, adds the asked component (a concrete Component type) the first time it is asked.</summary>
        private Component SupplyBlank(Type type)
        {
            if (!m_Blank || m_Destroyed || m_Dying || !Lifecycle.CanSupply(type)) return null;
            return Lifecycle.AddComponent(this, type, true);
        }
    }
}
