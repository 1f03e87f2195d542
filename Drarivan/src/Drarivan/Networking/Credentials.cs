namespace Drarivan.Networking
{
	/// <summary>
	/// The servers the game talks to: the setting that points it at a server. Each host is
	/// "address:port"; callers join them as scheme + "://" + host + path. Every host defaults to
	/// this machine; a host may set others before the first request.
	/// </summary>
	public class Credentials : SingletonBehaviour<Credentials>, ICredentials
	{
		public enum HostType
		{
			LOCAL,
			DEVELOPMENT,
			PRODUCTION,
		}

		public const string LOCAL_HOST = "127.0.0.1:8080";

		private HostType m_hostType = HostType.LOCAL;
		private string m_scheme = "http";
		private string m_apiHost = LOCAL_HOST;
		private string m_toolHost = LOCAL_HOST;
		private string m_assetHost = LOCAL_HOST;
		private string m_webHost = LOCAL_HOST;

		public HostType hostType { get { return m_hostType; } set { m_hostType = value; } }

		public string scheme { get { return m_scheme; } set { m_scheme = value; } }

		/// <summary>
		/// /ajax calls, Api classes, web views.
		/// </summary>
		public string apiHost { get { return m_apiHost; } set { m_apiHost = value; } }

		/// <summary>
		/// Admin Api classes ([DebugEntryPoint]).
		/// </summary>
		public string toolHost { get { return m_toolHost; } set { m_toolHost = value; } }

		/// <summary>
		/// Asset bundles, images and the opening movie.
		/// </summary>
		public string assetHost { get { return m_assetHost; } set { m_assetHost = value; } }

		/// <summary>
		/// Help pages.
		/// </summary>
		public string webHost { get { return m_webHost; } set { m_webHost = value; } }

		/// <summary>
		/// Requests and replies go as plain form fields and JSON.
		/// </summary>
		public bool dontEncrypt { get { return true; } }
	}
}
