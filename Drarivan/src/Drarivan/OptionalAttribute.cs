using System;

namespace Drarivan
{
	/// <summary>
	/// Marks a model field that the server may leave out; the field then keeps its initial value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class OptionalAttribute : Attribute
	{
	}
}
