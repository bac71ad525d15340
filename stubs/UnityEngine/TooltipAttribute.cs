// Stand-in for the engine's UnityEngine.TooltipAttribute: a field's tooltip in the editor's inspector; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
