/// <summary>
/// Exposes error state as an ErrorCode, number and message strings, and flag.
/// </summary>
public interface IErrorResponseModel
{
    ErrorCode GetErrorCode();

	string GetErrorNumber();
    string GetErrorMessage();
    bool IsError();
}
