/*
 * Loads asset bundles by path, keeps them in a reference-counted memory cache, and mirrors
 * downloaded bundles to a disk cache whose versions are tracked through TextureDownloader. Callers
 * put LoadCommands into download_queue through Load, RequestLoad or CheckAndDownloadAssetBundle.
 * The LoadUpdate coroutine, started in Initialize, steps the asset-list state machine and calls
 * DownloadRequest. DownloadRequest resolves each chosen command to the memory cache, a disk file,
 * a streaming-assets preset or a server URL, and starts HTTP requests whose results go to
 * LoadAssetBundle. Update drops finished requests, unloads assets with zero references and saves
 * PlayerPrefs after a delay.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using DynamicAtlas;


public class ResourceManager : Singleton<ResourceManager> {

	#region 定义

	/// <summary>
	/// Per-command time budget in seconds. CheckLoadStatus multiplies it by the command count (4
	/// commands give 120 seconds), and it is also passed to HTTP as the request timeout.
	/// </summary>
	private const float TIMEOUT_TIME = 30F;
	public static readonly bool IsLogEnable = false;

	//	版本Saveタイマー
	private float	saveWaitTime = 0.0f;
	/// <summary>
	/// Set true by LoadAssetBundle when writing the disk cache throws; only the DiskError setter
	/// clears it.
	/// </summary>
	private bool	disk_error_flag = false;

	public bool	DiskError {
		get {
			return disk_error_flag;
		}
		set {
			disk_error_flag = value;
		}
	}

	/// <summary>
	/// Built on first use by GetCacheDirectory and reused afterwards; null means it has not been
	/// computed yet.
	/// </summary>
	private string m_CacheDirectory;

	/// <summary>
	/// Fraction from 0 to 1 of finished commands for the latest CheckAndDownloadAssetBundle call;
	/// each call resets it to 0.
	/// </summary>
	public float DownloadAssetBundlePer = 0.0f;

	/// <summary>
	/// Pause after each LoadUpdate cycle, number of DownloadRequest passes per cycle, and the cap
	/// on commands taken from the queue per pass.
	/// </summary>
	private static float MAX_DOWNLOAD_WAIT_SECONDS = 0.2f;
	private int MAX_DOWNLOAD_LOOP_COUNT = 1;
	private static int MAX_DOWNLOAD_NUM_AT_ONEFRAME = 5;

	/// <summary>
	/// Memory cache keyed by command path. LoadAssetBundle adds entries, and Update unloads and
	/// removes them once their reference count reaches zero.
	/// </summary>
	private Dictionary<string,ReferenceCountingAsset> cached_resource = new Dictionary<string,ReferenceCountingAsset>();
	/// <summary>
	/// Commands waiting to be dispatched, keyed by path. Dictionary.Add throws on a path that is
	/// already queued, so RequestLoad merges into the existing entry instead.
	/// </summary>
	private Dictionary<string,LoadCommand> download_queue = new Dictionary<string, LoadCommand>();

	/// <summary>
	/// Holds the list from the most recent asset-list API response; each list request sets it to
	/// null before asking.
	/// </summary>
	private List<AssetBundleModel>	m_DownloadAssetList = new List<AssetBundleModel>();
	private List<AssetBundleModel>	m_DownloadIndispensableAssetList = new List<AssetBundleModel>();
	/// <summary>
	/// RequestLoad looks paths up here, and a hit overrides the version the caller passed.
	/// </summary>
	private Dictionary<string, AssetBundleModel>	m_DownloadUndispensableAssetList = new Dictionary<string, AssetBundleModel>();

	private List<AssetBundleModel> DownloadAssetList
	{
		get { return m_DownloadAssetList; }
		set { m_DownloadAssetList = value; }
	}

	public List<AssetBundleModel> DownloadIndispensableAssetist
	{
		get { return m_DownloadIndispensableAssetList; }
		set { m_DownloadIndispensableAssetList = value; }
	}

	public Dictionary<string, AssetBundleModel> DownloadUndispensableAssetist
	{
		get { return m_DownloadUndispensableAssetList; }
		set { m_DownloadUndispensableAssetList = value; }
	}

	/// <summary>
	/// One request in urlList. Its urlList field holds the single URL to fetch; start marks that
	/// the HTTP request was issued; download marks a server download rather than a cache or preset
	/// file.
	/// </summary>
	[Serializable]
	public class downLoadTask
	{
		public string urlList = string.Empty;
		public LoadCommand command;
		public bool start = false;
		public bool download = false;
	};

	public	List<downLoadTask>	urlList = new List<downLoadTask>();
	/// <summary>
	/// Mirrors the URLs in urlList so DownloadRequest can skip a URL already being fetched;
	/// CheckLoadStatus() removes entries from both collections together.
	/// </summary>
	public	HashSet<string>		urlHaseSet = new HashSet<string>();

	/// <summary>
	/// States for ExecAssetBundleDownload. Each asset list has an EXEC state that starts its
	/// coroutine and a WAIT state that polls its flags; states without a case fall to default and
	/// do nothing.
	/// </summary>
	public enum ASSET_STATE
	{
		READY,

		ASSET_LIST_DECOPARTS_EXEC,
		ASSET_LIST_DECOPARTS_WAIT,

		ASSET_LIST_ACCESSORY_EXEC,
		ASSET_LIST_ACCESSORY_WAIT,

		ASSET_LIST_ISLAND2_EXEC,
		ASSET_LIST_ISLAND2_WAIT,

		SOUND_EXEC,
		SOUND_WAIT,

		UNDISPENSABLE_EXEC,
		UNDISPENSABLE_WAIT,

		MIX_EXEC,
		MIX_WAIT,

		FINISH,

		NUM
	};

	/// <summary>
	/// Seconds between a version change and PlayerPrefs.Save in Update, so several version writes
	/// close together lead to one save.
	/// </summary>
	private readonly float VERSION_SAVE_TIME = 5.0f;

	#endregion


	#region 初期化

	public static string GetStore() {
		return GOOGLE_PLAY;
	}

	public readonly static string GOOGLE_PLAY = "google/";
	public readonly static string APP_STORE = "appstore/";
	public readonly static string AMAZON = "amazon/";
	public readonly static string AU = "au/";
	public readonly static string MAC = "mac/";
	public readonly static string WINDOWS = "win/";

	/// <summary>
	/// Keeps the object across scene loads and starts the endless LoadUpdate loop; queued commands
	/// are dispatched only by that loop.
	/// </summary>
	protected override void Initialize () {

		DontDestroyOnLoad (gameObject);

		// 毎フレームチェック.
		StartCoroutine(LoadUpdate());

		return;
	}

	#endregion


	#region リソース参照.

	//・キャッシュ
	//・Assets/Resources
	//の順番で検索し、リソースの参照を取得する
	public bool CheckResource(string path)
	{
		//キャッシュ
		if (!	cached_resource.ContainsKey(path)) {
			// Only the memory cache is consulted, so a path that exists only under Resources gives
			// false.
			return false;
		}

		return true;
	}

	/// <summary>
	/// A cached asset is wrapped in a new ResourceHolder. Otherwise Resources.Load is tried, and
	/// its result is wrapped in a fresh ReferenceCountingAsset that is not added to
	/// cached_resource, so Update's pruning never sees it. Returns null when neither source has the
	/// path.
	/// </summary>
	public ResourceHolder GetResource(string path)
	{
		//キャッシュ
		if (!cached_resource.ContainsKey(path)) {

            // ロード.
            var res  = UnityEngine.Resources.Load(path);
            if (res != null)
            {
                // 参照カウント型のリソース型に変換.
                var cast_res = new ReferenceCountingAsset();
                cast_res.SetResource(res);
                
                // リソースホルダー.
                return  new ResourceHolder(cast_res);
            }
			return  null;
		}

		return new ResourceHolder (cached_resource[path]);
	}

    public bool CheckFileExists(string path)
    {
        // Checks only that the disk file exists; the version is ignored.
        return System.IO.File.Exists(this.CreateCachePath(path));
    }

    public bool CheckFileExists(string path, int version)
    {
        // True only when the file exists and its stored version is not older. Stored 3 with
        // version 5 gives false.
        return (System.IO.File.Exists(this.CreateCachePath(path)) && (!this.IsNewVersion(path, version)));
    }

    public bool CheckMemoryCacheExists(string path)
    {
        return this.cached_resource.ContainsKey(path);
    }

    public bool IsNewVersion(string path, int version)
    {
        // A path with no stored version never counts as new here. Stored 2 with version 3 gives
        // true; the trailing "|| false" changes nothing.
        return ((TextureDownloader.HasKey(path) && (TextureDownloader.GetVersion(path, 0) < version)) || false);
    }

    #endregion


    #region 非同期ロード.

    /// <summary>
    /// Queues every command and then starts a coroutine that polls them. A path that is already
    /// queued, or repeated within commands, makes Add throw. The returned coroutine can be yielded
    /// on.
    /// </summary>
    public YieldInstruction Load(List<LoadCommand> commands , System.Action<Dictionary<string, ResourceHolder>> oncomplete , System.Action<int> load_progress = null , System.Action<float> file_progress = null )
	{
		foreach(var command in commands) {
			download_queue.Add(command.Path , command);
		}

		return	StartCoroutine(CheckLoadStatus( commands , oncomplete , load_progress , file_progress ));
	}

	/// <summary>
	/// Queues a single command without a completion poll; the command's own callbacks report the
	/// result.
	/// </summary>
	public void Load(LoadCommand command) {
		download_queue.Add( command.Path , command );

	}

	/// <summary>
	/// Each frame counts COMPLETE commands and reports the count to load_progress. When all are
	/// complete it builds a path-to-ResourceHolder map, keeping the first holder for a duplicate
	/// path. The timer grows by deltaTime, and after the budget runs out oncomplete receives null.
	/// </summary>
	private IEnumerator CheckLoadStatus(List<LoadCommand> commands , System.Action<Dictionary<string, ResourceHolder>> oncomplete , System.Action<int> load_progress = null , System.Action<float> file_progress = null)
	{
		float time_out_time = TIMEOUT_TIME * commands.Count;
		float timer = 0.0f;

		while(timer <= time_out_time) {
			int commandCount	= commands.Count;
			int complete_num	= 0;
			for(int i = 0; i < commandCount; i++) {
				if( commands[i].Status == LoadCommand.LoadStatus.COMPLETE ) {
					complete_num++;
				}
			}

			if(load_progress != null) {
				load_progress(complete_num);
			}

			if(file_progress != null) {
			}

			if( complete_num == commands.Count ) {
				Dictionary<string , ResourceHolder> holder = new Dictionary<string, ResourceHolder>();
				for(int i = 0; i < commandCount; i++)
				{
					var	command	= commands[i];
					var	path = command.Path;

					if (!holder.ContainsKey(path)) {
						holder.Add(path , command.ResourceHolder);
					}
				}
				if(oncomplete != null) {
					oncomplete(holder);
				}

				yield break;
			}

			timer += Time.deltaTime;
			yield return null;
		}

		Debug.LogError("time out");

		oncomplete(null);

		yield break;

	}

	/// <summary>
	/// Waits without any timeout until the command is COMPLETE, then passes its path to oncomplete.
	/// </summary>
	private IEnumerator CheckLoadStatus(LoadCommand command , System.Action<string> oncomplete)
	{
		while( true ) {
			if( command.Status == LoadCommand.LoadStatus.COMPLETE ) {
				if(oncomplete != null){
					oncomplete(command.Path);
				}
				yield break;
			}
			yield return null;
		}

	}

	/// <summary>
	/// Removes only commands still waiting in download_queue. Once DownloadRequest has moved a
	/// command into urlList, it is no longer found here.
	/// </summary>
	public bool CancelLoad(string path) {
		if( download_queue.ContainsKey(path) == false ) {
			return false;
		}
		download_queue.Remove(path);
		return true;
	}


	#endregion


	#region 毎フレームのロード処理.

	public static readonly string HIGH_LOAD	= "/asset/high/";
	public static readonly string MIDDLE_LOAD = "/asset/middle/";
	public static readonly string LOW_LOAD = "/asset/low/";

	/// <summary>
	/// Chooses the command with the lowest numeric priority among those whose token differs from
	/// token; on a tie the first one met in dictionary order wins. Stamping the winner with token
	/// keeps later calls with the same token from picking it again. With release true the winner is
	/// also removed from the queue.
	/// </summary>
	LoadCommand GetHighPriorityCommand(bool release , int token) {
		LoadCommand	command	= null;
		string key			= string.Empty;

		if( 0 >= download_queue.Count ){ return	null; }

		var	filtered	= download_queue.Where(c => c.Value.token != token);

		if (!filtered.Any()) { return null; }
		int	filtered_priority	= int.MaxValue;

		foreach(var i in filtered) {
			if( (int)(i.Value.priority) < filtered_priority ) {
				filtered_priority	= (int)(i.Value.priority);
				key	= i.Key;
			}
		}

		if( string.IsNullOrEmpty(key) == false) {
			command	= download_queue[key];
			if(command != null) {
				command.token	= token;
			}
		}

		if( release ) {
			download_queue.Remove(key);
		}

		return	command;
	}

	/// <summary>
	/// One dispatch pass. It takes up to MAX_DOWNLOAD_NUM_AT_ONEFRAME commands, serves memory-cache
	/// hits at once, and turns the rest into downLoadTasks pointing to a disk file, a preset
	/// streaming file or the server. Then it issues HTTP requests for tasks not yet started.
	/// </summary>
	private void DownloadRequest() {

		int request_download_num = urlList.FindAll(u => u.download).Count();
		// The frame count is the token, so a command left in the queue is not chosen twice in the
		// same pass.
		int request_frame_count = Time.frameCount;
		// Paths dispatched this pass. They stay queued during the loop and are removed afterwards,
		// while deferred or duplicate-URL commands remain for a later pass.
		var changed_table	= new List<string>();
		for(int now_atonce = 0; now_atonce < MAX_DOWNLOAD_NUM_AT_ONEFRAME; now_atonce ++) {

			var	downloading_command	= GetHighPriorityCommand(false , request_frame_count);

			if(downloading_command == null) { break; }

			var ch	= GetReferenceCountingAsset(downloading_command.Path);

			// Memory-cache hit: the command completes with the cached asset. If the cached version
			// is older than requested, only the disk file is deleted, and the in-memory asset is
			// still returned.
			if( ch != null){
				if( ch.Version < downloading_command.Version ) {
					string filePath	= CreateCachePath(downloading_command.Path);
					if( System.IO.File.Exists(filePath) ) {
						System.IO.File.Delete(filePath);
					}
				}

				downloading_command.ResourceHolder = new ResourceHolder(ch);
				downloading_command.Complete( false );
				changed_table.Add(downloading_command.Path);
				downloading_command = null;
				continue;
			}

			string downloading_url	= downloading_command.Path;

			string file_path		= CreateCachePath(downloading_command.Path);

			// Handles a stale or unversioned disk file. With no stored version and command version
			// 0 or less, the file is kept and that version recorded; otherwise the file is deleted
			// so it is fetched again.
			if( IsNewVersion (downloading_command.Path , downloading_command.Version) || !TextureDownloader.HasKey(downloading_command.Path)) {
				// ファイルがある(=古いバージョン)
				if( System.IO.File.Exists(file_path) ) {
					if( !TextureDownloader.HasKey(downloading_command.Path ) ) {
						// バージョン情報がない場合はロードしなおす
						if(downloading_command.Version <= 0) {//バージョンを打たれていない
							TextureDownloader.SetVersion(downloading_command.Path , downloading_command.Version);
						} else {
							System.IO.File.Delete(file_path);
						}

					} else {
						System.IO.File.Delete(file_path);
					}
				}
			}

			var	download_url	= new downLoadTask();

			// ファイルがある(=最新バージョン)
			if( System.IO.File.Exists(file_path) ) {
				downloading_url = "file://" + CreateCachePath(downloading_url);

				if( IsLogEnable ) {
					Debug.Log("[ResourceManager] Cache Same Version : " + downloading_url);
				}
			} else {
				//	streaming_pathにあるか
				var	stream_file_path = HTTP.CreateStreamURL(downloading_url , downloading_command.Version , downloading_command.isStoreLocal);
				// A streaming-assets copy is used only when the command has preSetFlag.
				if( Native.FileExists(stream_file_path) &&
					downloading_command.preSetFlag
				) {
					downloading_url = stream_file_path;
					Debug.Log ("[ResourceManager] Preset Loading : " + stream_file_path);
				} else
					if(request_download_num < 4) {
					downloading_url	= HTTP.CreateAssetBundleURL(downloading_command.Path , downloading_command.Version , downloading_command.isStoreLocal);

					if( IsLogEnable ) {
						Debug.Log ("[ResourceManager] New Version Server Downloading : " + downloading_url + " preStreamingPath " + stream_file_path);
					}
					download_url.download = true;
				} else {
					int pri = (int)downloading_command.priority - 1;
					downloading_command.priority = (DynamicAtlas.ResourceLoader.PRIORITY)Mathf.Min(pri , (int)DynamicAtlas.ResourceLoader.PRIORITY.LOW);
					continue;

				}}

			// The URL is already in flight. The command stays queued with its status unchanged and
			// is retried on a later pass.
			if(urlHaseSet.Contains(downloading_url)) {
				continue;
			}

			changed_table.Add(downloading_command.Path);
			if(download_url.download) {
				request_download_num++;
			}
			downloading_command.Status	= LoadCommand.LoadStatus.DOWNLOADING;

			if( IsLogEnable ) {
				Debug.Log ("[ResourceManager] Start DownLoad from server : " + downloading_url + " downloading_command.Version " + downloading_command.Version);
			}

			download_url.urlList = downloading_url;
			download_url.command = downloading_command;

			urlList.Add(download_url);
			urlHaseSet.Add(downloading_url);

		}

		foreach(var i in changed_table){
			download_queue.Remove(i);
		}

		// Starts each unstarted task. On an error code or an empty response the command completes
		// as failed; otherwise the first WWW goes to LoadAssetBundle.
		for (int i = 0; i < urlList.Count; i++) {
			if (!urlList[i].start) {
				urlList[i].start = true;
				string stringFilePath = urlList[i].urlList;
				LoadCommand command = urlList[i].command;
				HTTP.RequestAssetBundles2(stringFilePath, command
					, (int index) => {
					}
					, (float progress) => {
					}
					, (List<WWW> wwwList, ErrorCode error_code, LoadCommand inner_command) => {
						if(inner_command != null) {
							if (error_code != ErrorCode.NON_ERROR || wwwList == null || wwwList.Count <= 0) {
								inner_command.errorMessage = error_code.ToString();
								inner_command.Complete(true);
								// Status is set here so CheckLoadStatus() can drop the task and
								// free its URL.
								inner_command.Status = LoadCommand.LoadStatus.COMPLETE;
								inner_command = null;
								return;
							}
						}
						StartCoroutine(LoadAssetBundle(wwwList[0], inner_command));
					}, TIMEOUT_TIME);
			}
		}
		return;
	}

	/// <summary>
	/// Runs every third frame. It removes started tasks whose command is COMPLETE and frees their
	/// URLs; n1-- accounts for the shift caused by each removal.
	/// </summary>
	private void CheckLoadStatus() {
		if ((Time.frameCount % 3) != 0) return;
		for (int n1 = 0; n1 < urlList.Count; n1++) {
			if (urlList [n1].start) {
				if (urlList [n1].command.Status == LoadCommand.LoadStatus.COMPLETE) {
					string filePath = urlList [n1].urlList;
					if (urlList.Remove (urlList [n1])) {
						urlHaseSet.Remove (filePath);
						n1--;
					}
				}
			}
		}
		return;
	}

	/// <summary>
	/// One cycle is: a frame, one state-machine step, a frame, then DownloadRequest
	/// MAX_DOWNLOAD_LOOP_COUNT times with a frame after each, then a 0.2 second wait. The state
	/// machine therefore moves at most one state per cycle.
	/// </summary>
	private IEnumerator	LoadUpdate() {
		while(true) {
			yield return null;
			ExecAssetBundleDownload();

			yield return null;
			for(int t = 0 ; t < MAX_DOWNLOAD_LOOP_COUNT ; ++t) {
				DownloadRequest();
				yield return null;
			}

			yield return new WaitForSeconds( MAX_DOWNLOAD_WAIT_SECONDS );
		}
	}

	void Update () {
		CheckLoadStatus();

		// Iterates over a copy because removing from the dictionary while enumerating it would
		// throw.
		var	list = cached_resource.ToList();
		for( int i = 0 ; i < list.Count ; ++i ) {
			KeyValuePair<string, ReferenceCountingAsset> kvp = list[i];

			if (kvp.Value.IsZeroRefCount()) {
				cached_resource[kvp.Key].Unload();
				cached_resource.Remove(kvp.Key);
			}
		}


		// Counts down the delay set in LoadAssetBundle and saves once when it runs out.
		if( saveWaitTime > 0.0f ) {
			saveWaitTime -= Time.deltaTime;
			if( saveWaitTime <= 0.0f ) {
				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// Builds a ReferenceCountingAsset from the response. With a cipher key, the bundle carries an
	/// AES-encrypted payload and a text asset holding the original length. The payload is
	/// decrypted, cut to that length and loaded as a bundle from memory. The asset is then cached,
	/// written to disk and version-recorded, and the command completes.
	/// </summary>
	private IEnumerator LoadAssetBundle(WWW www, LoadCommand command)
	{
		ReferenceCountingAsset	repl	= new ReferenceCountingAsset();

		repl.Version = command.Version;

		if (string.IsNullOrEmpty(command.CipherKey)) {
			repl.SetResource(www.assetBundle);
		} else {
			var	textAssetPath			= command.GetSafeTextFilePath();
			var	textAssetBytesLength	= command.GetBytesLengthAssetName();
			var	textAsset				= textAssetPath      == null ? null : www.assetBundle.LoadAsset(textAssetPath)      as TextAsset;
			var	textAssetBytesLen		= textAssetBytesLength == null ? null : www.assetBundle.LoadAsset(textAssetBytesLength) as TextAsset;

			// Unload(false) frees the outer bundle but keeps the TextAssets already loaded from
			// it.
			www.assetBundle.Unload(false);

			byte[]	original_bytes	= AES.Decrypt(textAsset.bytes, command.CipherKey);
			int		original_length	= int.Parse(textAssetBytesLen.text);

			var	decrypted_bytes	= new byte[original_length];
			// Copies exactly original_length bytes; Array.Copy throws if the decrypted array is
			// shorter.
			Array.Copy(original_bytes , decrypted_bytes, original_length);

			var	request	= AssetBundle.CreateFromMemory(decrypted_bytes);

			// CreateFromMemory loads asynchronously, so this waits for the bundle before using it.
			yield return request;

			repl.SetResource(request.assetBundle);
		}
    
		if( this.cached_resource.ContainsKey(command.Path) ) {
        	Debug.LogError("command.Path "  + command.Path);
		}
		// If another download already cached this path, the new asset still completes the command
		// but is neither cached nor written to disk.
		if(!this.cached_resource.ContainsKey(command.Path)) {
			this.cached_resource.Add(command.Path, repl);
		}
		else {
			command.ResourceHolder = new ResourceHolder(repl);
			command.Complete( false );
			command = null;
			yield break;
		}
		try {
			if(www.url.StartsWith("jar:file://") || www.url.StartsWith("file://") && !command.preSetFlag)
			{
				// だめだ
			}
			else
			{
			String	directory_path = GetCacheDirectory();

			if( !System.IO.Directory.Exists(directory_path) ) {
				System.IO.Directory.CreateDirectory(directory_path);
			}

			// Name built from time and two random numbers; it is used only to find the cache
			// folder for the directory created below.
			string	unique_file_name	= Convert.ToString(Time.time*1000f)+"_"+UnityEngine.Random.Range(0,1000)+"_"+UnityEngine.Random.Range(0,1000);
			string	temp_file_path		= CreateCachePath(unique_file_name);
			// Creates the folder for the path's first segment: "ui/icon" gives <cache>/ui. Only
			// that first level is created here.
			if( command.Path.IndexOf("/") >= 0 ) {
				var dir_temp		= command.Path.Substring(0,command.Path.IndexOf("/"));
				System.IO.Directory.CreateDirectory(temp_file_path.Substring(0, temp_file_path.LastIndexOf("/") + 1)	+ dir_temp );
			}

			string	file_path	= CreateCachePath(command.Path);
			bool	needsCopy	= true;
			// A preset bundle whose cache file already exists is not copied again.
			if(command.preSetFlag && System.IO.File.Exists(file_path) )
			{
				needsCopy = false;	// キャッシュへのコピーを行わない
			}
			if(needsCopy)
			{
				if (IsLogEnable) {
					Debug.Log ("A-5 " + file_path + " " + temp_file_path);
				}
		 		if( System.IO.File.Exists(file_path) )
	 			{
	 				System.IO.File.Delete(file_path);
	 			}
				System.IO.File.WriteAllBytes(file_path, www.bytes);
				Debug.Log ("A-7 " + temp_file_path + " " + file_path);
			}
			if( IsLogEnable ) {
				Debug.Log ("A-9 " + command.Version);
			}
			// Records the new version. The save timer is set only if it is not already counting,
			// so the first change in a window fixes the save time.
			if( !TextureDownloader.HasKey(command.Path) || TextureDownloader.GetVersion(command.Path,0) != command.Version )
			{
				TextureDownloader.SetVersion(command.Path , command.Version);

				// PlayerPrefsの保存.
				if(saveWaitTime <= 0.0f) {
					saveWaitTime = VERSION_SAVE_TIME;
				}
			}
			}
		}
		catch(Exception e)
		{
			// A disk failure only raises DiskError; the finally block still completes the command
			// with the loaded asset.
			Debug.LogError("[ResourceManager] failed to write a downloaded asset to file cache. : " + www.url + " error:" + e);
			DiskError = true;
		}
		finally {
			// Runs for both success and failure, so the command always completes and its callbacks
			// fire.
			www.Dispose();
			command.ResourceHolder = new ResourceHolder(repl);

			command.Complete( false );
			command = null;

		}
		yield break;
	}


	public ReferenceCountingAsset GetReferenceCountingAsset(string path) {
		if (!cached_resource.ContainsKey (path)) {
			return null;
		}

		return	cached_resource[path];
	}

	#endregion


	#region 共通処理.

	public string GetCacheDirectory()
	{
		if(m_CacheDirectory == null)
		{
			// The cache root is ImageCache.CACHE_PATH, then "/assets/", then HTTP.Unity_Version.
			m_CacheDirectory
				= new StringBuilder()
					.Append(ImageCache.CACHE_PATH)
						.Append("/")
							.Append("assets")
								.Append("/")
									.Append(HTTP.Unity_Version)
						.ToString();
		}

		return	m_CacheDirectory;
	}

	public string CreateStreamingPath(string name){
		return	System.IO.Path.Combine(GetStreamingDirectory() , name);
	}

	static public string GetStreamingDirectory() {
		return Application.streamingAssetsPath + "/";
	}

	private string CreateCachePath(string name)
	{
		return	System.IO.Path.Combine(GetCacheDirectory(), name);
	}


	#endregion


	#region AssetBundleDownload

	/// <summary>
	/// With showProgressDialog, only models missing from both the versioned disk cache and memory
	/// become commands; otherwise every model does. A null or empty list, or nothing left to load,
	/// calls complete at once with an empty map.
	/// </summary>
	public void CheckAndDownloadAssetBundle(DynamicAtlas.ResourceLoader.PRIORITY priority, List<AssetBundleModel> list, System.Action<Dictionary<string, ResourceHolder>> complete, bool showProgressDialog,bool isOSDir = false)
	{
		this.DownloadAssetBundlePer = 0f;
		if ((list != null) && (list.Count > 0))
		{
			List<LoadCommand> load_commands = new List<LoadCommand>();
			foreach (AssetBundleModel model in list)
			{
				if (showProgressDialog)
				{
					if (!this.CheckFileExists(model.name, model.version) && !this.CheckMemoryCacheExists(model.name))
					{
						LoadCommand item = new LoadCommand(model.name, null, priority, model.version);
						item.isStoreLocal = isOSDir;
						load_commands.Add(item);
					}
				}
				else
				{
					LoadCommand command2 = new LoadCommand(model.name, null, priority, model.version);
					command2.isStoreLocal = isOSDir;
					load_commands.Add(command2);
				}
			}
			if (load_commands.Count == 0)
			{
				if (complete != null)
				{
					complete(new Dictionary<string, ResourceHolder>());
				}
			}
			else
			{
				this.Load(load_commands, delegate (Dictionary<string, ResourceHolder> resources) {
					if (complete != null)
					{
						complete(resources);
					}
				}, delegate (int load_progress) {
					if ((load_progress == 0) || (load_commands.Count == 0))
					{
						this.DownloadAssetBundlePer = 0f;
					}
					else
					{
						// Example: 3 of 4 commands complete gives 0.75.
						this.DownloadAssetBundlePer = ((float)load_progress) / ((float)load_commands.Count);
					}
				}, null);
			}
		}
		else if (complete != null)
		{
			complete(new Dictionary<string, ResourceHolder>());
		}
	}

	/// <summary>
	/// Works out the version and queues a command. An entry in DownloadUndispensableAssetist
	/// overrides version. An already-queued path takes the lower of its two priority values and
	/// gains these callbacks instead of a new command. Both branches below build the same command,
	/// and the method always returns true.
	/// </summary>
	public bool RequestLoad(string path, System.Action<ResourceHolder> oncomplete, System.Action<bool> onfailed, int version, DynamicAtlas.ResourceLoader.PRIORITY priority, bool isStoreLocal = false)
	{
		AssetBundleModel bundle = null;
		if (DownloadUndispensableAssetist != null && DownloadUndispensableAssetist.TryGetValue(path, out bundle))
		{
			version = bundle.version;
		}


		LoadCommand	command = null;

		var isQueued	= download_queue != null && download_queue.TryGetValue(path, out command);
		if(isQueued)
		{
			command.priority	= (DynamicAtlas.ResourceLoader.PRIORITY)Mathf.Min((int)priority, (int)command.priority);
			command.AddCallbacks(oncomplete, onfailed);
			return	true;
		}

		LoadCommand download_command = null;


		var	preSetFlag	= false;
		if( TextureDownloader.HasKey(path) ) {
			// A stored version higher than requested takes over: request 2 with stored 5 loads
			// version 5, so the newer file is not treated as stale.
			if( version < TextureDownloader.GetVersion(path , 0) ) {
				version = TextureDownloader.GetVersion(path , 0);
			}
		}


		// Version 0 or less marks the command as a preset load, which lets DownloadRequest use a
		// streaming-assets copy.
		if(version <= 0) {//バージョンを打たれていなければ先行リクエストする
			preSetFlag	= true;
		}

		if(Singleton<ResourceManager>.I.CheckFileExists(path)) {
			download_command	=	new LoadCommand(path, oncomplete,onfailed , priority , preSetFlag , isStoreLocal , version );
		} else {
			download_command	=	new LoadCommand(path, oncomplete, onfailed, priority , preSetFlag , isStoreLocal , version );
		}
       

		Load( download_command );

		return	true;
	}
	#endregion


	#region Execution

	/// <summary>
	/// AssetBundle実行
	/// </summary>
	ASSET_STATE m_AssetState = ASSET_STATE.READY;
	/// <summary>
	/// Called once per LoadUpdate cycle. The three lists run in order decoparts, accessory,
	/// Island2, and a failed step still moves on to the next. After Island2 the state becomes
	/// FINISH, which the default case leaves as it is.
	/// </summary>
	private void ExecAssetBundleDownload()
	{
		switch (m_AssetState)
		{
		case ASSET_STATE.READY:
			break;
		case ASSET_STATE.ASSET_LIST_DECOPARTS_EXEC:
			StartCoroutine(DownloadAssetListDecopartsExec());
			m_AssetState = ASSET_STATE.ASSET_LIST_DECOPARTS_WAIT;
			break;
		case ASSET_STATE.ASSET_LIST_DECOPARTS_WAIT:
			if (m_DownLoadListDecoparts || m_DownLoadListDecopartsFailed)
			{
				m_AssetState = ASSET_STATE.ASSET_LIST_ACCESSORY_EXEC;
			}
			break;
		case ASSET_STATE.ASSET_LIST_ACCESSORY_EXEC:
			StartCoroutine(DownloadAssetListAccessoryExec());
			m_AssetState = ASSET_STATE.ASSET_LIST_ACCESSORY_WAIT;
			break;
		case ASSET_STATE.ASSET_LIST_ACCESSORY_WAIT:
			if (m_DownLoadListAccessory || m_DownLoadListAccessoryFailed)
			{
				m_AssetState = ASSET_STATE.ASSET_LIST_ISLAND2_EXEC;
			}
			break;
		case ASSET_STATE.ASSET_LIST_ISLAND2_EXEC:
			StartCoroutine(DownloadAssetListIsland2Exec());
			m_AssetState = ASSET_STATE.ASSET_LIST_ISLAND2_WAIT;
			break;
		case ASSET_STATE.ASSET_LIST_ISLAND2_WAIT:
			if (m_loadIsland2Dynamics || m_loadIsland2DynamicsFailed)
			{
				m_AssetState = ASSET_STATE.FINISH;
			}
			break;
		default:
			break;
		}
	}

	static public bool	UndispensableAsyncLoadFinish	= false;

	#region WebAPIでTexture取得、Download
	/*
	 * ユーザーのアイテムリストを問い合わせしてアイテム情報を画像をセットする
	 */
	bool	m_DownLoadListDecoparts				= false;
	bool	m_DownLoadListDecopartsFailed		= false;
	/// <summary>
	/// Starts the decoparts request and waits until either its finished flag or its failed flag is
	/// set.
	/// </summary>
	private IEnumerator DownloadAssetListDecopartsExec()
	{
		DownLoadListDecoParts();

		do
		{
			yield return null;
		}
		while (!m_DownLoadListDecoparts && !m_DownLoadListDecopartsFailed);
		yield break;
	}

	bool	m_DownLoadListAccessory				= false;
	bool	m_DownLoadListAccessoryFailed		= false;
	private IEnumerator DownloadAssetListAccessoryExec()
	{
		DownLoadListAccessory();

		do
		{
			yield return null;
		}
		while (!m_DownLoadListAccessory && !m_DownLoadListAccessoryFailed);
		yield break;
	}

	bool	m_loadIsland2Dynamics				= false;
	bool	m_loadIsland2DynamicsFailed			= false;
	private IEnumerator DownloadAssetListIsland2Exec()
	{
		DownLoadIsland2Dynamics();

		do
		{
			yield return null;
		}
		while (!m_loadIsland2Dynamics && !m_loadIsland2DynamicsFailed);
		yield break;
	}


	/// <summary>
	/// 終了したかのチェック
	/// </summary>
	/// <returns></returns>
	public bool CheckDownLoadList( out bool success )
	{
		// Reports only the decoparts request; the accessory and Island2 flags are not consulted.
		success = false;
		if( m_DownLoadListDecoparts == true )
		{
			success = true;
			return	true;
		}
		else if( m_DownLoadListDecopartsFailed == true )
		{
			success = false;
			return	true;
		}
		return	false;
	}
	#endregion

	#region Load優先度

	public bool SetPriority(string key, DynamicAtlas.ResourceLoader.PRIORITY priority)
	{
		LoadCommand	command = null;

		// Only commands still in download_queue can be changed.
		if (!download_queue.TryGetValue(key, out command)) {
			return false;
		}

		command.priority = priority;
		return true;
	}
	#endregion


	#region 「必要な」アセット
	/// <summary>
	/// 実行
	/// </summary>
	/// <returns></returns>
	public void ExecAssetBundle()
	{
		// Starts the list chain; LoadUpdate's next ExecAssetBundleDownload call picks it up.
		m_AssetState = ASSET_STATE.ASSET_LIST_DECOPARTS_EXEC;
	}
	#endregion

	#endregion

	#region 「必要じゃない」アセット

	static bool	m_DownLoadUndispensableList	= false;
	static bool	m_CheckAndDownloadAssetBundle	= false;

	/// <summary>
	/// Sets UndispensableAsyncLoadFinish once DownLoadUndispensableList has raised
	/// m_DownLoadUndispensableList.
	/// </summary>
	public static IEnumerator UndispensableAsyncLoadExec()
	{
		Debug.LogWarning("UndispensableAsyncLoadExec");
		UndispensableAsyncLoadFinish = false;
		do
		{
			yield return null;
		}
		while (!m_DownLoadUndispensableList);
		UndispensableAsyncLoadFinish = true;
		Debug.LogWarning("UndispensableAsyncLoadExec Finish");
	}

	/// <summary>
	/// テストデータ作成
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public static AssetBundleModel TestCreateAssetBundle(string name)
	{
		AssetBundleModel	val	= new AssetBundleModel();
		val.version		= 0;
		val.name		= name;
		return val;
	}


	/// <summary>
	/// Every model is requested at HIGH priority with no existence filter, and
	/// m_CheckAndDownloadAssetBundle turns true when the load callback fires.
	/// </summary>
	public static void CheckAndDownloadAssetBundle(List<AssetBundleModel> list )
	{
		m_CheckAndDownloadAssetBundle		= false;
		Singleton<ResourceManager>.I.CheckAndDownloadAssetBundle(DynamicAtlas.ResourceLoader.PRIORITY.HIGH, list, res => {
			m_CheckAndDownloadAssetBundle				= true;
		}, false);
	}


	/// <summary>
	/// Ends with the flag true, which releases UndispensableAsyncLoadExec on its next frame.
	/// </summary>
	public static void DownLoadUndispensableList()	
	{
		m_DownLoadUndispensableList	= false;
        m_DownLoadUndispensableList	= true;
	}



	#endregion


    #region ComplexDynamicand
    /// <summary>
    /// Builds version-0 commands at HIGH priority from list. An empty list calls oncomplete
    /// immediately; otherwise oncomplete runs when Load's callback fires, and on timeout holders is
    /// null.
    /// </summary>
    public void PrepareIndispensable(bool firstFlag,bool isStoreLocal, ref List<string> list, System.Action oncomplete = null)
    {
		List<LoadCommand>	commands = new List<LoadCommand>();
		LoadCommandSet(firstFlag, isStoreLocal, DynamicAtlas.ResourceLoader.PRIORITY.HIGH, ref commands, ref list);
		if (commands.Count == 0) {
			if(oncomplete != null) {
				oncomplete();
			}
			return;
		}

		Load(commands, holders => {
            if(oncomplete != null)
            {
                Debug.LogError("BBBBBB " + holders);
                oncomplete();
            }
        });

		return;
    }


	public void LoadCommandSet(bool firstFlag,bool isStoreLocal, DynamicAtlas.ResourceLoader.PRIORITY priority, ref List<LoadCommand> commands, ref List<string> list)
	{
		foreach(var n1 in list) {
			// firstFlag goes into the preSetFlag slot, and version is always 0.
			commands.Add(new LoadCommand(n1, null, null, priority, firstFlag , isStoreLocal , 0 ));
        }

		return;
	}
	/// <summary>
	/// 実行
	/// </summary>
	/// <returns></returns>
	public void DownloadVersionDicStart()
	{
		StartCoroutine(IEnumDownloadVersionDic());
	}

	/// <summary>
	/// Filled by the three list callbacks. Dictionary.Add throws if a name arrives twice, within
	/// one list or across lists, and nothing here clears it.
	/// </summary>
	private Dictionary<string, int> DownloadVersionDic = new Dictionary<string, int>();

	/// <summary>
	/// Starts only from READY. It begins the list chain, waits only for the decoparts step, then
	/// gives DynamicSpriteManager the collected map, or an empty one on failure, without waiting
	/// for the accessory and Island2 steps.
	/// </summary>
	private IEnumerator IEnumDownloadVersionDic()
	{
		bool		success				= false;
		if (m_AssetState != ResourceManager.ASSET_STATE.READY)
		{
			yield break;
		}

		// 继続
		success						= false;
		m_AssetState				= ASSET_STATE.ASSET_LIST_DECOPARTS_EXEC;
		do
		{
			yield return null;
		}
		while (!CheckDownLoadList(out success));

		if (success)
		{
			DynamicSpriteManager.SetVersionDic(DownloadVersionDic);
		}
		else
		{
			DynamicSpriteManager.SetVersionDic(new Dictionary<string, int>());
		}
	}


	/// <summary>
	/// ユーザーのアイテムリストを問い合わせしてアイテム情報を画像をセットする
	/// </summary>
	private void DownLoadListDecoParts()
	{
		// Both flags are reset before the request so the WAIT state does not see a value left from
		// an earlier run.
		m_DownLoadListDecoparts			= false;
		m_DownLoadListDecopartsFailed	= false;
		Debug.LogWarning("ResourceManager.I.DownloadAssetList " + Singleton<ResourceManager>.I.DownloadAssetList);
		if (Singleton<ResourceManager>.I.DownloadAssetList != null)
		{
			Debug.LogWarning("ResourceManager.I.DownloadAssetList " + Singleton<ResourceManager>.I.DownloadAssetList.Count);
		}
		Singleton<ResourceManager>.I.DownloadAssetList = null;

		Singleton<HTTPRequest2>.I.RequestAPI<UserAssetListModel2>("/asset/texture", (UserAssetListModel2 userAssetList) =>
		{
			// 成功.
			if(!userAssetList.IsError())
			{
				Singleton<ResourceManager>.I.DownloadAssetList = userAssetList.downloadTextureList;
				if (Singleton<ResourceManager>.I.DownloadAssetList != null)
				{
					for (int n1 = 0; n1 < Singleton<ResourceManager>.I.DownloadAssetList.Count; n1++)
					{
						DownloadVersionDic.Add(Singleton<ResourceManager>.I.DownloadAssetList[n1].name, Singleton<ResourceManager>.I.DownloadAssetList[n1].version);
					}
				}
			}
			// 終了.
			m_DownLoadListDecoparts			= true;
			m_DownLoadListDecopartsFailed	= false;
		}
		,
		() =>
		{
			// 失敗.
			// 終了.
			m_DownLoadListDecoparts			= true;
			m_DownLoadListDecopartsFailed	= true;
		});
	}


	/// <summary>
	/// ユーザーの持ち物(accessory)リストを問い合わせしてアイテム情報を画像をセットする
	/// </summary>
	private void DownLoadListAccessory()
	{
		m_DownLoadListAccessory				= false;
		m_DownLoadListAccessoryFailed		= false;
		Debug.LogWarning("ResourceManager.I.DownloadAssetList " + Singleton<ResourceManager>.I.DownloadAssetList);
		if (Singleton<ResourceManager>.I.DownloadAssetList != null)
		{
			Debug.LogWarning("ResourceManager.I.DownloadAssetList " + Singleton<ResourceManager>.I.DownloadAssetList.Count);
		}
		Singleton<ResourceManager>.I.DownloadAssetList = null;

		Singleton<HTTPRequest2>.I.RequestAPI<UserAssetListModel3>("/asset/accessory", (UserAssetListModel3 userAssetList) =>
		{
			// 成功.
			if(!userAssetList.IsError())
			{
				Singleton<ResourceManager>.I.DownloadAssetList = userAssetList.downloadAccessoryList;
				if (Singleton<ResourceManager>.I.DownloadAssetList != null)
				{
					for (int n1 = 0; n1 < Singleton<ResourceManager>.I.DownloadAssetList.Count; n1++)
					{
						DownloadVersionDic.Add(Singleton<ResourceManager>.I.DownloadAssetList[n1].name, Singleton<ResourceManager>.I.DownloadAssetList[n1].version);
					}
				}
			}
			// 終了.
			m_DownLoadListAccessory			= true;
			m_DownLoadListAccessoryFailed	= false;
		}
		,
		() =>
		{
			// 失敗.
			// 終了.
			m_DownLoadListAccessory			= true;
			m_DownLoadListAccessoryFailed	= true;
		});

	}
	/// <summary>
	/// Island2の動的アセットリストを問い合わせしてバージョン情報をセットする
	/// </summary>
	private void DownLoadIsland2Dynamics()
	{
		m_loadIsland2Dynamics				= false;
		m_loadIsland2DynamicsFailed			= false;
		Singleton<ResourceManager>.I.DownloadAssetList = null;

		// Webからかってくる
		WebRequest.sInstance.GetIsland2DynamicAssetList(
			(Island2DynamicAssetModel _model)=>
			{
				// Every asset in the response is added to the version map before the step is
				// marked finished.
				foreach (AssetBundleModel asset in _model.assetList)
				{
					DownloadVersionDic.Add(asset.name, asset.version);
				}

				m_loadIsland2Dynamics = true;
				m_loadIsland2DynamicsFailed	= false;
			}
			,
			()=>
			{
				m_loadIsland2Dynamics = true;
				m_loadIsland2DynamicsFailed	= true;
			}
		);
	}
	#endregion
}
