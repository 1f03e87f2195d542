/*
 * Central scene controller for the island game. Awake registers the single instance in sInstance,
 * builds the item-price lookup and cancels pending local notifications. Lazily created container
 * objects are then handed out on first access, each parented under m_Game. Static helpers work on
 * shared lists: they find an object by map coordinate, map object ids to item types, and hand out
 * numbered Island2 waiting slots to customers. A slot is taken through GetBlankIsland2StackInfo
 * and given back through ReleaseIsland2StackInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Drarivan;
using Drarivan.Models.Apis.Responses;

using LitJson;


public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the static helpers below see null until this component has awoken;
    /// GetItemListByObjectId returns NONE in that case.
    /// </summary>
    public static GameController sInstance;
	
    public Camera m_MainCamera = null;
    public TouchController m_TouchController;
    public GameObject m_FieldObj = null;
    /// <summary>
    /// Created on demand by the FieldBox getter rather than set in the inspector.
    /// </summary>
    private FieldManagerBox m_FieldBox = null;
    public GameObject m_FlowerBedBox = null;
    public GameObject m_FlowerSeedBox = null;
    public GameObject m_DropEventItemBox = null;
    public GameObject m_TileBox=null;
    public GameObject m_RockBox = null;
    public GameObject m_ChickenCoopBox=null;
    public GameObject m_ApiaryBox = null;
    public GameObject m_CowPastureBox=null;
    public GameObject m_PigPenBox = null;
    public GameObject m_GameTextBox = null;
    public GameObject m_UICautionTextBox = null;
    private ProcessingFacilityManagerBox m_FacilityBox = null;
    private FacilityMainSubDecoBox m_FacilityDecoBox = null;
    private EventFacilityManagerBox m_EventFacilityBox = null;
    [SerializeField]
	private Transform m_easelTrans;          /** 運命分岐点EventのチラシイーゼルパーツのTransform. */
    public GameObject m_CatShopBox = null;
    private GameObject m_AmuseBox = null;
    private GameObject m_EventBreedBox = null;
    private GameObject m_UpgradeEventBox = null;
    private GameObject m_FlowerDictionaryBox = null;
    private GameObject m_MissionBoardBox = null;
    private GameObject m_ParticleBox = null;
    private GameObject m_HideSeekBox = null;
    private CustomDecoPartsController m_CDPBox = null;
    private GameObject m_FacilityEnhancerBox = null;

    public EventBoard m_EventBoard;


	public ItemListParam m_ItemList = null;

    // アイテム値段
    public ItemPriceList m_ItemPriceListParam = null;
    /// <summary>
    /// Static and rebuilt from m_ItemPriceListParam in every Awake, keyed by each entry's
    /// ObjectName.
    /// </summary>
    static public Dictionary<ItemList, ItemPriceList.InnerClass> m_ItemPriceList = null;

    // フィールドの広さ制御.
	public LevelController m_LevelController = null;

	// 注文一覧制御
	public OrderList m_OrderList = null;

	public SpecialPresentRateParam m_SpecialPresentRateList = null;

	// 釣魚一覧制御
	public FishListParam m_FishList = null;

	// 花一覧制御
	public FlowerParam m_FlowerParam = null;

	// CharaAnimeOptionParam
	// 鬼用パラメータ
	public CharaAnimeOptionParam m_CharaAnimeOptionParamOld = null;
	// 新規パラメータ
	public CharaAnimeOptionParam m_CharaAnimeOptionParam = null;

	// きれいな木
	public GameObject m_Tree;
	public GameObject m_TreeBox;
	public GameObject m_Game = null;
	public GameObject m_UI = null;

	private float m_CameraMoveDeltaTime;
	private float m_CameraMoveRate;
	private float m_CameraSizeDeltaTime;

	public Vector2 m_Screen;
	public Transform m_FocusObject = null;

	/// <summary>
	/// Stored in seconds, as the trailing note says.
	/// </summary>
	public long m_DeltaTime = 0; // [sec]

	public GameObject m_ValuableTreeBox = null;

	//　空飛ぶ猫
	public GameObject m_BalloonCat = null;

	public GameObject m_OpenEffectsPrefab;
	public GameObject SmokeParticlePrefab;

	public float m_ApproachCameraSize = 5f;
	private Vector3 m_ToCameraPos;
	private Vector3 m_FromCameraPos;
	public bool m_CameraMoveFlag;
	public bool m_CameraSizeFlag;
	public static Vector3 m_DiffCameraPosition;

	public DecoPartConnectManager m_ConnectDecoPart;
	public DecoPartConnectManager m_UnderConnectDecoPart;
	public DecoPartConnectManager m_ConnectTileDecoPart;

	private bool m_SecondStartFlag = true;

	// 流れ星
	private long m_CreateStarRockTime = 0; // 発生予定時刻
	public GameObject m_StarRockBox = null;
	public int m_RockStarUniqueId;
	/// <summary>
	/// The star-rock count limit and the respawn interval in the next field are public, so the
	/// inspector can override these initial values.
	/// </summary>
	public int ROCKSTAR_MAX_COUNT = 3;
	public int ROCKSTAR_RESPAWN_TIME = 12; // 個数変化、リスポンタイム変更の場合はサーバ側も対応修正を実施して下さい
	public GameObject m_RockStar;

	public GameObject m_CatFood;

	public GameObject m_FlowerSeed;

	public long m_ResumeTime;

	public GameObject m_ExpStar;

	//木
	public GameObject m_FieldTree1 = null;
	public GameObject m_FieldTree2 = null;
	public GameObject m_FieldTree3 = null;

	//岩
	public GameObject m_FieldRock = null;

	// プッシュ通知
	public LocalNotificationManageer m_LocalNotification=null;

	public exAtlas[] itemAtlasList;

	public Material[] itemSimpleColorMaterialList;

	public GameObject m_ShopExpParticle = null;
    public GameObject m_ShopExpHitParticle = null;
    public GameObject m_ShopLevelUpEffect = null;
    public GameObject m_ShopExpItemParticle = null;
    public GameObject m_ShopExpItemPoint = null;

    /// <summary>
    /// おしゃれ番地
    /// </summary>
    [SerializeField]
    public Color[] PINWHEELCOLOR;
    [SerializeField]
    public Color[] TIRECOLOR;
    [SerializeField]
    public Color[] GOTHICFENCECOLOR;
    [SerializeField]
    public Color[] PARKFENCECOLOR;
    [SerializeField]
    public Color[] BALLTOSSGAMECOLOR;
    [SerializeField]
    public Color[] HEARTFENCECOLOR;
    [SerializeField]
    public Color[] JAPANESETILE;
    [SerializeField]
    public Color[] MOSAICTILE;
    /// <summary>
    /// Each of these colours starts as white and keeps that value unless the inspector assigns
    /// another.
    /// </summary>
    public Color BLACK = Color.white;
    public Color BLACK2 = Color.white;
    public Color BROWN = Color.white;
    public Color RED = Color.white;
    public Color BLUE = Color.white;
    public Color YELLOW = Color.white;
    public Color PINK = Color.white;
    public Color PURPLE = Color.white;
    public Color DARKBLUE = Color.white;
    public Color GREEN = Color.white;
    public Color ORANGEFENCE = Color.white;
    public Color WHITETILE = Color.white;
    public Color PINKTILE = Color.white;
    public Color SAKURATILE = Color.white;
    public Color REDTILE = Color.white;
    public Color BROWNTILE = Color.white;
    public Color YELLOWTILE = Color.white;
    public Color ORANGETILE= Color.white;
    public Color BLUETILE = Color.white;
    public Color PURPLETILE = Color.white;
    public Color LIGHTBLUETILE = Color.white;
    public Color MINTTILE = Color.white;
	/// <summary>
	/// Static, so it survives scene reloads; ResetStaticValues puts it back to false.
	/// </summary>
	static public bool m_Quit = false;

    [SerializeField]
    private OrderListIsland2 m_OrderListIsland2 = null;

    [SerializeField]
    private CustomerCatSetting m_CustomerCatSetting = null;

    [SerializeField]
    private FacilityDecoCsv m_FacilityDecoCsv = null;

    [SerializeField]
    private GameObject m_FieldText;
    /** ゴッデスの銅像座標 */
    static public Vector2Int GODDESSSTATUES_MAP_COORD = new Vector2Int(14, 34);

    /// <summary>
    /// Lazily creates a GameObject with a FieldManagerBox under m_Game, so m_Game must be assigned
    /// before the first read. It sits at local z = 1, while the sibling boxes sit at the local
    /// origin. Unity's null check also treats a destroyed object as null, so a destroyed box is
    /// rebuilt on the next access.
    /// </summary>
    public FieldManagerBox FieldBox
    {
        get
        {
            if (m_FieldBox == null)
            {
                m_FieldBox = new GameObject().AddComponent<FieldManagerBox>();
                m_FieldBox.transform.parent = m_Game.transform;
                m_FieldBox.transform.localPosition = new Vector3(0f, 0f, 1f);
                m_FieldBox.transform.localScale = Vector3.one;
                m_FieldBox.transform.name = "FieldBox";
            }
            return m_FieldBox;
        }
    }

    /// <summary>
    /// Same lazy pattern as FieldBox, but placed at the local origin of m_Game.
    /// </summary>
    public ProcessingFacilityManagerBox FacilityBox
    {
        get
        {
            if (m_FacilityBox == null)
            {
                m_FacilityBox = new GameObject().AddComponent<ProcessingFacilityManagerBox>();
                m_FacilityBox.transform.parent = m_Game.transform;
                m_FacilityBox.transform.localPosition = Vector3.zero;
                m_FacilityBox.transform.localScale = Vector3.one;
                m_FacilityBox.transform.name = "FacilityBox";
            }
            return m_FacilityBox;
        }
    }

    public FacilityMainSubDecoBox FacilityDecoBox
    {
        get
        {
            if (m_FacilityDecoBox == null)
            {
                m_FacilityDecoBox = new GameObject().AddComponent<FacilityMainSubDecoBox>();
                m_FacilityDecoBox.transform.parent = m_Game.transform;
                m_FacilityDecoBox.transform.localPosition = Vector3.zero;
                m_FacilityDecoBox.transform.localScale = Vector3.one;
                m_FacilityDecoBox.transform.name = "FacilityDecoBox";
            }
            return m_FacilityDecoBox;
        }
    }

    public EventFacilityManagerBox EventFacilityBox
    {
        get
        {
            if (m_EventFacilityBox == null)
            {
                m_EventFacilityBox = new GameObject().AddComponent<EventFacilityManagerBox>();
                m_EventFacilityBox.transform.parent = m_Game.transform;
                m_EventFacilityBox.transform.localPosition = Vector3.zero;
                m_EventFacilityBox.transform.localScale = Vector3.one;
                m_EventFacilityBox.transform.name = "EventFacilityBox";
            }
            return m_EventFacilityBox;
        }
    }

    public Transform EaselTrans
    {
        get
        {
            return m_easelTrans;
        }
    }

    /// <summary>
    /// Plain GameObject container with no component added, created under m_Game on first access.
    /// </summary>
    public GameObject AmuseBox
    {
        get
        {
            if (m_AmuseBox == null)
            {
                m_AmuseBox = new GameObject();
                m_AmuseBox.transform.parent = m_Game.transform;
                m_AmuseBox.transform.localPosition = Vector3.zero;
                m_AmuseBox.transform.localScale = Vector3.one;
                m_AmuseBox.transform.name = "AmuseBox";
            }
            return m_AmuseBox;
        }
    }

    public GameObject EventBreedBox
    {
        get
        {
            if (m_EventBreedBox == null)
            {
                m_EventBreedBox = new GameObject();
                m_EventBreedBox.transform.parent = m_Game.transform;
                m_EventBreedBox.transform.localPosition = Vector3.zero;
                m_EventBreedBox.transform.localScale = Vector3.one;
                m_EventBreedBox.transform.name = "EventBreedBox";
            }
            return m_EventBreedBox;
        }
    }

    public GameObject UpgradeEventBox
    {
        get
        {
            if (m_UpgradeEventBox == null)
            {
                m_UpgradeEventBox = new GameObject();
                m_UpgradeEventBox.transform.parent = m_Game.transform;
                m_UpgradeEventBox.transform.localPosition = Vector3.zero;
                m_UpgradeEventBox.transform.localScale = Vector3.one;
                m_UpgradeEventBox.transform.name = "UpgradeEventBox";
            }
            return m_UpgradeEventBox;
        }
    }

    public GameObject FlowerDictionaryBox
    {
        get
        {
            if (m_FlowerDictionaryBox == null)
            {
                m_FlowerDictionaryBox = new GameObject();
                m_FlowerDictionaryBox.transform.parent = m_Game.transform;
                m_FlowerDictionaryBox.transform.localPosition = Vector3.zero;
                m_FlowerDictionaryBox.transform.localScale = Vector3.one;
                m_FlowerDictionaryBox.transform.name = "FlowerDictionaryBox";
            }
            return m_FlowerDictionaryBox;
        }
    }

    public GameObject MissionBoardBox
    {
        get
        {
            if (m_MissionBoardBox == null)
            {
                m_MissionBoardBox = new GameObject();
                m_MissionBoardBox.transform.parent = m_Game.transform;
                m_MissionBoardBox.transform.localPosition = Vector3.zero;
                m_MissionBoardBox.transform.localScale = Vector3.one;
                m_MissionBoardBox.transform.name = "MissionBoardBox";
            }
            return m_MissionBoardBox;
        }
    }

    /// <summary>
    /// Unlike the other boxes, this one is placed by world position rather than local position. It
    /// therefore lands at the world origin whatever m_Game's transform is.
    /// </summary>
    public GameObject ParticleBox
    {
        get
        {
            if (m_ParticleBox == null)
            {
                m_ParticleBox = new GameObject();
                m_ParticleBox.transform.parent = m_Game.transform;
                m_ParticleBox.transform.localScale = Vector3.one;
                m_ParticleBox.transform.position = Vector3.zero;
                m_ParticleBox.transform.name = "ParticleBox";
            }
            return m_ParticleBox;
        }
    }

    public GameObject HideSeekBox
    {
        get
        {
            if (m_HideSeekBox == null)
            {
                m_HideSeekBox = new GameObject();
                m_HideSeekBox.transform.parent = m_Game.transform;
                m_HideSeekBox.transform.localScale = Vector3.one;
                m_HideSeekBox.transform.localPosition = Vector3.zero;
                m_HideSeekBox.transform.name = "HideSeekBox";
            }
            return m_HideSeekBox;
        }
    }

    /// <summary>
    /// Lazily adds a CustomDecoPartsController component, so callers get the controller itself
    /// rather than a bare GameObject.
    /// </summary>
    public CustomDecoPartsController CDPBox
    {
        get
        {
            if (m_CDPBox == null)
            {
                m_CDPBox = new GameObject().AddComponent<CustomDecoPartsController>();
                m_CDPBox.transform.parent = m_Game.transform;
                m_CDPBox.transform.localPosition = Vector3.zero;
                m_CDPBox.transform.localScale = Vector3.one;
                m_CDPBox.transform.name = "CDPBox";
            }
            return m_CDPBox;
        }
    }

    public GameObject FacilityEnhancerBox
    {
        get
        {
            if (m_FacilityEnhancerBox == null)
            {
                m_FacilityEnhancerBox = new GameObject();
                m_FacilityEnhancerBox.transform.parent = m_Game.transform;
                m_FacilityEnhancerBox.transform.localPosition = Vector3.zero;
                m_FacilityEnhancerBox.transform.localScale = Vector3.one;
                m_FacilityEnhancerBox.transform.name = "FacilityEnhancerBox";
            }
            return m_FacilityEnhancerBox;
        }
    }

    /// <summary>
    /// Read-only view of the serialized field; it is null unless assigned in the inspector.
    /// </summary>
    public OrderListIsland2 OrderListIsland2
    {
        get
        {
            return m_OrderListIsland2;
        }
    }

    public CustomerCatSetting CustomerCatSetting
    {
        get
        {
            return m_CustomerCatSetting;
        }
    }

    public FacilityDecoCsv FacilityDecoParam
    {
        get
        {
            return m_FacilityDecoCsv;
        }
    }

    /// <summary>
    /// Clears only m_Quit; the other static fields in this class keep their values.
    /// </summary>
    public static void ResetStaticValues()
    {
        m_Quit = false;
    }


    /// <summary>
    /// 各パズルをクリアした後に出す演出データをマスターデータから管理する
    /// </summary>
    [SerializeField]
    private PuzzleParam m_puzzleMasterData;
    public PuzzleParam GetPuzzleParam()
    {
        return m_puzzleMasterData;
    }
    private bool m_isCheckSecondBuild = false;
    private bool m_isCheckSecondCustomer = false;

    /// <summary>
    /// Returns the live m_lateCoords list, so changes made by a caller affect this controller's
    /// list.
    /// </summary>
    public List<Vector2Int> GetLateObjectMapIDs() { return m_lateCoords; }
    long m_otherMapBuildTimer = 0;     // テスト用roundTripタイマー
    long m_startTime = 0;           // 計測開始時間
    /// <summary>
    /// Counts and frame intervals stored as static readonly values; m_lateActionTime and
    /// m_checkTimer below start from them.
    /// </summary>
    static readonly int LATE_ACT_CNT  = 2;
    static readonly int LATE_ACT_FRAME= 2;
    static readonly int OTHER_MAP_CHECK_TIMER = 150;

    private List<GameController.LateAction> m_lateAction = new List<GameController.LateAction>();
    private int m_lateActionTime = LATE_ACT_FRAME;
    private List<Vector2Int> m_lateCoords = new List<Vector2Int>();
    private List<float> m_releaseTimeList = new List<float>();
    private List<int> m_releaseCntList = new List<int>();
    private int m_checkTimer = OTHER_MAP_CHECK_TIMER;

    /// <summary>
    /// Static, so the value persists across scene loads; -1 is its initial value.
    /// </summary>
    private static int m_loadMapNo = -1;
    public static int LoadMapNo
    {
        get
        {
            return m_loadMapNo;
        }
        set
        {
            m_loadMapNo = value;
        }
    }
    private static bool m_TouchCruiseShip = false;
    public static bool TouchCruiseShip
    {
        get
        {
            return m_TouchCruiseShip;
        }
        set
        {
            m_TouchCruiseShip = value;
        }
    }
    ObjectManager m_SwapCatShop = null;



    /// <summary>
    /// Built once on first read of objectsItemList and never rebuilt afterwards.
    /// </summary>
    protected Dictionary<int, ItemList> m_objectsItemList = null;
    /// <summary>
    /// Maps each ObjectId in m_ItemList.Param to its ItemList value. Entries are written with the
    /// indexer, so when two entries share an ObjectId the later one wins. m_ItemList must be set
    /// before the first read.
    /// </summary>
    public Dictionary<int, ItemList> objectsItemList {
        get {
            if (m_objectsItemList == null) {
                m_objectsItemList = new Dictionary<int, ItemList> ();
                foreach(var item in m_ItemList.Param) {
                    m_objectsItemList [item.ObjectId] = item.ItemList;
                }
            }
            return m_objectsItemList;
        }
    }

    /// <summary>
    /// Returns NONE if there is no instance yet, if the id is negative, or if the id is unknown.
    /// For example, -5 gives NONE without touching the table. A known id returns the value built by
    /// objectsItemList.
    /// </summary>
    public static ItemList GetItemListByObjectId(int objectId)
    {
        if (sInstance == null || objectId < 0) {
            return ItemList.NONE;
        }

        if (! sInstance.objectsItemList.ContainsKey (objectId)) {
            return ItemList.NONE;
        }

        return sInstance.objectsItemList [objectId];
    }

    /** 配置物アイテムのプレハブのキャッシュ */
    private Dictionary<string, GameObject> m_ItemPrefabs = new Dictionary<string, GameObject>();

    private Dictionary<string, ItemListParam.InnerClass> name2item = new Dictionary<string, ItemListParam.InnerClass>();
    private Dictionary<int, ItemListParam.InnerClass> objectId2item = new Dictionary<int, ItemListParam.InnerClass>();

    private Coroutine m_AssetUnload = null;

    private bool isGetMyIslandAccess;
    public int m_FieldSoundCount;
    private bool m_ExtendCruiseShipFlag;
    private bool m_EventCustomerEffectFlag;
    private Transform m_TargetAnimal;
    [SerializeField]
    private Material friendIslandAtlas;

    /// <summary>
    /// Static collections like these belong to the process rather than the scene, so their contents
    /// outlive a scene change.
    /// </summary>
    public static Dictionary<int, ulong> OrderHashList = new Dictionary<int, ulong>();
    public static bool BackToHome = false;
    public static bool DontOpenMoveFriendIslandDialog = false;
    private static List<GameObject> m_CacheExpStar = new List<GameObject>();
    private static bool beforeIslandIsFriend = false;
    private static HashSet<ProcessingFacilityManager> m_CachedFacilityList = new HashSet<ProcessingFacilityManager>();

	/// <summary>
	/// Array of waiting slots. Each slot's Use flag marks it as taken; a customer holds a slot
	/// through its Island2StackInfoIndex, with -1 meaning no slot.
	/// </summary>
	public static Island2StackInfo[] island2StackInfo = null;
	public static List<ObjectManager> ObjectList = new List<ObjectManager>();

	/// <summary>
	/// Replaces the referenced entry with a new Island2StackInfo filled from the arguments. The
	/// Deco component is looked up only when obj is not null, otherwise it is left unset.
	/// </summary>
	public static void SetIsland2StackInfo(ref Island2StackInfo info, ObjectManager obj,Vector2Int posInt, Vector3 pos, Character.DIRECTION dir, bool use=false)
	{
		info = new Island2StackInfo ();
		info.Obj = obj;
		info.PosInt = posInt;
		info.Pos = pos;
		info.Direction = dir;
		info.Use = use;
		if (info.Obj != null)
		{
			info.Deco = obj.GetComponent<DecopartsManager> ();
		}
	}
	/// <summary>
	/// Linear scan that skips null entries and returns the first object whose m_Coord equals pos;
	/// returns null if none matches.
	/// </summary>
	public static ObjectManager GetObjectManager(Vector2Int pos)
	{
		for (int i = 0; i < ObjectList.Count; i++) {
			if (ObjectList[i] == null) {
				continue;
			}
			if (ObjectList [i].m_Coord.x == pos.x && ObjectList [i].m_Coord.y == pos.y) {
				return ObjectList [i];
			}
		}
		return null;
	}
	public static Vector2Int ISLAND2_WOODBENCH1 = new Vector2Int(12, 12);
	public static Vector2Int ISLAND2_WOODBENCH2 = new Vector2Int(14, 12);
	public static Vector2Int ISLAND2_WHITEBENCH = new Vector2Int(14, 7);

	private List<ObjectManager> m_FieldList = new List<ObjectManager>();
	private List<DecopartsManager> m_DecoList = new List<DecopartsManager>();
	/// <summary>
	/// Returns -1 when customer or island2StackInfo is null, and also when the customer already
	/// holds slot 0. It picks a start index, decrements it, clamps it at 0, then takes the first
	/// unused slot from there upward. If the customer has no slot (-1), the start comes from the
	/// other customers' indices. For example, with others at 0 and 1, ret becomes 2, then 1, and
	/// the scan starts at slot 1. On success it releases the old slot, marks the new one, stores
	/// the index, can snap the position, and switches to Customer_WaitStand.
	/// </summary>
	public static int GetBlankIsland2StackInfo(Customer customer, bool resetPos = false, bool wait =false)
	{
		int ret = -1;
		if (customer == null || island2StackInfo == null) {
			return -1;
		}
		if (customer.Island2StackInfoIndex == 0)
			return -1;
		ret = customer.Island2StackInfoIndex;
		List<Customer> customerList = CustomerManager.GetCustomerList ();
		if (ret == -1) {
			ret = 0;
			foreach (Customer target in customerList) {
				if (customer.CustomerId != target.CustomerId) {
					if (target.Island2StackInfoIndex != -1) {
						if (target.Island2StackInfoIndex > ret) {
							ret = target.Island2StackInfoIndex + 1;
						}
					}
				}
			}
		}
		foreach (Customer target in customerList) {
			if (customer.CustomerId != target.CustomerId) {
				if (target.Island2StackInfoIndex != -1) {
					if (target.Island2StackInfoIndex < customer.Island2StackInfoIndex) {
						if (target.Island2StackInfoIndex > ret) {
							ret = target.Island2StackInfoIndex;
						}
					}
				}
			}
		}
		ret--;
		if (ret < 0)
			ret = 0;
		// Scan example: a customer at slot 3 starts from slot 2. Its own slot 3 is marked Use, so
		// the scan passes over it. If slot 2 is taken, the next free slot might be 4.
		for (int index = ret; index < island2StackInfo.Length; index++) {
			if (index < 0) {
				continue;
			}
			if (island2StackInfo [index].Use) {
				continue;
			}
			// With wait set, the customer only moves to a free slot below its current index. In
			// the example above, reaching slot 4 returns -1 and the customer stays put. A customer
			// at -1 always satisfies this test, so with wait it never receives a slot.
			if (wait && customer.Island2StackInfoIndex <= index) {
				return -1;
			}
			if (customer.Island2StackInfoIndex != -1)
				ReleaseIsland2StackInfo (customer);
			island2StackInfo [index].Use = true;
			customer.Island2StackInfoIndex = index;
            if (resetPos) {
                // Converts the slot's world position to the nearest map coordinate and moves the
                // customer there directly.
                Vector2Int coord = MapController.sInstance.GetNearCoord(island2StackInfo [index].Pos, 0.5f, 0.5f);
                customer.SetPositionByCoord(coord);    // ちょっと強引だけど
            }
			customer.ChangeState (CharacterState.Customer_WaitStand, island2StackInfo [index], false);
			return index;
		}
		return -1;
	}
	/// <summary>
	/// Returns false and changes nothing if the customer or the slot array is null, or if the
	/// stored index is outside the array. Otherwise it clears the slot's Use flag and sets the
	/// customer's index to -1.
	/// </summary>
	public static bool ReleaseIsland2StackInfo(Customer customer)
	{
		if (customer == null) {
			return false;
		}
		if (island2StackInfo == null) {
			return false;
		}
		if (customer.Island2StackInfoIndex < 0 || customer.Island2StackInfoIndex  >= island2StackInfo.Length) {
			return false;
		}
		island2StackInfo [customer.Island2StackInfoIndex].Use = false;
		customer.Island2StackInfoIndex = -1;
		return true;
	}

	/// <summary>
	/// Sets sInstance first, so the initialisation calls after it can already reach the controller.
	/// It also caps the frame rate at 30 and records the screen size once, at startup.
	/// </summary>
	void Awake()
	{
		sInstance = this;
		Application.targetFrameRate = 30;
		m_Screen = new Vector2 ((float)Screen.width, (float)Screen.height);
        this._InitializeItemTable();
        this._InitializeOrderListIsland2();

        // アイテムの値段表
        m_ItemPriceList = new Dictionary<ItemList, ItemPriceList.InnerClass>();
        // Uses Dictionary.Add, so a repeated ObjectName throws ArgumentException and the rest of
        // Awake, including the notification cleanup, does not run.
        foreach (var item in m_ItemPriceListParam.Param)
        {
            m_ItemPriceList.Add(item.ObjectName, item);
        }

        // ローカル通知を一応初期化する
        try
        {
            // Wrapped in try/catch, so a plugin failure is only logged and Awake still completes.
            LocalNotificationPlugin.CancelAll();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    /// <summary>
    /// 起動状況確認
    /// </summary>
    public static bool IsStartBoot() {
		// True when the currently loaded scene is named "Boot", using the legacy
		// Application.loadedLevelName.
		return Application.loadedLevelName == "Boot";
	}

	////////////////////////////////////////////////////////////////////////////////
	/// [Provide] DeltaTime

	private long GetWorkRestTime(SaveDataManager.IslandObjectTime _times )
	{
		long workrest = 0;

		if ((_times == null )||  (_times.isNothing == true )) {
			return 0;
		}

		workrest = _times.cropLongTime;

		if( workrest < _times.animalLongTime )
		{
			workrest = _times.animalLongTime;
		}
		if( workrest < _times.treeLongTime )
		{
			workrest = _times.treeLongTime;
		}
		if( workrest < _times.facilityLongTime )
		{
			workrest = _times.facilityLongTime;
		}

		foreach (long time in _times.buildingTimeList) {
			if (workrest < time) {
				workrest = time;
			}
		}

		if(workrest > 0){
			workrest = GetDiffTime(workrest) * -1;
		}

		return workrest;
	}
}
