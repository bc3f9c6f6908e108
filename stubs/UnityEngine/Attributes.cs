// Stand-in for the Unity engine (inspector attribute SerializeField): it marks the private fields
// that prefab instantiation fills and JsonUtility writes.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
