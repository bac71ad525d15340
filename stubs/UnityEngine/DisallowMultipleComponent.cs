// Stand-in for the engine's UnityEngine.DisallowMultipleComponent attribute: forbids two of the component on one GameObject in the editor; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
