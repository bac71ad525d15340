// Stand-in for the engine's UnityEngine.Component: anything attached to a GameObject; forwards name, tag, component lookup and messages to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything attached to a GameObject. Created by GameObject.AddComponent.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;

        /// <summary>Set once Awake has run (or was due to run); Awake runs at most once.</summary>
        internal bool m_awoken;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        /// <summary>The GameObject's name.</summary>
        public override string name
        {
            get { return (object)m_gameObject != null ? m_gameObject.name : base.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_gameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_gameObject.BroadcastMessage(methodName, value, options);
        }

        /// <summary>Runs OnDestroy if Awake ran, and removes the component from its GameObject.</summary>
        internal override void destroyNow()
        {
            m_destroying = true;
            if (m_awoken)
                PlayerLoop.sendMessage(this, "OnDestroy", null, false);
            if ((object)m_gameObject != null)
                m_gameObject.m_components.Remove(this);
            m_destroyed = true;
        }

        internal override void remapAfterClone(Object original, Dictionary<Object, Object> map)
        {
            m_gameObject = (GameObject)map[m_gameObject];
            m_awoken = false;
        }
    }
}
