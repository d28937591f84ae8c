// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: components of a GameObject, the enabled
// flag with OnEnable/OnDisable, and a MonoBehaviour's coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject?.m_Transform; } }

        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : m_Name; }
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value; }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Lifecycle.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.m_Live; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;

        /// <summary>Starts a coroutine; it runs to its first yield now, then on the frames of the frame runner.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.m_Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }

        public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutines.Stop(this, routine); }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public static void print(object message) { Debug.Log(message); }
    }
}
