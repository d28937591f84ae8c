// Stand-in for Unity's UnityEngine.Object: names, Unity's null semantics for destroyed objects, Instantiate, Destroy,
// DontDestroyOnLoad and FindObject(s)OfType over the objects of the running scene.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;

        internal string m_Name;
        internal bool m_Destroyed;
        private int m_InstanceId = Interlocked.Increment(ref s_NextId);

        public string name { get { return GetName(); } set { SetName(value); } }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        public int GetInstanceID() { return m_InstanceId; }

        /// <summary>True for null and for an object that was destroyed, as Unity's "fake null".</summary>
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return m_InstanceId; }

        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = Interlocked.Increment(ref s_NextId);
            return copy;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion));
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, true, position, rotation);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, true, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (after t seconds of game time if given).</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            StandIn.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Lifecycle.DestroyNow(obj); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here, so an asset is destroyed either way;
        /// Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        /// <summary>Keeps the object's root through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // This stub marks the root of a child's hierarchy, so the whole hierarchy is kept;
            // Unity acts only on root GameObjects, or components on them, and logs a warning for a
            // child.
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Lifecycle.FindLive(type, false)) return o;
            return null;
        }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (Object o in Lifecycle.FindLive(typeof(T), includeInactive)) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Lifecycle.FindLive(typeof(T), includeInactive)) found.Add((T)o);
            return found.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Lifecycle.FindLive(type, false)).ToArray();
        }
    }
}
