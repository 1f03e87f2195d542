/*
 * Runs one WWW download as a coroutine with retries, a stall-based timeout and cookie handling,
 * and publishes its state through public fields that other code polls. Request sorts the URL into
 * asset bundle, image or general, builds the form once with CreateRequestFormData, then checks the
 * download every frame until it finishes, fails or stalls, updating Status as it goes. On success
 * the raw-bytes callback is used if present, otherwise the JSON one. HTTP's
 * CheckMultiRequestStatus watches Status for DONE or an ERROR_ value, and getProgerssValue feeds
 * HTTP.ListSum.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Reflection;

[Serializable]
public class HTTPRequest
{
	/// <summary>
	/// Seconds waited before the next attempt after a stall timeout or a non-fatal error; 404, 403
	/// and 500 errors end the request without waiting.
	/// </summary>
	public const float m_RetryWait = 0.5f;
	/// <summary>
	/// Set to CONNECTING at the start of each attempt; reaches DONE on success, ERROR_FATAL on
	/// 404/403/500 and ERROR_TIMEOUTLIMIT when attempts run out, while TIMEOUT and ERROR_UNKNOWN
	/// mark a failed attempt before the next try.
	/// </summary>
	public RequestStatus Status;
	public RequestType RequestFileType;
	public WWW www;
	public string error;
	/// <summary>
	/// Seconds without any change in progress before an attempt counts as timed out; the total
	/// download time is not limited.
	/// </summary>
	public float mTimeOut = 5;
	public int mRetryCount = 30;


	public void SetTimeOut(float timeout)
	{
		mTimeOut = timeout;
	}


	public void Abort()
	{
		www.Dispose();
	}

	/// <summary>
	/// APIへのリクエストを行います
	/// </summary>
	/// <returns>The request.</returns>
	/// <param name="URL">URL</param>
	/// <param name="retryCount">リクエスト失敗リトライ回数</param>
	/// <param name="postData">POSTデータ</param>
	/// <param name="wwwProgressChanged">進行状況のコールバック</param>
	/// <param name="wwwResponce">受信コールバック</param>
	/// <param name="wwwJsonResponce">JSON受信コールバック</param>
	/// <param name="wwwFailed">失敗コールバック</param>
	public IEnumerator Request<T> (string URL,
		int retryCount,
		object postData,
		WWWProgressChanged wwwProgressChanged,
		WWWResponce wwwResponce,
		WWWJSONResponce<T> wwwJsonResponce,
		WWWFailed wwwFailed) where T : new()
	{
		bool isCache = false;

		Status = RequestStatus.INIT;
		var loadTime = 0.0f;
		var lastProgress = 0.0f;
		
		// Built once and reused by every retry; null when there is no post data, so the request
		// carries no body.
		WWWForm wwwForm = CreateRequestFormData(postData);
		
		// リトライ回数分トライする
		do
		{
			Status = RequestStatus.CONNECTING;
			lastProgress = 0.0f;
			
			Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
			requestHeaders.Add("Cookie", CookieManager.GetCookie());
			
			// Asset bundle URLs wait for Unity's cache to be ready and never send the form data.
			if (URL.Contains (".unity3d"))
			{
				while(!Caching.ready)
				{
					yield return null;
				}
				www = new WWW(URL, null, requestHeaders);
				RequestFileType = RequestType.ASSETBUNDLE;
			}else{
				if (URL.Contains (".jpg") || URL.Contains (".png")) 
				{
					// A cached image is read from its local file URL instead, and isCache keeps
					// the success branch from writing it back to the cache.
					if (ImageCache.URLisCached(URL)) {
						URL = ImageCache.URLToFileUrl(URL);
						isCache = true;
					}
					RequestFileType = RequestType.IMAGE;
				}else{
					RequestFileType = RequestType.GENERAL;
				}
				
				if (wwwForm == null) 
				{
					www = new WWW(URL, null, requestHeaders);
				} else {
					www = new WWW(URL, wwwForm.data, requestHeaders);
				}
			}

			if (ResourceManager.IsLogEnable)
				Debug.Log("URL:" + URL + " LEFT TRY:" + retryCount);
			
			if(wwwProgressChanged != null)
				wwwProgressChanged(0);
			
			// loadTime resets whenever progress moves and grows only while it stalls; with
			// mTimeOut 5, progress stuck at 0.4 for just over five seconds sets TIMEOUT, which
			// also ends this loop.
			while (!www.isDone && www.error == null && Status == RequestStatus.CONNECTING) 
			{
				if(www.progress != lastProgress)
				{
					loadTime = 0.0f;
					lastProgress = www.progress;
					if(wwwProgressChanged != null)
						wwwProgressChanged(lastProgress);
				}else{
					loadTime += Time.deltaTime;
				}
				
				if (loadTime > mTimeOut)
				{
					Status = RequestStatus.TIMEOUT;
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			//www request error
			if(!string.IsNullOrEmpty(www.error) || Status == RequestStatus.TIMEOUT)
			{
				if(wwwProgressChanged != null)
					wwwProgressChanged(lastProgress);
				
				if(!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError(URL + " www request has got error. " + www.error);
					if(www.assetBundle != null)
					{
						wwwResponce(www, www.bytes);
						break;
					}
				}
				
				string errorMessage = string.Empty;
				if (Status == RequestStatus.TIMEOUT)
				{
					errorMessage = "timeout";
					yield return new WaitForSeconds(m_RetryWait);
				}
				else
				{
					// These status codes are not retried: the error goes to wwwFailed and the
					// error field, and Status becomes ERROR_FATAL.
					if(    www.error.Contains("404")
						|| www.error.Contains("403")
						|| www.error.Contains("500"))
					{
						
						if (wwwFailed != null)
							wwwFailed(www.error);
						
						error = www.error;
						Status = RequestStatus.ERROR_FATAL;
						break;
					}

					errorMessage = www.error;
					Status = RequestStatus.ERROR_UNKNOWN;
					yield return new WaitForSeconds(m_RetryWait);
				}

				www.Dispose();
				// リトライ回数0回でアボート
				if(retryCount == 0)
				{
					Status = RequestStatus.ERROR_TIMEOUTLIMIT;
					if(wwwFailed != null)
					{
						error = errorMessage;
						wwwFailed(errorMessage);
					}

					break;
				}
			}else{
				Status = RequestStatus.DONE;
				
				if(wwwProgressChanged != null)
					wwwProgressChanged(1);
				
				//cookieの更新を行う
				if ( www.responseHeaders.ContainsKey("SET-COOKIE") ) {
					if(CookieManager.IsValidCookie(www.responseHeaders["SET-COOKIE"])){
						CookieManager.SetCookie( www.responseHeaders["SET-COOKIE"] );
					}
				}
				//キャッシュの書き込みを行う
				if (RequestFileType == RequestType.IMAGE && !isCache) {
					Debug.Log(www.bytes);
					ImageCache.writeCache(URL, www.bytes, null);
				}
				
				// Only one callback runs: the raw-bytes one if given, otherwise the JSON one.
				if (wwwResponce != null) 
				{
					wwwResponce(www, www.bytes);
				}else if(wwwJsonResponce != null){
					
					string json = System.Text.RegularExpressions.Regex.Unescape(www.text);
					
					// An empty JSON array gives a freshly constructed T instead of a deserialized
					// one.
					if(json == "[]"){
						wwwJsonResponce(www, (new T()));
					}else{
						T data = JSONSerializer.Deserialize<T>(json);
						wwwJsonResponce(www, data);
					}
				}

				break;
			}
		} while (retryCount-- > 0);
	}
	
	/// <summary>
	/// Wwwリクエストのパラメーターを作成
	/// </summary>
	/// <returns>The request form data.</returns>
	/// <param name="postData">Post data.</param>
	public WWWForm CreateRequestFormData(object postData)
	{
		if(postData == null)
			return null;
		
		WWWForm wwwData = new WWWForm();
		
		if(postData is Hashtable)
		{
			foreach(DictionaryEntry item in (Hashtable)postData)
			{
				string value = item.Value.ToString();
				wwwData.AddField(item.Key.ToString(), value);
			}
		} else {
			// Objects other than a Hashtable contribute each public field, named by the field and
			// valued by ToString of its value.
			FieldInfo[] infos = postData.GetType().GetFields();
			foreach (FieldInfo i in infos)
			{
				wwwData.AddField(i.Name, i.GetValue(
					postData).ToString());
			}
		}

		return wwwData;
	}


	/// <summary>
	/// リクエストの情報を破棄します
	/// </summary>
	public void ToDestroy()
	{
		www.Dispose();
		www = null;
	}

	public float getProgerssValue()
	{
		// Returns 0 once the download has finished or failed, so summed progress counts only
		// downloads still in flight.
		if(www != null && !www.isDone && www.error == null)
			return www.progress;
		
		return 0;
	}
}
