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

		public HostType hostType { get; set; } = HostType.LOCAL;

		public string scheme { get; set; } = "http";

		/// <summary>
		/// /ajax calls, Api classes, web views.
		/// </summary>
		public string apiHost { get; set; } = LOCAL_HOST;

		/// <summary>
		/// Admin Api classes ([DebugEntryPoint]).
		/// </summary>
		public string toolHost { get; set; } = LOCAL_HOST;

		/// <summary>
		/// Asset bundles, images and the opening movie.
		/// </summary>
		public string assetHost { get; set; } = LOCAL_HOST;

		/// <summary>
		/// Help pages.
		/// </summary>
		public string webHost { get; set; } = LOCAL_HOST;

		/// <summary>
		/// Requests and replies go as plain form fields and JSON.
		/// </summary>
		public bool dontEncrypt { get { return true; } }
	}
}
