// Stand-in for Unity's script attributes SerializeField and RequireComponent (engine not available here).
using System;

namespace UnityEngine
{
    // Marks a non-public field as saved with the scene or prefab (see Placeholder and Instantiate).
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // AddComponent adds the required components first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
