// Stand-in for the engine's Material: keeps the shader colours the scripts set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color color)
        {
            m_colors[name] = color;
        }
    }
}
