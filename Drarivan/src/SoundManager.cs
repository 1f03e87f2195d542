/*
 * Plays background music, sound effects and jingles from one singleton component, keeping
 * downloadable clips in a shared dictionary and falling back to clips in Resources when a download
 * is missing. ReqLoadSound arms a per-frame state machine in Update, which starts the static
 * SoundAsyncLoadExec coroutine. That coroutine fetches the sound asset list from the server,
 * downloads asset bundles or builds a local list, then preloads the UI clip set through
 * PrepareBGM. Once that finishes, Update keeps calling ExecLoad, which hands clips queued by
 * AddLoadCommand to ResourceManager one at a time. Play paths build a clip enum name from the
 * requested value, then look in prepared_bgm, then ResourceManager, then the table's fallback in
 * Resources. Jingles lower the BGM to a quarter of its volume until they complete, and the fade
 * methods share a counter of nested low-volume requests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SoundManager : EL_Singleton<SoundManager>
{
	/// <summary>
	/// Moves from IDLE to READY, SOUND_EXEC, SOUND_WAIT and FINISH, one step per frame in Update;
	/// only ReqLoadSound leaves IDLE, and nothing shown leaves FINISH, so ExecLoad runs every frame
	/// from then on.
	/// </summary>
	private ASSET_STATE m_AssetState = ASSET_STATE.IDLE;
	/// <summary>
	/// Completion callbacks are created on first use and reused by every later request; they only
	/// set the static progress flags further down.
	/// </summary>
	private static System.Action<Dictionary<string, ResourceHolder>> s_OnAssetBundleDownloaded;
	private static System.Action s_OnPrepareUIBGMComplete;
	private static APISuccess<UserAssetListModel> s_OnSoundListSuccess;
	private static System.Action s_OnSoundListFailed;
	public enum ASSET_STATE
	{
		IDLE,
		READY,
		SOUND_EXEC,
		SOUND_WAIT,
		FINISH
	}
	public enum BGM
	{
		BackBGM = 0,
		OP = 1,
		TitleBack = 2,
		FriendIsland = 3,
		Fishing = 4,
		FishFight = 5,
		FishDictionary = 6,
		StarQuest = 7,
		AccessoryShop = 8,
		FlowerDictionary = 9,
		BackBGMIsland2 = 10,
		Opening2 = 11,
		CustomerDictionary = 12,
		MissionBoard = 13,
		Puzzle = 14,
		Exchange = 15,
		None = -1,
	}
	public enum JINGLE
	{
		LevelUp = 0,
		DailyBonus = 1,
		FishGet = 2,
	}
	/// <summary>
	/// Each member's integer value builds the clip name SEnnn_DL, so inserting or reordering
	/// members changes which clip plays; None is -1 and must not reach the paths that index
	/// playingSEList.
	/// </summary>
	public enum SE
	{
		None = -1,
		CatVoice1,
		CatVoice2,
		CatVoice3,
		CatVoice4,
		CatVoice5,
		nouse_Run,
		nouse_Click,
		nouse_Tree,
		TreeRemove,
		Rock,
		RockRemove,
		BarnEnter,
		BarnEnter2,
		CoinEnter,
		nouse_CoinEnter2,
		nouse_CoinEnter3,
		Casher,
		PatchTap,
		Seeding,
		SickleTap,
		PatchHarvesting,
		BasketTap,
		nouse_TreeHarvesting,
		Chicken,
		Cow,
		Pig,
		Bee,
		nouse_ChickenAngry,
		nouse_CowAngry,
		nouse_PigAngry,
		nouse_BeeAngry,
		DrumTap,
		nouse_CartainTap,
		Basket2Tap,
		nouse_BeeTap,
		nouse_Processing,
		nouse_Collecting,
		nouse_DecoPartsTap,
		Running,
		Sprinkling,
		nouse_Building,
		nouse_Building2,
		RockBreak,
		CommonTap,
		CommonClose,
		CommonDecide,
		NotEnough,
		nouse_StorageExtend,
		ExperienceEnter,
		RubyEnter,
		PopUpTap,
		CatTap,
		CatTapAngry,
		DRUMROLL,
		BALLOON,
		QuizCorrect,
		QuizUncorrect,
		Ripple,
		ShopExperience,
		FireWorks1,
		FireWorks2,
		MeowConnectStart,
		MeowConnect,
		MeowConnectFailed,
		nouse_MoewConnectSuccess,
		MeowConnect1,
		MeowConnect2,
		MeowConnect3,
		MeowConnect4,
		MeowConnect5,
		MeowFireWorks,
		MakeFriend,
		SailorVoice,
		Like,
		EnterPort,
		DRUMROLLSHORT,
		FishRating1,
		FishRating2,
		FishRating3,
		FishRating4,
		FishRating5,
		FishCast,
		FishSplashDown,
		FishSplashUp,
		FishSplash,
		FishJan,
		Drum,
		FishRodBroken,
		RodGet,
		Shishiodoshi,
		FishAchievement1,
		FishAchievement2,
		RareFishGet,
		GoddessTap,
		Goddess10Tap,
		StarDrop,
		FishAchievementSuccess,
		Drum2,
		Piano,
		Session,
		Vocal,
		Stage,
		Audience,
		Screenshot,
		Phonograph,
		Stage2,
		Stage3,
		Wear,
		MerryGoRound,
		BallPool,
		ClockTower,
		CoinUp,
		CoffeeCup,
		MerryGoRound2,
		ChurchHouse,
		ClockTower2,
		JoyanoKane,
		Shrine,
		Torret2,
		Piano2,
		IceStage1,
		IceStage2,
		IceStage3,
		RoundStage1,
		RoundStage2,
		RoundStage3,
		EasterStage1,
		EasterStage2,
		EasterStage3,
		ExplorerCave,
		ExplorerTimber,
		CoffeeCupFlower,
		HugeTree,
		Funassyi01,
		Funassyi02,
		Funassyi03,
		Funassyi04,
		Funassyi05,
		Funassyi06,
		Funassyi07,
		Funassyi08,
		Funassyi09,
		Funassyi10,
		Funassyi11,
		Funassyi12,
		Funassyi13,
		Funassyi14,
		Funassyi15,
		Funassyi16,
		Funassyi17,
		Funassyi18,
		Funassyi19,
		Funassyi20,
		Funassyi21,
		Funassyi22,
		Funassyi23,
		Funassyi24,
		Funassyi25,
		Funassyi26,
		Funassyi27,
		Funassyi28,
		Funassyi29,
		Funassyi30,
		Funassyi31,
		DEPTMERRYGOROUND,
		DEPTFERRIS,
		MERRY,
		NYANKOCAR,
		WEDDINGGLASSTOWER,
		WEDDINGPIANO,
		WEDDINGARCH,
		WEDDINGPLACE,
		BoatResultRich,
		Departure1,
		Departure2,
		Departure3,
		BoatBroken,
		Buoy,
		BoatResult,
		BoatResultFish,
		FrogPond,
		gachaname1,
		gachaname2,
		mukuname1,
		mukuname2,
		gachathanks1,
		gachathanks2,
		mukuthanks1,
		mukuthanks2,
		gachaglad1,
		gachaglad2,
		mukuglad1,
		mukuglad2,
		gachaseeya1,
		gachaseeya2,
		mukusad1,
		mukusad2,
		gachaeat1,
		gachaeat2,
		mukudesuzo1,
		mukudesuzo2,
		gachabusy1,
		gachabusy2,
		mukubusy1,
		mukubusy2,
		gachauhu,
		gachaehe,
		mukufantastic1,
		mukufantastic2,
		gachayahho1,
		gachayahho2,
		mukusurprise1,
		mukusurprise2,
		gachayeah1,
		gachayeah2,
		mukuyeah1,
		mukuyeah2,
		gachawai1,
		gachawai2,
		mukuwai1,
		mukuwai2,
		gachayatta1,
		gachayatta2,
		mukuyatta1,
		mukuyatta2,
		gachanyanko1,
		gachanyanko2,
		mukunyanko1,
		mukunyanko2,
		gachanya1,
		gachanya2,
		mukunya1,
		mukunya2,
		gachamukustage1,
		gachamukustage2,
		gachamukustage3,
		pool,
		WATERCOASTER,
		SEASHELLGRAMOPHONE,
		CHIME,
		TURRET3,
		GHOST,
		ROLLERCOASTER,
		ROLLERCOASTER2,
		FESSTAGE1,
		FESSTAGE2,
		FESSTAGE3,
		HALLOWEEN15STAGE1,
		HALLOWEEN15STAGE2,
		HALLOWEEN15STAGE3,
		AUTAMNSAURY,
		CIRCUSSTAGE1,
		CIRCUSSTAGE2,
		CIRCUSSTAGE3,
		XMAS2015HANDBELL,
		XMAS2015PIANO,
		XMAS2015HUGETREE1,
		XMAS2015HUGETREE2,
		TRAINMINI,
		AUTAMNHUGETREE,
		XMAS2015BIGCHURCH,
		NYANKORIDE,
		SHIPDOOR,
		RASCAL1,
		RASCAL2,
		RASCAL3,
		RASCAL4,
		RASCAL5,
		RASCAL6,
		HINADAN21,
		HINADAN22,
		CASTLESTAGE1,
		CASTLESTAGE2,
		EASTER_PARADE,
		THEMEPARK_TRAIN,
		THEMEPARK_STAGE1,
		THEMEPARK_STAGE2,
		THEMEPARK_STAGE3,
		TREAD,
		FILMTHEATER_ROMANCE,
		FILMTHEATER_ACTION,
		CAR_HORN,
		TOASTER,
		SPACE_UFO,
		JUNGLE_EXPEDITION,
		Sports16Stage,
		RYUGUBOOK_BOX,
		RYUGUBOOK_SOUP,
		RYUGUBOOK_BGM,
		MUSIC_ACOUSTIC_GUITAR,
		MUSIC_ELECTRIC_GUITAR,
		MUSIC_PIANO,
		MUSIC_TRUMPET,
		TRAVELER_LIKE,
		GHOST_SHIP,
		NAMEKO1,
		NAMEKO2,
		NAMEKO3,
		XMAS16TREEHOUSE,
		TOYTRAIN,
		FIRECAR,
		FIREDEPARTMENT_JINGLE,
		PLANETARIUM,
		STEAM_WHISTLE,
	}
	/// <summary>
	/// Set to null at the start of each list request, and left null when the server answer reports
	/// an error, which makes SoundAsyncLoadExec skip the bundle download.
	/// </summary>
	public List<AssetBundleModel> DownloadSoundAssetList
	{
		get { return m_DownloadSoundAssetList; }
		set { m_DownloadSoundAssetList = value; }
	}
	private List<AssetBundleModel> m_DownloadSoundAssetList = new List<AssetBundleModel>();
	/// <summary>
	/// サウンド・アセットバンドルロード管理
	/// </summary>
	public void ReqLoadSound(bool isForce = false)
	{
		// Only takes effect from IDLE, so a second call during a load is ignored; with sound
		// saving on it does nothing unless isForce is set.
		if (m_AssetState == ASSET_STATE.IDLE &&
		   (!PrefsAccessor.GetSavingSound() || isForce))
		{
			// アセットロードのリクエスト
			m_AssetState = ASSET_STATE.READY;
		}
	}
	private void Update()
	{
		switch (m_AssetState)
		{
			// READY waits one frame before the coroutine starts.
			case ASSET_STATE.READY:
				m_AssetState = ASSET_STATE.SOUND_EXEC;
				break;
			case ASSET_STATE.SOUND_EXEC:
				// サウンド準備開始
				StartCoroutine(SoundAsyncLoadExec());
				// Moving to SOUND_WAIT in the same frame keeps the coroutine from being started
				// twice.
				m_AssetState = ASSET_STATE.SOUND_WAIT;
				break;
			case ASSET_STATE.SOUND_WAIT:
				// SoundAsyncLoadFinish is static and is set only at the end of SoundAsyncLoadExec.
				if (SoundAsyncLoadFinish)
					m_AssetState = ASSET_STATE.FINISH;
				break;
			case ASSET_STATE.FINISH:
				// ExecLoad runs on every frame in this state and drains m_StackLoadCommands one
				// command per completed load.
				ExecLoad();
				break;
		}
	}
	/// <summary>
	/// Queue of clips waiting to load, and the single command in flight; a non-empty
	/// m_NowLoadCommands holds back the next load.
	/// </summary>
	private List<LoadCommand> m_StackLoadCommands = new List<LoadCommand>();
	private List<LoadCommand> m_NowLoadCommands = new List<LoadCommand>();

	/// <summary>
	/// Queues one downloadable SE for background loading; it returns early for None, for sound
	/// saving, for built-in clips, for preload clips and for clips already in prepared_bgm.
	/// </summary>
	public void AddLoadCommand(SoundManager.SE se, DynamicAtlas.ResourceLoader.PRIORITY priority = DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE) {
		if (se < 0)
			return;

		if (PrefsAccessor.GetSavingSound())
			return;

		// Example: SE.Rock has value 9, giving SE009_DL; Enum.Parse throws if SEClips has no
		// member of that name.
		string typeName = string.Format("SE{0,0:D3}_DL", (int)se);
		SEClips index = (SEClips)Enum.Parse(typeof(SEClips), typeName);

		// Built-in clips are read from Resources and need no load; preload clips are loaded by
		// PrepareBGM through LoadCommandSet instead of this queue.
		if (!SEClipPair.TABLE[(int)index].is_builtin)
		{
			if (SEClipPair.TABLE[(int)index].preload)
				return;
			string clipString = index.ToString();
			int contains_count = prepared_bgm.Where((KeyValuePair<string, AudioClip> bgm) => { return bgm.Key == clipString; }).Count();
			if (contains_count > 0)
				return;
			// A file ResourceManager already has gets a versioned command, preferring the version
			// TextureDownloader stored over the table's; otherwise the five-argument form is
			// queued with false as its last argument, where LoadCommandSet passes firstFlag.
			if (Singleton<ResourceManager>.I.CheckFileExists(clipString))
			{
				var ver = SEClipPair.TABLE[(int)index].version;
				if (TextureDownloader.HasKey(clipString))
					ver = TextureDownloader.GetVersion(clipString);
				m_StackLoadCommands.Add(new LoadCommand(clipString, priority, ver));
			}
			else
				m_StackLoadCommands.Add(new LoadCommand(clipString, null, null, priority, false));
		}
	}
	void ExecLoad() {
		if (PrefsAccessor.GetSavingSound())
			return;
		// Drops queued commands whose clip arrived meanwhile; i-- keeps the index on the element
		// that slid into the removed slot.
		for (int i = 0; i < m_StackLoadCommands.Count; i++){
			if (prepared_bgm.ContainsKey(m_StackLoadCommands[i].Path)) {
				m_StackLoadCommands.RemoveAt(i);
				i--;
			}
		}
		if (m_StackLoadCommands.Count <= 0)
			return;
		// One load at a time: while the previous command is still in flight, the queue waits for a
		// later frame.
		if (m_NowLoadCommands.Count > 0)
			return;

		m_NowLoadCommands = new List<LoadCommand>();
		m_NowLoadCommands.Add(m_StackLoadCommands[0]);
		m_StackLoadCommands.RemoveAt(0);

		// The callback adds each returned clip whose key is new and whose holder is non-null, then
		// clears the in-flight list so the next frame can start the following command; a null
		// holders map still clears it.
		Singleton<ResourceManager>.I.Load(m_NowLoadCommands,
			delegate(Dictionary<string, ResourceHolder> holders) {
				if (holders != null)
				foreach (KeyValuePair<string, ResourceHolder> item in holders) {
					if (!prepared_bgm.ContainsKey(item.Key) && item.Value != null)
						prepared_bgm.Add(item.Key, item.Value.Resource as AudioClip);
				}
				m_NowLoadCommands.Clear();
			});
	}

	/// <summary>
	/// The action runs once, after a jingle completes and the BGM volume has been put back, and is
	/// then dropped.
	/// </summary>
	public void setJingleCallback(System.Action act) {
		this.callBackJingle = act;
	}

	/// <summary>
	/// Filled in Initialize with every non-built-in BGM, SE and jingle; PrepareUIBGM loads them and
	/// UnloadUIBGM removes them from prepared_bgm.
	/// </summary>
	public List<BGMClips> UIBGMList { get { return m_UIBGMList; } }
	public List<SEClips> UISEList { get { return m_UISEList; } }
	public List<JingleClips> UIJingleList { get { return m_UIJingleList; } }

	private List<BGMClips> m_UIBGMList = new List<BGMClips>();
	private List<SEClips> m_UISEList = new List<SEClips>();
	private List<JingleClips> m_UIJingleList = new List<JingleClips>();

	private string currentBGMFile = string.Empty;
	private float currentBGMVolume = 1.0f;
	/// <summary>
	/// Fraction from 0 to 1 of the current PrepareBGM batch, updated by the loader's progress
	/// callback.
	/// </summary>
	public float PrepareBGMPer = 0.0f;
	#region MemberVariables

	/// <summary>
	/// Name of the JINGLE value now playing, empty when none; PlayJingle ignores a request for the
	/// jingle already playing.
	/// </summary>
	private string currentJingleFile = string.Empty;
	#endregion //MemberVariables

	AudioSource currentBGM = null;

	/// <summary>
	/// One slot per SE value, indexed by (int)SE; it holds only the latest object started for that
	/// value, so an older instance of the same SE plays on untracked. The length also counts None,
	/// one more than the highest index needs.
	/// </summary>
	GameObject[] playingSEList = new GameObject[Enum.GetValues(typeof(SE)).Length];
	GameObject currentJingle = null;
	/// <summary>
	/// Every downloaded clip, BGM, SE and jingle alike, keyed by its clip enum name such as
	/// SE009_DL; the play methods look here before asking ResourceManager.
	/// </summary>
	Dictionary<string, AudioClip> prepared_bgm = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Static cache behind ClipDict, keyed by resource path and shared by GetClip and
	/// GetClipOnlyResources.
	/// </summary>
	static Dictionary<string, AudioClip> m_ClipDict = null;

	/// <summary>
	/// Number of outstanding FadeToLowVolumeBGM requests; only the first fades down and only a
	/// return to zero fades back up.
	/// </summary>
	int m_MuteRequestCount = 0;
	bool isBGMVolumeResume = false;
	/// <summary>
	/// BGM volume saved before the first jingle of a chain lowered it; a jingle that cuts off
	/// another reuses this value rather than the already lowered volume.
	/// </summary>
	float jingleBaseBgmVolume = 1.0f;

	System.Action callBackJingle = null;

	public static float DefaultBGMVolume = 1.0f; /// デフォルトBGMヴォリューム
	public static float LowBGMVolume = 0.2f; //! BGMの音量を下げて状態における音量
	public static float DefaultSEVolume = 0.8f; /// デフォルトのSEのボリューム

	/// 非同期ロードの終了フラグ
	public static bool SoundAsyncLoadFinish = false;

	void Start()
	{

	}

	public void PlayJingle(JINGLE index)
	{
		JingleClips jingleClip = JingleClips.ERROR;

		if (currentJingleFile.Equals(index.ToString()))
			return;

		// Example: LevelUp is 0, giving JIN000_DL; the lookup order is built-in Resources, then
		// prepared_bgm, then ResourceManager.
		string typeName = string.Format("JIN{0,0:D3}_DL", (int)index);
		jingleClip = (JingleClips)Enum.Parse(typeof(JingleClips), typeName);

		AudioClip res = null;
		if (JingleClipPair.TABLE[(int)jingleClip].is_builtin)
		{
			res = ResUtils.LoadResource("Sound/Jingle/" + jingleClip.ToString()) as AudioClip;
		}
		else
		{
			string jingle = jingleClip.ToString();
			if (prepared_bgm.ContainsKey(jingle))
			{
				res = prepared_bgm[jingle];
			}
			else {
				ResourceHolder itemHolder = Singleton<ResourceManager>.I.GetResource(jingle);
				if(itemHolder != null && itemHolder.Resource != null)
				{
					res = itemHolder.Resource as AudioClip;
				}
			}
		}
		// On a miss it switches to the table's fallback entry and loads from Sound/Jingle; a
		// fallback whose name matches the current jingle ends the call.
		if( res == null)
		{
			jingleClip = JingleClipPair.TABLE[(int)jingleClip].fall_back;
			if (currentJingleFile.Equals(jingleClip.ToString()))
				return;
			
			res = ResUtils.LoadResource("Sound/Jingle/" + JingleClipPair.TABLE[(int)jingleClip].fall_back.ToString()) as AudioClip;
		}
		// When no clip is found at all, nothing plays and no volume or jingle state changes.
		if (res == null)
			return;
		if(currentJingle != null)
		{
			// When a jingle cuts off a running one, this flag makes the new jingle keep the volume
			// saved by the first. Only the completion of the current jingle restores it.
			isBGMVolumeResume = true;
			Destroy(currentJingle);
			currentJingle = null;
		}
		else
		{
			isBGMVolumeResume = false;
		}

		currentJingleFile = index.ToString();
		currentJingle = Instantiate(ResUtils.LoadResource("Prefabs/Sound/Jingle")) as GameObject;
		currentJingle.transform.parent = transform;

		var se = currentJingle.GetComponent<OneShotSE>();
		se.SE = res;
		// The saved volume is the one from before any jingle lowered it.
		// Example: with the BGM at 1.0 the jingle lowers it to 0.25, and the earlier value is put
		// back when the jingle completes.
		float oldBgmVolume = isBGMVolumeResume ? jingleBaseBgmVolume : currentBGMVolume;
		jingleBaseBgmVolume = oldBgmVolume;
		// Chain example: jingle A starts with the BGM at 1.0 and lowers it to 0.25; jingle B cuts
		// in, reads 1.0 from jingleBaseBgmVolume instead of 0.25, and B's completion puts 1.0
		// back.
		SetBGMVolume(oldBgmVolume * 0.25f);
		// The completion delegate compares against this captured object, so a jingle destroyed by
		// a newer one cannot restore the volume or run the callback.
		GameObject jingleObj = currentJingle;
		se.SetCompleteDelegate(
			delegate() {
				if (currentJingle != jingleObj)
					return;
				isBGMVolumeResume = false;
				OnCompleteJingle(oldBgmVolume);
			}
		);

		// Jingles follow the SE mute setting, not the BGM one.
		SE_Config_Controll(currentJingle);
		
	}

	public bool Play(SE index, int sub_index = -1)
	{
		return _Play(index, false, sub_index);
	}
	public bool Play(SE index, float volume, int sub_index = -1)
	{
		return _Play(index, false, sub_index, volume);
	}

	public bool PlayLoop(SE index, int sub_index = -1)
	{
		return _Play(index, true, sub_index);
	}

	/// <summary>
	/// Turns an object's coordinate hash into a non-negative sub index, so SE instances can be
	/// named, found and stopped per object through _GetSEObjName.
	/// </summary>
	public static int ObjectManagerToSubIndex(ObjectManager om)	{
		return Mathf.Abs(om.m_Coord.GetHashCode());
	}

	/// <summary>
	/// isUniq: the SE plays once at a time (the one playing stops first); rad: its volume.
	/// </summary>
	public bool _Play(SE index, bool isUniq, float rad)
	{
		// Stopping first means the tracked instance of this SE is destroyed before the new one
		// starts; the new one does not loop and gets no sub index.
		if (isUniq)
		{
			StopSE(index);
		}
		return _Play(index, false, -1, rad);
	}

	/// <summary>
	/// Overload resolution sends Play and PlayLoop here, since an int sub_index matches exactly; a
	/// successful start overwrites this SE's slot, and false means no clip was found anywhere.
	/// </summary>
	public bool _Play(SE index, bool loop, int sub_index, float volume = 0.8f)
	{
		GameObject se_obj = PlaySE(index, sub_index, false, loop, volume);
		if (se_obj != null)
		{
			playingSEList[(int)index] = se_obj;
			return true;
		}
		else {
			return false;
		}
	}
	/// <summary>
	/// Destroys the tracked SE objects, then every child carrying OneShotSE, which also reaches
	/// untracked instances and a running jingle. Slots are not cleared, but Unity's overloaded
	/// equality makes a destroyed object compare equal to null once the frame ends.
	/// </summary>
	public void StopAllSE()
	{
		for (int i = 0; i < playingSEList.Length; i++) {
			if (playingSEList[i] != null)
			{
				Destroy(playingSEList[i]);
			}
		}
		foreach (Transform item in transform)
		{
			OneShotSE item_one_shot_se = item.GetComponent<OneShotSE>();
			if (item_one_shot_se != null)
			{
				Destroy(item_one_shot_se.gameObject);
			}
		}
	}
	/// <summary>
	/// Clears the slot before destroying, so IsPlayingSE reports false at once instead of after the
	/// end-of-frame destroy.
	/// </summary>
	public void StopSE(SE index)
	{
		GameObject se_obj = playingSEList[(int)index];
		playingSEList[(int)index] = null;
		if (se_obj == null)
		{
			return;
		}
		Destroy(se_obj);
	}
	/// <summary>
	/// Stops every tracked SE whose object name carries this sub index, whatever its SE value;
	/// example: sub index 42 matches objects named SE(Clone)_42.
	/// </summary>
	public void StopSE(int sub_index)
	{
		for (int i = 0; i < playingSEList.Length; i++)
		{
			if (playingSEList[i] != null && playingSEList[i].name == _GetSEObjName(sub_index))
			{
				Destroy(playingSEList[i]);
			}
		}
	}
	/// <summary>
	/// Silences the tracked instance without stopping it; DefaultVolumeSE then sets
	/// DefaultSEVolume, not the volume the SE was started with.
	/// </summary>
	public void MuteSE(SE index)
	{
		GameObject se_obj = playingSEList[(int)index];
		if (se_obj == null)
		{
			return;
		}
		se_obj.GetComponent<AudioSource>().volume = 0f;
	}
	public void DefaultVolumeSE(SE index)
	{
		GameObject se_obj = playingSEList[(int)index];
		if (se_obj == null)
		{
			return;
		}
		se_obj.GetComponent<AudioSource>().volume = DefaultSEVolume;
	}

  /// <summary>
  /// Names of all tracked SE objects, which carry the sub index suffix when one was given.
  /// </summary>
  public List<string> GetSEListName()
  {
    List<string> result = new List<string>();
    for (int j = 0; j < playingSEList.Length; j++)
		{
			if (playingSEList[j] != null) {
				result.Add(playingSEList[j].name);
			}
		}
    return result;
  }
  /// <summary>
  /// Must agree with the name PlaySE builds: the instantiated SE prefab's name plus an underscore
  /// and the sub index.
  /// </summary>
  private string _GetSEObjName(int sub_index)
	{
		return "SE(Clone)_" + sub_index;
	}

	public bool IsPlayingSE(SoundManager.SE id)
	{
		return playingSEList[(int)id] != null;
	}

	/// <summary>
	/// 同じ音を重複して出すことを禁止したい場合はこれを利用する
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public bool IsSEAlive(SoundManager.SE id)
	{
		// Scans every OneShotSE child, tracked or not, and matches by clip-name prefix; example:
		// id 9 looks for clip names starting with SE009, so SE009_DL counts.
		string find = string.Format("SE{0,0:D3}", (int)id);
		foreach (Transform item in transform)
		{
			OneShotSE item_one_shot_se = item.GetComponent<OneShotSE>();
			if (item_one_shot_se != null)
			{
				if(item_one_shot_se.SE.name.IndexOf(find) == 0)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True only when the tracked instance of this SE was started with the same sub index.
	/// </summary>
	public bool IsPlayingSE(SoundManager.SE id, int sub_index)
	{
		GameObject se = playingSEList[(int)id];
		if (se == null)
		{
			return false;
		}

		return _GetSEObjName(sub_index) == se.name;
	}

	public bool IsPlayingBGM()
	{
		return currentBGM != null;
	}

	/// <summary>
	/// SEの再生、再生時にピッチの調整がある音だけ引数にPITCHを加える
	/// </summary>
	/// <param name="index"></param>
	public void PitchChangePlay(SE index)
	{
		// The object is not stored in playingSEList, so StopSE and IsPlayingSE cannot reach it;
		// StopAllSE still does through its child scan.
		PlaySE(index, -1, true);
	}

	/// <summary>
	/// Clearing currentBGMFile lets the next PlayBGM start the same track again.
	/// </summary>
	public void StopBGM()
	{
		if (currentBGM != null)
		{
			Destroy(currentBGM.gameObject);
			currentBGM = null;
		}

		currentBGMFile = string.Empty;
	}

	/// <summary>
	/// Plays a clip loaded straight from Resources; the path itself is the current-file key, so it
	/// is never taken as the same track as a PlayBGM(BGMClips) call using an enum name.
	/// </summary>
	void PlayBGM(string path)
	{
		if (currentBGMFile.Equals(path))
			return;

		AudioClip res = ResUtils.LoadResource(path) as AudioClip;

		if (res == null)
			return; // ファイルが存在しませんでした
		
		if(currentBGM != null)
		{
			if ( currentBGM.clip != null)
			{
				// The previous clip is released through ResUtils before its source object is
				// destroyed.
				ResUtils.UnloadResource(currentBGM.clip);
				currentBGM.clip = null;
			}
			Destroy(currentBGM.gameObject);
			currentBGM = null;
		}

		if (!Property.release )
		{
			Debug.Log("Play" + path);
		}

		currentBGMFile = path;
		currentBGM = (Instantiate(ResUtils.LoadResource("Prefabs/Sound/BGM")) as GameObject).GetComponent<AudioSource>();
		currentBGM.transform.parent = transform;

		currentBGM.clip = res;
		currentBGM.Play();
		// Reapplying the stored volume keeps any jingle lowering or fade level in effect across
		// track changes.
		SetBGMVolume(currentBGMVolume);

		BGM_Config_Controll();
	}

	/// <summary>
	/// Stores the value unclamped but clamps what the source plays; example: 1.5 plays at 1.0 while
	/// GetBGMVolume returns 1.5. With no BGM playing, the value becomes the level the next track
	/// starts at.
	/// </summary>
	public void SetBGMVolume(float _volume)
	{
		currentBGMVolume = _volume;
		if (currentBGM != null)
		{
			currentBGM.volume = Mathf.Clamp01(currentBGMVolume);
		}
	}

	public float GetBGMVolume()
	{
		return currentBGMVolume;
	}

	void OnCompleteJingle(float oldBgmVolume)
	{
		if (!isBGMVolumeResume) {
			SetBGMVolume(oldBgmVolume);
		} else {
			isBGMVolumeResume = false;
		}
		currentJingle = null;
		currentJingleFile = string.Empty;
		// The callback runs only on the path that restored the volume and is cleared after one
		// use.
		if(callBackJingle != null && !isBGMVolumeResume) {
			callBackJingle();
			callBackJingle = null;
		}
	}

	GameObject PlaySE(SE index, int sub_index = -1, bool PitchChange = false, bool loop = false, float volume = 0.8f)
	{
		AudioClip res = null;
		SEClips soundClip = SEClips.ERROR;

		string typeName = string.Format("SE{0,0:D3}_DL", (int)index);
		soundClip = (SEClips)Enum.Parse(typeof(SEClips), typeName);

		if (SEClipPair.TABLE[(int)soundClip].is_builtin)
		{
			res = ResUtils.LoadResource("Sound/SE/" + soundClip.ToString()) as AudioClip;
		}
		else
		{
			string jingle = soundClip.ToString();
			if (prepared_bgm.ContainsKey(jingle))
			{
				res = prepared_bgm[jingle];
			}
			else
			{
				ResourceHolder itemHolder = Singleton<ResourceManager>.I.GetResource(jingle);
				if (itemHolder != null && itemHolder.Resource != null)
				{
					res = itemHolder.Resource as AudioClip;
				}
			}
		}


		// On a miss the table's fallback entry is loaded from Sound/SE; null is returned when that
		// also fails.
		if (res == null)
		{
			soundClip = SEClipPair.TABLE[(int)soundClip].fall_back;
			res = ResUtils.LoadResource("Sound/SE/" + SEClipPair.TABLE[(int)soundClip].fall_back.ToString()) as AudioClip;
		}
		
		if (res == null)
			return null;

		GameObject obj = Instantiate(ResUtils.LoadResource("Prefabs/Sound/SE")) as GameObject;
		obj.gameObject.transform.parent = transform;
		obj.GetComponent<OneShotSE>().SE = res;

		// Naming by sub index is what StopSE(int) and IsPlayingSE(id, sub_index) match against.
		if(sub_index != -1)
			obj.transform.name += "_" + sub_index;

		obj.GetComponent<AudioSource>().loop = loop;
    var audiosor = obj.GetComponent<AudioSource>();
    if (audiosor != null)
    {
      audiosor.volume = volume;
    }

		// Mute follows the SE setting; pitch is reset to 1 unless PitchChange asks for a random
		// pitch from 0.95 to 1.15.
		SE_Config_Controll(obj);
		SE_Pitch_Reset(obj);
		if (PitchChange)
		{
			SE_RandomPitch_Controll(obj);
		}
		return obj;
	}

	public GameObject getCurrentBGM() {
		GameObject obj = null;
		if (currentBGM != null) {
			obj = currentBGM.gameObject;
		}
		return obj;
	}

	/// <summary>
	/// BGMの状態に合わせてMuteの調整をする
	/// </summary>
	public void BGM_Config_Controll()
	{
		// Call after the BGM setting changes; only the current source is updated, and PlayBGM
		// calls it for each new source.
		if (PrefsAccessor.GetUseBGM())
		{
			if (currentBGM != null)
			{
				currentBGM.mute = false;
			}
		}
		else
		{
			if (currentBGM != null)
			{
				currentBGM.mute = true;
			}
		}
	}
	/// <summary>
	/// SEの状態に合わせてMuteの調整をする
	/// </summary>
	private void SE_Config_Controll(GameObject in_obj)
	{
		// Applies only to the object passed, so SEs already playing keep their mute state when the
		// setting changes.
		if (PrefsAccessor.GetUseSE())
		{
			if (in_obj != null)
			{
				in_obj.GetComponent<AudioSource>().mute = false;
			}
		}
		else
		{
			if (in_obj != null)
			{
				in_obj.GetComponent<AudioSource>().mute = true;
			}
		}
	}
	/// <summary>
	/// ピッチのリセットを使用場合
	/// </summary>
	private void SE_Pitch_Reset(GameObject in_obj)
	{
		if (in_obj != null)
		{
			in_obj.GetComponent<AudioSource>().pitch = 1;
		}
	}
	/// <summary>
	/// ピッチ変更を行うと使う場合使用場合
	/// </summary>
	private void SE_RandomPitch_Controll(GameObject in_obj)
	{
		if (in_obj != null)
		{
			float  floatvar = UnityEngine.Random.Range(0.95f, 1.15f);
			Debug.Log("floatval:"+floatvar);
			in_obj.GetComponent<AudioSource>().pitch = floatvar;
		}
	}

	/// <summary>
	/// シングルトンの初期化関数
	/// </summary>
	protected override void Initialize()
	{
		// 指定されたファイル名の音源のパスを統括する機能

		// BGMのリストを初期化
		foreach (BGMClipPair item in BGMClipPair.TABLE)
		{
			// Only downloadable entries go into the UI lists, because built-in clips are always
			// read from Resources; ClipDict is cleared at the end.
			if(!item.is_builtin)
				m_UIBGMList.Add(item.main);
		}

		foreach (SEClipPair item in SEClipPair.TABLE)
		{
			if(!item.is_builtin)
				m_UISEList.Add(item.main);
		}

		foreach (JingleClipPair item in JingleClipPair.TABLE)
		{
			if(!item.is_builtin)
				m_UIJingleList.Add(item.main);
		}

		// クリップリストの初期化
		ClipDict.Clear();
	}

	/// <summary>
	/// BGMをフェイドアウトする
	/// </summary>
	public void FadeoutBGM(float time, System.Action onComplete = null)
	{
		// Fades from DefaultBGMVolume, not the current volume, so a lowered BGM first jumps up;
		// the mute counter is reset, and StopBGM runs when the fade ends.
		m_MuteRequestCount = 0;
		StartCoroutine(FadeBGMVolume(
				time, DefaultBGMVolume, 0,
				delegate() {
					SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
					instance.StopBGM();
					if(onComplete != null)
					{
						onComplete();
					}
				}
			));
	}

	/// <summary>
	/// BGMをフェイドインして再生する
	/// </summary>
	public void FadeinBGM(float time, BGMClips bgm, System.Action onComplete = null)
	{
		if (gameObject == null)
		{
			return;
		}
		m_MuteRequestCount = 0;
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		// PlayBGM returns at once when the track is already current, but the fade from 0 still
		// runs over it.
		instance.PlayBGM(bgm);
		StartCoroutine(FadeBGMVolume(time, 0, DefaultBGMVolume, onComplete));
	}

	/// <summary>
	/// Example: two popups each call this; the first fades to LowBGMVolume and sets the count to 1,
	/// the second only raises it to 2, and its onComplete never runs.
	/// </summary>
	public void FadeToLowVolumeBGM(float time, System.Action onComplete = null)
	{
		m_MuteRequestCount++;

		if(m_MuteRequestCount == 1)
		{
			StartCoroutine(FadeBGMVolume(
				time, DefaultBGMVolume, LowBGMVolume,
				delegate() {
					if(onComplete != null)
					{
						onComplete();
					}
				}
			));
		}
	}

	/// <summary>
	/// Continuing: the first return drops the count to 1 and does nothing; the second reaches 0 and
	/// fades back. isForce drops any count to 0, and the count never goes below zero.
	/// </summary>
	public void FadeToDefaultVolumeBGM(float time, bool isForce = false, System.Action onComplete = null)
	{
		m_MuteRequestCount = Mathf.Clamp(m_MuteRequestCount - 1, 0, int.MaxValue);

		if(isForce)
		{
			m_MuteRequestCount = 0;
		}

		if(m_MuteRequestCount == 0)
		{
			StartCoroutine(FadeBGMVolume(
				time, LowBGMVolume, DefaultBGMVolume,
				delegate() {
					if(onComplete != null)
					{
						onComplete();
					}
				}
			));
		}
	}

	/// <summary>
	/// BGMのヴォリュームを変更する
	/// </summary>
	public static IEnumerator FadeBGMVolume(float time, float begin, float end, System.Action onComplete = null)
	{
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();

		// Linear fade driven by whichever component started it; example: time 2, begin 1, end 0.2,
		// after 0.5 s the rate is 0.25 and the volume 0.8. A time of zero or less skips the loop.
		float t = 0;
		while (t < time)
		{
		    t += Time.deltaTime;
			float rate = Mathf.Clamp01(t / time);
			sm.SetBGMVolume(Mathf.Lerp(begin, end, rate));
		    yield return null;
		}

		// Landing exactly on end covers the last frame step overshooting time.
		sm.SetBGMVolume(end);

		if(onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 指定したSEの長さを取得する
	/// </summary>
	/// <param name="index"></param>
	/// <returns> 存在しない場合は-1を返す </returns>
	public float GetSELength(SE index)
	{
		// Reads the built-in path without the _DL suffix, so only clips in Resources are measured;
		// example: SE.Rock reads Sound/SE/SE009.
		string path = string.Format("Sound/SE/SE{0,0:D3}", (int)index);
		AudioClip res = ResUtils.LoadResource(path) as AudioClip;
		if (res == null)
			return -1;

		return res.length;
	}


	/// <summary>
	/// Completion flags polled by SoundAsyncLoadExec; each start method clears its own flag before
	/// issuing its request.
	/// </summary>
	private static bool m_CheckAndDownloadAssetBundle = false;
	private static bool m_SoundPrepareUIBGM = false;
	private static bool m_DownLoadSoundList = false;
	private static bool m_DownLoadSoundListFailed = false;
	public void PrepareUIBGM(bool firstFlag, System.Action oncomplete)
	{
		PrepareBGM(firstFlag, ref m_UIBGMList, ref m_UISEList, ref m_UIJingleList ,oncomplete);
	}

	/// <summary>
	/// Only removes entries from prepared_bgm; the unload methods skip built-in entries.
	/// </summary>
	public void UnloadUIBGM()
	{
		foreach (var item in m_UIBGMList)
		{
			UnLoadBGM(item);
		}
		foreach (var item in m_UISEList)
		{
			UnLoadSE(item);
		}
		foreach (var item in m_UIJingleList)
		{
			UnLoadJingle(item);
		}
	}


	public void PrepareBGM( bool firstFlag, ref List<BGMClips> bgmClipIndex, ref List<SEClips> seClipIndex, ref List<JingleClips> jingleClipIndex, System.Action oncomplete = null)
	{
		// While sound saving is on, this loads nothing and only calls oncomplete.
		if (PrefsAccessor.GetSavingSound())
		{
			if (oncomplete != null) {
				oncomplete();
			}
			return;
		}
		List<LoadCommand> commands = new List<LoadCommand>();

		this.PrepareBGMPer = 0;
		// LoadCommandSet only appends commands for clips that are neither built in nor already
		// prepared, so an empty result completes at once.
		LoadCommandSet(firstFlag, DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE, ref commands, ref bgmClipIndex, ref seClipIndex, ref jingleClipIndex);

		if (commands.Count == 0) {
			if (oncomplete != null) {
				oncomplete();
			}
			return;
		}

		Singleton<ResourceManager>.I.Load(commands,
			delegate(Dictionary<string, ResourceHolder> holders) {
				// A load that times out hands null: nothing is prepared, and the caller goes on.
				if (holders != null)
				foreach (KeyValuePair<string, ResourceHolder> item in holders)
				{
					// The first arrival wins; an existing key is not replaced.
					if (!prepared_bgm.ContainsKey(item.Key) && item.Value != null)
						prepared_bgm.Add(item.Key, item.Value.Resource as AudioClip);
				}
				if (oncomplete != null) {
					oncomplete();
				}
			},
			delegate(int load_progress) {
				// Example: 3 of 12 commands done gives PrepareBGMPer 0.25.
				if(load_progress == 0 || commands.Count == 0)
				{
					this.PrepareBGMPer = 0;
					return;
				}

				this.PrepareBGMPer = (float)load_progress / (float)commands.Count;
			}
			);
	}

	/// <summary>
	/// 指定したBGMをアンロードする
	/// </summary>
	public void UnLoadBGM(BGMClips clipindex)
	{
		// Only the prepared_bgm entry is removed; built-in clips are left alone.
		if (BGMClipPair.TABLE[(int)clipindex].is_builtin)
		{
			return;
		}
		string jingle = clipindex.ToString();
		if (prepared_bgm.ContainsKey(jingle))
		{
			prepared_bgm.Remove(jingle);
		}
	}
	/// <summary>
	/// 指定したSEをアンロードする
	/// </summary>
	public void UnLoadSE(SEClips clipindex)
	{
		if (SEClipPair.TABLE[(int)clipindex].is_builtin)
		{
			return;
		}
		string jingle = clipindex.ToString();
		if (prepared_bgm.ContainsKey(jingle))
		{
			prepared_bgm.Remove(jingle);
		}
	}
	/// <summary>
	/// 指定したジングルをアンロードする
	/// </summary>
	public void UnLoadJingle(JingleClips clipindex)
	{
		if (JingleClipPair.TABLE[(int)clipindex].is_builtin)
		{
			return;
		}
		string jingle = clipindex.ToString();
		if (prepared_bgm.ContainsKey(jingle))
		{
			prepared_bgm.Remove(jingle);
		}
	}

	/// <summary>
	/// Appends to the caller's list. SEs are included only when their table entry is marked
	/// preload, the opposite of what AddLoadCommand queues; BGMs and jingles are included whatever
	/// that flag says.
	/// </summary>
	public void LoadCommandSet(bool firstFlag, DynamicAtlas.ResourceLoader.PRIORITY priority, ref List<LoadCommand> commands, ref List<BGMClips> bgmClipIndex, ref List<SEClips> seClipIndex, ref List<JingleClips> jingleClipIndex)
	{
		// BGMのAudioClipをResourceManagerにロードしておく
		for (int i = 0; i < bgmClipIndex.Count; i++)
		{
			BGMClips clipIndex = bgmClipIndex[i];
			if (BGMClipPair.TABLE[(int)clipIndex].is_builtin)
				continue;
			string clipString = clipIndex.ToString();
			int contains_count = prepared_bgm.Where((KeyValuePair<string, AudioClip> bgm) => { return bgm.Key == clipString; }).Count();
			if (contains_count > 0)
				continue;
			if (Singleton<ResourceManager>.I.CheckFileExists(clipString))
			{
				var ver = BGMClipPair.TABLE[(int)clipIndex].version;
				if (TextureDownloader.HasKey(clipString))
					ver = TextureDownloader.GetVersion(clipString);
				commands.Add(new LoadCommand(clipString, priority, ver));
			}
			else
				commands.Add(new LoadCommand(clipString, null, null, priority, firstFlag));
		}

		// SEのAudioClipをResourceManagerにロードしておく
		for (int i = 0; i < seClipIndex.Count; i++)
		{
			SEClips clipIndex = seClipIndex[i];
			if (SEClipPair.TABLE[(int)clipIndex].is_builtin)
				continue;
			if (!SEClipPair.TABLE[(int)clipIndex].preload)
				continue;
			string clipString = clipIndex.ToString();
			int contains_count = prepared_bgm.Where((KeyValuePair<string, AudioClip> bgm) => { return bgm.Key == clipString; }).Count();
			if (contains_count > 0)
				continue;
			if (Singleton<ResourceManager>.I.CheckFileExists(clipString))
			{
				var ver = SEClipPair.TABLE[(int)clipIndex].version;
				if (TextureDownloader.HasKey(clipString))
					ver = TextureDownloader.GetVersion(clipString);
				commands.Add(new LoadCommand(clipString, priority, ver));
			}
			else
				commands.Add(new LoadCommand(clipString, null, null, priority, firstFlag));
		}

		// ジングルのAudioClipをResourceManagerにロードしておく
		for (int i = 0; i < jingleClipIndex.Count; i++)
		{
			JingleClips clipIndex = jingleClipIndex[i];
			if (JingleClipPair.TABLE[(int)clipIndex].is_builtin)
				continue;
			string clipString = clipIndex.ToString();
			int contains_count = prepared_bgm.Where((KeyValuePair<string, AudioClip> bgm) => { return bgm.Key == clipString; }).Count();
			if (contains_count > 0)
				continue;
			if(Singleton<ResourceManager>.I.CheckFileExists(clipString))
			{
				var ver = JingleClipPair.TABLE[(int)clipIndex].version;
				if (TextureDownloader.HasKey(clipString))
					ver = TextureDownloader.GetVersion(clipString);
				commands.Add(new LoadCommand(clipString, priority, ver));
			}
			else
				commands.Add(new LoadCommand(clipString, null, null, priority, firstFlag));
		}
	}

	public void PlayBGM(BGMClips clipIndex)
	{
		// The enum name is the current-file key, so asking for the playing track again does not
		// restart it.
		if (currentBGMFile.Equals(clipIndex.ToString()))
			return;

		AudioClip res = null;
		string jingle = clipIndex.ToString();
		if (BGMClipPair.TABLE[(int)clipIndex].is_builtin)
		{
			res = ResUtils.LoadResource("Sound/BGM/" + clipIndex.ToString()) as AudioClip;
		}
		else
		{
			if (prepared_bgm.ContainsKey(jingle))
			{
				res = prepared_bgm[jingle];
			}
			else {
				ResourceHolder itemHolder = Singleton<ResourceManager>.I.GetResource(jingle);
				if(itemHolder != null && itemHolder.Resource != null)
				{
					res = itemHolder.Resource as AudioClip;
				}
			}
		}

		// On a miss it switches to the table's fallback entry, ending the call when that entry's
		// name matches the current track.
		if (res == null)
		{
			clipIndex = BGMClipPair.TABLE[(int)clipIndex].fall_back;
			if (currentBGMFile.Equals(clipIndex.ToString()))
				return;
			res = ResUtils.LoadResource("Sound/BGM/" + BGMClipPair.TABLE[(int)clipIndex].fall_back.ToString()) as AudioClip;
		}

		if(currentBGM != null)
		{
			if ( currentBGM.clip != null)
			{
				ResUtils.UnloadResource(currentBGM.clip);
				currentBGM.clip = null;
			}
			Destroy(currentBGM.gameObject);
			currentBGM = null;
		}

		// currentBGMFile records the clip actually chosen, so after a fallback a repeated request
		// misses again and stops at the fallback check.
		currentBGMFile = clipIndex.ToString();
		currentBGM = (Instantiate(ResUtils.LoadResource("Prefabs/Sound/BGM")) as GameObject).GetComponent<AudioSource>();
		currentBGM.transform.parent = transform;

		currentBGM.clip = res;
		currentBGM.Play();
		SetBGMVolume(currentBGMVolume);

		BGM_Config_Controll();
	}

	/// <summary>
	/// この関数はリソースで直接読み込めるスタイルのものを取得する関数
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public static AudioClip GetClipOnlyResources(string path)
	{
		AudioClip _clip = null;

		// Caches by path in ClipDict; failed loads are not cached, so a missing path is tried
		// again on each call.
		if (ClipDict.TryGetValue(path, out _clip))
		{
			return _clip;
		}

		_clip = ResUtils.LoadResource(path) as AudioClip;

		if (_clip != null)
		{
			ClipDict.Add(path, _clip);
		}
		return _clip;
	}

	/// <summary>
	/// Created lazily and shared by all callers; Initialize clears it.
	/// </summary>
	public static Dictionary<string, AudioClip> ClipDict {
		get { 
			if (m_ClipDict == null) {
				m_ClipDict = new Dictionary<string, AudioClip>();
			}
			return m_ClipDict;
		}
	}

	/// <summary>
	/// A cached path is returned even when param is null; otherwise param loads the clip, and only
	/// a non-null result is cached.
	/// </summary>
	public static AudioClip GetClip(SEParameter param, string path)
	{
		AudioClip _clip = null;

		if (ClipDict.TryGetValue(path, out _clip))
		{
			return _clip;
		}

		if (param == null) {
			return null;
		}
		_clip = param.GetClip(path);

		if (_clip != null)
		{
			ClipDict.Add(path, _clip);
		}

		return _clip;
	}


	#region 非同期ロード制御

	/// <summary>
	/// サウンド非同期ロード管理
	/// </summary>
	public static IEnumerator SoundAsyncLoadExec()
	{
		// サウンドマネージャが生成されていない場合は生成されるまで待つ
		do {
			// The do-while yields at least one frame even when the instance already exists.
			yield return null;
		} while (EL_Singleton<SoundManager>.GetInstance() == null);

		//===========================================
		//		BGMリスト取得
		//===========================================
		DownLoadSoundList();
		// Waits for either flag: the failure callback sets both, the success callback only the
		// first.
		do {
			yield return null;
		} while (m_DownLoadSoundList == false && m_DownLoadSoundListFailed == false);
		// A server answer marked as an error still counts as success here, leaving the list null
		// so the download step is skipped.
		if(m_DownLoadSoundListFailed == false)
		{
			//===========================================
			//		アセットダウンロード
			//===========================================
			if (EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList != null) {
				CheckAndDownloadAssetBundle();
				do {
					yield return null;
				} while (m_CheckAndDownloadAssetBundle == false);
			}
			//===========================================
			//		UIの終了をトリガーにリソース取得
			//===========================================
			SoundPrepareUIBGM(false);
		}
		else
		{
			// When the list request fails, a list is built from the local tables and the UI set is
			// prepared with firstFlag true.
			SetStreamingAssetList();
			//===========================================
			//		UIの終了をトリガーにリソース取得
			//===========================================
			SoundPrepareUIBGM(true);
		}

		do {
			yield return null;
		} while (m_SoundPrepareUIBGM == false);


		// Update's SOUND_WAIT state moves on once this is set.
		SoundAsyncLoadFinish = true;
		yield break;
	}

	/// <summary>
	/// The flag is cleared before the request and set by the callback whatever the result
	/// dictionary holds.
	/// </summary>
	public static void CheckAndDownloadAssetBundle()
	{
		m_CheckAndDownloadAssetBundle = false;
		ResourceManager rm = Singleton<ResourceManager>.I;
		DynamicAtlas.ResourceLoader.PRIORITY _priority = DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE;
		List<AssetBundleModel> _assetModelList = EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList;
		if (s_OnAssetBundleDownloaded == null) {
			s_OnAssetBundleDownloaded = delegate(Dictionary<string, ResourceHolder> _res) {
				m_CheckAndDownloadAssetBundle = true;
			};
		}
		rm.CheckAndDownloadAssetBundle( _priority, _assetModelList , s_OnAssetBundleDownloaded, true );
	}

	/// <summary>
	/// Bridges the static coroutine to the instance: the cached callback only sets
	/// m_SoundPrepareUIBGM, which the coroutine polls.
	/// </summary>
	public static void SoundPrepareUIBGM(bool firstFlag)
	{
		m_SoundPrepareUIBGM = false;
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		if(s_OnPrepareUIBGMComplete == null)
		{
			s_OnPrepareUIBGMComplete = delegate(){ m_SoundPrepareUIBGM = true; };
		}
		instance.PrepareUIBGM(firstFlag, s_OnPrepareUIBGMComplete);
	}

	/// <summary>
	/// Resets both flags and the list before requesting /asset/sound; the success callback stores
	/// the list only when the model reports no error.
	/// </summary>
	public static void DownLoadSoundList()
	{
		m_DownLoadSoundList = false;
		m_DownLoadSoundListFailed = false;
		EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList = null;
		HTTPRequest2 rs = Singleton<HTTPRequest2>.I;
		string aPI = "/asset/sound";
		if(s_OnSoundListSuccess == null)
		{
			s_OnSoundListSuccess = delegate(UserAssetListModel userAssetList) {
				if(userAssetList.IsError() == false)
				{
					EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList = userAssetList.downloadSoundList;
				}
				m_DownLoadSoundList = true;
				m_DownLoadSoundListFailed = false;
			};
		}
		APISuccess<UserAssetListModel> aPISuccess = s_OnSoundListSuccess;
		if(s_OnSoundListFailed == null)
		{
			s_OnSoundListFailed = delegate() {
				m_DownLoadSoundList = true;
				m_DownLoadSoundListFailed = true;
			};
		}
		rs.RequestAPI<UserAssetListModel>(aPI, aPISuccess, s_OnSoundListFailed, null);
	}

	/// <summary>
	/// Builds a replacement asset list from the clip tables: each non-built-in entry among the
	/// first 33 BGM, 568 SE and 6 jingle indices becomes a model named after its clip enum with
	/// version 0.
	/// </summary>
	public static void SetStreamingAssetList()
	{
		AssetBundleModel _model = null;
		EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList = new List<AssetBundleModel>();
		for (int i = 0; i < 33; i++)
		{
			if (false == BGMClipPair.TABLE[i].is_builtin)
			{
				_model = new AssetBundleModel();
				_model.name = ((BGMClips)i).ToString();
				_model.version = 0;
				EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList.Add(_model);
			}
		}
		for (int i = 0; i < 568; i++)
		{
			if (false == SEClipPair.TABLE[i].is_builtin)
			{
				_model = new AssetBundleModel();
				_model.name = ((SEClips)i).ToString();
				_model.version = 0;
				EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList.Add(_model);
			}
		}
		for (int i = 0; i < 6; i++)
		{
			if (false == JingleClipPair.TABLE[i].is_builtin)
			{
				_model = new AssetBundleModel();
				_model.name = ((JingleClips)i).ToString();
				_model.version = 0;
				EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList.Add(_model);
			}
		}
	}

	/// <summary>
	/// Returns false as soon as ResourceManager.CheckResource accepts any listed name, and true
	/// when it accepts none or the list is empty.
	/// </summary>
	public static bool CheckStreamingAssetList()
	{
		foreach (AssetBundleModel item in EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList)
		{
			if (Singleton<ResourceManager>.I.CheckResource(item.name))
			{
				return false;
			}
		}
		return true;
	}

	#endregion //非同期ロード制御

	/// <summary>
	/// Chooses the field BGM by map: BGM_Game_DL on the first map, BGM_Game_Island2_DL everywhere
	/// else.
	/// </summary>
	public static BGMClips GetMainBGM()
	{
		if (PlayerController.sInstance.IsFirstMap())
		{
			return BGMClips.BGM_Game_DL;
		}
		return BGMClips.BGM_Game_Island2_DL;
	}
}
