// Stand-in for the engine's UnityEngine.Behaviour: a component that can be enabled or disabled.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A component that can be enabled or disabled; only enabled behaviours in an active hierarchy get Start, Update and LateUpdate.
    /// </summary>
    public class Behaviour : Component
    {
        private bool m_enabled = true;

        /// <summary>Set once Start has run (or was due to run); Start runs at most once.</summary>
        internal bool m_started;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && (object)gameObject != null && gameObject.activeInHierarchy; }
        }

        internal override void remapAfterClone(Object original, Dictionary<Object, Object> map)
        {
            base.remapAfterClone(original, map);
            m_started = false;
        }
    }
}
