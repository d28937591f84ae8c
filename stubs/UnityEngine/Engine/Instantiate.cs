// Stand-in for Unity's UnityEngine.Object.Instantiate: copies a GameObject with its children and components. Copied are
// the fields Unity serializes (for the stand-in's own UI types, all their fields but delegates); references to objects
// inside the copied tree, also as elements of arrays and lists, point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 8;
        private static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (sourceRoot == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            List<GameObject> previous = Lifecycle.BeginHold();
            try
            {
                GameObject root = CopyNode(sourceRoot, null, map, pairs);
                root.m_Name = sourceRoot.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);
                Transform t = root.m_Transform;
                if (parent != null) t.SetParent(parent, false);
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (parent == null || worldPositionStays)
                {
                    t.position = sourceRoot.m_Transform.position;
                    t.rotation = sourceRoot.m_Transform.rotation;
                }
            }
            finally
            {
                Lifecycle.EndHold(previous);
            }
            return map[original];
        }

        private static GameObject CopyNode(GameObject source, GameObject parentCopy, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(source.m_Name, source.m_Blank);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            go.m_Transform.CopyPlacementFrom(source.m_Transform);
            if (parentCopy != null)
            {
                go.m_Transform.m_Parent = parentCopy.m_Transform;
                parentCopy.m_Transform.m_Children.Add(go.m_Transform);
            }
            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = Lifecycle.AddCopy(go, c);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.m_Transform.m_Children.ToArray()) CopyNode(child.m_GameObject, go, map, pairs);
            return go;
        }

        private static bool IsStandInType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The fields copied: Unity's serialized ones; for the stand-in's own types, every non-readonly field.</summary>
        private static FieldInfo[] FieldsToCopy(Type type)
        {
            FieldInfo[] fields;
            if (s_CopyFields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool copy = IsStandInType(t) ? !f.IsInitOnly && !f.IsLiteral : Lifecycle.IsSerialized(f);
                    if (copy) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_CopyFields[type] = fields;
            return fields;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsToCopy(source.GetType()))
            {
                object value;
                if (TryCopy(f.GetValue(source), f.FieldType, map, depth, out value)) f.SetValue(target, value);
            }
        }

        private static bool IsDelegate(Type t) { return typeof(Delegate).IsAssignableFrom(t); }

        private static bool TryCopy(object value, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (IsDelegate(declared)) return false;
            // A null value stays null in the copy, where Unity's serialization, which has no null
            // for plain [Serializable] class fields, gives such a field a new instance.
            if (value == null) return true;
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            Type t = value.GetType();
            // Any struct is copied here as it stands, its object references not remapped into the
            // copied tree; Unity copies only structs it can serialize and does remap the
            // references inside them.
            if (t.IsValueType || value is string) return true;
            if (depth >= MaxDepth) return false;
            if (value is Array array && t.GetArrayRank() == 1)
            {
                Type element = t.GetElementType();
                if (IsDelegate(element)) return false;
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = array.GetValue(i), itemCopy;
                    copy.SetValue(TryCopy(item, element, map, depth + 1, out itemCopy) ? itemCopy : item, i);
                }
                result = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = t.GetGenericArguments()[0];
                if (IsDelegate(element)) return false;
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object itemCopy;
                    copy.Add(TryCopy(item, element, map, depth + 1, out itemCopy) ? itemCopy : item);
                }
                result = copy;
                return true;
            }
            bool serializable = IsStandInType(t) || (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true);
            if (serializable && !t.IsGenericType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
