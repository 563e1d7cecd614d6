using System;

namespace Intersoft.Crosslight
{
	/// <summary>
	/// Identifies that the .NET object should not be serialized.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Delegate, Inherited = false)]
	public sealed class NonSerializableAttribute : Attribute
	{
		public NonSerializableAttribute() : base() { }
	}
}
