/*
 * Plain serializable data holders for server-supplied settings: orders, timed events, drop and pop
 * rates, shop decorations, accessory shelves, board-order events and badges. Nearly all members
 * are public fields that are read and written directly. The only logic is IsTimeEnable, which
 * treats a positive remaining time as an active event. Classes with a parameterless constructor
 * can be created empty and filled field by field, while the other constructors store the values
 * and list references they are given unchanged. Several classes nest their own types, so a
 * BoardOrderEventModel carries its order settings and post-clear draw data as one tree.
 */
using System.Collections.Generic;

#region Order


/// <summary>
/// オーダーの報酬
/// </summary>
[System.Serializable]
public  class OrderPresentServerModel
{

	/// <summary>
	/// アイテム
	/// </summary>
	public string ItemName = "NONE";
	/// <summary>
	/// 個数
	/// </summary>
	public int Count;
	/// <summary>
	/// Starts as an empty list, so a default-built instance has a usable list until a constructor
	/// or deserializer replaces it.
	/// </summary>
	public List<float> Rate = new List<float>();


	/// <summary>
	/// Leaves ItemName as "NONE", Count as 0 and Rate as an empty list, ready to be filled field by
	/// field.
	/// </summary>
	public OrderPresentServerModel(){ }


	public OrderPresentServerModel(string itemName, int count, List<float> rate)
	{
		ItemName = itemName;
		Count = count;
		// The caller's list itself is stored, not a copy, so later edits to that list show up
		// here; passing null replaces the empty default with null.
		Rate = rate;
	}
}


/// <summary>
/// オーダー獲得フェスで使用
/// </summary>
[System.Serializable]
public class OrderCountEventServerModel
{
	public int id;
	public List<int> orderItemIdList;
	public float remaining;

	public OrderCountEventServerModel() { }
	/// <summary>
	/// The itemList argument is stored by reference as orderItemIdList; the parameter name differs
	/// from the field it fills.
	/// </summary>
	public OrderCountEventServerModel(int id, List<int> itemList, float remaining)
	{
		this.id = id;
		this.orderItemIdList = itemList;
		this.remaining = remaining;
	}
}

#endregion

#region Item Get Count Event(Ribbon)
/// <summary>
/// ItemGetCount_eventマスターの設定値
/// アイテムを指定数ゲットする期間限定大型イベント用
/// </summary>
[System.Serializable]
public class ItemGetCountEventMasterServerModel
{
	public int eventId;
	public List<int> targetItems;
	public float remaining;

	public ItemGetCountEventMasterServerModel() { }

	/// <summary>
	/// Active only while remaining is strictly positive: 0.5 gives true, while 0 or -3 gives false.
	/// </summary>
	public bool IsTimeEnable() { return remaining > 0.0f; }
}
#endregion

#region Score Event
/// <summary>
/// ScoreEventMaster 期間限定イベント用のモデル
/// </summary>
[System.Serializable]
public class ScoreEventMasterServerModel
{
	public int scoreEventId;
	public float eventRemaining;
    public float playableRemaining;
	public string iconImageName;
    public string iconImageHeight;
    public string iconImageWidth;
    public string url;
    public bool isBoostEnable;
	public ScoreEventMasterServerModel() { }
}

/// <summary>
/// ScoreEventItemPointMaster アイテムポイント用のモデル
/// </summary>
[System.Serializable]
public class ScoreEventItemPointMasterServerModel
{
	public int scoreEventId;
	public int itemId;
	public int point;
	public ScoreEventItemPointMasterServerModel() { }
}
#endregion

#region Facility Short Building Event(Tiger)
/// <summary>
/// FacilityShortBuildingEvent
/// (アイテムを使用して設備の建築時に時間を短縮できるイベント)
/// </summary>
[System.Serializable]
public class FacilityShortBuildingEventServerModel
{
	public int itemId;	// サーバー側のmaster_warehouse_itemのid
	/// <summary>
	/// Held as text, so any numeric use needs parsing first.
	/// </summary>
	public string timeCoefficient;	// 時間短縮係数
	public float eventRemaining;	// イベントの残り時間
	public FacilityShortBuildingEventServerModel() { }
}
#endregion

#region Drop Per(BossCat)
/// <summary>
/// DropPerの排出率設定モデル
/// </summary>
[System.Serializable]
public class DropPerItemModel
{
	/// <summary>
	/// Worked examples on this scale: per 2500 stands for 25% and per 150 for 1.5%.
	/// </summary>
	public int per;	// 10000を100%とした値
	public int item;	// 排出アイテムID(果物のid)
	public int quantity;	// 排出個数

	public DropPerItemModel() { }
}
#endregion

#region Factory
[System.Serializable]
public class FlowerPopRateModel
{
	public int seedId;	// 「種ID」
	/// <summary>
	/// Each entry pairs a flower id with its weight for this seed id; the weights only have meaning
	/// relative to the other entries in the same list.
	/// </summary>
	public List<FlowerWeightModel> flowerWeight;

	public FlowerPopRateModel() { }
}

[System.Serializable]
public class FlowerWeightModel
{
	public int flowerId;	// 花Id
	/// <summary>
	/// Relative weight: two entries in one list with weights 3 and 1 stand in a 3:1 ratio.
	/// </summary>
	public int weight;  // 出現比率

	public FlowerWeightModel() { }
}
#endregion //Factory

#region Deco

/// <summary>
/// ショップに出現するデコパーツ
/// </summary>
[System.Serializable]
public class ShopDecoPartsModel
{
	public int id;	// 削除不可。デコパーツ用のモデル
	public bool isSeason;	//キャンペーンデコかどうか季節アイテムの時は、falseを指定してください。

	public ShopDecoPartsModel() { }

	public ShopDecoPartsModel(int id, bool isSeason)
	{
		this.id = id;
		this.isSeason = isSeason;
	}

}

#endregion


#region OrderList

/// <summary>
/// オーダーリスト内のオーダーパーツ
/// </summary>
[System.Serializable]
public class OrderListPartsModel{
	public int orderId;
	public int difficulty;
}
#endregion //OrderList


#region Campaign(Accessory)
[System.Serializable]
public class BuyableAccessoryListModel
{
	public int id;	// 削除不可。アイテムのid
	public bool isBuyable;	// アクセサリーの発売有無
	public float rem;	// アクセサリー発売の残り時間
	public string ed;	// アクセサリー終了日時

	public BuyableAccessoryListModel() { }

	/// <summary>
	/// endDate is optional; when it is omitted, ed stays null, so readers of ed must allow for a
	/// missing end date.
	/// </summary>
	public BuyableAccessoryListModel(int id, bool isBuyable, float rem, string endDate = null)
	{
		this.id = id;
		this.isBuyable = isBuyable;
		this.rem = rem;
		this.ed = endDate;
	}
}

[System.Serializable]
public class AccessoryCoordinateShelfModel
{
	/// <summary>
	/// Each entry pairs one head id with one body id.
	/// </summary>
	public List<AccessoryCoordinateParts> items;

}

[System.Serializable]
public class AccessoryCoordinateParts
{
	public int headId;	// アクセサリーの被り物
	public int bodyId;	// アクセサリーの服
}

/// <summary>
/// The recommend, head and body shelf classes share one shape, a list of ids, which their
/// constructors store by reference rather than copying.
/// </summary>
[System.Serializable]
public class AccessoryRecommendShelfModel
{
	public List<int> items;

	public AccessoryRecommendShelfModel() { }

	public AccessoryRecommendShelfModel(List<int> items)
	{
		this.items = items;
	}
}

[System.Serializable]
public class AccessoryHeadShelfModel
{
	public List<int> items;

	public AccessoryHeadShelfModel() { }

	public AccessoryHeadShelfModel(List<int> items)
	{
		this.items = items;
	}
}

[System.Serializable]
public class AccessoryBodyShelfModel
{
	public List<int> items;

	public AccessoryBodyShelfModel() { }

	public AccessoryBodyShelfModel(List<int> items)
	{
		this.items = items;
	}
}
#endregion //Accessory


#region Fes(Chocolate)
[System.Serializable]
public class FlowerPointEventModel
{
	public string key;	// 「key」
	public string url;  // 「url」
	public float e_remaining;   // 「eventRemining」…イベントの残り時間
	public float b_remaining;   // 「boostRemining」…boostの残り時間
	public int[] targets;   // 「targets」…「花粉Id」
	public FlowerPointEventModel() { }
}

[System.Serializable]
public class ExplorerPointEventModel
{
	public string key;	// 「key」
	public string url;  // 「url」
	public float e_remaining;   // 「eventRemining」…イベントの残り時間
	public float b_remaining;   // 「boostRemining」…boostの残り時間
	public int[] targets;   // 「targets」
	public ExplorerPointEventModel() { }
}
#endregion //Chocolate


#region Funassyi
[System.Serializable]
public class FunassyiOrderEventModel
{
	public bool isConnected; // 関連アイテムがオーダー獲得量を上昇させるか(「1」は有効、「0」は無効)
	public float e_remaining;   // 「eventRemining」…イベントの残り時間
	public FunassyiOrderEventModel() { }
}

[System.Serializable]
public class FunassyiPearEventModel
{
	public int eventId;	// 「eventId」…イベントのid
	public float e_remaining;   // 「eventRemining」…イベントの残り時間
	public float t_remaining;   // 「boostRemining」…boostの残り時間
	public FunassyiPearEventModel() { }
}
#endregion //Funassyi


#region Explorer(Dragons)
/// <summary>
/// ExplorerParameterMaster
/// 旅人おみまいで獲得できるアイテムを管理
/// (Dragonsで実装)
/// </summary>
[System.Serializable]
public class ExplorerParameterServerModel
{
	public int itemId;	// → Explorer_Parameter_Master.csv 参照
	public int count; // 獲得数
	public ExplorerParameterServerModel() { }
}
#endregion //Dragons


#region Explorer(Dragons).Mining
[System.Serializable]
public class MineralPopRateModel
{
	public int toolId;	// 「工具Id」
	/// <summary>
	/// Pairs each mineral id with a weight for this tool id; as with the flower weights, the values
	/// are ratios among the entries of this one list.
	/// </summary>
	public List<MineralWeightModel> mineralWeight;

	public MineralPopRateModel() { }
}

[System.Serializable]
public class MineralWeightModel
{
	public int mineralId;	// 鉱石Id
	public int weight;  // 出現比率

	public MineralWeightModel() { }
}
#endregion //Dragons.Mining


#region PKids
[System.Serializable]
public class PKidsOrderEventModel
{
	public bool isConnected; // 関連オーダーがオーダー獲得量を上昇させるか(「1」は有効、「0」は無効)
	public float e_remaining;   // 「eventRemining」…イベントの残り時間
	public PKidsOrderEventModel() { }
}

[System.Serializable]
public class PKidsCoinEventModel
{
	public int eventId;	// 「eventId」…プリキュアイベントのid
	public float e_remaining;   // 「eventRemining」…イベントの残り時間
	public float t_remaining;   // 「boostRemining」…boostの残り時間
	public PKidsCoinEventModel() { }
}
#endregion //PKids


#region BoardOrder

/// <summary>
/// Root of one board-order event: timing fields, a list of extra rewards, per-item order settings
/// in item, and post-clear draw data in bonus.
/// </summary>
[System.Serializable]
public class BoardOrderEventModel
{
	/// <summary>
	/// 付与する拡張報酬の種類
	/// </summary>
	public class OrderExtend
	{
		/// <summary>
		/// 報酬の種類
		/// </summary>
		public enum Type
		{
			COIN,
			RUBY,
			ITEM
		}
		/// <summary>
		/// Compared with the Type enum, whose members number 0, 1 and 2 in order, the default 0
		/// corresponds to COIN and 2 to ITEM.
		/// </summary>
		public int type = 0;		// 報酬の種類
		/// <summary>
		/// The default -1 means no item id has been set.
		/// </summary>
		public int itemID = -1;     // アイテムのID (アイテム報酬の場合)
		public int count = 0;   // アイテム/カトコイン報酬の場合数量
	}


	public int eventID;	// マスター上で設定しているイベントID
	public int eventType;   // 0 = 週末オーダー用 / 1 = クリスマス特別オーダー用
	public float remaining;   // イベント終了までの残り時間
	/// <summary>
	/// Starts empty rather than null, so the list can be appended to or iterated right after
	/// construction.
	/// </summary>
	public List<OrderExtend> extendList = new List<OrderExtend>();  // 付与する拡張報酬のリスト
	public float coinToEventRate;   // カトコイン獲得に対する獲得pt割合
	public float termSec;   // リセットを必要とするタイミング

	public BoardOrderItemModel item;    // オーダー設定

	public BoardOrderCompleteModel bonus;   // オーダーのクリア後抽選データ
}

/// <summary>
/// オーダークリア時の抽選用モデル
/// </summary>
[System.Serializable]
public class BoardOrderCompleteModel
{
	/// <summary>
	/// ポイント獲得用の設定。
	/// RateならRateの値がポイント獲得数 / Constantならカトコインx定数値がポイント獲得数
	/// </summary>
	[System.Serializable]
	public class EventCoinData
	{
		public enum Type
		{
			Rate,
			Constant
		}
		/// <summary>
		/// Compared with the Type enum above, the default 0 corresponds to Rate and 1 to Constant.
		/// </summary>
		public int type = 0;

		public List<float> totalRate;
	}

	[System.Serializable]
	public class ItemData
	{
		public int itemID;
		public int itemCount;
	}

	[System.Serializable]
	public class BonusData
	{
		/// <summary>
		/// One bonus carries every item/count pair in this list together, with weight setting its
		/// share among the bonuses of its group.
		/// </summary>
		public List<ItemData> itemList;
		public int weight;
	}

	[System.Serializable]
	public class GroupData
	{
		public int weight;
		public List<BonusData> bonusList;
	}

	public EventCoinData evCoinRateList;	// ポイント抽選用データ

	public int itemRate;	// アイテム抽選の確率
	/// <summary>
	/// Keyed by an int group key; each group has its own weight and a list of weighted bonuses, and
	/// each bonus holds a list of item/count pairs.
	/// </summary>
	public Dictionary<int, GroupData> groupList;    // アイテム抽選用のグループデータ
}

/// <summary>
/// イベントオーダー設定
/// </summary>
[System.Serializable]
public class BoardOrderItemModel
{
	/// <summary>
	/// アイテム設定
	/// </summary>
	[System.Serializable]
	public class Item
	{
		public int minCount;
		public int maxCount;
		public int maxLevel;
		public float coinRate;
		public float expRate;
		public float evCoinRate;
	}

	/// <summary>
	/// Maps an int key to one Item entry holding min and max counts, maxLevel, and the coin,
	/// experience and event-coin rates.
	/// </summary>
	public Dictionary<int, Item> paramList;
}

#endregion //BoardOrder

#region Badge

[System.Serializable]
public class BadgeModel
{
	public int badgeVersion;
}

#endregion // Badge
