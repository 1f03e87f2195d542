using System;

namespace Drarivan.Networking
{
	/// <summary>
	/// Gives an Api class its path on apiHost. The region key is the path itself.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class EntryPointAttribute : Attribute
	{
		protected string m_partialUrl;

		public EntryPointAttribute(string partialUrl)
		{
			m_partialUrl = partialUrl;
		}

		/// <summary>
		/// The path with its leading '/', ready to follow the host.
		/// </summary>
		public string prefixedPartialUrl
		{
			get { return m_partialUrl.StartsWith("/") ? m_partialUrl : "/" + m_partialUrl; }
		}

		public string regeionApiKey
		{
			get { return m_partialUrl.TrimStart('/'); }
		}
	}
}
