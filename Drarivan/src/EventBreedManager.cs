/*
 * Runs a timed breeding spot for a score event. The player feeds it one item, it measures elapsed
 * time against a per-event table, and once the wait passes it shows the finished reward, which a
 * tap collects. OnTouch sends taps to collecting, the grow meter or the feed popup. StartBreed or
 * ResumeBreed start the timer, Update drives UpdateGrow, and GetCompletionItem pays out items,
 * mission progress and experience before returning the spot to idle. Each enabled instance
 * registers itself in a static map keyed by the item parsed from its object name, and Get and
 * GetStateLevel read that map to report a spot's state without a direct reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventBreedManager : MonoBehaviour {

	/// <summary>
	/// The int values are passed to ScoreEventUtil and used to index
	/// EventController.SCORE_EVENT_INFO_LIST, so the numbers matter, not just the names.
	/// </summary>
	public enum EventType {
		RASCAL =  1,
		MARMOT = 2,
		BIRDAREA = 3,
		GIRAFFE = 4,
		RYUGUFISH = 5,
		MOON16RABBIT = 6,
		HALLOWEEN16TABLE = 7,
		NAMEKO = 8,
		HOTSPRING16MONKEY = 9,
		PENGUIN = 10,
		VALENTINE17 = 11,
		ALPACA17 = 12,
		RAIN2FROG = 13,
		SEAOTTER = 14,
	};

	public EventType m_EventType;

	/// <summary>
	/// NONE is idle, GROWING has the timer running, and FINISH has a reward ready. Update advances
	/// the timer only in GROWING.
	/// </summary>
	public enum GrowState {
		NONE,
		GROWING,
		FINISH,
	};
	
	[SerializeField]
	GameObject m_UIGetItemPrefab;

	[HideInInspector]
	public GrowState				m_GrowState;
	[HideInInspector][EnumProperty ("ItemList")]
	public ItemListProperty			m_GrowItem;
	[HideInInspector]
	public ItemList					m_PopupSelectingItem;

	public List<exSprite>			m_CompletionItem;					    // 出来たアイテムの表示に使用

	public List<GameObject>			m_ExpStarList;						    // 経験値の星

	EventBreedModel					m_Model;
	/// <summary>
	/// Uses the same units as GameController.GetNowTime, which SkipTime treats as ticks through
	/// TicksPerSecond. ResumeBreed reads 0 as nothing breeding.
	/// </summary>
	long							m_BreedStartAt;
	float							m_BreedDeltaTime;
	float							m_BreedFixedTime;  // 最後に育成終了した時のタイム保持

	int								m_CompletionItemCount;                  // 出来上がってるアイテムの数 HasCompletionItem()用　実際のアイテム所持数にはたされない
	ObjectManager					m_ObjectManager;						// 自身のあるエリアの広さの取得に使用
	EventBreedBoard					m_Board;

	/// <summary>
	/// Maps feed item to Param(wait seconds, experience, reward). For example, MARMOT fed BANANA
	/// waits 1*60*60+30*60 = 5400 s, gives 2 experience and yields MARMOTEVENTITEM2. Every declared
	/// EventType has an entry, and PENGUIN maps three different fish to the same reward.
	/// </summary>
	private Dictionary<EventType, EventBreedModel>		m_EventBreedModels = new Dictionary<EventType, EventBreedModel> (){
		{ EventType.RASCAL , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.CORN , new EventBreedModel.Param (3 * 60,     1, ItemList.RASCALEVENTITEM1) },
				{ ItemList.HONEY, new EventBreedModel.Param (3 * 60 * 60,  2, ItemList.RASCALEVENTITEM2) },
				{ ItemList.APPLE, new EventBreedModel.Param (6 * 60 * 60,  3, ItemList.RASCALEVENTITEM3) },
			})
		},
		{ EventType.MARMOT , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.CORN  ,  new EventBreedModel.Param ( 3 * 60,       1, ItemList.MARMOTEVENTITEM1 ) },
				{ ItemList.BANANA , new EventBreedModel.Param ( 1 * 60 * 60 + 30 * 60,  2, ItemList.MARMOTEVENTITEM2 ) },
				{ ItemList.APPLE ,  new EventBreedModel.Param ( 4 * 60 * 60,  3, ItemList.MARMOTEVENTITEM3 ) },
			})
		},
		{ EventType.BIRDAREA , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.CORN  ,  new EventBreedModel.Param ( 3 * 60,       1, ItemList.BIRDAREAEVENTITEM1 ) },
				{ ItemList.BREAD ,  new EventBreedModel.Param ( 1 * 60 * 60 + 30 * 60,  2, ItemList.BIRDAREAEVENTITEM2 ) },
				{ ItemList.RICE  ,  new EventBreedModel.Param ( 4 * 60 * 60,  3, ItemList.BIRDAREAEVENTITEM3 ) },
			})
		},
		{ EventType.GIRAFFE , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.POTATO     ,  new EventBreedModel.Param ( 2 * 60,       1, ItemList.GIRAFFEEVENTITEM1 ) },
				{ ItemList.CARROT     ,  new EventBreedModel.Param ( 1 * 60 * 60,  2, ItemList.GIRAFFEEVENTITEM2 ) },
				{ ItemList.PUMPKINCROP,  new EventBreedModel.Param ( 3 * 60 * 60,  3, ItemList.GIRAFFEEVENTITEM3 ) },
				{ ItemList.CREPESALAD ,  new EventBreedModel.Param ( 5 * 60 * 60,  4, ItemList.GIRAFFEEVENTITEM4 ) },
			})
		},
		{ EventType.RYUGUFISH , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.ASTRAGALUS          ,  new EventBreedModel.Param ( 5 * 60,        1, ItemList.RYUGUFISHEVENTITEM0 ) },
				{ ItemList.FLORISTCORONAL      ,  new EventBreedModel.Param ( 45 * 60,       2, ItemList.RYUGUFISHEVENTITEM1 ) },
				{ ItemList.FLORISTRAY          ,  new EventBreedModel.Param ( 2 * 60 * 60,   3, ItemList.RYUGUFISHEVENTITEM2 ) },
				{ ItemList.FLORISTAUTUMNBOUQUET,  new EventBreedModel.Param ( 5 * 60 * 60,   4, ItemList.RYUGUFISHEVENTITEM3 ) },
			})
		},
		{ EventType.MOON16RABBIT , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.BUTTER  ,  new EventBreedModel.Param ( 4 * 60,        1, ItemList.MOON16RABBITEVENTITEM0 ) },
				{ ItemList.KETCHUP ,  new EventBreedModel.Param ( 60 * 60,       2, ItemList.MOON16RABBITEVENTITEM1 ) },
				{ ItemList.ADZUKI  ,  new EventBreedModel.Param ( 2 * 60 * 60,   3, ItemList.MOON16RABBITEVENTITEM2 ) },
				{ ItemList.SOY     ,  new EventBreedModel.Param ( 6 * 60 * 60,   4, ItemList.MOON16RABBITEVENTITEM3 ) },
			})
		},
		{ EventType.HALLOWEEN16TABLE , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.HONEY         ,  new EventBreedModel.Param ( 5 * 60,        1, ItemList.HALLOWEEN16TABLEITEM0 ) },
				{ ItemList.BANANATIP     ,  new EventBreedModel.Param ( 60 * 60,       2, ItemList.HALLOWEEN16TABLEITEM1 ) },
				{ ItemList.PUMPKINCROP   ,  new EventBreedModel.Param ( 2 * 60 * 60,   3, ItemList.HALLOWEEN16TABLEITEM2 ) },
				{ ItemList.CANDYLOLIPOP  ,  new EventBreedModel.Param ( 6 * 60 * 60,   4, ItemList.HALLOWEEN16TABLEITEM3 ) },
			})
		},
		{ EventType.NAMEKO , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.NAMEKOEVENTFEED0  ,  new EventBreedModel.Param ( 5 * 60,        1, ItemList.NAMEKOEVENTITEM0 ) },
				{ ItemList.NAMEKOEVENTFEED1  ,  new EventBreedModel.Param ( 60 * 60,       2, ItemList.NAMEKOEVENTITEM1 ) },
				{ ItemList.NAMEKOEVENTFEED2  ,  new EventBreedModel.Param ( 2 * 60 * 60,   3, ItemList.NAMEKOEVENTITEM2 ) },
			})
		},
		{ EventType.HOTSPRING16MONKEY , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.POTATO             ,  new EventBreedModel.Param ( 3 * 60,       1, ItemList.HOTSPRING16MONKEYEVENTITEM0 ) },
				{ ItemList.BANANA             ,  new EventBreedModel.Param ( 1 * 60 * 60 + 30 * 60,  2, ItemList.HOTSPRING16MONKEYEVENTITEM1 ) },
				{ ItemList.APPLE              ,  new EventBreedModel.Param ( 3 * 60 * 60,  3, ItemList.HOTSPRING16MONKEYEVENTITEM2 ) },
				{ ItemList.CREPESTRAWBERRY    ,  new EventBreedModel.Param ( 8 * 60 * 60,  4, ItemList.HOTSPRING16MONKEYEVENTITEM3 ) },
			})
		},
		{ EventType.PENGUIN , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.CORN  ,  new EventBreedModel.Param ( 3 * 60,       1, ItemList.PENGUINEVENTITEM0 ) },
				{ ItemList.SHAVEDICE ,  new EventBreedModel.Param ( 1 * 60 * 60 + 30 * 60,  2, ItemList.PENGUINEVENTITEM1 ) },
				{ ItemList.FISHFISHKATAKUCHIIWASHI  , new EventBreedModel.Param ( 3 * 60 * 60,  3, ItemList.PENGUINEVENTITEM2 ) },
				{ ItemList.FISHFISHSHISHAMO  , new EventBreedModel.Param ( 3 * 60 * 60,  3, ItemList.PENGUINEVENTITEM2 ) },
				{ ItemList.FISHFISHMAIWASHI  , new EventBreedModel.Param ( 3 * 60 * 60,  3, ItemList.PENGUINEVENTITEM2 ) },
				{ ItemList.RAMENSEAFOOD  , new EventBreedModel.Param ( 8 * 60 * 60,  4, ItemList.PENGUINEVENTITEM3 ) },
			})
		},
		{ EventType.VALENTINE17 , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.HONEY  ,  new EventBreedModel.Param ( 3 * 60,       1, ItemList.VALENTINE17EVENTITEM0 ) },
				{ ItemList.FLORISTCORONAL ,  new EventBreedModel.Param ( 1 * 60 * 60 + 30 * 60,  2, ItemList.VALENTINE17EVENTITEM1 ) },
				{ ItemList.EXPLORERBROOCH ,  new EventBreedModel.Param ( 3 * 60 * 60,  3, ItemList.VALENTINE17EVENTITEM2 ) },
				{ ItemList.PINKMITTEN    , new EventBreedModel.Param ( 8 * 60 * 60,  4, ItemList.VALENTINE17EVENTITEM3 ) },
			})
		},
		{ EventType.ALPACA17 , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.CORN  ,  new EventBreedModel.Param ( 3 * 60,       1, ItemList.ALPACA17EVENTITEM0 ) },
				{ ItemList.STRAWBERRY ,  new EventBreedModel.Param ( 1 * 60 * 60 + 30 * 60,  2, ItemList.ALPACA17EVENTITEM1 ) },
				{ ItemList.JAMBREAD ,  new EventBreedModel.Param ( 3 * 60 * 60,  3, ItemList.ALPACA17EVENTITEM2 ) },
				{ ItemList.CREPESTRAWBERRY    , new EventBreedModel.Param ( 8 * 60 * 60,  4, ItemList.ALPACA17EVENTITEM3 ) },
			})
		},
		{ EventType.RAIN2FROG , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.CREAM  ,  new EventBreedModel.Param ( 5 * 60,       1, ItemList.RAIN2FROGEVENTITEM0 ) },
				{ ItemList.GRATIN ,  new EventBreedModel.Param ( 5 * 60,       2, ItemList.RAIN2FROGEVENTITEM1 ) },
				{ ItemList.STEW ,    new EventBreedModel.Param ( 5 * 60,       3, ItemList.RAIN2FROGEVENTITEM2 ) },
				{ ItemList.CREPECHEESECAKE,     new EventBreedModel.Param ( 5 * 60,       4, ItemList.RAIN2FROGEVENTITEM3 ) },
			})
		},
		{ EventType.SEAOTTER , new EventBreedModel (new Dictionary<ItemList, EventBreedModel.Param> () {
				{ ItemList.COOKIE  ,  new EventBreedModel.Param ( 5 * 60,       1, ItemList.SEAOTTEREVENTITEM0 ) },
				{ ItemList.STRAWBERRYMOUSSE ,  new EventBreedModel.Param ( 5 * 60,       2, ItemList.SEAOTTEREVENTITEM1 ) },
				{ ItemList.STRAWBERRYCAKE ,    new EventBreedModel.Param ( 5 * 60,       3, ItemList.SEAOTTEREVENTITEM2 ) },
				{ ItemList.GELATOCHOCOCHIPSCOOKIE,     new EventBreedModel.Param ( 5 * 60,       4, ItemList.SEAOTTEREVENTITEM3 ) },
			})
		},

	};

	ItemList			m_Self = ItemList.NONE;
	/// <summary>
	/// Each collection gives DEFAULT times the multiplier from GetBoostMagnification: 1 item
	/// normally, 2 while boosted.
	/// </summary>
	static int ITEMCOUNT_DEFAULT_MAGNIFICATION = 1;
	static int ITEMCOUNT_BOOST_MAGNIFICATION = 2;
	static float m_UIGetItemRepopSpeed = 0.7f; // 連続でアイテムをゲットしていく際のスピード

	void Update () {
		// On a friend's island the timer is not advanced. Elapsed time is still measured from
		// m_BreedStartAt, so it catches up on return.
		if (!FriendIslandController.In ()) {
			if (IsBreeding ()) {
				UpdateGrow ();
			}
		}

		// A renderer is shown only once its sprite's async load and its blit into the dynamic
		// atlas both report done.
		for (int i =0; i < m_CompletionItem.Count;i++) {
			if (m_CompletionItem [i].IsLoadComplete ()) {
				if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete (m_CompletionItem [i])) {
					m_CompletionItem [i].GetComponent<MeshRenderer> ().enabled = true;
				}
				else {
					m_CompletionItem [i].GetComponent<MeshRenderer> ().enabled = false;
				}
			} else {
				m_CompletionItem [i].GetComponent<MeshRenderer> ().enabled = false;
			}
		}
	}

	/// <summary>
	/// 出来上がった量が１以上かどうか
	/// </summary>
	public bool HasCompletionItem(){
		return (m_CompletionItemCount>0);
	}

	/// <summary>
	/// UpdateGrow calls this once per finish, and GetCompletionItem undoes it on collection.
	/// </summary>
	void AddCompletionItem(){
		m_CompletionItemCount++;
	}

	/// <summary>
	/// Shows the reward sprite in the first m_CompletionItemCount slots and hides the rest. With
	/// count 1 and three slots, slot 0 shows and slots 1 and 2 hide; count 0 hides all. Sprites
	/// load asynchronously with the renderer off, and Update turns the renderer on.
	/// </summary>
	void SetCompletionItem(ItemList rewardItem){
		for (int i=0;i<m_CompletionItem.Count;i++){
			if (i < m_CompletionItemCount){
				SpriteUtility.SpriteInfo sprite = SpriteUtility.GetSpriteInfo(m_CompletionItem[i], rewardItem);
				// If there is no sprite info for the reward, the method stops here and leaves the
				// remaining slots as they were.
				if (sprite == null) return;

				m_CompletionItem[i].loadAsync = true;
				m_CompletionItem[i].dynamicAtlasAutoLoad = false;
				// Cancels any load still pending on this slot before the new sprite is set and
				// loaded.
				m_CompletionItem[i].CancelLoad();
				m_CompletionItem[i].SetSprite(sprite.atlas, sprite.index, false);
				m_CompletionItem[i].GetComponent<MeshRenderer>().enabled = false;
				m_CompletionItem[i].LoadDynamicSprite();
				m_CompletionItem[i].gameObject.SetActive(true);
			}
			else {
				m_CompletionItem[i].gameObject.SetActive(false);
			}
		}
	}

	public bool IsBreeding () {
		return m_GrowState == GrowState.GROWING;
	}

	/// <summary>
	/// Raises the popup anchor by footprint. Edge length 2 adds 3 on y, 3 adds 6, and every other
	/// size uses the object's local position. ObjectManager is fetched lazily and cached.
	/// </summary>
	public Vector3 GetPopupPosition () {
		if (m_ObjectManager == null) { m_ObjectManager = transform.GetComponent<ObjectManager> (); }
		Vector3 popupPos = Vector3.zero;
		switch (m_ObjectManager.EdgeLength()) {
		case 1://1x1m
			return transform.localPosition + new Vector3 (0f, 0f, 0f);

		case 2://2x2m
			return transform.localPosition + new Vector3 (0f, 3.0f, 0f);

		case 3://3x3m
			return transform.localPosition + new Vector3 (0f, 6.0f, 0f);

		case 4://4x4m
			return transform.localPosition + new Vector3 (0f, 0f, 0f);

		case 5://3x5m
			return transform.localPosition + new Vector3 (0f, 0f, 0f);

		default://3x3
			return transform.localPosition + new Vector3 (0f, 0f, 0f);
		}
	}


	/// <summary>
	/// Priority order: a finished reward is collected first; otherwise a running timer shows the
	/// grow meter; otherwise the feed popup opens, but only while the event is enabled. The tap
	/// sound plays in every case.
	/// </summary>
	public void OnTouch (GameObject hitObj, Vector3 popUpPos, Vector3 growMeterPos) {
		if (HasCompletionItem ()) {
			GetCompletionItem ();
		}
		else if (IsBreeding ()) {
			UIController.GrowMeterActiveOn (this, growMeterPos);
		}
		else if (ScoreEventUtil.IsScoreEventEnable((int)m_EventType)) {
			UIController.EventBreedPopUpOpen (popUpPos, hitObj);
		}

		SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
	}

	/// <summary>
	/// Looks up the table for m_EventType on each call; the dictionary indexer throws if the type
	/// has no table.
	/// </summary>
	public EventBreedModel GetModel() {
		return m_EventBreedModels[m_EventType];
	}

	/// <summary>
	/// True only for items that are keys of this event's grow table, that is, items it accepts as
	/// feed.
	/// </summary>
	public bool IsBreedableItem (ItemList selectItem) {
		EventBreedModel model = GetModel ();
		return model.m_GrowTable.ContainsKey (selectItem);
	}

	/// <summary>
	///  このイベントモデルが開催中かどうか
	/// </summary>
	public bool IsBreedable () {
		return ScoreEventUtil.IsScoreEventEnable((int)m_EventType);
	}

	public long GetBreedStartAt () {
		return m_BreedStartAt;
	}

	/// <summary>
	/// Returns the wait in seconds for the item being bred. An item missing from the table logs an
	/// error and yields 0.
	/// </summary>
	public float GetGrowTime () {
		EventBreedModel model = GetModel();
		if (model.m_GrowTable.ContainsKey (m_GrowItem)) {
			return model.m_GrowTable[m_GrowItem].m_WaitTime;
		}
		else {
			Debug.LogError ("Invalid item specified. " + m_GrowItem);
			return 0f;
		}
	}

	public float GetBreedFixedTime () {
		return m_BreedFixedTime;
	}

	/// <summary>
	/// Starts the timer now and removes one of the fed item from the inventory. It does not check
	/// the item; IsBreedableItem is the table check.
	/// </summary>
	public void StartBreed (ItemList selectItem) {
		m_GrowState = GrowState.GROWING;
		m_BreedStartAt = GameController.GetNowTime ();
		PlayerController.AddItemCount (selectItem, -1);
		m_GrowItem = selectItem;
	}

	/// <summary>
	/// Restores saved state. A start time of 0 means idle and clears the item. Any other value
	/// resumes GROWING from that time, so the wait keeps counting across sessions.
	/// </summary>
	public void ResumeBreed (ItemList selectItem, long breedStartAt) {
		if (breedStartAt == 0) {
			m_GrowState = GrowState.NONE;
			m_BreedStartAt = 0;
			m_GrowItem = ItemList.NONE;
		}
		else {
			m_GrowState = GrowState.GROWING;
			m_BreedStartAt = breedStartAt;
			m_GrowItem = selectItem;
		}
	}

	/// <summary>
	/// Compares elapsed time since the start with the item's wait; once past it, the state becomes
	/// FINISH, one completion is added and its sprite shows. For example, RASCAL fed CORN (180 s)
	/// finishes on the first Update where elapsed exceeds 180; exactly 180 does not finish.
	/// </summary>
	public void UpdateGrow () {
		m_BreedDeltaTime = GameController.GetDiffTime (m_BreedStartAt);
		m_BreedFixedTime = GameController.GetDiffTime (m_BreedStartAt);

		// Only the start time is reset here. This frame still compares the negative delta, which
		// is below any wait.
		if (m_BreedDeltaTime < 0f) { //端末の時間を戻されたときはリセットしちゃう
			m_BreedStartAt = GameController.GetNowTime();
		}
		if (GetGrowTime () < m_BreedDeltaTime) {
			m_BreedDeltaTime = 0f;
			m_GrowState = GrowState.FINISH;

			// プレハブ出し
			AddCompletionItem();
			SetCompletionItem(GetModel().m_GrowTable[m_GrowItem].m_RewardItem);

			UIController.GetDialog<UseRubyDialog>("DialogUseRuby").m_FinishTimerFlag = true;

			m_BreedFixedTime = 0f;
		}
	}
	/// <summary>
	/// Backdates the start by exactly the item's wait (seconds times TicksPerSecond), so elapsed
	/// equals the wait. Because UpdateGrow needs elapsed to exceed the wait, completion comes on a
	/// later Update once more time has passed.
	/// </summary>
	public void SkipTime () {
		if (IsBreeding ()){
			ItemListParam tempListParam = GameController.sInstance.m_ItemList;

			m_BreedStartAt = GameController.GetNowTime() - (long)GetModel().m_GrowTable[m_GrowItem].m_WaitTime * System.TimeSpan.TicksPerSecond;
		}
		else {
			Debug.LogError ("Not growing.");
		}
	}

	public void SendSkipTimeActionLog (bool isSkipAll, string useRuby) {
	}

	public void SendShortageActionLog (string useRuby) {
	}
	
	/// <summary>
	/// Returns the enabled manager whose object name parsed to this item, or null when none is
	/// registered.
	/// </summary>
	public static EventBreedManager Get(ItemList item) {
		int itemIndex = (int)item;
		EventBreedManager manager;
		if (s_itemToEventManagerMap.TryGetValue (itemIndex, out manager)) {
			return manager;
		}
		return null;
	}

	public static int GetStateLevel(ItemList rewardItem, EventType eventType) {
		return GetStateLevel (rewardItem, (int)eventType);
	}

	/// <summary>
	/// 画像のLv表示の状態便利たち
	/// </summary>
	public static int GetStateLevel(ItemList rewardItem, int eventType) {
		EventBreedManager manager = Get (rewardItem);
		if (manager == null) return 0;

		bool isInBreeding = manager.IsBreeding ();
		if (ScoreEventUtil.IsScoreEventEnable (eventType)) {
			return !isInBreeding
					? 1 // 開催中
					: 2; // 開催中で育成中
		}
		if (isInBreeding) return 3;

		// 図鑑が解禁済みかどうか
		EvolutionItemController.Level itemLevel = EvolutionItemController.GetItemLevel (rewardItem);
		if (itemLevel == EvolutionItemController.Level.LEVEL1) {
			return 4;
		}
		if (itemLevel == EvolutionItemController.Level.LEVEL2) {
			return 5;
		}

		return 0;
	}

	/// <summary>
	/// Registers this instance under the ItemList value named by its GameObject, with "(Clone)"
	/// stripped; a later instance with the same name replaces it. A name that does not parse logs
	/// the exception and registers under NONE, which OnDisable leaves in place.
	/// </summary>
	void OnEnable() {
		try {
			string itemName = this.name.Replace ("(Clone)", string.Empty);
			m_Self = (ItemList)System.Enum.Parse (typeof(ItemList), itemName);

		} catch (System.Exception ex) {
			Debug.LogError (ex);
			m_Self = ItemList.NONE;
		}

		s_itemToEventManagerMap [(int)m_Self] = this;
	}
	void OnDisable() {
		if (m_Self != ItemList.NONE) {
			s_itemToEventManagerMap.Remove ((int)m_Self);
		}
	}

	/// <summary>
	/// Lazily finds and caches the EventBreedBoard on the child named EventBoardManager, then plays
	/// its achievement action. Does nothing if there is no such child.
	/// </summary>
	private void PlayBoardAnimation(){
		if (m_Board == null) {
			if ((this.transform.FindChild ("EventBoardManager") != null)) {
				m_Board = this.transform.FindChild ("EventBoardManager").GetComponent<EventBreedBoard> ();
			}
		}
		if (m_Board != null) {
			m_Board.EnableAchieveAction ();
		}
	}

	/// <summary>
	///  出来上がったアイテムをゲット
	/// </summary>
	void GetCompletionItem () {
		// Pays out only when AddItemCount returns true; otherwise nothing changes and the reward
		// stays collectible. On success it records the score-event count, adds mission progress,
		// clears the completion and idle state, launches reward icons and grants experience.
		ItemList	rewardItem = GetModel().m_GrowTable [m_GrowItem].m_RewardItem;

		// イベント中にアイテムが所持上限じゃなければ持ってない場合は、一定数ゲットできる
		int rewardCount = ITEMCOUNT_DEFAULT_MAGNIFICATION * GetBoostMagnification();
		if (PlayerController.AddItemCount(rewardItem, rewardCount)) {
			// アイテムを上限まで入手完了
			ScoreEventUtil.AddItemGetCount (rewardItem, rewardCount);

			// 育成完了数を足す
			ScoreEventUtil.SendItemGetCountDate (false, (hasNewAchieve) => {
				if (hasNewAchieve) {
					PlayBoardAnimation();
				}
			});

			MissionController.I.AddCount (MissionType.BREEDEVENT, 1, this.gameObject.name);
			// Decrementing before SetCompletionItem makes the slots reflect the collection; a
			// count of 0 hides them all.
			m_CompletionItemCount --;
			// アイテムの画像加工
			SetCompletionItem (rewardItem);
			// 育成アイテムの初期化
			m_GrowState = GrowState.NONE;
			m_BreedStartAt = 0;

			// The icons start at slot 0's world position, read after that slot was deactivated; a
			// deactivated object keeps its transform.
			StartCoroutine (_GenerateUIGetItem (rewardItem, rewardCount, m_CompletionItem [0].transform.position));

			// 経験値の星
			for (int i = 0; i < m_ExpStarList.Count; i++) {
				// Only the first inactive star is used, and the table's experience is granted
				// once, only when such a star exists. m_GrowItem still holds the fed item here
				// because only the state and start time were reset.
				if (m_ExpStarList [i].activeSelf == false) {
					int addExp = GetModel ().m_GrowTable[m_GrowItem].m_Exp;
					m_ExpStarList [i].SetActive (true);
					m_ExpStarList [i].GetComponent <ExperienceStar> ().m_GrowItem = m_GrowItem;
					m_ExpStarList [i].GetComponent <ExperienceStar> ().SetAnotherExperience (addExp); 

					PlayerController.AddExperience (addExp);
					break;
				}
			}  

		}
	}

	/// <summary>
	/// Spawns rewardCount icons under the score-event counter, one every m_UIGetItemRepopSpeed
	/// seconds. With a boost of 2, the second icon appears 0.7 s after the first.
	/// </summary>
	IEnumerator _GenerateUIGetItem(ItemList rewardItem, int rewardCount, Vector3 startPosition) {
		int index = 0;

		while (index < rewardCount)
		{
			GameObject rewardItemObj = GameObject.Instantiate(m_UIGetItemPrefab);
			rewardItemObj.transform.parent = ScoreEventCounterManager.sInstance.gameObject.transform;
			// 表示座標調整
			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(startPosition);
			rewardItemObj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y , 0));
			rewardItemObj.transform.localPosition = new Vector3(rewardItemObj.transform.localPosition.x, rewardItemObj.transform.localPosition.y, 1f);
			// アイテム画像セット
			rewardItemObj.GetComponent<UIGetItemAnimation>().SetItemSprite(rewardItem,UIGetItemAnimation.TARGET_TYPE.NONE);
			exSprite rewardItemSprite = rewardItemObj.GetComponent<exSprite>();
			SpriteUtility.SetItemSprite(rewardItemSprite, rewardItem, ItemMaterialType.Default);
			rewardItemSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);

			yield return new WaitForSeconds(m_UIGetItemRepopSpeed);
			index++;
		}
		yield return null;
	}
		
	/// <summary>
	/// Returns 2 when SCORE_EVENT_INFO_LIST, indexed by this event's int value, marks it as
	/// boosted. Returns 1 otherwise, including when the list is null.
	/// </summary>
	private int GetBoostMagnification() {
		if(EventController.SCORE_EVENT_INFO_LIST != null) {
			foreach (EventType type in System.Enum.GetValues(typeof(EventType))) {
				if (m_EventType == type &&
				    EventController.SCORE_EVENT_INFO_LIST [(int)type].isBoostEnable) {
					return ITEMCOUNT_BOOST_MAGNIFICATION;
				}
			}
		}
		return ITEMCOUNT_DEFAULT_MAGNIFICATION;

	}

	/// <summary>
	/// Shared by all instances: OnEnable writes it and Get reads it, keyed by the int value of the
	/// ItemList.
	/// </summary>
	private static System.Collections.Generic.Dictionary<int, EventBreedManager> s_itemToEventManagerMap 
			= new Dictionary<int, EventBreedManager> ();
}
