namespace Drarivan
{
	/// <summary>
	/// Outcome of an Api request. A server error is read from the reply as
	/// {"error":{"type":"SHORTAGE_GOLD","message":"..."}}; a failed transfer is a WWW error, the only
	/// kind that ApiRequestRetryer sends again.
	/// </summary>
	public class Error
	{
		public static readonly Error None = new Error();

		/// <summary>
		/// Given once the retries of a WWW error have run out.
		/// </summary>
		public static readonly Error NetworkError = new Error(ErrorType.NON_CRITICAL, ClientErrorCode.NETWORK_ERROR.ToString(), true);

		[SerializableField("type")]
		protected ErrorType m_type;

		/// <summary>
		/// For SHORTAGE_GOLD this holds the missing amount as an integer.
		/// </summary>
		[SerializableField("message")]
		protected string m_message;

		protected bool m_isWWWError;

		public Error()
		{
		}

		public Error(ErrorType type, string message, bool isWWWError)
		{
			m_type = type;
			m_message = message;
			m_isWWWError = isWWWError;
		}

		public ErrorType type { get { return m_type; } }

		public string message { get { return m_message; } }

		public bool isWWWError { get { return m_isWWWError; } }

		public bool hasError { get { return m_type != ErrorType.NONE; } }

		public override string ToString()
		{
			return m_type + ":" + m_message;
		}
	}
}
