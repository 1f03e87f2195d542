/*
 * Defines the save-data tree. SaveDataModel is the root, and each of its fields holds one section
 * model. Every field is created with new, so a freshly built save has all its sections present and
 * empty. The section classes mostly hold counters, flags, lists and dictionaries keyed by string
 * or id, with times kept as strings or longs. A few carry logic: getters that pad achievement
 * lists to a minimum length, methods that move an older FacilityModel into newer shapes, and Copy
 * methods that duplicate traveler and fish records field by field. Several classes, such as
 * TravelerSaveData and NewFacilityModel, are not fields of the root.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of the save tree. Each section field is initialized inline, so a newly constructed instance
/// has no null section until something assigns one.
/// </summary>
public class SaveDataModel
{
	public bool quitForceDisposition = false;

    /// <summary>
    /// No initializer, so a new save starts with version 0.
    /// </summary>
    public int version;

    public UserModel user = new UserModel();
	public MapModel map = new MapModel();
    public OrderShopModel ordershop = new OrderShopModel();
    public AkindoShopModel akindoshop = new AkindoShopModel();
    public FieldModel field = new FieldModel();
    public FlowerBedModel flowerBed = new FlowerBedModel();
    public FlowerDictionaryModel flowerAchieve = new FlowerDictionaryModel();
    public AnimalModel animal = new AnimalModel();
    public AnimalShedModel animalShed = new AnimalShedModel();

    public FacilityModel facility = new FacilityModel();
    public AmuseBuildingModel amuse = new AmuseBuildingModel();
    public TreeModel tree = new TreeModel();
    public ObjectModel obj = new ObjectModel();
    public RockStarModel rockstar = new RockStarModel();
    public TutorialModel tutorial = new TutorialModel();
    public PresentModel present = new PresentModel();
    public NewsModel news = new NewsModel();
    public FriendIslandModel friendIsland = new FriendIslandModel();
    public FishingModel fishing = new FishingModel();
    public AchievementSaveData achievement = new AchievementSaveData();
    public GameServiceModel gameService = new GameServiceModel();
    public NyankoModel nyanko = new NyankoModel();
    public EventCurrencyModel eventCurrency = new EventCurrencyModel();
    public NewEventCurrencyModel newEventCurrency = new NewEventCurrencyModel();
    public FlowerPointEventSaveModel flowerPointEvent = new FlowerPointEventSaveModel();
    public ExplorerPointEventSaveModel explorerPointEvent = new ExplorerPointEventSaveModel();
    public EventObjectsSaveModel eventObjects = new EventObjectsSaveModel();
    public ExplorerModel explorer = new ExplorerModel();
    public FisheryModel fishery = new FisheryModel();
    public FunctionNoteSaveModel functionNote = new FunctionNoteSaveModel();

    //NOTE: システム的立ち位置でroot直下に入れているべき目録.必要に応じて追加
    public SystemSaveModel systemData = new SystemSaveModel();
}

/// <summary>
/// Holds log entries as plain strings with no structure imposed here; the list starts empty.
/// </summary>
[System.Serializable]
public class MoneyLog
{
	public List<string> logs = new List<string>();
}

[System.Serializable]
public class UserModel
{
    public int id;
    public int lv;
    public string deviceId = string.Empty;
    public string name = string.Empty;
    public long money;
    public int catCoin;
    public long all_use_money;
    public long all_get_money;
    public int exp;
    public int next_exp;
    public int all_cat;
    /// <summary>
    /// Fixed array of 3900 counters, all zero at first; any index below 0 or at 3900 and above
    /// throws IndexOutOfRangeException.
    /// </summary>
    public int[] itemcount = new int[3900];
    /// <summary>
    /// Kept as strings with a default of "0" rather than as numbers, so any arithmetic on them
    /// needs parsing first.
    /// </summary>
    public string delta_time = "0";
    public string starrock_create_time = "0";
    /// <summary>
    /// No initializer, so it holds the MAP_TYPE value 0 until assigned.
    /// </summary>
    public MAP_TYPE curMap;
}

/// <summary>
/// Seven lists with no code here tying their counts together, so whatever writes them and whatever
/// reads them back must keep their entries aligned.
/// </summary>
[System.Serializable]
public class MapGridsSaveData
{
    public List<int> mapIdAndExtended = new List<int>();
    public List<int> tilemapIdAndExtended = new List<int>();
    // 軸：
    // mapIdAndExtended
    public List<Vector2Int> coords = new List<Vector2Int>();
    // 軸：
    // mapIdAndExtended
    public List<byte> extends = new List<byte>();
    // 軸：
    // mapIdAndExtended
    public List<Vector2Int> tileCoords = new List<Vector2Int>();
    // 軸：
    // mapIdAndExtended
    public List<int> type = new List<int>();
    // 軸：
    // mapIdAndExtended
    public List<int> tiletype = new List<int>();
}

[System.Serializable]
public class MapModel
{
    //マップから撤収開始した時間
    public long leaveTime;
    //マップの何枚が拡張されているか
    public List<int> extend_area = new List<int>();
    //(未使用)拡張解除された時間
    public List<string> extend_time = new List<string>();

    //(未使用)マップ上の橋の開通した時間
    public string extend_bridge_time = "0";
    //(未使用)階段が増設された時間
    public string extend_staircase_time = "0";
    //(未使用)砂浜が広がった時間
    public string extend_sandybeach_time = "0";

    //20191211 セーブサイズ削減のため, このまま追加開発で試験投入する
    //デフォルトと異なる状態のマスの座標
    public int gridVersion;
    /// <summary>
    /// Starts as an empty array rather than null, so loops over it run zero times instead of
    /// throwing. gridVersion starts at 0, and grid2 starts with every list empty.
    /// </summary>
    public MapGridController[] grid = new MapGridController[0];
    // 圧縮したデータ
    public MapGridsSaveData grid2 = new MapGridsSaveData();
}

[System.Serializable]
public class MapObjectModel
{
    /// <summary>
    /// No initializer, so tram is null until assigned; a new TramModel has startTime -1 and
    /// hasExtended false.
    /// </summary>
    public TramModel tram;

    public class TramModel
    {
        public long startTime = -1;
        public bool hasExtended;
    }
}

[System.Serializable]
public class OrderShopModel
{
    public bool opened;

    /// <summary>
    /// Starts at -1 rather than 0, and special_order_visit_date likewise starts as the string "-1".
    /// </summary>
    public int max_shop_lv = -1;

    //いらっしゃった時間
    public string special_order_visit_date = "-1";

    //第２列の開放(時間)
    public List<string> wait_time_list = new List<string>();

    //新お客さんのウェイト判定,
    public List<string> wct = new List<string>();

    /// <summary>
    /// Per-visitor record holding the order id, special items, position as three floats, an option
    /// list, an online flag and two Unity Color values.
    /// </summary>
    [System.Serializable]
    public class VisitorData
    {
        public int OrderId;

        public List<SpecialPresent> SpecialItems = new List<SpecialPresent>();

        //お客の座標
        public float x, y, z;

        public List<string> OptionList = new List<string>();
        public bool IsOnline;

        public Color CatColor;
        public Color FlowerColor;
    }

    [System.Serializable]
    public class SpecialPresent
    {
        public int ItemId;
        public int ItemCount;
        public bool HideIcon;
    }

    /// <summary>
    /// Carries the same order id, special items and position fields as VisitorData, without the
    /// options, online flag and colors.
    /// </summary>
    [System.Serializable]
    public class EventVisitor
    {
        public int OrderId;

        public List<SpecialPresent> SpecialItems = new List<SpecialPresent>();

        //お客の座標
        public float x, y, z;
    }

    public List<VisitorData> visitor_data = new List<VisitorData>();

    /// <summary>
    /// gacha and mukku share the EventVisitor shape and each start empty.
    /// </summary>
    public List<EventVisitor> gacha = new List<EventVisitor>();
    public List<EventVisitor> mukku = new List<EventVisitor>();

    /// <summary>
    /// Identifies the visitor by Customer.CUSTOMER_ID together with name and line key strings, and
    /// has no position or colors.
    /// </summary>
    [System.Serializable]
    public class CustomerData
    {
        public int OrderId;
        public Customer.CUSTOMER_ID CustomerId;
        public int NyanCoinCount;
        public string Name = string.Empty;
        public string SerifKey = string.Empty;
        public List<string> OptionList = new List<string>();
        public List<SpecialPresent> SpecialItems = new List<SpecialPresent>();
        public bool IsOnline;
    }

    public List<CustomerData> customer_data = new List<CustomerData>();
}

/// <summary>
/// Three box item collections in different shapes: a list of ints, an int-to-int dictionary and a
/// string-to-int dictionary. Nothing here keeps them in step with each other.
/// </summary>
[System.Serializable]
public class AkindoShopModel
{
    public List<int> box_item_list = new List<int>();

    public Dictionary<int, int> box_item_list2 = new Dictionary<int, int>();

    public Dictionary<string, int> box_item_list3 = new Dictionary<string, int>();

    public List<int> unlocked_shop_item_list = new List<int>();

    public List<int> new_shop_item_list = new List<int>();
}

/// <summary>
/// Four separate lists; the class keeps no rule tying their counts together.
/// </summary>
[Serializable]
public class FieldModel
{
    public List<int> map_id = new List<int>();
    public List<Vector2Int> coords = new List<Vector2Int>();
    public List<string> time = new List<string>();
    public List<int> item = new List<int>();
}

/// <summary>
/// Same four list fields as FieldModel plus rese. The constructor gives each one an empty list, so
/// every list starts out non-null.
/// </summary>
[Serializable]
public class FlowerBedModel
{
    public List<int> map_id;
    public List<Vector2Int> coords;
    public List<string> time;
    public List<int> item;
    public List<int> rese;

    public FlowerBedModel()
    {
        // 万が一nullの場合でも空のリストが使えるようにコンストラクタで定義しています
        map_id = new List<int>();
        coords = new List<Vector2Int>();
        time = new List<string>();
        item = new List<int>();
        rese = new List<int>();
    }
}

[Serializable]
public class FlowerDictionaryModel
{
    [Serializable]
    public class Info
    {
        public int count;
        public bool opened;
        public List<int> isAchieveClearedList = new List<int>();

        /// <summary>
        /// Reading this pads the backing list with zeros up to two entries before returning it, so
        /// callers can index 0 and 1. For example, a loaded [1] becomes [1, 0]. The padding changes
        /// the stored list itself, so even a read alters what is later saved. A list that already
        /// has two or more entries comes back unchanged. The setter stores the given list as is, so
        /// setting null makes the next get throw on Count.
        /// </summary>
        public List<int> IsAchieveClearedList
        {
            get
            {
                while (this.isAchieveClearedList.Count < 2)
                    this.isAchieveClearedList.Add(0);
                return isAchieveClearedList;
            }
            set { isAchieveClearedList = value; }
        }
    }

    /// <summary>
    /// Keyed by string, starts empty.
    /// </summary>
    public Dictionary<string, Info> achievement = new Dictionary<string, Info>();
    public bool hasUnited = false;
}

[System.Serializable]
public class AnimalModel
{
    public List<string> time = new List<string>();

}

[Serializable]
public class AnimalShedModel
{
    /// <summary>
    /// Four separate lists with no code here that keeps their counts equal.
    /// </summary>
    public List<int> map_id = new List<int>();
    public List<Vector2Int> coords = new List<Vector2Int>();
    public List<int> id = new List<int>();
    public List<int> proper_id = new List<int>();
}

[Serializable]
public class EventBreedSaveDataModel
{
    public List<string> info = new List<string>();
}

[Serializable]
public class UpgradeEventSaveDataModel
{
    public List<string> info = new List<string>();
}

[Serializable]
public class NewFacilityModel
{
    public List<string> time = new List<string>();
    public List<string> item = new List<string>();
    public List<string> completion_item = new List<string>();

    /// <summary>
    /// Copies the three string lists of an old FacilityModel into new List instances, so later
    /// edits on one side do not reach the other. frame_count is not carried over. When oldData is
    /// null it returns false and leaves the current lists as they were. A null list inside oldData
    /// makes the List constructor throw ArgumentNullException.
    /// </summary>
    public bool OldToNewFacilityModel(FacilityModel oldData)
    {
        if (oldData == null)
            return false;

        time = new List<string>(oldData.time);
        item = new List<string>(oldData.item);
        completion_item = new List<string>(oldData.completion_item);

        return true;
    }
}

[Serializable]
public class FacilityModel
{
    public List<string> time = new List<string>();
    public List<string> item = new List<string>();
    public List<string> completion_item = new List<string>();
    /// <summary>
    /// Fixed at 40 entries, all zero at first.
    /// </summary>
    public int[] frame_count = new int[40];
}

[Serializable]
public class FacilityCommonModel
{
    public int[] frame_count = new int[40];

    public bool ri;

    //手入れ状態
    public Dictionary<string, FacilityEnhanceSaveDataModel> enhance = new Dictionary<string, FacilityEnhanceSaveDataModel>();

    /// <summary>
    /// Type of the values in enhance, keyed by string in that dictionary.
    /// </summary>
    public class FacilityEnhanceSaveDataModel
    {
        public Dictionary<string, int> lv = new Dictionary<string,int>();

        /// <summary>
        /// Assigns a fresh empty dictionary, so every new instance starts with no entries.
        /// </summary>
        public FacilityEnhanceSaveDataModel()
        {
            lv = new Dictionary<string, int>();
        }
    }

    /// <summary>
    /// Walks this model's 40 slots. A slot the old array covers takes the old value, and a slot
    /// past the old array's end is set to 3. For example, an old array of 30 leaves slots 30 to 39
    /// at 3, while entries past index 39 in a longer old array are dropped. Time and item lists are
    /// not copied. With a null oldData it returns false and leaves frame_count untouched.
    /// </summary>
    public bool OldToNewFacilityModel(FacilityModel oldData)
    {
        if (oldData == null)
            return false;

        for(int i=0;i<frame_count.Length;++i)
        {
            if (i < oldData.frame_count.Length)
                frame_count[i] = oldData.frame_count[i];
            else
                frame_count[i] = 3;
        }

        return true;
    }
}

[Serializable]
public class FacilityDecoModel
{
    public List<string> time = new List<string>();
    public List<string> completion_item = new List<string>();
}

[Serializable]
public class CDPModel
{
    public Vector2Int p;
    public List<int> i;

    /// <summary>
    /// Starts at Vector2Int (0, 0) with an empty list.
    /// </summary>
    public CDPModel()
    {
        p = new Vector2Int();
        i = new List<int>();
    }

    /// <summary>
    /// Stores the caller's list reference directly, so later changes to that list show up in this
    /// model.
    /// </summary>
    public CDPModel(Vector2Int p,List<int> i)
    {
        this.p = p;
        this.i = i;
    }

    /// <summary>
    /// Builds a new list by casting each ItemList element to int in order. A null list argument
    /// throws on Count.
    /// </summary>
    public CDPModel(Vector2Int p, List<ItemList> i)
    {
        this.p = p;
        this.i = new List<int>();
        for (int j = 0; j < i.Count; j++)
        {
            this.i.Add((int)i[j]);
        }
    }
}

[Serializable]
public class EventFacilityCommonModel
{
    /// <summary>
    /// Only two entries, unlike the 40 in FacilityModel and FacilityCommonModel.
    /// </summary>
    public int[] frame_count = new int[2];

    public void Clear()
    {
    }
}

[Serializable]
public class EventFacilityProductModel
{
    public List<string> time = new List<string>();
    public List<string> item = new List<string>();
    public List<string> completion_item = new List<string>();
}

[Serializable]
public class EvolutionItemModel
{
    public Dictionary<string, int> target = new Dictionary<string, int>();
}

// 【20191106】旅人のデータたち
[Serializable]
public class TravelerSaveData
{
    // 【20191107】図鑑登録項目用フラグ
    public string dictionaryNewFlag;

    /// <summary>
    /// Both parts are created inline, so a new record has default Chara and Process values.
    /// </summary>
    public Chara chara = new Chara();
    public Process process = new Process();

    public class Chara
    {
        //頭と体の装備配置種別番号
        public int headID = 3090;
        public int bodyID = 3091;

        //重要NPCのカラー設定
        public Color color = new Color(1.0f,0.99607843f,0.6627451f,1.0f);

        //解放されているカラーリスト
        public List<int> unlockedColorID = new List<int>(){0,1,2,3};

        //プレゼントで得たアイテム
        public List<int> receiveItems = new List<int>();

        //プレゼントによる手紙ID
        public long letterTopID = -1;

        public string letterReadFlag;

        // いいね! 回数
        public int likeCount = 0;

        public bool hasPresent = false;
    }


    public class Process
    {
        public bool isRepair;
        public long repairTime;
        public long startTime;

        public int needTime;

        public bool isUnlockDictionary;
    }

    /// <summary>
    /// Overwrites this record with _src field by field. Value fields are assigned, while
    /// unlockedColorID and receiveItems are cleared and refilled, so this object keeps its own list
    /// instances instead of sharing those of _src. Every Chara and Process field is copied, plus
    /// dictionaryNewFlag. Calling it with itself as _src empties both lists, because each is
    /// cleared before it is read back. A null _src or a null part inside it throws.
    /// </summary>
    public void Copy(TravelerSaveData _src)
    {
        chara.headID = _src.chara.headID;
        chara.bodyID = _src.chara.bodyID;
        chara.color = _src.chara.color;
        chara.hasPresent = _src.chara.hasPresent;
        chara.unlockedColorID.Clear();
        chara.unlockedColorID.AddRange(_src.chara.unlockedColorID);
        chara.receiveItems.Clear();
        chara.receiveItems.AddRange(_src.chara.receiveItems);
        chara.letterTopID = _src.chara.letterTopID;
        chara.letterReadFlag = _src.chara.letterReadFlag;
        chara.likeCount = _src.chara.likeCount;

        process.isRepair = _src.process.isRepair;
        process.repairTime = _src.process.repairTime;
        process.startTime = _src.process.startTime;
        process.needTime = _src.process.needTime;
        process.isUnlockDictionary = _src.process.isUnlockDictionary;

        dictionaryNewFlag = _src.dictionaryNewFlag;
    }
}

[System.Serializable]
public class PuzzleDataModel
{
    public class Data
    {
        public int id; // 未使用
        public string pieces;
    }

    //アンロック状態
    public List<int> unlockPuzzle = new List<int>();
    //最後に選択した匠台のkey
    public int selectedEasel = 3240;
    //最後にソースにしたパズル、指定されてない場合は-1
    public int selectedPuzzle = -1;

    public List<Data> puzzleList = new List<Data>();
}

[Serializable]
public class PutAwayModel
{
    public bool isUnlocked;
}

[Serializable]
public class TreeModel
{
    public List<string> tree_time = new List<string>();
}

[Serializable]
public class ObjectModel
{
    /// <summary>
    /// Two int lists and two Vector2Int lists, each starting empty and independent of the others.
    /// </summary>
    public List<int> object_turn = new List<int>();
    public List<int> tile_turn = new List<int>();
    public List<Vector2Int> object_turn2 = new List<Vector2Int>();
    public List<Vector2Int> tile_turn2 = new List<Vector2Int>();
}

[Serializable]
public class RockStarModel
{
    [Serializable]
    public class RockStarData
    {
        public int id;
        public int mapId;
        /// <summary>
        /// Starts at Vector2Int.minValue rather than zero, with isBroken false.
        /// </summary>
        public Vector2Int coord = Vector2Int.minValue;
        public bool isBroken = false;
        public bool isPresent;
        public int itemId;
        public int itemCount;
    }

    /// <summary>
    /// Starts at 1 rather than 0.
    /// </summary>
    public int rock_star_unique_id = 1;
    public List<RockStarData> rock_star_list = new List<RockStarData>();
}

[Serializable]
public class PresentModel
{
    // 受け取っていないプレゼントのid.
    public List<long> presentIds = new List<long>();
}

[Serializable]
public class NewsModel
{
    public int latestNewsId;
}

[Serializable]
public class TutorialModel
{
    [Serializable]
    public class Progress
    {
        public string name = string.Empty;
        public int subState = -1;
    }

    /// <summary>
    /// Keyed by string; each new Progress starts with an empty name and subState -1.
    /// </summary>
    public Dictionary<string, Progress> progress = new Dictionary<string, Progress>();

    public bool catByeBye = false;
    public bool orderShopOpened = false;
}

[Serializable]
public class FishingModel
{
    [Serializable]
    public class RodInfo
    {
        public bool isBuy = false;  // 購入済みか
        public int count = 0;       // 耐久値
        public string time = string.Empty;             // 修理時間
        public bool hasTapped = false; // タップ済みかどうか
        /// <summary>
        /// Defaults to 1.0, while count starts at 0 and time as an empty string.
        /// </summary>
        public float timeScale = 1.0f;
    }

    [Serializable]
    public class BrokenInfo
    {
        public bool hasExtended = false;
        public string extendStartTime = "0";
    }

    [Serializable]
    public class FishRecord
    {
        public int count = 0;
        public float size = 0.0f;
        public int achieve1_state = 0;
        public int achieve2_state = 0;
        public int achieve3_state = 0;
        public bool isNew = false;

        /// <summary>
        /// Returns a new FishRecord with all six fields copied. They are all value types, so the
        /// copy shares nothing with the original.
        /// </summary>
        public FishingModel.FishRecord Copy()
        {
            FishingModel.FishRecord fishRecord = new FishingModel.FishRecord();
            fishRecord.count = this.count;
            fishRecord.size = this.size;
            fishRecord.achieve1_state = this.achieve1_state;
            fishRecord.achieve2_state = this.achieve2_state;
            fishRecord.achieve3_state = this.achieve3_state;
            fishRecord.isNew = this.isNew;
            return fishRecord;
        }
    }

    [Serializable]
    public class Event
    {
        // イベントで一回に釣り上げる総数
        public int number = 2;
        // イベントで一回に釣り上げる魚の総サイズ
        public float length = 0;
        // 個数
        public int count;
        // プレゼントの受けとり数
        public int getPresentNum = 0;

        public bool finishTutorialCameraMove;
        public bool finishTutorialTouch;
    }

    public int exp;
    /// <summary>
    /// Level starts at 1 while exp starts at 0.
    /// </summary>
    public int level = 1;
    public string useRod = string.Empty;
    public long rareFishLastTime;
    public BrokenInfo brokenInfo = new BrokenInfo();
    /// <summary>
    /// Rods and fish records are keyed by string in dictionaries that start empty.
    /// </summary>
    public Dictionary<string, RodInfo> rod = new Dictionary<string, RodInfo>();
    public Event fishevent = new Event();
    public Dictionary<string, FishRecord> record = new Dictionary<string, FishRecord>();
    public bool isUnlockOrder;
}

[Serializable]
public class ExplorerModel
{

    /// <summary>
    /// The return time is a string, empty until set, and drop items are stored as strings.
    /// </summary>
    [Serializable]
    public class ExploringInfo
    {
        // 遠征中か
        public bool isExploring = false;
        // 遠征先
        public string item = string.Empty;
        // 帰還する時間
        public string time = string.Empty;
        //ドロップ品リスト
        public List<string> deliverables = new List<string>();

    }

    /// <summary>
    /// Same shape as FishingModel.BrokenInfo and FisheryModel.BrokenInfo: hasExtended false and
    /// extendStartTime "0".
    /// </summary>
    [Serializable]
    public class BrokenInfo
    {

        public bool hasExtended = false;
        public string extendStartTime = "0";

    }

    public ExploringInfo exploringInfo = new ExploringInfo();
    public BrokenInfo brokenInfo = new BrokenInfo();
}

[Serializable]
public class FisheryModel
{
    [Serializable]
    public class FishingInfo
    {

        // 漁に出ているか
        public bool isFishing = false;
		/// <summary>
		/// Starts at 0 with no initializer other than the literal.
		/// </summary>
		public int richLevel = 0;
        // 漁船
        public string boat = string.Empty;
        // ルート
        public string route = string.Empty;
        // 漁の開始時間
        public string startTime = string.Empty;
    }

    [Serializable]
    public class BrokenInfo
    {
        public bool hasExtended = false;
        public string extendStartTime = "0";
    }

    // 漁船毎のパラメータ
    [Serializable]
    public class BoatInfo
    {

        public bool isBuy = false;      // 購入済みか
        public int count = 0;           // 耐久値
        /// <summary>
        /// Defaults to "0", unlike RodInfo.time, which defaults to an empty string; repairSpeed
        /// starts at 1.0.
        /// </summary>
        public string time = "0";  // 修理時間
        public float repairSpeed = 1.0f; // 修理スピード
    }

    [Serializable]
    public class RouteInfo
    {
        public bool hasTapped = false;
    }

    public FishingInfo fishingInfo = new FishingInfo();
    public BrokenInfo brokenInfo = new BrokenInfo();
    /// <summary>
    /// Boats and routes are keyed by string, and both dictionaries start empty.
    /// </summary>
    public Dictionary<string, BoatInfo> boat = new Dictionary<string, BoatInfo>();
    public Dictionary<string, RouteInfo> route = new Dictionary<string, RouteInfo>();
}

[Serializable]
public class FunctionNoteSaveModel
{
    /// <summary>
    /// String-to-bool map that starts empty, so a missing key has no stored value.
    /// </summary>
    public Dictionary<string, bool> data = new Dictionary<string, bool>();
}

[Serializable]
public class EventCurrencyModel
{
    // 通貨の種類、数量
    public Dictionary<int, int> data = new Dictionary<int, int>();
}

[Serializable]
public class NewEventCurrencyModel
{
    // 通貨の種類、数量
    public Dictionary<string, int> data = new Dictionary<string, int>();
}

[Serializable]
public class FriendIslandModel
{
    [Serializable]
    public class IslandBoxInfo
    {
        public int type;
    }

    [Serializable]
    public class IslandInfo
    {
        public int index;
        public int page;
    }

    public int maxPages;
    public bool hasRegisterFinished;
    /// <summary>
    /// Keyed by string; islandBoxList starts as an empty array rather than null.
    /// </summary>
    public Dictionary<string, IslandInfo> islandInfoTable = new Dictionary<string, IslandInfo>();
    public IslandBoxInfo[] islandBoxList = new IslandBoxInfo[] { };
}

// 実績情報
[System.Serializable]
public class AchievementSaveData
{
    [System.Serializable]
    public class AchievementRecord
    {
        public long c;
        public bool u;
    }

    // 実績名, データ
    public Dictionary<string, AchievementRecord> records = new Dictionary<string, AchievementRecord>();
}

public class GameServiceModel
{
	/// <summary>
	/// String-to-bool table that starts empty.
	/// </summary>
	public Dictionary<string, bool> hasTracked = new Dictionary<string, bool>();
}

[Serializable]
public class NyankoModel
{
    [Serializable]
    public class Option
    {
        public int[] ac = new int[] { };
        public Option() { ; }
        /// <summary>
        /// Keeps the caller's array reference instead of copying it; the parameterless constructor
        /// leaves the empty array in place.
        /// </summary>
        public Option(int[] _accessories) { ac = _accessories; }
    }

    public int total = 0; // 生産数
    public int movedNum = 0; // 居住地へ移動した猫の数
    /// <summary>
    /// Starts as an empty array; total and movedNum start at 0.
    /// </summary>
    public Option[] options = new Option[] { };
    public Dictionary<string, int> workInfoTable = new Dictionary<string, int>();
    public List<int> movingList = new List<int>();
    public NyankoNameModel nameList = new NyankoNameModel(); // 猫の名前(猫のIDの順)
}

/// <summary>
/// Same four fields and defaults as ExplorerPointEventSaveModel.
/// </summary>
[Serializable]
public class FlowerPointEventSaveModel
{
    public int point = 0;
    public int count = 0;
    public int presentNum;
    public string key = string.Empty;
}

[Serializable]
public class ExplorerPointEventSaveModel
{
    public int point = 0;
    public int count = 0;
    public int presentNum;
    public string key = string.Empty;
}

[System.Serializable]
public class BoardOrderEventSaveData
{
    [System.Serializable]
    public class BoardInfo
    {
        public int itemID;
        public int itemCount;
        public int coin;
        public int exp;
        public int eventCoin;
        public bool isComplete;
    }
    [System.Serializable]
    public class CompleteBonus
    {
        public int itemID;
        public int itemCount;
    }

    /// <summary>
    /// No initializer, so eventData is null until assigned, while both lists start empty and
    /// nextTime starts at 0.
    /// </summary>
    public BoardOrderEventModel eventData;
    public List<BoardInfo> boardList = new List<BoardInfo>();
    public int eventID;
    public int unlockLevel;
    public float nextTime = 0;
    public int bonusEventCoin;
    public List<CompleteBonus> bonusList = new List<CompleteBonus>();
}

[System.Serializable]
public class EventObjectsSaveModel
{
    /// <summary>
    /// Defaults differ: balloons start off and the board hand starts on.
    /// </summary>
    public bool isBalloonEnable = false;
    public bool IsBoardHandEnable = true;
}

[System.Serializable]
public class NyankoNameModel
{
    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    public string[] names = new string[] { };
}

// 【20191205】システム的ノリのモデルメンバ
[System.Serializable]
public class SystemSaveModel
{
    // バッジチェックバージョン
    public int lastBadgeVersion;

    // 2号マップ作ったかどうか【20191229】
    public bool isCreateSecondMap = false;
}

[System.Serializable]
public class FacilityBuildModel
{
    /// <summary>
    /// Int list that starts empty.
    /// </summary>
    public List<int> isRunningFacility = new List<int>();
}

[System.Serializable]
public class OrderCommonSaveModel
{
    //マップ拡張から来るお客さん解禁
    public bool isCruiseShipUnlocked;

	/// <summary>
	/// Holds plain ints, unlike CustomerInfo.welcomeList, which holds Customer.CUSTOMER_ID values.
	/// </summary>
	public List<int> welcomeList = new List<int>();

    //第２列の解放Flag
    public bool isSecondOrderLineUnlocked;
}

// お客状況
[System.Serializable]
public class CustomerBookModel
{
    public bool isUnlocked;

    public Dictionary<string, Info> achievement = new Dictionary<string, Info>();

    [Serializable]
    public class Info
    {
        public bool hasWelcomed = false;
        public int fpoint = 0; //贈った花の数 // No use
        public int ocount; //注文された数
        public int wcount; //待たせた数
        public bool opened;
        public List<int> isAchieveClearedList = new List<int>();

        /// <summary>
        /// Reading this pads the backing list with zeros up to four entries before returning it.
        /// For example, [1, 1] becomes [1, 1, 0, 0]. The padding changes the stored list. Setting
        /// null makes the next get throw on Count.
        /// </summary>
        public List<int> IsAchieveClearedList
        {
            get
            {
                while (this.isAchieveClearedList.Count < 4)
                    this.isAchieveClearedList.Add(0);
                return isAchieveClearedList;
            }
            set { isAchieveClearedList = value; }
        }
    }
}

[Serializable]
public class CustomerInfo
{
    /// <summary>
    /// Two order tables keyed by customer id. Counter2 keeps gifts under string keys, and Counter
    /// keeps them under ItemList keys.
    /// </summary>
    public Dictionary<Customer.CUSTOMER_ID, Counter2> orderData2 = new Dictionary<Customer.CUSTOMER_ID, Counter2>();

    public Dictionary<Customer.CUSTOMER_ID, Counter> orderData = new Dictionary<Customer.CUSTOMER_ID, Counter>();

    //追加　解放されたお客リスト
    public List<Customer.CUSTOMER_ID> unlockList = new List<Customer.CUSTOMER_ID>();

    public List<Customer.CUSTOMER_ID> welcomeList = new List<Customer.CUSTOMER_ID>();

    public class Counter2
    {
        //注文数
        public int c;

        /// <summary>
        /// 渡しプレゼント数
        /// </summary>
        public Dictionary<string, int> i;

        /// <summary>
        /// Starts with an empty dictionary and a count of zero.
        /// </summary>
        public Counter2()
        {
            i = new Dictionary<string, int>();
            c = 0;
        }
    }

    public class Counter
    {
        // プレゼント数
        public Dictionary<ItemList, int> items;

        //注文数
        public int orderCount;

        /// <summary>
        /// Starts with an empty items dictionary and an orderCount of zero.
        /// </summary>
        public Counter()
        {
            items = new Dictionary<ItemList, int>();
            orderCount = 0;
        }
    }
}

/// <summary>
/// 船舶保存データ
/// </summary>
[System.Serializable]
public class CruiseShipInfo
{
    /// <summary>
    /// LEVEL_01 to LEVEL_05 map to 0 to 4. MAX shares the value 2 with LEVEL_03, and NUM follows
    /// LEVEL_05, so it equals 5.
    /// </summary>
    public enum KIND
    {
        NONE = -1,
        LEVEL_01 = 0,
        LEVEL_02 = 1,
        LEVEL_03 = 2,
        MAX = 2,
        LEVEL_04 = 3,
        LEVEL_05 = 4,
        NUM,
    }

    /// <summary>
    /// No initializer, so a new instance holds 0, which is LEVEL_01, not NONE.
    /// </summary>
    public KIND cruiseShipLevel;
}

/// <summary>
/// 82では未使用
/// </summary>
[System.Serializable]
public class CatShopInfo
{
    /// <summary>
    /// Values run from RED = 0 to PINK = 3, and NUM is 4; a new catShopColor defaults to RED.
    /// </summary>
    public enum KIND
    {
        RED,
        GREEN,
        BLUE,
        PINK,
        NUM,
    }

    public KIND catShopColor;
}

/// <summary>
/// スコアイベントのモデル
/// </summary>
[Serializable]
public class ScoreEventAddPointRecvModel : BaseModel<ScoreEventAddPointRecvModel>
{
    public string scoreEventId;
    public bool hasNewAchieve;
    public List<int> itemIdList = new List<int>(); //未使用
    public int totalPoint;

    /// <summary>
    /// A call with no arguments binds here rather than to the all-optional constructor, so
    /// itemIdList keeps its inline empty list and the other fields keep their defaults.
    /// </summary>
    public ScoreEventAddPointRecvModel()
    {

    }

    /// <summary>
    /// Every parameter is optional. A null itemIdList is replaced with a new empty list, so the
    /// field stays non-null.
    /// </summary>
    public ScoreEventAddPointRecvModel(string scoreEventId = "", bool hasNewAchieve = false, List<int> itemIdList = null, int totalPoint = 0)
    {
        this.scoreEventId = scoreEventId;
        this.hasNewAchieve = hasNewAchieve;
        this.itemIdList = itemIdList ?? new List<int>();
        this.totalPoint = totalPoint;
    }

}
