// Stand-in for the engine's UnityEngine.Object: the base of every engine object, with its name, instance id, engine-style null, Instantiate, Destroy and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. Once destroyed, an object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        private static int s_nextInstanceId;
        private static readonly List<Object> s_pendingDestroys = new List<Object>();

        /// <summary>The stand-in's own base types: the field remapping of Instantiate stops at them.</summary>
        private static readonly Type[] s_standInBaseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

        private int m_instanceId;
        private string m_name = "";
        internal bool m_destroyed;
        internal bool m_destroying;
        private bool m_destroyPending;

        public Object()
        {
            m_instanceId = ++s_nextInstanceId;
        }

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if ((object)other != null && !(other is Object))
                return false;
            return compare(this, other as Object);
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public static bool operator ==(Object x, Object y)
        {
            return compare(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !compare(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return (object)exists != null && !exists.m_destroyed;
        }

        /// <summary>A null reference equals every destroyed object; two live objects are equal only when they are the same object.</summary>
        private static bool compare(Object x, Object y)
        {
            if ((object)x == null)
                return (object)y == null || y.m_destroyed;
            if ((object)y == null)
                return x.m_destroyed;
            return ReferenceEquals(x, y);
        }

        public static Object Instantiate(Object original)
        {
            return instantiate(original, null, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return instantiate(original, parent, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return instantiate(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)instantiate(original, null, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)instantiate(original, parent, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)instantiate(original, parent, true, position, rotation);
        }

        /// <summary>
        /// Clones a plain object shallowly; clones the whole GameObject hierarchy of a GameObject or Component, remaps the
        /// references that point into it, places the new root and runs Awake on the clones in an active hierarchy.
        /// </summary>
        private static Object instantiate(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceRoot = original as GameObject;
            if ((object)sourceRoot == null && original is Component component)
                sourceRoot = component.gameObject;
            if ((object)sourceRoot == null)
            {
                Object copy = original.cloneShallow();
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clones = new List<GameObject>();
            cloneHierarchy(sourceRoot.transform, map, clones);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                pair.Value.remapAfterClone(pair.Key, map);
                if (pair.Value is Component)
                    remapFields(pair.Value, map);
            }

            GameObject root = clones[0];
            root.name = sourceRoot.name + "(Clone)";
            GameObject.s_live.AddRange(clones);

            Transform rootTransform = root.transform;
            if ((object)parent != null)
            {
                rootTransform.setParent(parent, false);
            }
            else if (!place)
            {
                rootTransform.localPosition = sourceRoot.transform.position;
                rootTransform.localRotation = sourceRoot.transform.rotation;
            }
            if (place)
            {
                rootTransform.position = position;
                rootTransform.rotation = rotation;
            }

            GameObject.awakeHierarchy(root);
            return map[original];
        }

        private static void cloneHierarchy(Transform source, Dictionary<Object, Object> map, List<GameObject> clones)
        {
            GameObject go = source.gameObject;
            GameObject goClone = (GameObject)go.cloneShallow();
            map[go] = goClone;
            clones.Add(goClone);
            foreach (Component component in go.m_components)
                map[component] = component.cloneShallow();
            foreach (Transform child in source.m_children)
                cloneHierarchy(child, map, clones);
        }

        private Object cloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_instanceId = ++s_nextInstanceId;
            copy.m_destroyed = false;
            copy.m_destroying = false;
            copy.m_destroyPending = false;
            return copy;
        }

        /// <summary>Points the stand-in's own links of a fresh clone at the clone's counterparts.</summary>
        internal virtual void remapAfterClone(Object original, Dictionary<Object, Object> map)
        {
        }

        /// <summary>Remaps every instance field declared below the stand-in's base types; copies lists and arrays.</summary>
        private static void remapFields(object clone, Dictionary<Object, Object> map)
        {
            // Every instance field is carried into the clone, since MemberwiseClone copies them
            // all, and is then remapped here. That includes private fields without
            // [SerializeField] and dictionaries. The engine instead copies only serialized fields
            // into a clone and leaves the other fields at their initial values.
            for (Type type = clone.GetType(); type != null && Array.IndexOf(s_standInBaseTypes, type) < 0; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsValueType)
                        continue;
                    object value = field.GetValue(clone);
                    object remapped = remapValue(value, map);
                    if (!ReferenceEquals(value, remapped))
                        field.SetValue(clone, remapped);
                }
            }
        }

        private static object remapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
                return map.TryGetValue(obj, out Object counterpart) ? counterpart : obj;

            if (value is Array array && array.Rank == 1)
            {
                Array copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < copy.Length; i++)
                        copy.SetValue(remapElement(copy.GetValue(i), map), i);
                }
                return copy;
            }

            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType(), value);
                for (int i = 0; i < copy.Count; i++)
                    copy[i] = remapElement(copy[i], map);
                return copy;
            }

            // A field that directly holds an instance of one of the game's [Serializable] classes,
            // rather than holding it in a list or array, is returned unchanged. The clone
            // therefore shares that instance with the original, unlike in the engine, where the
            // clone gets its own copy with its references remapped.
            return value;
        }

        /// <summary>
        /// An element of a list or array: an object is remapped; an instance of one of the game's [Serializable] classes is
        /// copied with its fields remapped, as the engine's serializer copies it.
        /// </summary>
        private static object remapElement(object element, Dictionary<Object, Object> map)
        {
            if (element is Object obj)
                return map.TryGetValue(obj, out Object counterpart) ? counterpart : obj;
            if (element == null || element.GetType().IsValueType || element.GetType().Assembly == typeof(object).Assembly ||
                !Attribute.IsDefined(element.GetType(), typeof(SerializableAttribute), false))
                return element;
            object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(element, null);
            remapFields(copy, map);
            return copy;
        }

        /// <summary>Destroys the object at the end of the frame (see PlayerLoop.RunFrame).</summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed || obj.m_destroyPending)
                return;
            obj.m_destroyPending = true;
            s_pendingDestroys.Add(obj);
        }

        /// <summary>Same as Destroy(obj): the delay is ignored.</summary>
        public static void Destroy(Object obj, float t)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed || obj.m_destroying)
                return;
            obj.destroyNow();
        }

        /// <summary>Makes the destroy take effect: the object compares equal to null afterwards.</summary>
        internal virtual void destroyNow()
        {
            m_destroyed = true;
        }

        internal static void processPendingDestroys()
        {
            while (s_pendingDestroys.Count > 0)
            {
                Object[] batch = s_pendingDestroys.ToArray();
                s_pendingDestroys.Clear();
                foreach (Object obj in batch)
                {
                    obj.m_destroyPending = false;
                    DestroyImmediate(obj);
                }
            }
        }

        internal static void resetAll()
        {
            s_pendingDestroys.Clear();
            s_nextInstanceId = 0;
        }

        /// <summary>Every live object of the type in an active hierarchy, or in any with includeInactive, in an array whose element type is that type.</summary>
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.s_live)
            {
                if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy))
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component component in go.m_components)
                {
                    if (type.IsInstanceOfType(component))
                        found.Add(component);
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            return found.Length > 0 ? (T)found[0] : null;
        }

        /// <summary>No-op: there are no scene loads.</summary>
        /// <summary>Keeps the target's root object when a scene is loaded.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject != null)
            {
                // The root of whatever object is passed is kept, with no warning. The engine keeps
                // only root GameObjects and components on them, and logs a warning for anything
                // else.
                SceneManagement.SceneManager.s_kept.Add(gameObject.transform.root.gameObject);
            }
        }
    }
}
