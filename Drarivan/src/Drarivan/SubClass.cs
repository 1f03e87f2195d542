/*
 * Tags a class with one value, kept as given and read back through reflection.
 */
using UnityEngine;

namespace Drarivan{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class SubClass : System.Attribute{
		/// <summary>
		/// Typed as object, so any attribute constant is accepted, not only enum members.
		/// </summary>
		public readonly object enumValue;	
		public SubClass(object enumValue){ this.enumValue = enumValue; }
	}
}
