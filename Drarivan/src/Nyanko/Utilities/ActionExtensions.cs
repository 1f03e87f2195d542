using System;

namespace Nyanko.Utilities
{
	public static class ActionExtensions
	{
		/// <summary>
		/// Invokes the callback unless it is null.
		/// </summary>
		public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
		{
			if (action != null)
			{
				action(arg1, arg2, arg3);
			}
		}
	}
}
