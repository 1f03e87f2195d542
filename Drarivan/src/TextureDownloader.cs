/*
 * Collects asset names with versions from server lists and downloads the bundles that are not yet
 * in the local file cache, tracking progress and per-asset versions. Callers first fill
 * m_DownloadList through one or more of the list requests, then call PrePareDownload to turn each
 * entry into a DownLoadTask, then run _StartDownload as a coroutine. While it runs, Progress,
 * IsDone, HasErrorOccured and the static StartDownloadFinish flag report its state. Each finished
 * download is written to the cache by CreateCacheFile, and its version is saved to a per-key
 * _VER.dat file and held in a static in-memory dictionary. Stored versions can also come from
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using DynamicAtlas;

// Token: 0x02000456 RID: 1110
public class TextureDownloader : Singleton<TextureDownloader>
{
	// Token: 0x06001E0C RID: 7692 RVA: 0x000D7F05 File Offset: 0x000D6105
	protected override void Initialize()
	{
	}

	// Token: 0x06001E0D RID: 7693 RVA: 0x000D7F07 File Offset: 0x000D6107
	public float Progress()
	{
		// Finished entries divided by requested entries, e.g. 3 of 12 gives 0.25. With an empty
		// m_DownloadList this is 0f/0f, which is NaN.
		return (float)this.m_CompleteDownloadList.Count / (float)this.m_DownloadList.Count;
	}

	// Token: 0x06001E0E RID: 7694 RVA: 0x000D7F21 File Offset: 0x000D6121
	public bool IsDone()
	{
		// Compares counts only, so it is true at once when both dictionaries are empty.
		return this.m_CompleteDownloadList.Count == this.m_DownloadList.Count;
	}

	// Token: 0x06001E0F RID: 7695 RVA: 0x000D7F3B File Offset: 0x000D613B
	public bool HasErrorOccured()
	{
		return this.m_HasDownloadErrorOccured;
	}

	// Token: 0x06001E10 RID: 7696 RVA: 0x000D7F44 File Offset: 0x000D6144
	public void PrePareDownload()
	{
		// Each call appends one task per entry, because m_DownLoadTasks is not cleared here.
		foreach (KeyValuePair<string, int> keyValuePair in this.m_DownloadList)
		{
			string key = keyValuePair.Key;
			int version = keyValuePair.Value;
			Action<ResourceHolder> onCompleted = delegate(ResourceHolder _)
			{
			};
			Action<bool> onRefCntZero = delegate(bool _)
			{
			};
			DynamicAtlas.ResourceLoader.PRIORITY priority = DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE;
			bool completeWhenTranscode = true;
			bool needSave = false;
			if (TextureDownloader.HasKey(key))
			{
				// The higher of the listed and the stored version wins, e.g. listed 3 and stored 5
				// gives 5.
				version = Math.Max(version, TextureDownloader.GetVersion(key, 0));
			}
			// needSave becomes true only when neither source gives a positive version.
			if (version <= 0)
			{
				needSave = true;
			}
			LoadCommand command = new LoadCommand(key, onCompleted, onRefCntZero, priority, needSave, completeWhenTranscode, version);
			// The URL is built from the command's own path, version and local-store flag.
			string assetBundlePath = HTTP.CreateAssetBundleURL(command.Path, command.Version, command.isStoreLocal);
			this.m_DownLoadTasks.Add(new TextureDownloader.DownLoadTask(assetBundlePath, command));
		}
	}

	// Token: 0x06001E11 RID: 7697 RVA: 0x000D8040 File Offset: 0x000D6240
	public bool HasAllTextureDownloaded()
	{
		// A task counts as done when a file exists at its cache path; an empty task list gives
		// true.
		foreach (TextureDownloader.DownLoadTask downLoadTask in this.m_DownLoadTasks)
		{
			string path = this.CreateCachePath(downLoadTask.command.Path);
			if (!File.Exists(path))
			{
				return false;
			}
		}
		return true;
	}

	// Token: 0x06001E12 RID: 7698 RVA: 0x00025516 File Offset: 0x00023716
	public IEnumerator _StartDownload()
	{
		// Resets the completion map that Progress and IsDone compare against m_DownloadList.
		this.m_CompleteDownloadList = new Dictionary<string, int>(this.m_DownLoadTasks.Count);
		this.m_HasDownloadErrorOccured = false;
		// Counts requests in flight; the loop stops starting new ones while it is at
		// MAX_DOWNLOAD_LINE (6).
		int donloadCounter = 0;
		int i = 0;
		while (i < this.m_DownLoadTasks.Count)
		{
			if (this.m_HasDownloadErrorOccured)
			{
				break;
			}
			if (donloadCounter >= MAX_DOWNLOAD_LINE)
			{
				// Waits a frame without advancing i, so the same task is retried once a success
				// callback has lowered the counter.
				yield return null;
			}
			else
			{
				donloadCounter++;
				string cachePath = this.CreateCachePath(this.m_DownLoadTasks[i].command.Path);
				if (File.Exists(cachePath))
				{
					this.AddCompleteList(this.m_DownLoadTasks[i].command);
					// A cached file needs no request, so the slot taken just above is released at
					// once.
					donloadCounter--;
				}
				else
				{
					HTTP.RequestAssetBundles2(this.m_DownLoadTasks[i].assetBundlePath, this.m_DownLoadTasks[i].command, delegate(int index)
					{
					}, delegate(float progress)
					{
					}, delegate(List<WWW> wwwList, ErrorCode error_code, LoadCommand command)
					{
						// A callback with a null command is ignored, so nothing marks it complete
						// or frees its slot.
						if (command != null)
						{
							// A bad error code, or an empty or null result list, sets the error
							// flag, which stops the loop above and ends the waits below.
							if (error_code != ErrorCode.NON_ERROR || wwwList == null || wwwList.Count <= 0)
							{
								Debug.LogError("Texture Download error occured. ");
								this.m_HasDownloadErrorOccured = true;
							}
							else
							{
								Action<LoadCommand> onSuccess = delegate(LoadCommand c)
								{
									// A write that finishes after another task has failed records
									// nothing, leaving IsDone false.
									if (!this.m_HasDownloadErrorOccured)
									{
										TextureDownloader.SetVersion(c.Path, c.Version);
										donloadCounter--;
										this.AddCompleteList(c);
									}
								};
								Action<LoadCommand> onFailed = delegate(LoadCommand c)
								{
									this.m_HasDownloadErrorOccured = true;
								};
								// Only the first WWW of the result is written to the cache.
								base.StartCoroutine(this.CreateCacheFile(wwwList[0], command, onSuccess, onFailed));
							}
						}
					}, TIMEOUT_TIME);
					yield return null;
				}
				i++;
				// Yields one extra frame after every 10 tasks, cached or not.
				if (i % 10 == 0)
				{
					yield return null;
				}
			}
		}
		if (!this.m_HasDownloadErrorOccured)
		{
			// Waits for the outstanding callbacks until every entry of m_DownloadList is marked
			// complete or an error is flagged.
			while (!this.IsDone() && !this.m_HasDownloadErrorOccured)
			{
				yield return null;
			}
		}
		else
		{
			// Stops every coroutine running on this component, including pending CreateCacheFile
			// runs.
			base.StopAllCoroutines();
			yield return null;
		}
		// Set on both success and error; callers tell the two apart with HasErrorOccured.
		TextureDownloader.StartDownloadFinish = true;
		yield break;
	}

	// Token: 0x06001E13 RID: 7699 RVA: 0x000D8098 File Offset: 0x000D6298
	private void AddCompleteList(LoadCommand command)
	{
		// A repeated path is logged and skipped, so each path counts once toward Progress and
		// IsDone.
		if (this.m_CompleteDownloadList.ContainsKey(command.Path))
		{
			UnityEngine.Debug.LogWarning("Already added to complete list. " + command.Path);
			return;
		}
		this.m_CompleteDownloadList.Add(command.Path, command.Version);
	}

	// Token: 0x06001E14 RID: 7700 RVA: 0x00025532 File Offset: 0x00023732
	private IEnumerator CreateCacheFile(WWW www, LoadCommand command, Action<LoadCommand> onSuccess, Action<LoadCommand> onFailed)
	{
		bool hasError = false;
		Exception exception = null;
		try
		{
			// Writes only when the URL is not a local file or jar URL, or when the command has
			// preSetFlag set.
			if ((!www.url.StartsWith("jar:file://") && !www.url.StartsWith("file://")) || command.preSetFlag)
			{
				string cacheDirectory = Singleton<ResourceManager>.I.GetCacheDirectory();
				if (!Directory.Exists(cacheDirectory))
				{
					Directory.CreateDirectory(cacheDirectory);
				}
				// The name built from time and two random numbers is used only to find the cache
				// folder below and in the log; nothing is written under it.
				string path = Convert.ToString(Time.time * 1000f) + "_" + UnityEngine.Random.Range(0, 1000) + "_" + UnityEngine.Random.Range(0, 1000);
				string tempPath = this.CreateCachePath(path);
				if (command.Path.IndexOf("/") >= 0)
				{
					// For a path such as "chara/x", this creates the "chara" folder inside the
					// cache directory; only the first path segment is created.
					Directory.CreateDirectory(tempPath.Substring(0, tempPath.LastIndexOf("/") + 1) + command.Path.Substring(0, command.Path.IndexOf("/")));
				}
				string cachePath = this.CreateCachePath(command.Path);
				// With preSetFlag set an existing cache file is kept; otherwise any old file is
				// deleted and replaced with the downloaded bytes.
				if (!command.preSetFlag || !File.Exists(cachePath))
				{
					if (File.Exists(cachePath))
					{
						Debug.Log("BB 3");
						File.Delete(cachePath);
					}
					File.WriteAllBytes(cachePath, www.bytes);
					Debug.Log("A-7 " + tempPath + " " + cachePath);
				}
			}
		}
		catch (Exception ex)
		{
			// Any I/O exception is logged and turned into a call to onFailed instead of being
			// rethrown.
			exception = ex;
			Debug.LogError(string.Concat(new object[]
			{
				"[ResourceManager] failed to write a downloaded asset to file cache. : ",
				www.url,
				" error:",
				exception
			}));
			hasError = true;
		}
		finally
		{
			if (www.assetBundle != null)
			{
				www.assetBundle.Unload(true);
			}
			www.Dispose();
			www = null;
		}
		// At most one of the two callbacks runs, chosen by hasError; either may be null.
		if (onSuccess != null && !hasError)
		{
			onSuccess(command);
		}
		if (onFailed != null && hasError)
		{
			onFailed(command);
		}
		yield break;
	}

	// Token: 0x06001E15 RID: 7701 RVA: 0x000D80D1 File Offset: 0x000D62D1
	public void ClearDownloadList()
	{
		// Drops all entries gathered by the list requests; m_DownLoadTasks is left as it is.
		this.m_DownloadList = new Dictionary<string, int>();
	}

	// Token: 0x06001E16 RID: 7702 RVA: 0x00025558 File Offset: 0x00023758
	public void GetDownLoadTextureList(Action onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<UserAssetListModel2>("/asset/texture", delegate(UserAssetListModel2 userAssetList)
		{
			if (!userAssetList.IsError())
			{
				List<AssetBundleModel> downloadTextureList = userAssetList.downloadTextureList;
				if (downloadTextureList != null)
				{
					for (int i = 0; i < downloadTextureList.Count; i++)
					{
						// Names must be unique across every list merged into m_DownloadList, since
						// Dictionary.Add throws ArgumentException on a repeated key.
						this.m_DownloadList.Add(downloadTextureList[i].name, downloadTextureList[i].version);
					}
					// Saved as JSON under the Unity version prefix so the error path can rebuild
					// the list when offline.
					PlayerPrefs.SetString(HTTP.Unity_Version + "/DownloadAssetList", Drarivan.JSONSerializer.Serialize<List<AssetBundleModel>>(downloadTextureList));
				}
			}
			// Runs even when the response reports an error, with m_DownloadList left unchanged.
			onSuccess();
		}, delegate
		{
			// On a request failure, falls back to the last list saved in PlayerPrefs.
			bool restored = false;
			try
			{
				string savedList = PlayerPrefs.GetString(HTTP.Unity_Version + "/DownloadAssetList");
				List<AssetBundleModel> savedAssets = new List<AssetBundleModel>();
				if (!string.IsNullOrEmpty(savedList))
				{
					savedAssets = Drarivan.JSONSerializer.Deserialize<List<AssetBundleModel>>(savedList);
					for (int i = 0; i < savedAssets.Count; i++)
					{
						this.m_DownloadList.Add(savedAssets[i].name, savedAssets[i].version);
					}
					// An exception while deserializing or adding leaves restored false, but
					// entries added before it stay in m_DownloadList.
					restored = true;
				}
			}
			catch (Exception)
			{
			}
			// onFailed runs when nothing was saved or the saved list could not be read.
			if (restored)
			{
				onSuccess();
			}
			else
			{
				onFailed();
			}
		}, null, false);
	}

	// Token: 0x06001E17 RID: 7703 RVA: 0x000D80E4 File Offset: 0x000D62E4
	public void GetDownLoadAccessoryList(Action onSuccess, Action onFailed)
	{
		// Same flow as the texture list, saved under a separate PlayerPrefs key.
		Singleton<HTTPRequest2>.I.RequestAPI<UserAssetListModel3>("/asset/accessory", delegate(UserAssetListModel3 userAssetList)
		{
			if (!userAssetList.IsError())
			{
				List<AssetBundleModel> downloadAccessoryList = userAssetList.downloadAccessoryList;
				if (downloadAccessoryList != null)
				{
					for (int i = 0; i < downloadAccessoryList.Count; i++)
					{
						this.m_DownloadList.Add(downloadAccessoryList[i].name, downloadAccessoryList[i].version);
					}
					PlayerPrefs.SetString(HTTP.Unity_Version + "/DownloadAssetAccList", Drarivan.JSONSerializer.Serialize<List<AssetBundleModel>>(downloadAccessoryList));
				}
			}
			onSuccess();
		}, delegate
		{
			bool restored = false;
			try
			{
				string savedList = PlayerPrefs.GetString(HTTP.Unity_Version + "/DownloadAssetAccList");
				List<AssetBundleModel> savedAssets = new List<AssetBundleModel>();
				if (!string.IsNullOrEmpty(savedList))
				{
					savedAssets = Drarivan.JSONSerializer.Deserialize<List<AssetBundleModel>>(savedList);
					for (int i = 0; i < savedAssets.Count; i++)
					{
						this.m_DownloadList.Add(savedAssets[i].name, savedAssets[i].version);
					}
					restored = true;
				}
			}
			catch (Exception)
			{
			}
			if (restored)
			{
				onSuccess();
			}
			else
			{
				onFailed();
			}
		}, null, false);
	}

	// Token: 0x06001E18 RID: 7704 RVA: 0x000D8170 File Offset: 0x000D6370
	public void GetIsland2DownloadList(Action onSucceed, Action onFailed)
	{
		// This list is not saved to PlayerPrefs, so a failure has no fallback; both callbacks may
		// be null.
		WebRequest.sInstance.GetIsland2DynamicAssetList(delegate(Island2DynamicAssetModel _model)
		{
			using (List<AssetBundleModel>.Enumerator enumerator = _model.assetList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AssetBundleModel assetBundleModel = enumerator.Current;
					this.m_DownloadList.Add(assetBundleModel.name, assetBundleModel.version);
				}
			}
			if (onSucceed != null)
			{
				onSucceed();
			}
		}, delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
		});
	}

	// Token: 0x06001E19 RID: 7705 RVA: 0x000D8218 File Offset: 0x000D6418
	private string GetCacheDirectory()
	{
		// Example result: CACHE_PATH combined with "assets", then "/" and the Unity version.
		return Path.Combine(ImageCache.CACHE_PATH, "assets") + "/" + HTTP.Unity_Version;
	}

	// Token: 0x06001E1A RID: 7706 RVA: 0x000081FE File Offset: 0x000063FE
	private string CreateCachePath(string name)
	{
		return Path.Combine(this.GetCacheDirectory(), name);
	}

	// Token: 0x06001E1B RID: 7707 RVA: 0x000D8240 File Offset: 0x000D6440
	private static void CacheVersionDictionary(string key, int ver)
	{
		// Keeps the highest version seen per key: with 4 cached, a later 2 leaves 4 in place.
		if (!TextureDownloader.m_VersionDictionary.ContainsKey(key))
		{
			TextureDownloader.m_VersionDictionary.Add(key, ver);
			return;
		}
		if (TextureDownloader.m_VersionDictionary[key] < ver)
		{
			TextureDownloader.m_VersionDictionary[key] = ver;
		}
	}

	// Token: 0x06001E1C RID: 7708 RVA: 0x000D827C File Offset: 0x000D647C
	public static int GetVersion(string key, int def = 0)
	{
		bool prefsFlag = false;
		string versionPath = TextureDownloader.GetVersionPath(key);
		// A missing key caches and returns def.
		if (!TextureDownloader.HasKey(key, ref prefsFlag))
		{
			TextureDownloader.CacheVersionDictionary(key, def);
			return def;
		}
		if (!prefsFlag)
		{
			// Only keys stored in _VER.dat files use the in-memory cache.
			if (TextureDownloader.m_VersionDictionary.ContainsKey(key))
			{
				return TextureDownloader.m_VersionDictionary[key];
			}
			int version = 0;
			string versionText = File.ReadAllText(versionPath);
			// Empty or non-numeric file text falls through to return def without caching.
			if (!string.IsNullOrEmpty(versionText) && int.TryParse(versionText, out version))
			{
				TextureDownloader.CacheVersionDictionary(key, version);
				return version;
			}
		}
		else
		{
			// PlayerPrefs values are returned directly and never cached.
			return PlayerPrefs.GetInt(HTTP.Unity_Version + "/" + key);
		}
		return def;
	}

	// Token: 0x06001E1D RID: 7709 RVA: 0x000D8300 File Offset: 0x000D6500
	public static bool HasKey(string key)
	{
		bool prefsFlag = false;
		return TextureDownloader.HasKey(key, ref prefsFlag);
	}

	// Token: 0x06001E1E RID: 7710 RVA: 0x000D8318 File Offset: 0x000D6518
	public static bool HasKey(string key, ref bool prefsFlag)
	{
		// The _VER.dat file is checked first, so prefsFlag is true only when that file is missing
		// and PlayerPrefs holds the key.
		prefsFlag = false;
		string versionPath = TextureDownloader.GetVersionPath(key);
		if (File.Exists(versionPath))
		{
			return true;
		}
		if (PlayerPrefs.HasKey(HTTP.Unity_Version + "/" + key))
		{
			prefsFlag = true;
			return true;
		}
		return false;
	}

	// Token: 0x06001E1F RID: 7711 RVA: 0x000D8360 File Offset: 0x000D6560
	public static void SetVersion(string key, int version)
	{
		string versionPath = TextureDownloader.GetVersionPath(key);
		// The version folder and any subfolder of a key containing "/" are created before
		// writing.
		if (!Directory.Exists(TextureDownloader.localFolder))
		{
			Directory.CreateDirectory(TextureDownloader.localFolder);
		}
		Directory.CreateDirectory(Path.GetDirectoryName(versionPath));
		if (File.Exists(versionPath))
		{
			File.WriteAllText(versionPath, version.ToString());
		}
		else
		{
			File.WriteAllText(versionPath, version.ToString());
		}
		// Because the cache keeps the maximum, saving a lower version updates the file but not a
		// cached higher value.
		TextureDownloader.CacheVersionDictionary(key, version);
	}

	// Token: 0x06001E20 RID: 7712 RVA: 0x000D83BC File Offset: 0x000D65BC
	public static string GetVersionPath(string key)
	{
		// Example: key "tex/a" maps to persistentDataPath + "/" + Unity version +
		// "/tex/a_VER.dat".
		return new StringBuilder(Application.persistentDataPath).Append(TextureDownloader.localPath).Append("/").Append(key).Append("_VER.dat").ToString();
	}

	// Token: 0x04001D70 RID: 7536
	public bool m_HasDownloadErrorOccured;

	// Token: 0x04001D71 RID: 7537
	private const float TIMEOUT_TIME = 10f;

	// Token: 0x04001D72 RID: 7538
	private const int MAX_DOWNLOAD_LINE = 6;

	// Token: 0x04001D73 RID: 7539
	private const string DOWNLOAD_ASSET_LIST_PREFSNAME = "DownloadAssetList";

	// Token: 0x04001D74 RID: 7540
	private const string DOWNLOAD_ASSET_ACC_LIST_PREFSNAME = "DownloadAssetAccList";

	// Token: 0x04001D75 RID: 7541
	public static bool StartDownloadFinish = false;

	// Token: 0x04001D76 RID: 7542
	private List<TextureDownloader.DownLoadTask> m_DownLoadTasks = new List<TextureDownloader.DownLoadTask>();

	// Token: 0x04001D77 RID: 7543
	private Dictionary<string, ReferenceCountingAsset> cached_resource = new Dictionary<string, ReferenceCountingAsset>();

	// Token: 0x04001D78 RID: 7544
	public Dictionary<string, int> m_DownloadList = new Dictionary<string, int>();

	// Token: 0x04001D79 RID: 7545
	public Dictionary<string, int> m_CompleteDownloadList = new Dictionary<string, int>();

	// Token: 0x04001D7A RID: 7546
	private static Dictionary<string, int> m_VersionDictionary = new Dictionary<string, int>();

	// Token: 0x04001D7B RID: 7547
	private static string localFolder = Application.persistentDataPath + "/" + HTTP.Unity_Version;

	// Token: 0x04001D7C RID: 7548
	private static string localPath = "/" + HTTP.Unity_Version;

	// Token: 0x02000457 RID: 1111
	public class DownLoadTask
	{
		// Token: 0x06001E23 RID: 7715 RVA: 0x0002559A File Offset: 0x0002379A
		public DownLoadTask(string assetBundlePath, LoadCommand command)
		{
			// A new task always starts with hasStarted false.
			this.assetBundlePath = assetBundlePath;
			this.command = command;
			this.hasStarted = false;
		}

		// Token: 0x04001D7D RID: 7549
		public string assetBundlePath = string.Empty;

		// Token: 0x04001D7E RID: 7550
		public LoadCommand command;

		// Token: 0x04001D7F RID: 7551
		public bool hasStarted;
	}

	// Token: 0x02000459 RID: 1113
	private struct kvp
	{
		// Token: 0x04001D82 RID: 7554
		public string name;

		// Token: 0x04001D83 RID: 7555
		public int version;
	}
}
