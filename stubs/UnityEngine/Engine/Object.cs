// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) { this.name = name; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = component.gameObject ?? this;
            components.Add(component);
            MethodInfo awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (awake != null && awake.GetParameters().Length == 0)
            {
                awake.Invoke(component, null);
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
