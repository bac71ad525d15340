// Stand-in for the engine's UnityEngine.RequireComponent attribute: AddComponent adds the named component first when it is missing.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_requiredType;

        public RequireComponent(Type requiredComponent)
        {
            m_requiredType = requiredComponent;
        }
    }
}
