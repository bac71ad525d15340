// Stand-in for the engine's UnityEngine.AddComponentMenu attribute: places a script in the editor's Add Component menu; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
