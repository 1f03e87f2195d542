using System;

namespace Drarivan.Networking
{
	/// <summary>
	/// EntryPoint of an admin Api: Api.GetApiHost sends it to toolHost instead of apiHost.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DebugEntryPointAttribute : EntryPointAttribute
	{
		public DebugEntryPointAttribute(string partialUrl)
			: base(partialUrl)
		{
		}
	}
}
