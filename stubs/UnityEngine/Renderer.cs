// Stand-in for the engine's Renderer: keeps the material the scripts set values on; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_material;

        /// <summary>The renderer's own material, made on first use, or the one set; a clone makes its own.</summary>
        public Material material
        {
            get
            {
                if ((object)m_material == null)
                    m_material = new Material();
                return m_material;
            }
            set { m_material = value; }
        }

        internal override void remapAfterClone(Object original, Dictionary<Object, Object> map)
        {
            base.remapAfterClone(original, map);
            m_material = null;
        }
    }
}
