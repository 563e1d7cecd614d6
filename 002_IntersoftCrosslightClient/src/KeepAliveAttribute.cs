using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Marks a type whose instances are kept by strong reference when stored as attached values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class KeepAliveAttribute : Attribute
    {
    }
}
