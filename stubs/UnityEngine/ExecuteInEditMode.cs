// Stand-in for the engine's UnityEngine.ExecuteInEditMode attribute: runs a script in the editor too; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
