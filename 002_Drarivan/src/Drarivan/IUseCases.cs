using System;
using System.Collections;

namespace Drarivan
{
	/// <summary>
	/// Errors raised on the client, kept apart from the server codes in ErrorCode_msg.
	/// </summary>
	public enum ClientErrorCode
	{
		NONE = 0,
		FAILED_TO_DESERIALIZE = 1,
		UNKNOWN = 2,
		SIMULATED_ERROR = 3,
		FAILED_TO_CREATE_WEBSOCKET_CONNECTION = 4,
		FAILED_TO_WAIT_TO_SERVER_CALLBACK_WEBSOCKET_CONNECTION = 5,
		IP_UNREACHABLE = 6,
		PING_TIME_OUT = 7,
		NETWORK_ERROR = 8,
		DEF_DOWNLOAD_ERROR = 9,
		DEF_LOADING_ERROR = 10,
		ASSET_LOADING_ERROR = 11,
		FAILED_TO_DESERIALIZE_API_RESPONSE = 12,
		COULD_NOT_PARSE_RESPONSE = 13,
		HANDLE_INCOMPATIBLE_ACTION = 14,
		INCONSISTENT_ACTION = 15,
		TIME_OUT = 16,
		RECEIVE_ERROR_FROM_SERVER = 17,
		ERROR_IN_SINGLE_EXECUTOR = 18,
		ERROR_IN_MULTI_EXECUTOR = 19,
	}

	/// <summary>
	/// Severity attached to an error; values are explicit, so adding members at the end keeps
	/// existing ones stable.
	/// </summary>
	public enum ErrorType
	{
		NONE = 0,
		NON_CRITICAL = 1,
		WARNING = 2,
		CRITICAL = 3,
		SHORTAGE_GOLD = 4,
		FORCE_UPDATE = 5,
		UNKNOWN = 6,
		BANNED = 7,
	}
	

	public interface IInstanceLogger
	{
		Logger logger { get; }
	}

	public interface IHasValidatables
	{
		System.Collections.Generic.IEnumerable<IValidatable> validatables { get; }
	}

	public interface IValidatable
	{
		void Validate();
	}

	public interface IHasDescriptionAttribute
	{
		string description { get; }
	}

	public interface IHasDescriptionWithTypeAttribute
	{
		string GetDescription(Type t);
	}

	/// <summary>
	/// Supplies a response object without a server call.
	/// </summary>
	public interface IHasDummyResponse
	{
		object GetDummyResponse();
	}
}
