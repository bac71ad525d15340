// Stand-in for the engine's UnityEngine.SerializeField attribute: marks a private field as serialized by the editor; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
