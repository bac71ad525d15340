// Stand-in for the engine's UnityEngine.GameObject: a named object holding a Transform and other components, with active state, component lookup and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A scene object. Every GameObject is created with a Transform and kept in the live registry until destroyed.
    /// </summary>
    public sealed class GameObject : Object
    {
        /// <summary>Every live GameObject, in creation order.</summary>
        internal static readonly List<GameObject> s_live = new List<GameObject>();

        internal List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        private bool m_activeSelf = true;
        private int m_layer;
        private string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_transform.m_awoken = true;
            m_components.Add(m_transform);
            s_live.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>The object itself, as the engine's GameObject gives it.</summary>
        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_transform.m_parent;
                return m_activeSelf && ((object)parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public int layer
        {
            get { return m_layer; }
            // Any int is stored here, while Unity rejects layers outside 0 to 31 with an error.
            set { m_layer = value; }
        }

        public string tag
        {
            get { return m_tag; }
            // Any string is accepted here, unlike Unity, which throws when the tag is not defined.
            set { m_tag = value; }
        }

        /// <summary>Activating runs Awake on the components of the now active hierarchy that never had it.</summary>
        public void SetActive(bool value)
        {
            // Only Awake runs here; Unity also calls OnEnable on activation and OnDisable on
            // deactivation.
            m_activeSelf = value;
            if (value)
                awakeHierarchy(this);
        }

        /// <summary>Runs Awake once on each component of the object and its descendants that is in an active hierarchy.</summary>
        internal static void awakeHierarchy(GameObject go)
        {
            if (go.m_destroyed || !go.activeInHierarchy)
                return;
            foreach (Component component in go.m_components.ToArray())
            {
                if (component.m_awoken || component.m_destroyed)
                    continue;
                component.m_awoken = true;
                PlayerLoop.sendMessage(component, "Awake", null, false);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                awakeHierarchy(child.gameObject);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the components named by [RequireComponent] first when missing; runs Awake at once when active in hierarchy.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if ((object)GetComponent(require.m_requiredType) == null)
                    AddComponent(require.m_requiredType);
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            // Unity also calls OnEnable on the new component when its object is active; this stub
            // runs only Awake.
            if (activeInHierarchy)
            {
                component.m_awoken = true;
                PlayerLoop.sendMessage(component, "Awake", null, false);
            }
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_components)
            {
                if (type.IsInstanceOfType(component))
                    return component;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in m_components)
            {
                if (component is T match)
                    found.Add(match);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>Depth-first search of this object and its descendants; inactive ones only when includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)findInChildren(this, typeof(T), includeInactive);
        }

        private static Component findInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return null;
            Component found = go.GetComponent(type);
            if ((object)found != null)
                return found;
            foreach (Transform child in go.m_transform.m_children)
            {
                found = findInChildren(child.gameObject, type, includeInactive);
                if ((object)found != null)
                    return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            collectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void collectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children)
                collectInChildren(child.gameObject, includeInactive, found);
        }

        /// <summary>Searches this object and its ancestors that are active in hierarchy.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; (object)t != null; t = t.m_parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                Component found = t.gameObject.GetComponent(typeof(T));
                if ((object)found != null)
                    return (T)(object)found;
            }
            return default(T);
        }

        /// <summary>Calls the method on every component of this object (not when it is inactive).</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = sendToComponents(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Calls the method on every component of this object and of all its active descendants.</summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = broadcast(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        private static bool broadcast(GameObject go, string methodName, object value)
        {
            bool received = sendToComponents(go, methodName, value);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                received |= broadcast(child.gameObject, methodName, value);
            return received;
        }

        private static bool sendToComponents(GameObject go, string methodName, object value)
        {
            if (go.m_destroyed || !go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component component in go.m_components.ToArray())
            {
                if (!component.m_destroyed)
                    received |= PlayerLoop.sendMessage(component, methodName, value, value != null);
            }
            return received;
        }

        /// <summary>Detaches the object, runs OnDestroy on its awoken components, destroys its children and leaves the registry.</summary>
        internal override void destroyNow()
        {
            m_destroying = true;
            Transform parent = m_transform.m_parent;
            if ((object)parent != null)
            {
                parent.m_children.Remove(m_transform);
                m_transform.m_parent = null;
            }
            Component[] components = m_components.ToArray();
            // Unity calls OnDisable on enabled components of an active object before OnDestroy;
            // here only OnDestroy runs.
            foreach (Component component in components)
            {
                if (component.m_awoken && !component.m_destroyed)
                    PlayerLoop.sendMessage(component, "OnDestroy", null, false);
            }
            foreach (Transform child in m_transform.m_children.ToArray())
                DestroyImmediate(child.gameObject);
            foreach (Component component in components)
                component.m_destroyed = true;
            m_components.Clear();
            m_destroyed = true;
            s_live.Remove(this);
        }

        internal override void remapAfterClone(Object original, Dictionary<Object, Object> map)
        {
            var components = new List<Component>();
            foreach (Component component in ((GameObject)original).m_components)
                components.Add((Component)map[component]);
            m_components = components;
            m_transform = (Transform)map[m_transform];
        }
    }
}
