using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Identifies that the .NET object should be serializable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Delegate, Inherited = false)]
    public sealed class SerializableAttribute : Attribute
    {
        public SerializableAttribute() : base() { }
    }
}
