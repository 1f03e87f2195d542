/*
 * Runs one processing facility on the map: its build timer, its queue of items being made, the
 * finished items waiting to be collected, and how it looks in each state. A build goes
 * StartBuilding or PurchaseSet, then BuildingCountDown in Update, then BuildingCompletion, a tap,
 * and the OpenFacility coroutine, which removes the cover and restores the real sprite. Production
 * goes SetItem or AddWaitItemList, then ItemCountDown in Update, then SetCompletionItem, then a
 * tap that runs OnTapCompletionItem. Start times are ticks at 10,000,000 per second, while wait
 * and build times are seconds. m_WaitItemList and m_WaitTimeList are parallel lists whose index 0
 * is the item in progress. StartSet rebuilds whichever state was saved.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ProcessingFacilityManager : MonoBehaviour
{
	/// <summary>
	/// Settings for collected-item icons: each icon clones prefab under box at positions[index], so
	/// the number of entries in positions limits how many icons can be generated.
	/// </summary>
	[System.Serializable]
	public class CompleteItemSettings
	{
		public exSprite	prefab;
		public Transform box;
		public List	<Vector3>	positions;
	}

	/// <summary>
	/// Enhancement display: spriteBase is shown when enhancement is possible, one lv sprite stands
	/// for each total ability level, and trophy appears once every ability is taken.
	/// </summary>
	[System.Serializable]
	public class EnhanceDecoration
	{
		public GameObject spriteBase;
		public List<exSprite> lv;
		public exSprite trophy;
	}

	[System.Serializable]
	public class SitSettings
	{
		public Transform	m_SitDownDirection;
		public Transform	m_SitDirection;
		public float		m_SitDownTime;
		public float		m_SitWaitTime;
	}

	//---------------------------------------------------------------------------------------------
	//Define
	//---------------------------------------------------------------------------------------------
	public const int MIN_FRAME_COUNT	= 3;
	/// <summary>
	/// Caps both the waiting queue in AddWaitItemList and the finished list in SetCompletionItem;
	/// further entries are silently ignored.
	/// </summary>
	public const int MAX_FRAME_COUNT	= 11;

	//Resources
	public	exSprite	m_ThisSprite		= null;

	public	int			m_ProcessingFacilityId = 0;
	/// <summary>
	/// NONE doubles as "not resolved yet", so a facility whose lookup returns NONE repeats the
	/// lookup on every read.
	/// </summary>
	private	ItemList	m_CachedProcessingFacilityItemList = ItemList.NONE;
	[HideInInspector]
	public	ItemList	m_ProcessingFacilityItemList
	{
		get
		{
			if (m_CachedProcessingFacilityItemList == ItemList.NONE)
			{
				// The id is cast to FACILITY_ID, and that enum member's name is looked up as an
				// item name to find this facility's own ItemList entry.
				m_CachedProcessingFacilityItemList = GameController.GetItemNameByName(((FACILITY_ID)m_ProcessingFacilityId).ToString ());
			}
			return m_CachedProcessingFacilityItemList;
		}
	}

	/// <summary>
	/// Shared item table indexed by (int)ItemList; m_ItemParam below returns the same array.
	/// </summary>
	private ItemListParam.InnerClass[] m_Param {
		get {
			return GameController.sInstance.m_ItemList.Param;
		}
	}

	/// <summary>
	/// Seconds since m_CookingStartTime, recomputed on every ItemCountDown and set to 0 when an
	/// item finishes; m_FixedTime holds the same value but is never reset.
	/// </summary>
	[HideInInspector] public	float		m_DeltaTime			= 0;
	[HideInInspector] public	float		m_FixedTime			= 0;
	/// <summary>
	/// Wait in seconds for the item at the head of the queue, already divided by its enhancement
	/// coefficient.
	/// </summary>
	[HideInInspector] public	float		m_WaitTime			= 0;
					/// <summary>
					/// Gates ItemCountDown in Update; SetItem and the cooking-resume path in
					/// StartSet set it, and it is cleared whenever an item finishes until the next
					/// item starts.
					/// </summary>
					bool					m_CountDownStartFlag= false;
					/// <summary>
					/// When set, the head item finishes on the next countdown regardless of elapsed
					/// time; it is cleared after one item unless m_ShortTimeAllFlag is also set.
					/// </summary>
					bool					m_ShortTimeFlag		= false;
					/// <summary>
					/// Keeps m_ShortTimeFlag set so that each later countdown finishes one more
					/// item until the queue is empty, when both flags reset.
					/// </summary>
					bool					m_ShortTimeAllFlag	= false;

	public	GameObject		m_GetItem			= null;
	public	string			m_SpriteName;

	[HideInInspector] public	List<ItemList>			m_ItemMenuList			= new List<ItemList>();
	/// <summary>
	/// Parallel to m_WaitItemList by index; UpdateWaitTimeList rebuilds it after items are inserted
	/// directly through AddWaitItemList.
	/// </summary>
	[HideInInspector] public	List<float>				m_WaitTimeList			= new List<float>();
	/// <summary>
	/// Production queue; entry 0 is the item whose timer is running.
	/// </summary>
	[HideInInspector] private	List<FacilityWaitItem>	m_WaitItemList			= new List<FacilityWaitItem>();
	[SerializeField] public		CompleteItemSettings	m_CompleteItemSettings	= new CompleteItemSettings();
	/// <summary>
	/// Pool of icon sprites that grows as needed and never shrinks; the active entries are the
	/// finished items, in order.
	/// </summary>
	[HideInInspector] public	List<exSprite>			m_CompletionItemSprites	= new List<exSprite>();
	public	exSprite[]				m_CompletionItem		= new exSprite[9];
	/// <summary>
	/// Finished items waiting for the player to tap, oldest first; OnTapCompletionItem always
	/// collects entry 0.
	/// </summary>
	private	List<FacilityCompItem>	m_CompletionItemList	= new List<FacilityCompItem>();

	public	List<GameObject>	m_WorkObjects;
	public	List<GameObject>	m_WorkNonActiveObjects; // 稼働中は消えているが、出ていて欲しいオブジェクト

	[SerializeField] private	GameObject[]	activateWhenOpen	= null; // これはここに現状維持で置いておくことにしました。
	[SerializeField] private	GameObject[]	m_NonActivateWhenOpen	= null;
	[SerializeField] private 	GameObject[]	m_BrokenObjects	= null;
	/// <summary>
	/// Character returned by CatController.ResumeFacility when a saved cooking session is restored.
	/// </summary>
	private	Character	m_WaitingChara	= null;
	
	public	GameObject	m_ExpStarParent		= null; 

	//家具強化
	public	EnhanceDecoration	m_EnhanceDecoration = null;

	/// <summary>
	/// A broken facility shows its damaged look, answers taps with the repair dialog or a caution,
	/// and skips the sprite reload in SetBuildingCover.
	/// </summary>
	[HideInInspector] public	bool					m_HadBroken				= false;
	
	// Building.
	private	bool					m_BuildingFlag			= false;
	/// <summary>
	/// Base build time in seconds from the item table; GetBuildingTime divides it by
	/// m_BuildingTimeCoefficient.
	/// </summary>
	[HideInInspector] public	float					m_BuildingTime			= 0;
	/// <summary>
	/// Tick timestamp of the build start; a nonzero value when StartSet runs means the build is
	/// resumed.
	/// </summary>
	[HideInInspector] public	long					m_BuildingStartTime		= 0;
	/// <summary>
	/// Set when the build timer has run out but the player has not yet tapped to open the facility.
	/// </summary>
	private	bool					m_BuildingCompletionFlag= false;
	/// <summary>
	/// Divisor for build time, so 2 halves the time; GetBuildingTime may raise it from an event and
	/// never lowers it.
	/// </summary>
	[HideInInspector] public	float					m_BuildingTimeCoefficient = 1; // 建設速度上昇係数.
	private	GameObject				m_BuildingCover			= null;
	[NonSerialized]public	BuildingCoverAnimationManager	m_BuildingCoverAnimationManager	= null;
	public	Vector3					m_BuildingCoverIconOffset	= Vector3.zero;
	public	bool					m_GenerateBuildingCover	= true; // 建物の幕の生成を制御する。

	// Working.
	public	List<Animation>			m_AnimationObjects		= new List<Animation>();
	private	Vector3[]				m_AnimationObjectsDefoultPosition;
	
	public	exSpriteAnimation		m_BaseAnimation			= null;
	public	exSpriteAnimation		m_BaseAnimation2			= null;
	[SerializeField]
	private exSpriteAnimation[]		m_workSpriteAnimation	= null;

	/// <summary>
	/// Tick timestamp at which the head item started; 0 means idle, and StartSet treats a nonzero
	/// value with a non-empty queue as a session to resume.
	/// </summary>
	[HideInInspector] public	long	m_CookingStartTime		= 0; // 料理を開始した時間.

	public	Vector3[]				ExtendGoPath;
	/// <summary>
	/// Wait positions relative to the facility's local position, each paired with a use flag in
	/// m_WaitLineUse, which Awake allocates only when positions exist.
	/// </summary>
	[HideInInspector] public	Vector3[]	m_WaitLinePos;
	[HideInInspector] public	bool[]		m_WaitLineUse;

	public	Transform		m_RunStartPoint;
	public	Transform[]		m_RunMiddlePoint;
	public	Transform		m_RunFinishPoint;
	public	Transform		m_WorkPoint;

	//----------追加----------
	// 待機時のアニメーションオブジェクトKey
	public	CharaAnime			m_PreWorkAnime;

	// 稼働中のアニメーションオブジェクトKey
	public	CharaAnime[]		m_workAnimes;

	//	ジャンプ中か
	public	bool				m_jump	= false;

	//	ジャンプするときの向き
	public	Character.DIRECTION	m_jumpDirection;

	//	作業をするときの向き
	public	Character.DIRECTION	m_workingDirection;

	//	座れる
	public	bool				m_IsSitEnable	= false;

	//	座る設定
	public	SitSettings			m_SitSettings	= new SitSettings ();
	
	//	フタあり
	public	bool				m_OpenDoor		= false;


	
	public	Vector3				m_NewWorkPoint	= Vector3.zero;

	public float	m_JumpVecter	= 1f;

	/// <summary>
	/// The sprite's unturned offset, recorded once so that turning and the cover swap can restore
	/// it; null until first recorded.
	/// </summary>
	private	Vector2?			m_PrevOffset;
	/// <summary>
	/// ObjectManager cached by Update on first need.
	/// </summary>
	private	ObjectManager		m_ChacheObj;
	/// <summary>
	/// Set when the cover collider image finishes loading, so Update can show the renderer once
	/// even in noRendererEnabled mode.
	/// </summary>
	private	bool				m_CoverFlag;

	[SerializeField] private	List<GameObject>	m_CloseDoorObjects;
	[SerializeField] private	List<GameObject>	m_OpenDoorObjects;

	/// <summary>
	/// Guards against starting a second enhancement level-up effect while one is playing.
	/// </summary>
	private	bool				m_IsEnhanceLevelUpEffecting;

	/// <summary>
	/// Particles made by CreateParticle, kept so ReleaseAllParticle can destroy them all.
	/// </summary>
	private	List<GameObject>	m_particles		= new List<GameObject>();

	/// <summary>
	/// Enhancement levels for this facility; it stays empty unless StartSet finds saved data or
	/// SetEnhanceSaveData replaces it.
	/// </summary>
	private	FacilityCommonModel.FacilityEnhanceSaveDataModel	m_EnhanceSaveData	= new FacilityCommonModel.FacilityEnhanceSaveDataModel();

	//---------------------------------------------------------------------------------------------
	//Event
	//---------------------------------------------------------------------------------------------
	void Awake()
	{
		// The facility is in FacilityBox from Awake until OnDestroy removes it.
		GameController.sInstance.FacilityBox.Register (this);

		if ( m_WaitLinePos != null && 0 < m_WaitLinePos.Length )
		{
			// Each wait position starts free; without positions the array stays null, so the
			// wait-line helpers need at least one position.
			m_WaitLineUse = new bool [ m_WaitLinePos.Length];
			for ( int ii = 0; ii < m_WaitLineUse.Length; ++ii )
			{
				m_WaitLineUse[ii] = false;
			}
		}

		//パナケシアを壊れている状態にする
		if ( m_ProcessingFacilityItemList == ItemList.DRESSMAKER	)
		{
			// ダメージには無いが、回避不可にしておく.
			m_HadBroken = true;
		}

	}
	
	void OnDestroy()
	{
		GameController.sInstance.FacilityBox.Unregister (this);
	}


	/// <summary>
	/// Loads and attaches the cover prefab only once; stripping "(Clone)" keeps its name
	/// "BuildingCover", which PurchaseSet skips when hiding children.
	/// </summary>
	void CreateBuildingCover()
	{
		if( m_BuildingCover == null )
		{
			m_BuildingCover = Instantiate( Resources.Load("BuildingCover") ) as GameObject;
			m_BuildingCover.SetActive( true );
			m_BuildingCover.name = m_BuildingCover.name.Replace ("(Clone)", string.Empty); // 名前の置き換え
			var coverTransform = m_BuildingCover.transform;
			coverTransform.parent = transform;
			coverTransform.localPosition = new Vector3(-1.903682f, -6.501619f, -0.05f);
			// The animation manager reference is cleared together with the cover in
			// SetBuildingCover.
			m_BuildingCoverAnimationManager = m_BuildingCover.GetComponent<BuildingCoverAnimationManager>();
		}
	}
	
	// C# 管理の配置物を使用するようになった現在は、基本的にこの関数は Start で一度しか実行されない。
	// C# 管理の配置物を使用しない場合は、isMapLoadFinish でのループを続けるはず。
	public	void StartSet () 
	{
		// 初始化坐标.
		if (m_ThisSprite != null && !m_PrevOffset.HasValue)
		{
			// Rebuilds the saved state at start-up and picks one of three paths: broken, building
			// or awaiting opening, or open, which may be resuming production. The offset is stored
			// unturned, so a turned sprite has its x mirrored back before it is kept.
			m_PrevOffset = !GetComponent<ObjectManager>().HasTurned ? m_ThisSprite.offset : new Vector2(- m_ThisSprite.offset.x, m_ThisSprite.offset.y);
		}
		
		var key = m_ProcessingFacilityId.ToString();
		// Enhancement save data is keyed by the facility id as a string, for example "16".
		if (SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance.ContainsKey(key))
		{
			m_EnhanceSaveData = SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance[key];
		}

		// Broken facilities only get their damaged look; the build and production state is not
		// restored for them.
		if ( m_HadBroken == true )
		{
			// ダメージを受けている場合は、損傷の外見.
			SetBuildingCover( false );
		}
		else
		{
			// 建物中に Quit した場合.
			if (m_BuildingStartTime != 0 || IsWrapping())
			{
				// Hides the facility behind the cover, then restores the build duration from the
				// item table.
				PurchaseSet();
				
				ItemListParam _itemList = GameController.sInstance.m_ItemList;
				ItemList useName = ItemList.NONE;
				// Finds the table entry whose ObjectName string equals this GameObject's name; if
				// several match the last one wins, and with none the NONE entry's WaitTime is
				// used.
				for( int ii = 0;ii < _itemList.Param.Length;ii++ )
				{
					if( _itemList.Param[ii].ObjectName.ToString() == name )
					{
						useName = _itemList.Param[ii].ObjectName;
						
					}
				}
				m_BuildingTime = _itemList.Param[(int)useName].WaitTime;
				m_BuildingFlag = true;
				SetBuildingCover( true );
				
				// Only an unfinished build brings its worker character back; a build awaiting the
				// opening tap does not.
				if (!IsWrapping())
				{
					CatController.ResumeBuild(gameObject);
				}

				// 短縮が行われていたかもしれないので.
				if (FriendIslandController.In())
				{
					// Update never counts down on the friend island, so completion is checked once
					// here; a negative elapsed time means the clock went backwards, and the start
					// is reset to now.
					float elapsedTime = GameController.GetDiffTime(m_BuildingStartTime); 
					// 差が出ている場合は、現在時刻に補正(長時間放置により PC の時刻が地底に行った可能性がある).
					if (elapsedTime < 0f)
					{
						m_BuildingStartTime = GameController.GetNowTime();
					}
					if (GetBuildingTime() <= elapsedTime)
					{
						BuildingCompletion();
					}
				}
			}
			else
			{
				// 料理中に Quit した場合.
				if (m_CookingStartTime != 0	&&	0 < m_WaitItemList.Count )
				{
					// Second-island facilities are registered with FacilityBuildController once
					// they are open.
					if ( FacilityUtil.IsSecondIslandFacility( m_ProcessingFacilityItemList ) == true )
					{
						FacilityBuildController.sInstance.Add( m_ProcessingFacilityItemList );
					}

					// Brings back every child that PurchaseSet may have hidden, then hides the
					// broken-state objects.
					foreach (Transform tran in transform)
					{
						tran.gameObject.SetActive(true);
					}
					foreach( GameObject objec in m_BrokenObjects)
					{
						objec.SetActive ( false );
					}

					// The renderer stays off while the sprite reloads; Update turns it back on
					// after the load and blit finish.
					m_ThisSprite.GetComponent<Renderer>().enabled = false;
					m_ThisSprite.CancelLoad();
					SpriteUtility.SetSpriteFromName(m_ThisSprite, m_SpriteName, ItemMaterialType.Default);
					m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);

					// Work objects are reset to idle, and each queued item's wait time is
					// recalculated from the item table and its stored coefficient.
					StopWorking();
					for( int ii = 0;ii < m_WaitItemList.Count;ii++ )
					{
						m_WaitTimeList.Add( GetWaitTime( m_WaitItemList[ii] ) );
					}
					// The queue is known to be non-empty here, so index 0 exists; the countdown
					// then continues from the saved m_CookingStartTime, which counts time spent
					// away.
					m_WaitTime = m_WaitTimeList[0];
					m_CountDownStartFlag = true;
					
					SetBuildingCover( false );
					// The returned character is kept for this facility.
					Character tmpchara = CatController.ResumeFacility(gameObject);
					m_WaitingChara = tmpchara;
				}
				else
				{
					// Open and idle: same visual restore as the cooking path but with no
					// countdown.
					if ( FacilityUtil.IsSecondIslandFacility( m_ProcessingFacilityItemList ) == true )
					{
						FacilityBuildController.sInstance.Add( m_ProcessingFacilityItemList );
					}
					
					foreach (Transform tran in transform)
					{
						tran.gameObject.SetActive(true);
					}
					foreach( GameObject objec in m_BrokenObjects)
					{
						objec.SetActive ( false );
					}

					m_ThisSprite.GetComponent<Renderer>().enabled = false;
					m_ThisSprite.CancelLoad();
					SpriteUtility.SetSpriteFromName(m_ThisSprite, m_SpriteName, ItemMaterialType.Default);
					m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
					
					StopWorking();

					SetBuildingCover( false );
				}
			}
		}

		// Runs on every path so the enhancement decoration matches the loaded save data.
		UpdateEnhanceDecoration();
	}


	/// <summary>
	/// The timers run every frame even when the facility is off screen; only the friend island
	/// stops them. The rendering work below is skipped off screen.
	/// </summary>
	void Update () 
	{
		// 建物や作業時間などの計算は画面外でも行っておく
		if ( ! FriendIslandController.In() )
		{
			if (m_CountDownStartFlag)
			{
				ItemCountDown();
			}

			if( IsBuilding )
			{
				BuildingCountDown();
			}
		}
		//フレームアウト時の処理
		if( GameCamera.OutOfScreen((Vector2)this.transform.position + Vector2.up, 7.5f) == true )
		{
			return;
		}

		if (m_ThisSprite != null)
		{
			if (m_ChacheObj == null)
			{
				// Fetched once and reused; the rendering logic needs the ObjectManager.
				m_ChacheObj = GetComponent<ObjectManager>();
			}

			if (m_ChacheObj != null)
			{
				if (m_ThisSprite.IsLoadComplete())
				{
					Renderer render = m_ThisSprite.GetComponent<Renderer>();
					
					// When the loaded texture is the cover collider image, the collider is made
					// convex and the sprite is shown at once, and m_CoverFlag records that.
					if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_ThisSprite))
					{
						if (m_ThisSprite.GetNowTextureName() == "BuildingCoverCollider") // テクスチャの状態 (画像が生成された時) で調べている.
						{
							MeshCollider collider = m_ThisSprite.GetComponent<MeshCollider>();
							if (collider != null)
							{
								collider.convex = true;
								render.enabled = true;
								m_CoverFlag = true;
							}
						}
					}

					// Decides visibility while the renderer is off: normally it shows once
					// ObjectManager is ready; in noRendererEnabled mode it shows only once after
					// the cover image loads, then stays hidden.
					if ( false == render.enabled )
					{
						if ( m_ThisSprite.noRendererEnabled == false )
						{
							render.enabled = false;

							if ( m_ChacheObj.IsReady() )
							{
								render.enabled = true;
							}
						}
						else
						{
							if ( m_CoverFlag == true )
							{
								render.enabled = true;
								m_CoverFlag = false;
							}
							else
							{
								render.enabled = false;
							}
						}
					}
				}
			}
		}

		// Collected-item icons are shown only after their dynamic sprite has loaded and the blit
		// notice arrived; icons still loading are kept hidden.
		int count = m_CompletionItemSprites.Count;
		for( int ii = 0;ii < count;++ii )
		{
			exSprite itemSprite = m_CompletionItemSprites[ii];
			if(	itemSprite.enabled == true &&
				itemSprite.gameObject.activeInHierarchy == true )
			{
				if( itemSprite.IsLoadComplete() == true )
				{
					if(DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(itemSprite))
					itemSprite.GetComponent<Renderer>().enabled = true;
				}
				else
				{
					itemSprite.GetComponent<Renderer>().enabled = false;
				}
			}

		}
	}

	/// <summary>
	/// True only on the second map, for the DRESSMAKER facility, and once extended area 13 is open.
	/// </summary>
	bool IsRepairable()
	{
		if ( PlayerController.sInstance.IsSecondMap() )
		{
			if (m_ProcessingFacilityItemList == ItemList.DRESSMAKER && EL_Singleton<ExtendAreaManager>.GetInstance().IsExtended(13))
			{
				return true;
			}
		}
		
		return false;
	}
	
	private void ShowRepairDialog()
	{
		UIController.OpenRepairFacilityDialog(this); 
	}

	/// <summary>
	/// Recomputes every wait time from the queue; m_WaitTime is left unchanged when the queue is
	/// empty.
	/// </summary>
	public	void	UpdateWaitTimeList	()
	{
		m_WaitTimeList.Clear();
		for( int ii = 0;ii < m_WaitItemList.Count;ii++ )
		{
			m_WaitTimeList.Add( GetWaitTime( m_WaitItemList[ii] ) );
		}

		if ( 0 < m_WaitItemList.Count )
		{
			m_WaitTime = m_WaitTimeList[0];
		}
	}

	/// <summary>
	/// Handles a tap by state: broken, then awaiting opening, then finished items to collect,
	/// otherwise the production menu.
	/// </summary>
	public void OnTap()
	{
		// damage
		if ( m_HadBroken )
		{
			if(IsRepairable())
			{
				if (m_ProcessingFacilityItemList == ItemList.DRESSMAKER && EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(FunctionType.DRESSMAKER))
				{
					ShowRepairDialog();
				}
				else
				{
					// "_" in the string is turned into a CRLF line break, so "A_B" becomes two
					// lines.
					var remark = GameString.GetString("ISLAND2_FIELDCAUTION2").Replace("_", "\r\n");
					TouchController.sInstance.CreateFieldCaution(transform, remark, Color.black, -1);
				}
			}
			else
			{
				var remark = GameString.GetString("FIELDCAUTION2").Replace("_", "\r\n");
				TouchController.sInstance.CreateFieldCaution(transform, remark, Color.black, -1);
			}
			
			return;
		}

		// building finish
		if ( IsWrapping() )
		{
			// A finished build is opened by the tap and its opening effect.
			OnTapCompletionFacility();
		}
		else
		{
			// normal
			if ( GetCompletionItemCount() == 0 )
			{
				// The menu opens only when no collected-item icons are active; otherwise one
				// finished item is collected per tap.
				ShowFacilityDialog();
			}
			else
			{
				OnTapCompletionItem();
			}
		}
	}

	private void ShowFacilityDialog()
	{
		// The menu list is rebuilt before the UI receives this facility; the migration speeches
		// and the bait tutorials follow.
		SetUpItemMenuList();
		UIController.SetFacility( this );
		ItemMoveToNewFacility(m_ProcessingFacilityId);
		if (!TutorialController.IsTutorialEnd("FishingLostBait"))
		{
			// Notifies the lost-bait tutorial only while it is unfinished and only for the bait
			// factory.
			GetFacilityInfoInItemList crowIF = new GetFacilityInfoInItemList(ItemList.FISHBAITFACTORY);
			if (m_ProcessingFacilityId == crowIF.GetFacilityId())
			{
				Tutorial_FishingLostBait.OnTapBaitFactory();
			}
		}
		// The create-bait tutorial is notified on every tap of the bait factory; any gating is
		// left to that tutorial.
		GetFacilityInfoInItemList baitIF = new GetFacilityInfoInItemList(ItemList.FISHBAITFACTORY);
		if (m_ProcessingFacilityId == baitIF.GetFacilityId())
		{
			Tutorial_FishingCreateBait.OnTapBaitFactory();
		}

		//SetGuideState
		if (!TutorialController.IsTutorialEnd("LetsExplorer"))
		{
			//jewerlystudioが開かれているか
			if (Tutorial_LetsExplorer.IsOnCloseJewelryStudioUI())
			{
				Tutorial_LetsExplorer.OnTapCreateScoop();
			}
		}
	}


	/// <summary>
	/// コントローラが釣具ファクトリーかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsBaitFactory()
	{
		// Facility id 16 is the one checked here.
		return m_ProcessingFacilityId == 16;
	}

	/// <summary>
	/// Collects the names of facilities that already exist somewhere: open (not building and not
	/// awaiting opening) on the current map, held in the player's box, or placed in the other map's
	/// saved object list.
	/// </summary>
	private static HashSet<string> GetAlreadyFacilities() {
		var already = new HashSet<string>();
		
		Dictionary<Vector2Int, int> itemList;
		
		foreach (ProcessingFacilityManager facility in GameController.GetFacilityTransforms()) {
			if (! (facility.IsBuilding || facility.IsWrapping())) {
				// Open means neither building nor waiting for the opening tap.
				already.Add(facility.name); // Hash なので不正なら入らないので追加でのエラーチェックは不要。
			}
		}
		
		foreach (string facilityName in FacilityUtil.GetFacilityNames()) {
			
			var item = GameController.GetItemNameByName(facilityName);

			if (PlayerController.InBox(item)) {
				already.Add(facilityName);
			}
			
			// The object list of whichever map is not the current one is read again for each name;
			// a null list adds nothing.
			itemList = SaveDataManager.GetObjectList(PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP ? MAP_TYPE.SECOND_MAP : MAP_TYPE.FIRST_MAP);
			if (itemList != null) {
				foreach (int it in itemList.Values) {
					if (it == (int)item) {
						already.Add(facilityName);
					}
				}
			}
		}
		
		return already;
		
	}

	private void SetUpItemMenuList()
	{
		// First pass: every unlocked item whose old or new facility id is this facility. NONE is
		// skipped, and item values double as table indexes.
		m_ItemMenuList.Clear();
		List<ItemList> candidates = new List<ItemList>();
		
		foreach( ItemList item in System.Enum.GetValues( typeof( ItemList ) ) )
		{
			if (item == ItemList.NONE)
			{
				// nothing.
			}
			else
			{
				// Items whose function is still locked never reach the menu.
				if ( ! EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(m_Param[(int)item].FunctionType))
				{
					continue;
				}
				
				if (m_Param[(int)item].FacilityId == m_ProcessingFacilityId || m_Param[(int)item].NewFacilityId == m_ProcessingFacilityId) {
					candidates.Add(item);
				}
			}
		}
		
		// Built lazily, and at most once per call, only when some item has moved to another
		// facility.
		HashSet<string> already = null;
		
		foreach (ItemList item in candidates) {
			// An item whose new facility is a different one is listed here only while that
			// facility does not exist yet; once it exists the item is made there instead.
			if (m_Param[(int)item].NewFacilityId != -1 && m_Param[(int)item].NewFacilityId != m_ProcessingFacilityId) { // 実際にいけるものだけ取得したいので、何処かで必要となる From と To の換算をスキップしてすでに存在する To を解除するため判定を入れた。
				if (already == null) {
					already = GetAlreadyFacilities();
				}
				if (already.Contains(((FACILITY_ID)(m_Param[(int)item].NewFacilityId)).ToString())) { // この双方向に死角がある場合は、向かう先に両方が存在したら、いない方が使われず、いる方が使われてしまう。
					continue;
				}
			}
			
			m_ItemMenuList.Add(item);
		}
		// Ordered by ItemMenuComparer: bait by bait unlock level, everything else by unlock level
		// and then object id.
		m_ItemMenuList.Sort(new ItemMenuComparer());
	}
	
	// まだ制作可能とは限らない(ショップと同じように条件を考え、本来それはここに info で存在している)
	public bool SetItem( int itemIndex )
	{
		// Takes the materials and queues one item; it returns false when the shop type is
		// unsupported or a material can't be paid. itemIndex is used both as an ItemList value and
		// as the table index.
		bool	arrival = true;
		var itemms = new Dictionary<ItemList, int>(ItemListComparer.Default);
		
		// Ordinary recipes have up to four material slots, taken in order and skipping NONE.
		if (m_ItemParam[itemIndex].AnyThingShopType == ShopType.NONE)
		{
			if(m_ItemParam[itemIndex].Material_0 != ItemList.NONE)
			{
				// AddItemCount with a negative amount takes the materials; once it reports false,
				// the later slots are not touched.
				arrival = PlayerController.AddItemCount ( m_ItemParam[itemIndex].Material_0, -m_ItemParam[itemIndex].MaterialCount_0 );
				
				itemms.Add(m_ItemParam[itemIndex].Material_0, m_ItemParam[itemIndex].MaterialCount_0);
			}
			
			if( arrival && m_ItemParam[itemIndex].Material_1 != ItemList.NONE ) 
			{
				arrival = PlayerController.AddItemCount ( m_ItemParam[itemIndex].Material_1, -m_ItemParam[itemIndex].MaterialCount_1 );
				
				itemms.Add(m_ItemParam[itemIndex].Material_1, m_ItemParam[itemIndex].MaterialCount_1);
			}
			
			if( arrival && m_ItemParam[itemIndex].Material_2 != ItemList.NONE )
			{
				arrival = PlayerController.AddItemCount ( m_ItemParam[itemIndex].Material_2, -m_ItemParam[itemIndex].MaterialCount_2 );
				
				itemms.Add(m_ItemParam[itemIndex].Material_2, m_ItemParam[itemIndex].MaterialCount_2);
			}
			
			if( arrival && m_ItemParam[itemIndex].Material_3 != ItemList.NONE ) 
			{
				arrival = PlayerController.AddItemCount ( m_ItemParam[itemIndex].Material_3, -m_ItemParam[itemIndex].MaterialCount_3 );
				
				itemms.Add(m_ItemParam[itemIndex].Material_3, m_ItemParam[itemIndex].MaterialCount_3);
			}
		} else if (m_ItemParam[itemIndex].AnyThingShopType == ShopType.FLOWER)
		{
			// Flower goods take their materials from the florist lot for the target item, paid in
			// the same stop-at-first-failure way.
			var target = ((ItemList)itemIndex);
			var sourceList = FlowerBedSettingsUtil.I.LoadLotFloristGoods(target);
			
			foreach (var item in sourceList)
			{
				if (arrival && item.Key != ItemList.NONE)
				{
					arrival = PlayerController.AddItemCount(item.Key, -1 * item.Value);
					itemms.Add(item.Key, item.Value);
				}
			}
		}
		else
		{
			UnityEngine.Debug.LogError("Request item is invalid type.");
			return false;
		}

		// A failed payment queues nothing and returns false.
		if(!arrival)
		{
			Debug.Log( "Facility couldn't create specified item " + ((ItemList)itemIndex) );
			return false;
		}

		// Current stock of each menu item that passes every unlock check, passed to the shutter UI
		// together with the consumed materials.
		var itemmsb = new Dictionary<ItemList, int>(ItemListComparer.Default);
		
		for ( int ii = 0; ii < m_ItemMenuList.Count; ++ii )
		{
			// An item counts only if its level is unlocked, its bait is unlocked, its function is
			// unlocked and the fishing level has been reached.
			if(	m_ItemParam[(int)m_ItemMenuList[ii]].IsUnlockedLevel == true &&
			    FishingController.IsUnlockBait( m_ItemMenuList[ii] ) && 
			    EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(m_ItemParam[(int)m_ItemMenuList[ii]].FunctionType) &&
			    m_ItemParam[(int)m_ItemMenuList[ii]].UnLockFishingLevel <= FishingController.GetLevel() )
			{
				itemmsb.Add(m_ItemMenuList[ii], PlayerController.GetItemCount(m_ItemMenuList[ii]));
			}
		}
		
		ShutterParentManager.sInstance.SetStepSort( true, itemms, itemmsb);
		ShutterNormalManager.sInstance.SetInnerShutter( itemms, itemmsb, true );
		// The clock starts only when the queue was empty; adding behind a running item must not
		// restart its timer.
		if( m_WaitItemList.Count == 0 )
		{
			m_CookingStartTime = GameController.GetNowTime();
		}
		
		// The enhancement time coefficient is stored with each item, so later upgrades do not
		// change items already queued.
		var info = new FacilityWaitItem ( (ItemList) itemIndex, FacilityEnhanceUtil.GetTimeCoefficient (m_EnhanceSaveData) );
		m_WaitItemList.Add(info);
		
		UIController.SetFacilityReserve( m_WaitItemList, this, false );
		m_WaitTimeList.Add( GetWaitTime(info) );
		// Index 0 is the head item, which is not always the one just added.
		m_WaitTime = m_WaitTimeList[0];
		m_CountDownStartFlag = true;

		return true;
	}

	public List<FacilityWaitItem> GetWaitItemList()
	{
		return m_WaitItemList;
	}

	/// <summary>
	/// Inserts at position frameCount, which must lie between 0 and the current count; a full queue
	/// ignores the call. The wait times are not updated here; UpdateWaitTimeList does that.
	/// </summary>
	public void AddWaitItemList( int frameCount, ItemList item, float timeCoefficient )
	{
		if(m_WaitItemList.Count < MAX_FRAME_COUNT)
		{
			m_WaitItemList.Insert( frameCount, new FacilityWaitItem( item, timeCoefficient));
		}
	}

	public void ItemCountDown()
	{
		// Elapsed seconds for the head item since m_CookingStartTime; a negative value means the
		// clock went backwards, and the start is reset to now.
		m_DeltaTime = GameController.GetDiffTime (m_CookingStartTime);
		m_FixedTime = GameController.GetDiffTime (m_CookingStartTime);
		// 時刻改ざんへの対応.
		if (m_DeltaTime < 0f)
		{
			m_CookingStartTime = GameController.GetNowTime();
		}

		// Finishes at most one item per call, so a long absence clears one queued item per frame.
		if (m_DeltaTime >= m_WaitTime || m_ShortTimeFlag)
		{
			m_CountDownStartFlag = false;
			m_DeltaTime = 0;
			UIController.GetDialog<UseRubyDialog>("DialogUseRuby").m_FinishTimerFlag = true;
			// Whether an enhancement rare drop happens is decided at the moment the item finishes.
			SetCompletionItem ( m_WaitItemList[0].item, FacilityEnhanceUtil.HasRareItemDropped (m_EnhanceSaveData));

			// The head entries of both parallel lists are dropped together.
			m_WaitItemList.Remove(m_WaitItemList[0]);
			UIController.SetFacilityReserve ( m_WaitItemList, this, true );
			m_WaitTimeList.Remove(m_WaitTimeList[0]);

			// 作業を終える.
			if ( m_WaitTimeList.Count == 0 )
			{
				// An empty queue stops the work visuals and resets m_CookingStartTime to 0.
				FinishWorkingCat();
			}
			
			// 次の食材が存在している場合は、次のカウントダウンを開始する.
			if( m_WaitItemList.Count > 0 && m_WaitTimeList.Count > 0)
			{
				m_CountDownStartFlag = true;
				// Normally the next start is the previous start plus the previous wait, in ticks,
				// so time spent away counts toward later items: start T, waits 30 and 20, checked
				// at T+60 s, the first finishes, the start moves to T+300,000,000 ticks, and the
				// second finishes on the next frame. After a shortcut the next item starts now.
				m_CookingStartTime = m_ShortTimeFlag == false ? m_CookingStartTime + (long)(m_WaitTime * 1000.0f * 1000.0f * 10.0f) : GameController.GetNowTime();
				m_WaitTime = m_WaitTimeList[0];
				
				// Single shortcut: cleared after one item. Shortcut-all: kept for the rest of the
				// queue.
				if( m_ShortTimeAllFlag == false )
				{
					m_ShortTimeFlag = false;
				}
			}
			else
			{
				// Queue emptied, so both shortcut flags are reset.
				m_ShortTimeFlag = false;
				m_ShortTimeAllFlag = false;
			}
		}
	
	}

	/// <summary>
	/// Reservation slots are kept per facility id by PlayerController.
	/// </summary>
	public int GetFacilityReservableCount()
	{
		return PlayerController.GetFacilityReservableCount(m_ProcessingFacilityId);
	}

	public void AddFacilityCount()
	{
		PlayerController.AddFacilityCount(m_ProcessingFacilityId);
	}

	/// <summary>
	/// Finishes only the head item on the next countdown.
	/// </summary>
	public void SetShortTimeFlag()
	{
		m_ShortTimeFlag = true;
	}

	/// <summary>
	/// Finishes the whole queue, one item per countdown.
	/// </summary>
	public void SetShortTimeAllFlag()
	{
		m_ShortTimeFlag		= true;
		m_ShortTimeAllFlag	= true;
	}

	/// <summary>
	/// Silently ignored once MAX_FRAME_COUNT finished items are waiting.
	/// </summary>
	public	void		SetCompletionItem		( ItemList item, bool isRareItem )
	{
		if(	MAX_FRAME_COUNT <= m_CompletionItemList.Count )
		{
			return;
		}

		m_CompletionItemList.Add ( new FacilityCompItem ( item, isRareItem) );
		SetCompletionItemIcon ();

		UIController.CloseMineFacilityUI ( this );
	}

	public List<FacilityCompItem> GetCompletionItemList()
	{
		return m_CompletionItemList;
	}
	
	/// <summary>
	/// Grows the icon pool to the number of finished items, hides every icon, then shows one per
	/// finished item in list order with its renderer off until Update sees the load complete.
	/// </summary>
	private void SetCompletionItemIcon()
	{
		if( m_CompletionItemSprites.Count < m_CompletionItemList.Count )
		{
			for( int ii = 0;ii < m_CompletionItemList.Count;ii++ )
			{
				if( m_CompletionItemSprites.Count <= ii )
					m_CompletionItemSprites.Add( GenerateCompletionItem ( ii ) );
			}
		}
		
		for (int ii = 0; ii < m_CompletionItemSprites.Count; ++ii)
		{
			m_CompletionItemSprites[ii].gameObject.SetActive(false);
		}
		
		for( int ii = 0;ii < m_CompletionItemList.Count;ii++ )
		{
			m_CompletionItemSprites[ii].gameObject.SetActive(true);
			
			m_CompletionItemSprites[ii].CancelLoad();
			// A rare drop shows the rare-item icon in place of the product.
			if( m_CompletionItemList[ii].isRareItem == true )
			{
				SpriteUtility.SetItemSprite3 ( m_CompletionItemSprites[ii], ItemList.FACILITYENHANCERAREITEM, ItemMaterialType.Default );
			}
			else
			{
				SpriteUtility.SetItemSprite3 ( m_CompletionItemSprites[ii], m_CompletionItemList[ii].item, ItemMaterialType.Default );
			}
			m_CompletionItemSprites[ii].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			
			m_CompletionItemSprites[ii].GetComponent<Renderer>().enabled = false;
		}


		// The facility UI closes only when every pooled icon is in use, for example 3 icons and 3
		// finished items; after a collection leaves 2 of 3 it stays open.
		var icoUl = GetCompletionItemCount();
		var sliceC = m_CompletionItemSprites.Count;
		
		if (icoUl == sliceC) {
			UIController.CloseFacility();
		}
	}

	/// <summary>
	/// Collects the oldest finished item, giving FacilityItemCount pieces with a minimum of 1 (0 or
	/// 1 gives 1, 4 gives 4). If the inventory refuses, nothing changes.
	/// </summary>
	private void OnTapCompletionItem()
	{
		ItemList getItem = m_CompletionItemList[0].item;
		ItemListParam.InnerClass itemparam = GameController.sInstance.m_ItemList.Param[(int)m_CompletionItemList[0].item];
		int itemCount = 1 >= itemparam.FacilityItemCount ? 1 : itemparam.FacilityItemCount;
		
		bool	resisit = false;
		
		resisit = PlayerController.AddItemCount(m_CompletionItemList[0].item, itemCount);
		if( resisit == true )
		{
			// Achievement and mission counters use the GameObject name as the facility key.
			AchievementController.sInstance.CountUpFacility(gameObject.name, itemCount);
			MissionController.I.AddCount(MissionType.FACILITY, itemCount, gameObject.name);
			// レアアイテムアイコンを一緒に表示させちゃう方針となったので、
			if(m_CompletionItemList[0].isRareItem)
			{
				// The rare item's pickup animation plays first and the product's follows 0.25
				// seconds later.
				PlayerController.AddItemCount(ItemList.FACILITYENHANCERAREITEM, 1);
				StartCoroutine(CreateGetItem(ItemList.FACILITYENHANCERAREITEM, 1, 0f));
				StartCoroutine(CreateGetItem(getItem, itemCount, 0.25f));
			}
			else
			{
				StartCoroutine(CreateGetItem(getItem, itemCount, 0f));
			}
			
			// The icon layout is refreshed after the removal, so the remaining items move down one
			// slot.
			m_CompletionItemList.Remove(m_CompletionItemList[0]);
			SetCompletionItemIcon();
			
			// FishingBait の場合は経験値星は出さない
			if( itemparam.ShopType != ShopType.FISHINGBAIT )
			{
				// Every finished item except fishing bait also spawns an experience star.
				GameController.CreateExpStar( m_ExpStarParent.gameObject, Vector3.back, itemparam.ObjectName, true);
			}

			if (EL_Singleton<BonusItemController>.I != null)
			{
				// The bonus lot falls back from the product's table to this facility's table and
				// then to the shared NONE table; the last fallback is skipped when the product is
				// NONE.
				var lots = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.FACILITY, getItem, 1);
				
				// 商品に設定が無かった場合は建物に設定された抽選結果を使う
				if (lots == null || lots.Count <= 0)
				{
					lots = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.FACILITY, m_ProcessingFacilityItemList, 1);
				}
				
				// 抽選結果が無かった場合は設備共通の設定を使う
				if (lots == null || lots.Count <= 0)
				{
					if (getItem != ItemList.NONE)
					{
						lots = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.FACILITY, ItemList.NONE, 1);
					}
				}
				
				if (lots != null && lots.Count > 0)
				{
					// Each lot expands into lot.count copies, for example 2 of A and 1 of B give
					// [A, A, B].
					var items = new List<ItemList>();
					foreach (var lot in lots)
					{
						for (int count = 0; count < lot.count; count++)
						{
							items.Add(lot.item);
						}
					}
					
					EL_Singleton<BonusItemController>.I.ShowDropItem(items, transform.position);
				}
			}
		}
	 	
	}
	 
	/// <summary>
	/// Waits delay seconds, then spawns count flying icons 0.1 seconds apart, each starting at the
	/// first icon slot's screen position converted into the UI camera's space.
	/// </summary>
	private IEnumerator CreateGetItem(ItemList itemName, int count, float delay)
	{
		yield return new WaitForSeconds(delay);
			int i = 0;
			while (i < count)
			{
				GameObject item = Instantiate (m_GetItem);
				item.transform.parent = UIController.sInstance.m_ShutterIcon;
				var screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint (m_CompletionItemSprites [0].transform.position);
				item.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint (new Vector3 (screenPos.x, screenPos.y, 0));
				// The icon's local z is set to 1 after the screen-to-world conversion.
				item.transform.localPosition = new Vector3 (item.transform.localPosition.x, item.transform.localPosition.y, 1);
				item.GetComponent<UIGetItemAnimation> ().SetItemSprite (itemName, UIGetItemAnimation.TARGET_TYPE.SHUTTER);
				yield return new WaitForSeconds (0.1f);
				i++;
			}
	}

	/// <summary>
	/// Counts active icons rather than list entries; SetCompletionItemIcon keeps the two equal.
	/// </summary>
	public int GetCompletionItemCount()
	{
		int count = 0;
		for(int ii = 0; ii < m_CompletionItemSprites.Count; ++ii )
		{
			if (m_CompletionItemSprites[ii].gameObject.activeSelf)
			{
				count++;
			}			
		}
		return count;
	}

	/// <summary>
	/// index must be a valid entry in positions; the icon is parented under box at unit scale.
	/// </summary>
	private exSprite GenerateCompletionItem( int index )
	{
		exSprite item = Instantiate(m_CompleteItemSettings.prefab);
		var tran = item.transform;
		tran.parent = m_CompleteItemSettings.box;
		tran.localPosition = m_CompleteItemSettings.positions[index];
		tran.localScale = Vector3.one;
		return item;
	}

	/// <summary>
	/// The resource is instantiated at the facility's origin and tracked for ReleaseAllParticle.
	/// </summary>
	public GameObject CreateParticle(string _resName)
	{
		GameObject particle = (GameObject)Instantiate(ResUtils.LoadResource(_resName));
		
		particle.transform.parent = transform;
		particle.transform.localPosition = Vector3.zero;
		particle.transform.localScale = Vector3.one;
		m_particles.Add(particle);
		return particle;
	}

	public void ReleaseAllParticle()
	{
		foreach(GameObject obj in m_particles)
		{
			Destroy(obj);
		}
		
		m_particles.Clear();
	}

	public bool CanStorage
	{
		get
		{
			// Storing needs an idle facility: nothing queued, not building, nothing to collect,
			// and not awaiting the opening tap.
			return ! IsCreating && ! IsBuilding && ! HasCompletedItem && ! m_BuildingCompletionFlag;
		}
	}

	public bool IsBuilding
	{
		get
		{
			return m_BuildingFlag;
		}
	}

	public bool IsOpening
	{
		get
		{
			// Open means neither building nor waiting for the opening tap.
			return ! m_BuildingFlag && ! m_BuildingCompletionFlag;
		}
	}

	public bool IsCreating
	{
		get
		{
			// True while any item is queued, including the one in progress.
			return 0 < m_WaitItemList.Count;
		}
	}

	public bool IsCreatingItem( ItemList target )
	{
		for( int ii = 0; ii < m_WaitItemList.Count; ii++ )
		{
			if( m_WaitItemList[ii].item == target )
			{
				return true;
			}
		}
	   return false;
	}

	public bool HasCompletedItem
	{
		get
		{
			return 0 < m_CompletionItemList.Count;
		}
	}

	public bool IsOpeningDoor
	{
		get { return m_OpenDoor; }
	}


	public int FacilityItemListId
	{
		get
		{
			// Maps the facility id to its ItemList through GetFacilityInfoInFacilityId.
			GetFacilityInfoInFacilityId info = new GetFacilityInfoInFacilityId( m_ProcessingFacilityId );
			return (int)info.GetItemList();
		}
	}

	// ドロップ効果中、猫がこちらに向かおうとする対象の位置.
	public Vector3 GoCatTarget
	{
		get
		{
			// Local run start point, mirrored when the facility is flipped.
			return _TurnPosition ( m_RunStartPoint );
		}
	}

	private ItemListParam.InnerClass[] m_ItemParam {
		get {
			return GameController.sInstance.m_ItemList.Param;
		}
	}
	
	// Turn position.
	private	Vector3	_TurnPosition ( Transform trans )
	{
		// A null transform gives Vector3.zero; a negative x scale mirrors the local x, so (2, 1,
		// 0) becomes (-2, 1, 0).
		if ( trans == null ) { return Vector3.zero; }
		
		Vector3 prePosition = trans.localPosition;
		
		if ( transform.localScale.x < 0 )
		{
			prePosition = Vector3.Scale ( prePosition, new Vector3 ( -1f, 1f, 1f ) );
		}
		
		return prePosition;
	}

	private float _GetXScale()
	{
		ObjectManager om = GetComponent<ObjectManager>();
		// Sign used on sprite x scale so that turned facilities stay mirrored.
		return om.HasTurned ? -1f : 1f;
	}
	
	/*--------------------------------------------------------------------
	 *	建物作成カバー処理
	 *(⌒` ´⌒)※Start()から呼び出し
	 --------------------------------------------------------------------
	 */
	public void SetBuildingCover (bool visibility, bool isPresent = false)
	{
		// true swaps the sprite for the large cover collider image and shows the cover; false
		// restores the facility sprite and scale and removes the cover, but a broken facility
		// keeps its damaged sprite.
		float xscale = _GetXScale ();

		// 建物作成中カバー表示する時
		if( visibility == true)
		{
			// 初始化坐标.
			if (m_ThisSprite != null && !m_PrevOffset.HasValue)
			{
				// Same unturned-offset capture as StartSet, in case this runs first.
				m_PrevOffset = !GetComponent<ObjectManager>().HasTurned ? m_ThisSprite.offset : new Vector2(- m_ThisSprite.offset.x, m_ThisSprite.offset.y);
			}
			
			if(string.IsNullOrEmpty( m_SpriteName ) == false)
			{
				// With a sprite name set, the cover image gets offset (0, 2) and scale 0.09, with
				// x mirrored when turned.
				m_ThisSprite.offset = new Vector2 (0.0f, 2.0f);
				m_ThisSprite.scale = new Vector2(0.09f * xscale, 0.09f);

				m_ThisSprite.GetComponent<Renderer>().enabled = false;
				m_ThisSprite.CancelLoad();
				SpriteUtility.SetSpriteFromName(m_ThisSprite, "BuildingCoverCollider", ItemMaterialType.Default);
				m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			}
		}
		else	// 建物作成中カバー表示しない時
		{
			// The stored unturned offset is mirrored again for a turned facility.
			if (m_PrevOffset.HasValue)
			{
				m_ThisSprite.offset = !GetComponent<ObjectManager>().HasTurned ? m_PrevOffset.Value : new Vector2(- m_PrevOffset.Value.x, m_PrevOffset.Value.y);
			}
			
			// Facility ids 16 and 24 use their own sprite scales; every other facility uses
			// 0.0315.
			if (m_ProcessingFacilityId == 16)
			{
				m_ThisSprite.scale = new Vector2(0.025f * xscale, 0.025f);
			}
			else if (m_ProcessingFacilityId == 24)
			{
				m_ThisSprite.scale = new Vector2(0.026f * xscale, 0.026f);
			}
			else
			{
				m_ThisSprite.scale = new Vector2(0.0315f * xscale, 0.0315f);
			}

			// Only a working facility gets its real sprite, a non-convex collider and an immediate
			// cover removal; a destroyed cover compares equal to null, so the cover steps below
			// skip it.
			if ( m_HadBroken == false )
			{
				m_ThisSprite.GetComponent<Renderer>().enabled = false;
				m_ThisSprite.CancelLoad();
				SpriteUtility.SetSpriteFromName(m_ThisSprite, m_SpriteName, ItemMaterialType.Default);
				m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
				
				MeshCollider collider = m_ThisSprite.GetComponent<MeshCollider>();
				if (collider != null)
				{
					collider.convex = false;
				}
				
				DestroyImmediate(m_BuildingCover);
			}
		}
		
		// 作成中カバー表示設定
		if (m_BuildingCover != null)
		{
			// A cover that still exists is shown or hidden, and its icon and its present or
			// building view are set to match.
			m_BuildingCover.SetActive(visibility);
			
			exSprite iconSprite = m_BuildingCover.transform.FindChild("CoverLeft/Panel/BuildingIcon").GetComponent<exSprite>();
			SpriteUtility.SetItemSprite3 ( iconSprite, m_ProcessingFacilityItemList, ItemMaterialType.Default );
			iconSprite.transform.GetComponent<Renderer>().enabled = visibility;
			
			m_BuildingCover.transform.FindChild("isPresent").gameObject.SetActive( isPresent );
			m_BuildingCover.transform.FindChild("isBuilding").gameObject.SetActive( !isPresent );
		}
		
		// 建物のコライダーを修正（建物作成カバーに合うよう大きくしている）
		if (m_ThisSprite != null && m_ThisSprite.meshFilter.sharedMesh != null)
		{
			// Clearing and then reassigning sharedMesh makes the MeshCollider rebuild from the
			// sprite's current mesh, so the clickable area follows the cover or the facility
			// image.
			Mesh mesh = m_ThisSprite.meshFilter.sharedMesh;
			MeshCollider meshCollider = m_ThisSprite.GetComponent<MeshCollider>();
			if (meshCollider)
			{
				meshCollider.sharedMesh = null;
				meshCollider.sharedMesh = mesh;
			}
		}

		// Facilities set not to generate a cover stop here, so they never create or destroy one.
		if ( m_GenerateBuildingCover == false ) { return; }

		// 建物作成カバー生成
		if (visibility)
		{
			// The cover is created if needed, then its icon is placed at m_BuildingCoverIconOffset
			// and loaded at once.
			CreateBuildingCover();
			
			exSprite iconSprite = m_BuildingCover.transform.FindChild("CoverLeft/Panel/BuildingIcon").GetComponent<exSprite>();
			iconSprite.transform.localPosition = m_BuildingCoverIconOffset;
			iconSprite.CancelLoad();
			SpriteUtility.SetItemSprite3 ( iconSprite, m_ProcessingFacilityItemList, ItemMaterialType.Default );
			iconSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			iconSprite.transform.GetComponent<Renderer>().enabled = visibility;

			m_BuildingCover.transform.FindChild("isPresent").gameObject.SetActive( isPresent );
			m_BuildingCover.transform.FindChild("isBuilding").gameObject.SetActive( !isPresent );
		}
		// 建物作成カバー削除
		else
		{
			// Destroying the cover also clears both references, so CreateBuildingCover makes a new
			// one next time.
			if (m_BuildingCover != null)
			{
				Destroy(m_BuildingCover);
				m_BuildingCoverAnimationManager = null;
				m_BuildingCover = null;
			}
		}
	}

	 // 表示順を考えると逆順で検索する
	public int GetBlankWaitLine( int index = -1 )
	{ 
		// Searches from the last slot down; with no index it returns the highest free slot,
		// otherwise the highest free slot below index, and -1 if none. With slots 0 and 1 free and
		// index 2, it returns 1.
		for( int ii = m_WaitLineUse.Length -1; ii >= 0; ii-- )
		{
			if( m_WaitLineUse[ii] == false )
			{
				if( index == -1 )
				{
					return ii;
				}
				else if(ii < index)
				{
					return ii;
				}
			}
		}

		return -1;
	}
	
	// 使用ステータスを変更する
	public bool	SetWaitLineUse( int index, bool flag )
	{	  
		// An out-of-range index changes nothing and returns false.
		if( index < 0 || index >= m_WaitLineUse.Length )
		{
			return false;
		}
 
		m_WaitLineUse[index] = flag;
		return true;
	}

	public Vector3 GetWaitLinePos( int index )
	{
		if( index < 0 || index >= m_WaitLineUse.Length )
		{
			return Vector3.zero;
		}

		// Returns a position in the facility's parent space; out-of-range indexes give
		// Vector3.zero.
		return m_WaitLinePos[index] + this.transform.localPosition;

	}
	
	//加工待ち時間取得.
	private	float GetWaitTime		( FacilityWaitItem waitItem )
	{
		// Base time divided by the coefficient: 60 seconds at coefficient 1.5 gives 40. Items that
		// moved to this facility use NewWaitTime in place of WaitTime.
		int index = (int)waitItem.item;
		float timeCoefficient = waitItem.timeCoefficient;
		// new_facility_id に差がある場合は、そちらを作る工房.
		if ( m_ItemParam [ index ].NewFacilityId == m_ProcessingFacilityId )
		{
			return ( m_ItemParam[ index ].NewWaitTime * ( 1f / timeCoefficient ) );
		}

		return ( m_ItemParam[ index ].WaitTime * ( 1f / timeCoefficient ) );
	}

	#region building
	
	public	bool	IsWrapping ()
	{
		return m_BuildingCompletionFlag;
	}
	
	public	void	SetBuildingCompletionFlag ( bool flag )
	{
		m_BuildingCompletionFlag = flag;
	}
	
	/// <summary>
	/// Shows the cover and hides every child except the completion icons and the cover itself.
	/// </summary>
	public void PurchaseSet()
	{
		SetBuildingCover( true );
		
		foreach (Transform tran in transform)
		{
			if(tran.name != "CompletionItems" && tran.name != "BuildingCover")
			{
				tran.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Starts a new build now from the item table's wait time; it also clears the broken state.
	/// </summary>
	public	void StartBuilding ()
	{
		m_BuildingStartTime = GameController.GetNowTime();
		m_BuildingTime = GameController.sInstance.m_ItemList.Param[(int)m_ProcessingFacilityItemList].WaitTime;
		m_HadBroken = false;
		m_BuildingFlag = true;
	}
	
	private	void	BuildingCountDown	()
	{
		// A negative elapsed time means the clock went backwards, and the start is reset to now.
		float deltaTime = GameController.GetDiffTime (m_BuildingStartTime);
		// 時刻改ざんへの対応.
		if (deltaTime < 0f)
		{
			m_BuildingStartTime = GameController.GetNowTime();
		}

		if( GetBuildingTime() <= deltaTime)
		{
			BuildingCompletion();
		}
	}
	
	///<summnary>残り時間（秒）取得</summnary>
	public	int GetBuildingRemainingTime()
	{
		if(IsBuilding)
		{
			// Remaining whole seconds, truncated toward zero; calling it outside a build logs an
			// error and returns 0.
			return (int)(GetBuildingTime () - GameController.GetDiffTime (m_BuildingStartTime));
		}
		
		Debug.LogError("Invalid request.");
		return 0;
	}

	///<summnary>短縮可能状態か</summnary>
	public bool IsBuildingShortageEnable()
	{
		// True whenever the coefficient differs from 1.
		return m_BuildingTimeCoefficient != 1; // 条件付き用、フラグ用関数.
	}
	
	///<summnary>メーター表示のスケールを返します (0→1)</summnary>
	public float GetBuildingMeterScale()
	{
		float deltaTime = GameController.GetDiffTime ( m_BuildingStartTime ) ;
		// Build progress from 0 to 1, capped at 1: 900 seconds into an 1800-second build gives
		// 0.5.
		return Mathf.Min ( deltaTime / GetBuildingTime() , 1f );
	}
	
	public	int	GetRemainingTime()
	{
		// 待ち時間の合計
		int remain = 0;
		// Sums the full wait of every queued item, each truncated to whole seconds, including the
		// one in progress; time already elapsed is not subtracted.
		if(m_WaitTimeList.Count > 0)
		{
			for( int ii = 0;ii < m_WaitTimeList.Count;ii++ )
			{
				remain += (int)m_WaitTimeList[ii];
			}
		}

		return remain;
	}

	public	void SkipTime()
	{
		// Moves the build start back by the build time in seconds times 10,000,000 ticks, so the
		// next BuildingCountDown completes the build. Outside a build it does nothing.
		if ( ! IsBuilding ) { return; }

		m_BuildingStartTime = GameController.GetNowTime () - ((long)GetBuildingTime() * (long)10000000);
	}
	
	///<summnary>建築にかかる時間を返します</summnary>
	private float GetBuildingTime()
	{
		// An active building-time event can only raise the coefficient, and the raised value
		// stays. With m_BuildingTime 3600 and coefficient 2 the build takes 1800 seconds.
		if( EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null &&
			EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.ContainsKey(m_ProcessingFacilityItemList) &&
		    EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[m_ProcessingFacilityItemList].eventRemaining > 0 &&
		    m_BuildingTimeCoefficient < float.Parse(EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[m_ProcessingFacilityItemList].timeCoefficient ) )
		{
			m_BuildingTimeCoefficient = float.Parse(EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[m_ProcessingFacilityItemList].timeCoefficient );
		}
		return m_BuildingTime / m_BuildingTimeCoefficient;
	}
	
	/// <summary>
	/// Sends the skip log: while building, one entry for the building; otherwise one entry for the
	/// head item, or with isSkipAll one entry per distinct queued item with its count and summed
	/// ruby cost.
	/// </summary>
	public	void	SendSkipTimeActionLog	( bool isSkipAll, string useRuby, UseRubyType useRubyType )
	{
		if ( ! IsBuilding )
		{
			if (isSkipAll)
			{
				var skipItems = new List<ItemList>();
				var skipCounts = new List<int>();
				var useRubyCounts = new List<int>();
				for (int i=0; i<m_WaitItemList.Count; i++)
				{
					var item = m_WaitItemList[i].item;
					if (item == ItemList.NONE) continue;
					var time = m_WaitTimeList[i];
					// Items whose wait truncates to 0 seconds are left out of the log.
					if ((int)time <= 0) continue;
		
					var isAlreadyAdd = false;
					// Groups by item: A(30), A(30), B(10) gives A with count 2 and cost for 30
					// plus cost for 30, and B with count 1.
					for (int j=0; j<skipItems.Count; j++)
					{
						var key = skipItems[j];
						if (key == item)
						{
							skipCounts[j] = skipCounts[j] + 1;
							useRubyCounts[j] = useRubyCounts[j] + GameController.getShortageRubyCount((long)time);
							isAlreadyAdd = true;
							break;
						}
					}
					
					if (!isAlreadyAdd)
					{
						skipItems.Add(item);
						skipCounts.Add(1);
						useRubyCounts.Add(GameController.getShortageRubyCount((long)time));
					}
				}
				
				for (int i=0; i<skipItems.Count; i++)
				{
					SendLog(skipItems[i], useRubyCounts[i].ToString (), skipCounts[i], useRubyType);
				}
			}
			else
			{
				// Needs a non-empty queue; a NONE head sends nothing.
				var item = m_WaitItemList[0].item;
				
				if (item != ItemList.NONE)
				{
					SendLog(item, useRuby, 1, useRubyType );
				}
			}
			
		}
		else
		{
			SendLog(ItemList.NONE, useRuby, 1, useRubyType );
		}
	}
	
	private	void		SendLog( ItemList itemList, string useRuby, int count, UseRubyType useRubyType )
	{
		UseRubyType ruby = useRubyType;
		string factoryType	= string.Empty;
		string culinaryType = string.Empty;
		
		// Item logs send the item name and the facility name; building logs send the GameObject
		// name and an empty facility name.
		if (itemList != ItemList.NONE)
		{
			factoryType = itemList.ToString ();
			GetFacilityInfoInFacilityId info = new GetFacilityInfoInFacilityId(m_ProcessingFacilityId);
			culinaryType = info.GetName (); // 決め打ちじゃなくなた
		}
		else
		{
			factoryType = name;
		}

		WebRequest.sInstance.sendSkiptimeActionLog( ruby.ToString(), factoryType, culinaryType, count, useRuby );
	}
	public	void		SendAddFacilityCountActionLog( string useRuby )
	{
		GetFacilityInfoInFacilityId info = new GetFacilityInfoInFacilityId(m_ProcessingFacilityId);
		string culinaryType = info.GetName ();
		// The number sent is the current reservation count plus one.
		int sheetNum = PlayerController.sInstance.m_FacilityCount[m_ProcessingFacilityId] + 1;
		WebRequest.sInstance.sendAddFacillityCountActionLog( culinaryType, sheetNum, useRuby );
	}
	#endregion
	
	private	void	BuildingCompletion()
	{
		// Moves from building to awaiting the opening tap, and shows the cover in its present
		// view.
		m_BuildingFlag = false;
		SetBuildingCompletionFlag( true );
		// 建物作成完了落書き画面を表示
		SetBuildingCover( true, true );

		TutorialController.OnBuildCompletion (Tutorial.BuildingType.FACILITY);
	}

	private	void	OnTapCompletionFacility()
	{
		ItemListParam _itemList = GameController.sInstance.m_ItemList;

		// The GameObject name must be exactly an ItemList member name, since Enum.Parse is used;
		// the reward is ten times that item's ExperiencePoint.
		ItemList itemName = (ItemList)(System.Enum.Parse( typeof( ItemList ), name ));
		PlayerController.AddExperience ( _itemList.Param [(int)itemName].ExperiencePoint * 10 );		
		// 施設開店サプライズ演出を起こす
		SetBuildingCompletionFlag ( false );

		// The flag is cleared before the coroutine starts, so a second tap during the effect is
		// not treated as another opening.
		StartCoroutine(OpenFacility());
		if ( FacilityUtil.IsSecondIslandFacility( m_ProcessingFacilityItemList ) == true )
		{
			FacilityBuildController.sInstance.Add( m_ProcessingFacilityItemList );
		}
	}
	
	IEnumerator OpenFacility()
	{
		// Opening effect: touch is blocked and the camera moves to the facility, the facility is
		// pulled 300 units forward in z for 5 seconds, then the real sprite and open-state objects
		// come back, and after 2 more seconds touch and tutorials are restored.
		TutorialController.OnStartEffect();
		TouchController.m_TouchableFlag	= false;
		TutorialController.sInstance.SetMoveCamera(transform.position + new Vector3(0, 3.5f, 0), 8f);
		
		UIController.sInstance.ShowClackerParticle(null);
		transform.localPosition += new Vector3(0, 0, -300);
		GameObject effect = Instantiate (GameController.sInstance.m_OpenEffectsPrefab);
		effect.transform.parent = this.transform;
		effect.transform.position = this.transform.position + new Vector3 (0, 3, 3);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
		
		// Captured after the forward shift; resetting z to it after the wait holds the shifted
		// depth until the +300 below undoes it.
		float zValue = transform.localPosition.z;
		yield return new WaitForSeconds(5);
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x, pos.y, zValue);

		// The cover is removed, the facility sprite is reloaded with its renderer off for Update
		// to show it, and the open-state objects are shown.
		SetBuildingCover( false );
		m_ThisSprite.GetComponent<Renderer>().enabled = false;
		m_ThisSprite.CancelLoad();
		SpriteUtility.SetSpriteFromName(m_ThisSprite, m_SpriteName, ItemMaterialType.Default);
		m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
		
		ActivateGameObjectWhenOpen();
		// Any collected-item icons are hidden as the facility opens.
		for (int ii = 0;ii < m_CompletionItemSprites.Count;ii++){
			m_CompletionItemSprites[ii].gameObject.SetActive(false);
		}

		StopWorking();

		transform.localPosition += new Vector3(0, 0, 300);
		UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, transform, new Vector3(0, 0, 5f), 1.5f);
		
		// Only the first child named "Bg" is hidden.
		foreach(UnityEngine.Transform childEffect in effect.transform)
		{
			if(childEffect.name == "Bg") 
			{
				childEffect.gameObject.SetActive(false);
				break;
			}
		}

		yield return new WaitForSeconds (2);

		UIController.sInstance.HideClackerParticle();
		// Touch comes back before the effect object is destroyed.
		TouchController.m_TouchableFlag = true;
 
		UnityEngine.Object.Destroy(effect);

		TutorialController.OnStopEffect();
	}

	public void StartWorking()
	{
		// Order: sprite-sheet animations, then work objects, then facility clip animations.
		SetWorkingCat();
		SetWorking();
		SetWorkingAnimation();
	}

	private void SetWorking()
	{
		// Shows the work objects and hides those meant to be seen only when idle; StopWorking does
		// the reverse.
		for (int ii = 0; ii < m_WorkObjects.Count;ii++)
		{
			m_WorkObjects[ii].SetActive(true);
		}
		
		for (int ii = 0; ii < m_WorkNonActiveObjects.Count;ii++)
		{
			m_WorkNonActiveObjects[ii].SetActive(false);
		}
	}

	private void StopWorking()
	{
		for (int ii = 0; ii < m_WorkObjects.Count;ii++)
		{
			m_WorkObjects[ii].SetActive(false);
		}
		for (int ii = 0; ii < m_WorkNonActiveObjects.Count;ii++)
		{
			m_WorkNonActiveObjects[ii].SetActive(true);
		}
	}
	
	private void SetWorkingCat()
	{
		// Each non-null base animation and every work sprite animation plays its default.
		Debug.Log ("m_ProcessingFacilityId:" + m_ProcessingFacilityId);
		
		// base animation setting.
		if( m_BaseAnimation != null )
		{
			m_BaseAnimation.PlayDefault();
		}
		if( m_BaseAnimation2 != null )
		{
			m_BaseAnimation2.PlayDefault();
		}
		
		// spite_sheet animation setting.
		if( m_workSpriteAnimation != null )
		{
			for( int ii = 0; ii < m_workSpriteAnimation.Length; ++ii )
			{
				m_workSpriteAnimation[ii].PlayDefault();
			}
		}
	}

	private Character GetWaitingChara()
	{
		return m_WaitingChara;
	}

	public void FinishWorkingCat()
	{
		// Ends production visuals and sets each sprite animation to its default frame;
		// m_CookingStartTime set to 0 marks the facility idle for StartSet.
		StopWorking();
		StopWorkingAnimation();

		if( m_BaseAnimation != null )
		{
			m_BaseAnimation.Stop();
			m_BaseAnimation.SetDefaultSprite();
		}
		if( m_BaseAnimation2 != null )
		{
			m_BaseAnimation2.Stop();
			m_BaseAnimation2.SetDefaultSprite();
		}

		if( m_workSpriteAnimation != null )
		{
			for( int ii = 0; ii < m_workSpriteAnimation.Length; ++ii )
			{
				m_workSpriteAnimation[ii].Stop();
				m_workSpriteAnimation[ii].SetDefaultSprite();
			}
		}

		m_CookingStartTime = 0;
	}
	
	private string _GetAnimePostfix ()
	{
		// 通常の接尾辞、回転版の接尾辞。
		return GetComponent<ObjectManager>().HasTurned ? "_animation___turn" : "_animation";
	}

	private void SetWorkingAnimation()
	{
		// Each clip is named after its Animation object plus the turn suffix, for example "Pot"
		// gives "Pot_animation" or "Pot_animation___turn"; objects with no such clip are skipped.
		string v_animationposfix = _GetAnimePostfix ();

		for ( int ii = 0; ii < m_AnimationObjects.Count; ii++ )
		{
			Animation v_faciAnime = m_AnimationObjects[ii];

			_PlayAndReset ( v_faciAnime, v_faciAnime.name + v_animationposfix );
		}
	}

	private void StopWorkingAnimation()
	{
		// Stops every clip, then plays the matching stop-pose clip for the current orientation.
		for(int ii = 0;ii < m_AnimationObjects.Count;ii++ )
		{
			m_AnimationObjects[ii].Stop();
		}
		
		string v_animationposfix = GetComponent<ObjectManager>().HasTurned ? "_animation___stop___turn" : "_animation___stop";
		
		for(int ii = 0;ii < m_AnimationObjects.Count;ii++ )
		{
			Animation v_faciAnime = m_AnimationObjects[ii];
			
			_PlayAndReset ( v_faciAnime, v_faciAnime.name + v_animationposfix );
		}
	}

	private void _PlayAndReset(Animation anime, string clipName)
	{
		// Missing clips are ignored. Otherwise the clip is rewound to 0, or handed to a
		// ReStartAnimation component if present, then played and sampled so the first frame is
		// applied at once.
		AnimationClip clip = anime.GetClip(clipName);
		if (clip == null)
		{
			return;
		}
		anime.clip = clip;
		
		var restarter = anime.GetComponent<ReStartAnimation>();
		if (restarter == null)
		{
			anime[clipName].time = 0f;
		}
		else
		{
			restarter.PreStart(clipName);
		}

		anime.Play(clipName);
		anime.Sample();
	}

	public void ObjectTurn()
	{
		// 建築中以外
		if ( IsBuilding == false )
		{
			// Outside a build, only clips that are playing are switched to the new orientation's
			// variant.
			string v_animationposfix = _GetAnimePostfix ();

			foreach ( Animation anime in m_AnimationObjects )
			{
				if ( anime.isPlaying == false ) { continue; }

				_PlayAndReset ( anime, anime.name + v_animationposfix	);
			}
		}

		// Every child Animation swaps between the plain clip and its "___turn" variant: "Lid_idle"
		// turned becomes "Lid_idle___turn", and turning back removes the suffix. Playing clips
		// restart; stopped ones just sample the new clip.
		bool isTurned = GetComponent<ObjectManager>().HasTurned;
		foreach ( Animation anime in GetComponentsInChildren<Animation>(true) )
		{
			var clip = anime.clip;
			if (clip == null) continue;
			
			var clipName = isTurned ? clip.name + "___turn" : clip.name.Replace("___turn", string.Empty);

			if (anime.isPlaying)
			{
				_PlayAndReset(anime, clipName);
			}
			else
			{
				// A stopped animation keeps its clip when the other variant does not exist.
				clip = anime.GetClip(clipName);
				if (clip != null)
				{
					anime.clip = clip;
					anime.Sample();
				}
			}
		}
	}
	
	public void SetAnimationObjectsDefoultPosition()
	{
		// Records each animation object's current local position, in the same order as
		// m_AnimationObjects.
		m_AnimationObjectsDefoultPosition = new Vector3[m_AnimationObjects.Count];
		for (int ii = 0; ii < m_AnimationObjects.Count; ii++)
		{
			m_AnimationObjectsDefoultPosition[ii] = m_AnimationObjects[ii].transform.localPosition;
		}
	}

	/*--------------------------------------------------------------------
	 *	施設開店時に表示するのGameObject制御処理
	 *			SetActive()制御はここを編集してください(╬◣д◢)キエェェェ!!
	 --------------------------------------------------------------------/
	 */
	void ActivateGameObjectWhenOpen()
	{
		//[レイヤー]GameObject　レイヤーのオブジェクトアクティブ化
		ObjectManager om = GetComponent<ObjectManager>();
		// Shows every sprite that ObjectManager tracks, applies the open and not-open object
		// lists, closes the door and refreshes the enhancement decoration.
		if( om != null )
		{
			foreach(exSprite obj in om.m_ObjectAllSprite)
			{
				if( obj != null )
				{
					obj.gameObject.SetActive(true);
				}
			}
		}
		
		foreach(GameObject obj in activateWhenOpen)
		{
			obj.SetActive(true);
		}

		foreach(GameObject obj in m_NonActivateWhenOpen)
		{
			obj.SetActive(false);
		}
		CloseDoor();
		UpdateEnhanceDecoration();
	}
	
	//	開ける処理
	public	void	OpenDoor()
	{
		// The open-door objects are shown and the closed-door ones hidden; CloseDoor does the
		// reverse.
		m_CloseDoorObjects.ForEach( delegate(GameObject o) 
		{
			o.SetActive(false);
		});
		
		m_OpenDoorObjects.ForEach( delegate(GameObject o) 
		{
			o.SetActive(true);
		});
	}
	
	//	閉める処理
	public	void	CloseDoor()
	{
		m_CloseDoorObjects.ForEach( delegate(GameObject o) 
		{
			o.SetActive(true);
		});
		m_OpenDoorObjects.ForEach( delegate(GameObject o) 
		{
			o.SetActive(false);
		});
	}

	#region enhance.

	public bool canEnhance
	{
		get
		{
			var decoration = m_EnhanceDecoration;
			// Needs a decoration with at least one level sprite and a trophy.
			return decoration != null && decoration.lv != null && decoration.lv.Count > 0 && decoration.trophy != null;
		}
	}
	
	public void SetEnhanceSaveData(FacilityCommonModel.FacilityEnhanceSaveDataModel model)
	{
		m_EnhanceSaveData = model;
	}

	public FacilityCommonModel.FacilityEnhanceSaveDataModel GetEnhanceSaveData()
	{
		return m_EnhanceSaveData;
	}

	public void LevelUpAbility(FacilityEnhanceUtil.ABILITY ability)
	{
		// Levels are keyed by the ability's int value as a string; an ability not yet present
		// starts at 1.
		var key = ((int)ability).ToString();
		if (m_EnhanceSaveData.lv.ContainsKey(key))
		{
			++m_EnhanceSaveData.lv[key];
		}
		else
		{
			m_EnhanceSaveData.lv.Add(key, 1);
		}
	}

	public void UpdateEnhanceDecoration()
	{
		// Without decoration sprites nothing changes.
		if (! canEnhance)
		{
			return;
		}
		
		m_EnhanceDecoration.spriteBase.SetActive(true);
		
		var maxAbilitiesCount = FacilityEnhanceUtil.GetAllAbilitiesCount(m_ProcessingFacilityItemList);
		var nowAbilitiesCount = GetNowAbilitiesCount();

		for (int ii = 0; ii < maxAbilitiesCount; ii++)
		{
			// Only the sprite for the current total is shown: with 3 abilities possible and 2
			// taken, lv[1] is visible; with 0 none is. lv needs one entry per possible ability.
			m_EnhanceDecoration.lv[ii].gameObject.SetActive(ii == nowAbilitiesCount - 1 ? true : false);
		}

		// The trophy appears only when every possible ability has been taken.
		m_EnhanceDecoration.trophy.gameObject.SetActive(maxAbilitiesCount == nowAbilitiesCount ? true : false);
	}

	private int GetNowAbilitiesCount()
	{
		// Sums the levels of every ability except NONE; keys must parse as integers.
		var count = 0;
		foreach (var element in m_EnhanceSaveData.lv)
		{
			var ability = (FacilityEnhanceUtil.ABILITY)int.Parse(element.Key);
			if (ability == FacilityEnhanceUtil.ABILITY.NONE) continue;
			count += element.Value;
		}
		return count;
	}

	public void StartEnhanceLevelUpEffect()
	{
		// 家具強化演出中に合成を始めると、変化に気付かないことになる可能性があるので、ここで保存する
		GameController.SaveAll();

		// Saving happens on every call, but the effect starts only if none is running.
		if (! m_IsEnhanceLevelUpEffecting)
		{
			m_IsEnhanceLevelUpEffecting = true;
			StartCoroutine(_EnhanceLevelUpEffect());
		}
	}
	
	/// <summary>
	/// Same drum-roll sequence as OpenFacility: 5 seconds pulled forward, then the decoration
	/// updates, the stars play and "Bg" is hidden, the facility returns, and after 2 seconds input
	/// comes back and the guard is cleared.
	/// </summary>
	private IEnumerator _EnhanceLevelUpEffect()
	{
		GameObject effect = null;

		TutorialController.OnStartEffect();
		TouchController.m_TouchableFlag	= false;
		TutorialController.sInstance.SetMoveCamera(transform.position + new Vector3(0, 3.5f, 0), 8f);
		
		UIController.sInstance.ShowClackerParticle(null);
		transform.localPosition += new Vector3(0, 0, -300);
		
		effect = Instantiate (GameController.sInstance.m_OpenEffectsPrefab);
		effect.transform.parent = this.transform;
		effect.transform.position = this.transform.position + new Vector3 (0, 3, 3);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
		
		yield return new WaitForSeconds(5);
		// The decoration changes only after the 5-second wait, so the new level appears at the
		// reveal.
		UpdateEnhanceDecoration();		// あとこっちを通らせる

		UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, transform, new Vector3(0, 0, 5f), 1.5f);
		effect.transform.FindChild("Bg").gameObject.SetActive(false);

		// Undoes the 300-unit forward shift made at the start.
		transform.localPosition += new Vector3(0, 0, 300);
		
		yield return new WaitForSeconds (2);
	
		UIController.sInstance.HideClackerParticle();
		
		TouchController.m_TouchableFlag = true;
		
		UnityEngine.Object.Destroy(effect);

		TutorialController.OnStopEffect();

		// Clearing the guard last allows the next effect only after this one fully ends.
		m_IsEnhanceLevelUpEffecting = false;
	}

	#endregion

	#region ItemList => NewFacilityId
	/// <summary>
	/// Lazily built map from item to its new facility; items with NewFacilityId -1 are left out.
	/// </summary>
	private Dictionary<ItemList, FACILITY_ID> m_CacheNewFacilityList;
	private Dictionary<ItemList, FACILITY_ID> m_NewFacilityList
	{
		get
		{
			if (m_CacheNewFacilityList == null)
			{
				m_CacheNewFacilityList = new Dictionary<ItemList, FACILITY_ID>();
				var itemList = GameController.sInstance.m_ItemList.Param;
				foreach (var element in itemList)
				{
					if (element.NewFacilityId == -1) continue;
					// Each ObjectName may appear only once, since Dictionary.Add throws on a
					// repeated key.
					m_CacheNewFacilityList.Add(element.ObjectName, (FACILITY_ID)element.NewFacilityId);
				}
			}
			
			return m_CacheNewFacilityList;
		}
	}
	#endregion
	
	#region 移行に伴うタイマーの変更
	private void ItemMoveToNewFacility(int processingFacilityId)
	{
		// For each of these five facilities a speech plays once per device; the prefs flag is set
		// before the speech starts.
		if (m_ProcessingFacilityId == (int)FacilityUtil.ItemList2FacilityId(ItemList.PANCAKESHOP))
		{
			if (!PrefsAccessor.GetMovePancakeFinish())
			{
				PrefsAccessor.SetMovePancakeFinish(true);
				TutorialController.sInstance.SetSpeech(TutorialController.GetSpeechCat()
				                                       , m_OnTutorialSpeechCompleted, "SPEECH23", 0f, "PANCAKE", "PANCAKESHOP", string.Empty);
			}
		}
		if (m_ProcessingFacilityId == (int)FacilityUtil.ItemList2FacilityId(ItemList.BREADFACTORY))
		{
			if (!PrefsAccessor.GetMoveBreadFinish())
			{
				PrefsAccessor.SetMoveBreadFinish(true);
				TutorialController.sInstance.SetSpeech(TutorialController.GetSpeechCat()
				                                       , m_OnTutorialSpeechCompleted, "SPEECH24", 0f, "BREAD", "ANKOBREAD",
				                                       "BREADFACTORY");
			}
		}
		if (m_ProcessingFacilityId == (int)FacilityUtil.ItemList2FacilityId(ItemList.SANDWICHFACTORY))
		{
			if (!PrefsAccessor.GetMoveSandWichFinish())
			{
				PrefsAccessor.SetMoveSandWichFinish(true);
				TutorialController.sInstance.SetSpeech(TutorialController.GetSpeechCat()
				                                       , m_OnTutorialSpeechCompleted, "SPEECH23", 0f, "SANDWICHES", "SANDWICHFACTORY",
				                                       string.Empty);
			}
		}
		if (m_ProcessingFacilityId == (int)FacilityUtil.ItemList2FacilityId(ItemList.STEAMER))
		{
			if (!PrefsAccessor.GetMoveRedRiceFinish())
			{
				PrefsAccessor.SetMoveRedRiceFinish(true);
				TutorialController.sInstance.SetSpeech(TutorialController.GetSpeechCat()
				                                       , m_OnTutorialSpeechCompleted, "SPEECH23", 0f, "REDRICE_h", "STEAMER_h",
				                                       string.Empty);
			}
		}
		if (m_ProcessingFacilityId == (int)FacilityUtil.ItemList2FacilityId(ItemList.PASTASHOP))
		{
			if (!PrefsAccessor.GetMoveCarbonaraFinish())
			{
				PrefsAccessor.SetMoveCarbonaraFinish(true);
				TutorialController.sInstance.SetSpeech(TutorialController.GetSpeechCat()
				                                       , m_OnTutorialSpeechCompleted, "SPEECH23", 0f, "CARBONARA", "PASTASHOP",
				                                       string.Empty);
			}
		}
	}


	/// <summary>
	/// Speech callback that destroys the speech object when it finishes.
	/// </summary>
	private static TutorialController.SpeechCallBack m_OnTutorialSpeechCompleted = OnTutorialSpeechCompleted;
	private static void OnTutorialSpeechCompleted(GameObject obj)
	{
		Destroy (obj);
	}
	#endregion
	
	/// <summary>
	/// Orders menu items. Two bait items that both have bait parameters compare by bait unlock
	/// level; other pairs compare by UnLockLevel, then by ObjectId.
	/// </summary>
	private class ItemMenuComparer : Comparer<ItemList>
	{
		public override int Compare(ItemList x, ItemList y)
		{
			var itemInfo = GameController.sInstance.m_ItemList;
			if (itemInfo.Param [(int)x].ShopType == ShopType.FISHINGBAIT &&
			    itemInfo.Param [(int)y].ShopType == ShopType.FISHINGBAIT)
			{
				FishingBaitParam.Param paramx = FishingController.GetFishingBaitParam(x);
				FishingBaitParam.Param paramy = FishingController.GetFishingBaitParam(y);
				if (paramx != null && paramy != null)
				{
					// Lower bait unlock level first: 2 against 5 gives -3.
					return paramx.UnlockLevel - paramy.UnlockLevel;
				}
			}
			
			// Equal unlock levels fall back to ObjectId so the order is fixed: ids 40 and 12 give
			// 28, which puts the second item first.
			if (itemInfo.Param [(int)x].UnLockLevel == itemInfo.Param [(int)y].UnLockLevel)
			{
				return itemInfo.Param [(int)x].ObjectId - itemInfo.Param [(int)y].ObjectId;
			}
			
			return itemInfo.Param [(int)x].UnLockLevel -
				itemInfo.Param [(int)y].UnLockLevel;
		}
	}
}
