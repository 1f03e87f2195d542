/*
 * Sends API and image requests to the game's servers through WWW coroutines on one scene object,
 * adding cookie, language, version and market headers to each. There are two request paths.
 * Request retries when the total elapsed time runs out and reports failure through
 * ShowErrorDialog. Request_New passes every outcome to a single completion callback, and
 * RequestAPIImpl_New turns errors into a model built by CreateClientErrorResponse. Both paths
 * store a valid SET-COOKIE through CookieManager before calling back, and both retry by starting a
 * fresh coroutine instead of looping; ReqesutAPISuccess turns API responses into models and raises
 * the maintenance flag.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Models;
using Drarivan.Networking;

public class HTTPRequest2 : Singleton<HTTPRequest2>
{
	/// <summary>
	/// RequestCompleted carries every outcome of Request_New, while RequestSuccess receives only
	/// the successful ones of Request.
	/// </summary>
	private delegate void RequestCompleted(WWW ret, ERROR_TYPE errorType);
	private delegate void RequestSuccess(WWW ret);
	
	/// <summary>
	/// FATAL and TIME_OUT come from status codes found in the error text; NONE covers any other
	/// error, including the self-made timeout in Request_New.
	/// </summary>
	private enum ERROR_TYPE
	{
		NONE,
		FATAL,
		TIME_OUT,
	}

	private enum REQ_TYPE
	{
		API,
		IMG,
		ASSET_BUNDLE,
	}

	//リクエスト設定

	//リクエスト タイムアウトまでの時間
	[SerializeField]
	private float REQ_TIMEOUT = 5.0f;
	
	//リクエスト リトライまでの時間
	[SerializeField]
	private float RETRY_WAIT = 1.0f;
	
	//リクエスト 最大リトライ回数　
	[SerializeField]
	private int MAX_RETRY = 10;
	
	//リクエスト 同時最大リクエスト数 デフォルト
	private const int DEFAULT_REQUEST_NUM = 10;

	/// <summary>
	/// Name prefixes mapped to image subdirectories by GetAssetDir; none of these prefixes starts
	/// another, so enumeration order never changes the result.
	/// </summary>
	private readonly Dictionary<string, string> m_RoutingRules = new Dictionary<string, string>
	{
		{ "w_", "weapon" },
		{ "b_", "body" },
		{ "h_", "head" },
		{ "a_", "accessory" },
		{ "i_", "item" },

		// ai ディレクトリの分割
		{ "ParameterIndex", "ai" },
	};

	protected override void Initialize()
	{
	}

	//排他制御用
	private UnityEngine.Object m_CriticalSection = new UnityEngine.Object();

	/// <summary>
	/// リクエスト
	/// </summary>
	public void RequestAPI<T>(string api
		, APISuccess<T> successCallBack
		, Action failedCallBack = null
		, string errorMsg = null
		, bool NetworkConnectFlag = true) where T:BaseModel<T>,new()
	{
		// Sends the native version as the apv field and passes retryCount 1, so Request makes a
		// single attempt, since decrementing it gives 0 and no retry starts.
		WWWForm form = new WWWForm();
		form.AddField("apv", NetworkNative.getNativeVersionCode());
		var url = Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + "/ajax" + api;
		Debug.Log("[Network]url :" + url);
		
		
		StartCoroutine(Request<T>(REQ_TYPE.API, url, form, (www) =>
		{
			ReqesutAPISuccess<T>(www, successCallBack);
		}, failedCallBack, 1, errorMsg, NetworkConnectFlag));
	}

	public void RequestAPI<T>(string api, Dictionary<string,string> postData
		, APISuccess<T> successCallBack
		, Action failedCallBack = null
		, string errorMsg = null
		, bool NetworkConnectFlag = true) where T:BaseModel<T>,new()
	{
		// postData must not be null; each entry becomes one form field.
		WWWForm form = new WWWForm();
		foreach (string key in postData.Keys){
			form.AddField(key, postData[key]);
		}
		var url = Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + "/ajax" + api;
		StartCoroutine(Request<T>(REQ_TYPE.API, url, form, (www) =>
		{
			ReqesutAPISuccess<T>(www, successCallBack);
		}, failedCallBack, 1, errorMsg, NetworkConnectFlag));
	}

	//通信リクエストの返り値
	private void ReqesutAPISuccess<T>(WWW www, APISuccess<T> successCallBack) where T:BaseModel<T>,new()
	{
		System.Type typeOfT = typeof(T);
		string responseText = www.text;
		T model = null;

		//レスポンスが0バイト
		if (responseText == "[]" || string.IsNullOrEmpty(responseText)){
			model = new T();
		}else if(typeOfT != typeof(FriendIslandGetIslandModel) &&
			typeOfT != typeof(IslandPartialModel) && 
			typeOfT != typeof(FriendIslandPartialModel) &&
			typeOfT != typeof(Login) &&
			typeOfT != typeof(UserMaintenance) &&
			typeOfT != typeof(ServerParameterModel)
		){
			// Most model types have escape sequences resolved before they are deserialized.
			string txtData = Regex.Unescape(responseText);
			model = JSONSerializer.Deserialize<T>(txtData);

		}else if(typeOfT != typeof(Login) && typeOfT != typeof(UserMaintenance)){
			//JsonReader を使わないほう 
			string txtData = Regex.Unescape(responseText);
			// The island and server-parameter models take the same unescape step, through
			// Drarivan.JSONSerializer.
			model = Drarivan.JSONSerializer.Deserialize<T>(txtData);

		}else{
			// Login and UserMaintenance are deserialized from the raw text, without unescaping.
			model = Drarivan.JSONSerializer.Deserialize<T>(responseText);
		}
		
		// A model whose m flag is true puts the game into maintenance before the callback runs.
		if (model != null && model.m == true) {
			SaveDataMaintenance.nowMaintenance = true;
		}

		successCallBack(model);
	}

	
	public void LoadImage(string imagePath, ImageSuccess successCallBack= null, Action failedCallBack = null)
	{
		// Images use the asset host and up to MAX_RETRY attempts; ShowErrorDialog ignores non-API
		// requests, so failedCallBack is not called from there, and success is reported only when
		// a texture exists.
		var url = Credentials.Instance.scheme + "://" + Credentials.Instance.assetHost + "/images/" + imagePath;
		StartCoroutine(Request<object>(REQ_TYPE.IMG, url, null, (www) =>
		{
			LoadImageSuccess(www, successCallBack);
		}, failedCallBack, MAX_RETRY));
	}


	private void LoadImageSuccess(WWW www, ImageSuccess successCallBack)
	{	
		if(www.texture != null && successCallBack != null) {
			successCallBack(www.texture, null);
		}
	}


	/// <summary>
	/// 各アクセスを行う
	/// </summary>
	private IEnumerator Request<T>(REQ_TYPE reqType, string url, WWWForm form, RequestSuccess successCallBack, Action failedCallBack, int retryCount = 1, string errorMsg = null, bool NetworkConnectFlag=true)
	{
		WWW con;
		if(form != null) con = new WWW(url, form.data, CreateHeader(reqType));
		else con = new WWW(url, null, CreateHeader(reqType));

		// The panel stays up through retries because each retry coroutine sets it again; only a
		// final outcome hides it.
		UIController.SetNetworkConnectPanel(NetworkConnectFlag);

		// t counts total seconds since this attempt started, not stall time, so a slow download
		// that is still moving also times out after REQ_TIMEOUT.
		var t = 0.0f;

		while(true)
		{
			if(con.error != null)
			{
				// An error parsed as NONE matches neither branch and skips the success check, so
				// the loop waits until REQ_TIMEOUT decides between a retry and failure.
				var errorType = ParseError(con.error);
				if(errorType == ERROR_TYPE.FATAL)
				{
					Debug.LogError(("Fatal Error : " + url));
					UIController.SetNetworkConnectPanel(false);
					ShowErrorDialog<T>(reqType, failedCallBack, errorMsg);
					yield break;
				}
				else if(errorType == ERROR_TYPE.TIME_OUT)
				{
					// retryCount counts attempts left: starting at 10, attempts run with 10 down
					// to 1, since the tenth failure decrements it to 0.
					if(--retryCount > 0)
					{
						yield return new WaitForSeconds(RETRY_WAIT);

						Debug.Log("Retry Request");
						// The retry is a new coroutine with a new WWW; this one ends at once.
						StartCoroutine(Request<T>(reqType, url, form, successCallBack, failedCallBack, retryCount, errorMsg));
						yield break;
					}
					else
					{
						Debug.LogError("Timeout by Status Code");
						UIController.SetNetworkConnectPanel(false);
						ShowErrorDialog<T>(reqType, failedCallBack, errorMsg);
						yield break;
					}
				}
			}
			else if(con.isDone)
			{
				// A valid SET-COOKIE replaces the stored cookie before the success callback sees
				// the response.
				UIController.SetNetworkConnectPanel(false);

				//cookieの更新を行う
				if ( con.responseHeaders.ContainsKey("SET-COOKIE") ) {
					if(CookieManager.IsValidCookie(con.responseHeaders["SET-COOKIE"])){
						CookieManager.SetCookie( con.responseHeaders["SET-COOKIE"] );
					}
				}

				successCallBack(con);
				yield break;
			}

			t += Time.deltaTime;
			if(t >= REQ_TIMEOUT)
			{
				if(--retryCount > 0)
				{
					yield return new WaitForSeconds(RETRY_WAIT);

					Debug.Log("Retry Request + Left " + retryCount);
					StartCoroutine(Request<T>(reqType, url, form, successCallBack, failedCallBack, retryCount, errorMsg));
					yield break;
				}
				else
				{
					Debug.LogError("TimeOut ");
					UIController.SetNetworkConnectPanel(false);

					ShowErrorDialog<T>(reqType, failedCallBack, errorMsg);
					
					yield break;
				}
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// エラーダイアログ表示
	/// </summary>
	private void ShowErrorDialog<T>(REQ_TYPE reqType, Action failedCallBack, string errorMsg = null)
	{
		// Only API requests report failure; with no failedCallBack nothing happens, and with
		// errorMsg an OK dialog shows it and runs the callback from there.
		if(reqType != REQ_TYPE.API)
			return;
		
		if(failedCallBack != null)
		{
			if(errorMsg != null)
			{
				UIController.OpenOkDialogStartCoroutine (string.Empty, errorMsg, failedCallBack, null, true, false);
			}
			else
			{
				failedCallBack();
			}
		}
	}

	//リクエストヘッダを作成
	private Dictionary<string, string> CreateHeader(REQ_TYPE reqType)
	{		
		// Every request carries the stored cookie, Japanese as the language, the native version
		// and the market id.
		Dictionary<string, string> header = new Dictionary<string, string>();
		header.Add("Cookie", CookieManager.GetCookie());
		header.Add("Accept-Language", "ja");//言語設定。日本語で。
		header.Add("X-Apv", NetworkNative.getApv());
		header.Add("X-Market", Native.GetMarketId().ToString());
		
		return header;
	}

	//通信エラーをパース
	private ERROR_TYPE ParseError(string error)
	{
		// Codes are matched as substrings of the error text, and because 500, 404 and 403 are
		// checked first they win if several codes appear.
		if(error.Contains("500") ||
			error.Contains("404") ||
			error.Contains("403"))
		{
			Debug.LogError(error);
			return ERROR_TYPE.FATAL;
		}
		else if(error.Contains("502") ||
			error.Contains("503"))
		{
			Debug.LogError(error);
			return ERROR_TYPE.TIME_OUT;
		}
		else
		{
			Debug.Log(error);
			return ERROR_TYPE.NONE;
		}
	}

	//アセットのディレクトリを取得
	private string GetAssetDir(string assetName)
	{
		// Returns the directory of the first matching prefix, or an empty string when none
		// matches.
		foreach (string key in m_RoutingRules.Keys)
		{
			if(assetName.StartsWith(key))
			{
				return m_RoutingRules[key];
			}
		}

		return string.Empty;
	}

	//アセットのURLを作成
	private string GetImageAssetURL(string imageName, int version)
	{
		var imageExt = string.Empty;
		var imageVersion = string.Empty;
		if(!string.IsNullOrEmpty(imageName) &&
			!imageName.EndsWith(".png") &&
			!imageName.EndsWith(".jpg"))
		{
			imageExt = ".png";
		}
		if(version >= 0)
		{
			imageVersion = "?v="+version;
			imageExt += imageVersion;
		}
		var assetDir = GetAssetDir(imageName) + "/";

		// With no matching prefix the bare "/" is dropped so the path has no empty segment.
		if(assetDir == "/") assetDir = string.Empty;
		var url = string.Join("/", new string[]{
			Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost,
			"assets/img/" + assetDir + imageName + imageExt });

		// A cached image URL is swapped for its local file URL, so no download happens.
		if (ImageCache.URLisCached(url)) { //キャッシュがあったら、それを優先的に使う
			return ImageCache.URLToFileUrl(url);
		}
		Debug.Log (url);
		return url;
	}

	//リクエストリース　リクエスト中に次のリクエストが入った時に、順番を管理しています。
	///排他制御を行います
	private void RequestAPIImpl_New<T>(string api, WWWForm form, APISuccess<T> oncomplete, bool use_ssl = false) where T : BaseModel<T>, new()
	{
		// Without network access the caller gets a client error model at once and no request is
		// made.
		if (Application.internetReachability == NetworkReachability.NotReachable){
			var failedModel = CreateClientErrorResponse<T>(ErrorCode.ERR_UNKNOWN, "NETWORK_ERROR_FATAL");
			oncomplete(failedModel);
			return;
		}

		var url = Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost+ "/ajax" + api;
		
		lock(m_CriticalSection)	//リクエストの前後で排他を行う
		{
			// A finished request with no error is parsed into a model; any other outcome becomes
			// an ERR_UNKNOWN client error model, and the WWW is disposed after the callback.
			StartCoroutine(Request_New<T>(REQ_TYPE.API, url, form, (WWW ret, ERROR_TYPE errorType) =>
			{
				//ネットワークエラーで無ければ
				if(ret.isDone && errorType == ERROR_TYPE.NONE)
				{
					ReqesutAPISuccess<T>(ret, oncomplete);
				}
				//ネットワークエラーだったら
				else
				{
					T model = null;
					switch(errorType){
						case ERROR_TYPE.NONE:
						default:
						model = CreateClientErrorResponse<T>(ErrorCode.ERR_UNKNOWN, "NETWORK_ERROR_FATAL");
						break;
					}
					oncomplete(model);
				}
				
				if(ret != null)
				{
					ret.Dispose();
					ret = null;	
				}
				
				}, DEFAULT_REQUEST_NUM));
		}
	}

	/// <summary>
	/// APIリクエストを行う
	/// </summary>
	private IEnumerator Request_New<T>(REQ_TYPE reqType, string url, WWWForm form, RequestCompleted oncomplete, int requestNum = 10, float delay = 0) where T : BaseModel<T>, new()
	{
		// Retries pass no delay, so they wait only RETRY_WAIT before starting.
		yield return new WaitForSeconds(delay);

		// requestNum counts attempts: the default 10 is 9 during the first attempt and 0 during
		// the tenth, which therefore cannot retry.
		requestNum--;//リクエスト失敗でリトライした場合は、リトライ回数が減ります
		// The using block disposes this attempt's WWW when the coroutine ends, including when a
		// retry has started with its own.
		using (var con = new WWW(url, form == null ? null : form.data, CreateHeader(reqType))) {
			var t = 0f;//経過時間
			
			while(true)
			{
				string error = con.error;
				// "SelfTimeOut" holds no status code, so ParseError returns NONE and DoRetry
				// allows a retry.
				if (t >= REQ_TIMEOUT) {//限界時間が過ぎたら
					error = "SelfTimeOut";
				}

				if (error != null) {//駄目だった場合の処理
					var errorType = ParseError(error);
					Debug.LogError("NetworkError ["+errorType + "]["+error+"] ("+requestNum+")"+ t.ToString("F3")+" " +url);

					// Only NONE errors are retried; FATAL and 502/503 errors go straight to the
					// callback.
					if(DoRetry(errorType) && requestNum > 0)//残りのリクエスト回数が残ってるなら
					{
						yield return new WaitForSeconds(RETRY_WAIT);
						StartCoroutine(Request_New<T>(reqType, url, form, oncomplete, requestNum));
					}
					else
					{
						oncomplete(con, errorType);
					}
					yield break;
				}
				else if(con.isDone)
				{
					//COOKIEの更新処理
					if(con.responseHeaders.ContainsKey("SET-COOKIE")) {
						if (CookieManager.IsValidCookie(con.responseHeaders["SET-COOKIE"])) {
							CookieManager.SetCookie(con.responseHeaders["SET-COOKIE"]);
						}else{
							Debug.LogError("is invalid cookie format\trowCookie=" + con.responseHeaders["SET-COOKIE"]);
						}
					}
					
					//リクエストが終われば、次に進む
					oncomplete(con, ERROR_TYPE.NONE);
					yield break;
				}

				t += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
	}


	/// <summary>
	/// The error list holds the numeric error code first and then the localized message for
	/// errorMessage.
	/// </summary>
	public static T CreateClientErrorResponse<T>(ErrorCode errorCode, string errorMessage) where T : BaseModel<T>,new()
	{
		T failedModel = new T();
		failedModel.error = new List<string> ();
		failedModel.error.Add (((int)errorCode).ToString ());
		failedModel.error.Add (GameString.GetString (errorMessage, false, true));
		return failedModel;
	}



	//リトライを行うかのフラグ
	private bool DoRetry(ERROR_TYPE errorType)
	{
		
		switch(errorType){
			case ERROR_TYPE.NONE:
			return true;

			default:
			return false;
		}
		
	}
}
