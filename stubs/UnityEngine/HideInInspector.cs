// Stand-in for the engine's UnityEngine.HideInInspector attribute: hides a field in the editor's inspector; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
