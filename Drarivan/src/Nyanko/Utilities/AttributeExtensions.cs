using System;
using System.Reflection;

namespace Nyanko.Utilities
{
	public static class AttributeExtensions
	{
		/// <summary>
		/// The first attribute of type T on the member, inherited ones and subclasses of T
		/// included; null when there is none.
		/// </summary>
		public static T GetAttribute<T>(this MemberInfo member) where T : Attribute
		{
			var attrs = member.GetCustomAttributes(typeof(T), true);
			return attrs.Length > 0 ? (T)attrs[0] : null;
		}
	}
}
