// Stand-in for the engine's UnityEngine.Transform: a GameObject's place in the hierarchy and its local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The hierarchy link and placement of a GameObject. Local values are the stored state; world values are
    /// computed through the parent chain. Enumerating a Transform yields its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        /// <summary>Setting the parent keeps the world placement, as SetParent(value, true).</summary>
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Moves the transform under p (or to the root when null); an object that becomes active gets its pending Awake.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            setParent(p, worldPositionStays);
            GameObject.awakeHierarchy(gameObject);
        }

        internal void setParent(Transform p, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if ((object)m_parent != null)
                m_parent.m_children.Remove(this);
            m_parent = p;
            if ((object)p != null)
                p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_localScale = (object)p == null ? worldScale : divide(worldScale, p.lossyScale);
            }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_parent != null)
                    t = t.m_parent;
                return t;
            }
        }

        /// <summary>The first direct child with the name, or null.</summary>
        public Transform Find(string name)
        {
            foreach (Transform child in m_children)
            {
                if (child.gameObject.name == name)
                    return child;
            }
            return null;
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        /// <summary>Turns by the Euler angles (degrees) about the object's own axes.</summary>
        public void Rotate(Vector3 eulerAngles)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        /// <summary>The product of the local scales up the parent chain (rotation is not taken into account).</summary>
        public Vector3 lossyScale
        {
            get { return (object)m_parent == null ? m_localScale : multiply(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = m_localPosition + m_localRotation * multiply(m_localScale, point);
            return (object)m_parent == null ? inParent : m_parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = (object)m_parent == null ? point : m_parent.InverseTransformPoint(point);
            return divide(Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition), m_localScale);
        }

        /// <summary>Moves by the translation given in the transform's own axes.</summary>
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        /// <summary>Enumerates a snapshot of the children.</summary>
        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        private static Vector3 multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        /// <summary>Component-wise a / b, with 0 where b is 0.</summary>
        private static Vector3 divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        /// <summary>The Transform cannot be destroyed on its own; destroy its GameObject.</summary>
        internal override void destroyNow()
        {
            Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
        }

        internal override void remapAfterClone(Object original, Dictionary<Object, Object> map)
        {
            base.remapAfterClone(original, map);
            var children = new List<Transform>();
            foreach (Transform child in ((Transform)original).m_children)
                children.Add((Transform)map[child]);
            m_children = children;
            m_parent = (object)m_parent != null && map.TryGetValue(m_parent, out Object parentClone) ? (Transform)parentClone : null;
            m_awoken = true;
        }
    }
}
