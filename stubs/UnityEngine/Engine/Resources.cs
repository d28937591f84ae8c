// Stand-in for Unity's UnityEngine.Resources: no asset files exist, so Load gives blank placeholders: a blank prefab
// (a GameObject outside the scene, with no lifecycle calls), that prefab's component for a component type, or a blank asset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            bool prefab = systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object) || typeof(Component).IsAssignableFrom(systemTypeInstance);
            string key = (prefab ? "prefab:" : systemTypeInstance.FullName + ":") + path;
            Object loaded;
            // Unity gives null for a path with no asset, but this stub makes a blank placeholder
            // for any path. The placeholder is cached under a key made of the path plus "prefab"
            // or the type name, until it is destroyed or Clear runs.
            if (!s_Loaded.TryGetValue(key, out loaded) || Object.IsNull(loaded))
            {
                if (prefab)
                {
                    GameObject go = new GameObject(name, true);
                    go.m_Asset = true;
                    Lifecycle.Refresh(go);
                    loaded = go;
                }
                else if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                {
                    loaded = new Texture2D(2, 2);
                }
                else if (systemTypeInstance == typeof(Sprite))
                {
                    loaded = Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
                }
                else if (!systemTypeInstance.IsAbstract && systemTypeInstance.GetConstructor(Type.EmptyTypes) != null)
                {
                    loaded = (Object)Activator.CreateInstance(systemTypeInstance);
                }
                else
                {
                    return null;
                }
                loaded.name = name;
                s_Loaded[key] = loaded;
            }
            if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return ((GameObject)loaded).GetComponent(systemTypeInstance);
            return loaded;
        }

        internal static void Clear() { s_Loaded.Clear(); }
    }

    /// <summary>Stand-in for Unity's UnityEngine.JsonUtility: public and [SerializeField] fields, through Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        private sealed class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<System.Reflection.MemberInfo> members = new List<System.Reflection.MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    {
                        // This checks only the field itself. Newtonsoft still writes dictionaries
                        // and other field types that Unity's JsonUtility skips.
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) members.Add(f);
                    }
                }
                return members;
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        private static readonly Newtonsoft.Json.JsonSerializerSettings s_Settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Newtonsoft.Json.JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
