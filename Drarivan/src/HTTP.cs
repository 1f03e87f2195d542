using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;
using System.Text.RegularExpressions;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models;

//ゲームの魂のクラスです
public class HTTP : Singleton<HTTP>
{
	public WWWFatalHandler wwwFatalHandler;
	private Dictionary<string, string> m_RoutingRules = new Dictionary<string, string> {
		{ "^BGM", "sound/bgm"    },
		{ "^SE", "sound/se"      },
		{ "^JIN", "sound/jingle" },
		{ "^MDL_", "model"       },
		{ "^TEX_", "texture"     },
		{ ".param", "indispensable"}, //アセットディレクトリ直下に置いていたparamファイルを、ダミーのディレクトリを掘って入れる
		{ "^Item[0-9][0-9][0-9][0-9]", "undispensable" },
		{ "^item[0-9][0-9][0-9][0-9]", "undispensable" }
	};

	public static string RoutingRulesDef = "undispensable";

	public int TryCount = 5;
	public List<HTTPRequest> RequestList = new List<HTTPRequest>();

	protected override void Initialize()
	{
	}

	/// <summary>
	/// 多重AssetBundle読み込みリクエスト
	/// </summary>
	/// <param name="URLList">URL list.</param>
	/// <param name="command">Command.</param>
	/// <param name="wwwRequestIndexChanged">www request index changed.</param>
	/// <param name="wwwMultiRequestProgress">www multi request progress.</param>
	/// <param name="wwwAllRequestCompleted">www all request completed.</param>
	/// <param name="timeOut">Time out.</param>
	private void m_RequestAssetBundles(string URLList,LoadCommand command,
		WWWRequestIndexChanged wwwRequestIndexChanged,
		WWWMultiRequestProgress wwwMultiRequestProgress,
		WWWAllRequestCompleted wwwAllRequestCompleted,float timeOut)
	{
		if (string.IsNullOrEmpty(URLList) || command == null)
			return;
		
		HTTPRequest node = new HTTPRequest();
		Singleton<HTTP>.I.StartCoroutine(node.Request<object>(URLList,Singleton<HTTP>.I.TryCount , null, null, null, null, null));
		Singleton<HTTP>.I.StartCoroutine(CheckMultiRequestStatus(node,command, wwwRequestIndexChanged,wwwMultiRequestProgress,wwwAllRequestCompleted));
	}
	
	//Webリクエスト
	public static void RequestAssetBundles2(string URLList,LoadCommand command,
		WWWRequestIndexChanged wwwRequestIndexChanged,
		WWWMultiRequestProgress wwwMultiRequestProgress,
		WWWAllRequestCompleted wwwAllRequestCompleted,float timeOut)
	{
		Singleton<HTTP>.I.m_RequestAssetBundles(URLList,command,wwwRequestIndexChanged,wwwMultiRequestProgress,wwwAllRequestCompleted,timeOut);
	}


	//進捗を計算するメソッドです
	public float ListSum(ref List<HTTPRequest> list)
	{
		float progress = 0;
		for(int i=0; i<list.Count; i++)
		{
			if(list[i] != null)progress += list[i].getProgerssValue();
		}
		return progress;
	}

	//リクエストが完了したかどうか監視します
	private IEnumerator CheckNodeStatus()
	{
		while (RequestList.Count > 0)
		{
			RequestList.RemoveAll(r => r.Status == RequestStatus.DONE);
			yield return new WaitForEndOfFrame();
		}
	}

	//多重ダウンロードの状態を確認します。
	private IEnumerator CheckMultiRequestStatus(HTTPRequest aNode, LoadCommand command,
		WWWRequestIndexChanged requestChanged,
		WWWMultiRequestProgress progressChanged,
		WWWAllRequestCompleted completed)
	{
		float totalProgress = 0;
		
		List<WWW> succeededWWWs = new List<WWW>();
		
		while (true)
		{
			//エラー
			if(aNode.Status == RequestStatus.ERROR_FATAL
				|| aNode.Status == RequestStatus.ERROR_UNKNOWN
				|| aNode.Status == RequestStatus.ERROR_TIMEOUTLIMIT)
			{
				break;
			}
			
			if(aNode.Status == RequestStatus.DONE)
			{
				//成功を保存してリクエストを解放します
				succeededWWWs.Add(aNode.www);
				if(requestChanged != null)
					requestChanged(succeededWWWs.Count);
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		if(progressChanged != null)
			progressChanged(totalProgress);
		
		if(completed != null)
			completed(succeededWWWs,ErrorCode.NON_ERROR,command);
	}

	/// <summary>
	/// APIリクエストのURLを作成
	/// </summary>
	/// <returns>The framework URL.</returns>
	/// <param name="isSecure">Is secure.</param>
	/// <param name="pageName">Page name.</param>
	public static string CreateNonAjaxURL(bool isSecure, string pageName)
	{
		if(pageName.StartsWith("file:"))
			return pageName;
		
		if (pageName.StartsWith ("http:")) {
			return pageName;
		}
		string scheme = Credentials.Instance.scheme;
		return scheme + "://" + Credentials.Instance.apiHost + pageName;
	}

	/// <summary>
	/// AssetBundleのURLを作成
	/// </summary>
	/// <returns>The asset bundle URL.</returns>
	/// <param name="assetName">アセットの名前</param>
	public static string CreateAssetBundleURL(string assetName, float version, bool isStoreLocal)
	{
		string platform = "";
		#if UNITY_EDITOR
		platform = _GetPlatformExtension();
		#else
		platform = ".android";
		#endif

		string category = RoutingRulesDef;

		//アセット名を振り分けルールと照らし合わせます
		foreach (string key in I.m_RoutingRules.Keys)
		{
			if ((Regex.Match(assetName, key)).Success)
			{
				category = I.m_RoutingRules[key];
				break;
			}
		}

		if (string.IsNullOrEmpty(category)) 
		{
			if(!isStoreLocal)
				return AssetBundleBasePath + "/" + assetName + platform + ".unity3d" + "?v=" + version;
			else
				return AssetBundleBasePath + "/" + ResourceManager.GetStore() + assetName + platform + ".unity3d" + "?v=" + version;
		}

		if(!isStoreLocal)
			return AssetBundleBasePath + "/" + category + "/" + assetName + platform+".unity3d" + "?v="+version;
		else
			return AssetBundleBasePath + "/" + category + "/" + ResourceManager.GetStore() + assetName + platform+".unity3d" + "?v="+version;
	}

	/// <summary>
	/// AssetBundleのストリーミングパスを作成
	/// </summary>
	/// <returns>The asset bundle URL.</returns>
	/// <param name="assetName">アセットの名前</param>
	public static string CreateStreamURL(string assetName, float version, bool isStoreLocal)
	{
		string platform = "";
		#if UNITY_EDITOR
		platform = _GetPlatformExtension();
		#else
		platform = ".android";
		#endif

		string category = RoutingRulesDef;

		//アセット名を振り分けルールと照らし合わせます
		foreach (string key in I.m_RoutingRules.Keys)
		{
			if ((Regex.Match(assetName, key)).Success)
			{
				category = I.m_RoutingRules[key];
				break;
			}
		}

		if(string.IsNullOrEmpty(category)) 
		{
			if(!isStoreLocal) {
				return StreamBasePath + "/" + assetName + platform + ".unity3d";
			} else {
				return StreamBasePath + ResourceManager.GetStore() + assetName + platform + ".unity3d";
			}
		}

		if(!isStoreLocal) {
			return StreamBasePath + "/" + category + "/" + assetName + platform+".unity3d";
		} else {
			return StreamBasePath + "/" + category + "/" + ResourceManager.GetStore() + assetName + platform+".unity3d";
		}
	}

	public static string Unity_Version {
		get {
			return "5.2";
		}
	}

	private static string AssetBundleBasePath
	{
		get 
		{
			return Credentials.Instance.scheme + "://" + Credentials.Instance.assetHost
				+ "/assets/" + Unity_Version;
		}
	}

	private static string StreamBasePath
	{
		get 
		{
			Debug.Log(ResourceManager.GetStreamingDirectory() + Unity_Version);
			return ResourceManager.GetStreamingDirectory() + Unity_Version;
		}
	}

	/// <summary>
	/// AssetImageのURLを作成
	/// </summary>
	/// <returns>The asset image URL.</returns>
	/// <param name="assetName">アセットの名前</param>
	public static string CreateAssetImageURL(string assetName)
	{
		string category = RoutingRulesDef;

		//アセット名を振り分けルールと照らし合わせます
		foreach (string key in I.m_RoutingRules.Keys)
		{
			if ((Regex.Match(assetName, key)).Success)
			{
				category = I.m_RoutingRules[key];
				break;
			}
		}
		
		return Credentials.Instance.scheme + "://" + Credentials.Instance.assetHost +
			"/images/" + category + "/" + assetName + ".png";
	}

	/// <summary>
	/// URLをアセットの名前に変換
	/// </summary>
	/// <returns>The to asset bundle name.</returns>
	/// <param name="assetURL">Asset UR.</param>
	public static string URLToAssetBundleName(string assetURL)
	{
		var platform = _GetPlatformExtension();
		var uri = new System.Uri(assetURL);
		Debug.Log(uri.Segments[uri.Segments.Length-1].Replace(platform + ".unity3d", string.Empty));
		return uri.Segments[uri.Segments.Length-1].Replace(platform + ".unity3d", string.Empty);
	}
	
	/// <summary>
	/// 現在のプラットフォームの拡張子を取得
	/// </summary>
	/// <returns>The platform extension.</returns>
	private static string _GetPlatformExtension()
	{
		return ".android";
	}

	/// <summary>
	/// POSTパラメーター用PassRequestDataを作成
	/// </summary>
	/// <returns>The post parameters.</returns>
	/// <param name="args">Parameters.</param>
	public static System.Collections.Hashtable MakePostParams(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) 
		{
			Debug.LogError("Error: Hash requires an even number of arguments!");
			return null;
		} else {
			for (int i = 0; i < args.Length-1; i += 2)
				hash.Add(args[i], args[i+1]);
		}
		return hash;
	}

	//Hashtableじゃないやつ
	public static Dictionary<string, string> MakePostParams2(params string[] args)
	{
		Dictionary<string, string> hash = new Dictionary<string, string>();
		if (args.Length % 2 != 0) 
		{
			Debug.LogError("Error: Hash requires an even number of arguments!");
			return null;
		} else {
			for (int i = 0; i < args.Length-1; i += 2)
				hash.Add(args[i], args[i+1]);
		}
		
		return hash;
	}
}
