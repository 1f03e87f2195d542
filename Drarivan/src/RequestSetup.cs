/// <summary>
/// リクエストのステータスListがココからだと見えない＋メソッド名を＜＞しちゃうので嵌め込み
/// 日本語名での序列は、TYWebRequestQueue.csのStatusUpdateと同様
/// </summary>
public enum RequestStatus { WAIT, INIT, CONNECTING, TIMEOUT, DONE, ERROR_UNKNOWN, ERROR_FATAL, ERROR_TIMEOUTLIMIT };

/// <summary>
/// Receives every WWW result of a batch together with the ErrorCode and the LoadCommand behind it.
/// </summary>
public delegate void WWWAllRequestCompleted(System.Collections.Generic.List<UnityEngine.WWW> results, ErrorCode error_code, LoadCommand command);
/// <summary>
/// This generic form shares the name; C# tells the two apart by type-parameter count.
/// </summary>
public delegate void WWWAllRequestCompleted<T>(System.Collections.Generic.List<T> results);

/// <summary>
/// Request kinds GENERAL, IMAGE and ASSETBUNDLE take the values 0 to 2.
/// </summary>
public enum RequestType { GENERAL, IMAGE, ASSETBUNDLE };

public delegate void WWWProgressChanged(float progress);
public delegate void WWWRequestIndexChanged(int index);
public delegate void WWWMultiRequestProgress(float progress);
public delegate void WWWFailed(string errorMessage);
public delegate void WWWFatalHandler();
/// <summary>
/// Hands over the WWW together with a value of type T.
/// </summary>
public delegate void WWWJSONResponce<T>(UnityEngine.WWW www, T data);
public delegate void WWWImageResponce(UnityEngine.WWW www, byte[] responce);
public delegate void WWWResponce(UnityEngine.WWW www, byte[] responce);
