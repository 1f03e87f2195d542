/*
 * Holds one set of game parameters as a serializable model built on
 * BaseModel<ServerParameterModel>. It mixes plain public fields with protected fields tagged by
 * SerializableField and reached through properties. Many numeric fields start from
 * FlowerBedSettings and FisherySettings constants. Most list fields start null while several start
 * as empty lists, so check which kind a field is before iterating it. The eventFacility property
 * rebuilds a response-shaped list from eventFacilities on every read, and GetDefaultItemList
 * builds a fixed LotItem list that shares no state with any instance.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis.Responses;

/// <summary>
/// [Serializable] makes the class usable by serializers such as Unity's, which pick up public
/// fields; the protected members instead carry SerializableField, each with a short key string and
/// a label.
/// </summary>
[Serializable]
public class ServerParameterModel : BaseModel<ServerParameterModel> {

	public int RareFishInterval;

	/// <summary>
	/// This field starts null and nothing in this class assigns it; GetDefaultItemList is a
	/// separate static source of LotItem entries, not an initializer for this field.
	/// </summary>
	public List<LotItem> LotItemList;
	/// <summary>
	/// Both lottery rates default to 0f until assigned.
	/// </summary>
	public float LotRate_1;
	public float LotRate_2;

	//フィッシングイベント
	public int FISHING_EVENT_VERSION  = 1;
	/// <summary>
	/// The flag starts false and the remaining time starts at 0f, so an unfilled instance reports
	/// no running fishing campaign.
	/// </summary>
	public bool IS_FISHING_CAMPAIGN;
	public float FISHING_EVENT_TIME_REMAINING;
	/// <summary>
	/// The default array has five entries with only the first non-zero, so an instance nobody has
	/// filled still gives a value at indexes 0 through 4.
	/// </summary>
	public int[] FISHING_EVENT_AIM_VALUE_ARRAY = new int[]{ 1000000000, 0, 0, 0, 0 };

	//キャンペーンDecoPart
	public bool IS_ACTIVE_CAMPAIGN_DECOPARTS;
	/// <summary>
	/// Like the fishing fields, the DecoParts campaign starts inactive with 0f remaining.
	/// </summary>
	public float CAMPAIGN_DECOPARTS_TIME_REMAINING;
	/// <summary>
	/// Starts as an empty string rather than null, so it can be shown or compared before a name
	/// arrives; the item list below has no initializer and stays null.
	/// </summary>
	public string CAMPAIGN_DECOPARTS_NAME = string.Empty;
	public List<ShopDecoPartsModel> CAMPAIGN_DECOPARTS_ITEM_LIST;

	/// <summary>
	/// The remaining-time floats here start at 0f; the order present, order count, fish dictionary
	/// and event list members up to SCORE_EVENT_INFO_POINT_LIST start null.
	/// </summary>
	public float ORDER_PRESENT_EVENT_REMAINING;
	public List<OrderPresentServerModel> ORDER_PRESENT_RATE_PARAMS;

	public List<OrderCountEventServerModel> ORDER_COUNT_EVENT_LIST;

	public float EVENT_FISH_DICTIONARY_REMAINING;
	public EventFishDictionaryServerModel EVENT_FISH_DICTIONARY;

	public List<ItemGetCountEventMasterServerModel> ITEM_GET_COUNT_EVENT_LIST;
	public List<ScoreEventMasterServerModel> SCORE_EVENT_INFO_LIST;
	public List<ScoreEventItemPointMasterServerModel> SCORE_EVENT_INFO_POINT_LIST;

	//期間限定施設アップグレード
	public List<FacilityShortBuildingEventServerModel> FACILITY_SHORT_BUILDING_EVENT_INFO_LIST;
	/// <summary>
	/// SHOP_DECOPARTS has no initializer and starts null.
	/// </summary>
	public List<ShopDecoPartsModel> SHOP_DECOPARTS;
	/// <summary>
	/// m_shop and m_uiButton have no initializer, so the shop and uiButton properties return null
	/// until the fields are assigned.
	/// </summary>
	[SerializableField ( "shop", "ニャスショップレイアウトデータ" )]
	protected List<StoreBuildingCategoryModel> m_shop;
	[SerializableField ( "ui", "UIボタン設定" )]
	protected List<UIButtonModel> m_uiButton;
	/// <summary>
	/// These get-only wrappers hand out the stored list itself, so callers can add or remove
	/// entries but cannot replace the list.
	/// </summary>
	public List<StoreBuildingCategoryModel> shop{ get{ return m_shop; } }
	public List<UIButtonModel> uiButton{ get{ return m_uiButton; } }

	/// <summary>
	/// Each value in this block is copied from a FlowerBedSettings constant at construction, so a
	/// new instance carries the local settings until other values are assigned over them.
	/// </summary>
	public float ORDER_SEED_RATE					= FlowerBedSettings.ORDER_SEED_RATE;
	public float NORMAL_MOLE_SEED_RATE				= FlowerBedSettings.NORMAL_MOLE_SEED_RATE;
	public int BIG_MOLE_SEED_RATIO					= FlowerBedSettings.BIG_MOLE_SEED_RATIO;
	public int BIG_MOLE_MAX_COUNT					= FlowerBedSettings.BIG_MOLE_MAX_COUNT;
	public float NORMAL_CRAB_SEED_RATE				= FlowerBedSettings.NORMAL_CRAB_SEED_RATE;
	public int BIG_CRAB_SEED_RATIO					= FlowerBedSettings.BIG_CRAB_SEED_RATIO;
	public int BIG_CRAB_MAX_COUNT					= FlowerBedSettings.BIG_CRAB_MAX_COUNT;
	public float BUTTERFLY_APPER_RATE				= FlowerBedSettings.BUTTERFLY_APPER_RATE;		//蝶が現れる確率
	public int BUTTERFLY_APPER_SEED_COUNT			= FlowerBedSettings.BUTTERFLY_APPER_SEED_COUNT;	//蝶が現れるのに必要な花を咲かせる数
	public int MAX_BUTTERFLY_COUNT					= FlowerBedSettings.MAX_BUTTERFLY_COUNT;		//蝶の最大出現数(同時)
	public int MAX_BUTTERFLY_COUNT_IN_TERM			= FlowerBedSettings.MAX_BUTTERFLY_COUNT_IN_TERM;
	public int BUTTERFLY_REAPPER_TIME				= FlowerBedSettings.BUTTERFLY_REAPPER_TIME;

	/// <summary>
	/// The drop and pop-rate lists in this block have no initializer and start null, unlike the
	/// numeric rates above.
	/// </summary>
	public List<DropPerItemModel> ORDER_SEED_TYPE_RATE;
	public List<DropPerItemModel> NORMAL_MOLE_PARAM;
	public List<DropPerItemModel> BIG_MOLE_PARAM;

	public List<DropPerItemModel> NORMAL_CRAB_PARAM;
	public List<DropPerItemModel> BIG_CRAB_PARAM;

	public List<DropPerItemModel> NORMAL_BUTTERFLY_PARAM;
	public List<FlowerPopRateModel> FLOWER_POP_RATE;
	/// <summary>
	/// The three fishery parameter lists start null.
	/// </summary>
	public List<FisheryBoatParamSettingsModel> FISHERY_BOAT_PARAMS;
	public List<FisheryRouteParamSettingsModel> FISHERY_ROUTE_PARAMS;
	public List<FisheryResultParamSettingsModel> FISHERY_RESULT_PARAMS;
	/// <summary>
	/// These rates are seeded from FisherySettings in the same way the flower bed values are seeded
	/// from FlowerBedSettings.
	/// </summary>
	public float FISHERY_RICH_RATE					= FisherySettings.FISHERY_RICH_RATE;
	public float FISHERY_RICH_RATE_1				= FisherySettings.FISHERY_RICH_RATE_1;
	public float FISHERY_RICH_RATE_2				= FisherySettings.FISHERY_RICH_RATE_2;
	public float FISHERY_RICH_RATE_3				= FisherySettings.FISHERY_RICH_RATE_3;
	public float FISHERY_EXP_RATE					= FisherySettings.FISHERY_EXP_RATE;

	/// <summary>
	/// Both flags start false.
	/// </summary>
	public bool IS_EVENT_BOARD_ENABLE;
	public bool IS_EVENT_BALLOON_ENABLE;

	[SerializableField ( "puzzle", "パズルイベント" )]
	protected PuzzleEventModel m_puzzleEvent = new PuzzleEventModel();

	/// <summary>
	/// Unlike most wrappers here, puzzleEvent has a setter, so the whole model can be replaced. It
	/// starts as a fresh PuzzleEventModel, so reads before assignment never see null.
	/// </summary>
	public PuzzleEventModel puzzleEvent{
		get{ return m_puzzleEvent; }
		set{ m_puzzleEvent = value; }
	}

	[SerializableField ( "bonusDrops", "ボーナスドロップ" )]
	protected List<BonusItemModel> m_BonusDropEvents = new List<BonusItemModel>();
	/// <summary>
	/// Starts as an empty list and, like puzzleEvent, can be replaced through the setter.
	/// </summary>
	public List<BonusItemModel> bonusDropEvents{
		get{ return m_BonusDropEvents; }
		set{ m_BonusDropEvents = value; }
	}

	[SerializableField ( "travelNya", "たびにゃん" )]
	protected Drarivan.Models.Apis.Responses.Traveler m_traveler = new Drarivan.Models.Apis.Responses.Traveler();
	/// <summary>
	/// Get-only and created at construction; this Traveler object is separate from the travelerData
	/// field below, which starts null.
	/// </summary>
	public Drarivan.Models.Apis.Responses.Traveler traveler{
		get{ return m_traveler; }
	}

	/// <summary>
	/// orderRewards, discounts, coinupEvent and expupEvent share one shape: an empty list at
	/// construction and a getter with no setter, so in the shown code only construction assigns
	/// them.
	/// </summary>
	[SerializableField ( "orderRewards", "追加注文報酬" )]
	protected List<OrderRewardModel> m_orderRewards = new List<OrderRewardModel>();
	public List<OrderRewardModel> orderRewards{
		get{ return m_orderRewards; }
	}

	[ SerializableField( "discounts", "割引" ) ]
	protected List<ItemDiscountModel> m_discounts = new List<ItemDiscountModel>();
	public List<ItemDiscountModel> discounts{
		get{ return m_discounts; }
	}
	/// <summary>
	/// A public field rather than a tagged protected one, initialized to an empty list;
	/// upgradeEvent below has the same shape.
	/// </summary>
	public List<BoardOrderEventModel> boardOrderEvent = new List<BoardOrderEventModel>();

	[ SerializableField( "coinup", "Order Coin Up" ) ]
	protected List<OrderCoinUpModel> m_coinup = new List<OrderCoinUpModel>();
	public List<OrderCoinUpModel> coinupEvent{
		get{ return m_coinup; }
	}

	[ SerializableField( "expup", "Order Exp Up" ) ]
	protected List<OrderExpUpModel> m_expup = new List<OrderExpUpModel>();
	public List<OrderExpUpModel> expupEvent{
		get{ return m_expup; }
	}

	public List<UpgradeEventResModel> upgradeEvent = new List<UpgradeEventResModel> ( );

	/// <summary>
	/// ORDER_LISTPARTS and SHOP_ACCESSORY start null.
	/// </summary>
	public List<OrderListPartsModel> ORDER_LISTPARTS;

	public List<BuyableAccessoryListModel> SHOP_ACCESSORY;

	[ SerializableField( "eventFacilities", "イベント加工施設" ) ]
	protected List<Drarivan.Models.EventFacilityModel> m_eventFacilities = new List<Drarivan.Models.EventFacilityModel>();
	/// <summary>
	/// The stored EventFacilityModel list that eventFacility converts on each read.
	/// </summary>
	public List<Drarivan.Models.EventFacilityModel> eventFacilities{
		get{ return m_eventFacilities; }
	}

	/// <summary>
	/// Builds a new EventFacilityResModel list on every read, passing id, remainingTime, pointId,
	/// buttonName and buttonScale from each source model in order. For example, two source models
	/// give a two-item list in the same order. Edits to the returned list are lost because the next
	/// read builds another.
	/// </summary>
	public List<EventFacilityResModel> eventFacility
	{
		get
		{
			List<EventFacilityResModel> facilities = new List<EventFacilityResModel>();
			// The check only skips the loop: an empty source returns the fresh empty list, and the
			// check does nothing for null, so eventFacilities must be non-null here.
			if(eventFacilities.Count > 0 )
			{
				foreach ( Drarivan.Models.EventFacilityModel model in eventFacilities )
				{
					facilities.Add ( new EventFacilityResModel( model.id, model.remainingTime, model.pointId, model.buttonName, model.buttonScale ) );
				}
			}
			return facilities;
		}
	}

	/// <summary>
	/// The four accessory shelf lists start null.
	/// </summary>
	public List<AccessoryCoordinateShelfModel> ACCESSORY_COORDINATE_SPACE;
	public List<AccessoryRecommendShelfModel> ACCESSORY_RECOMMEND_SPACE;
	public List<AccessoryHeadShelfModel> ACCESSORY_HEAD_SPACE;
	public List<AccessoryBodyShelfModel> ACCESSORY_BODY_SPACE;

	/// <summary>
	/// Starts false, and the release version starts at 0.
	/// </summary>
	public bool IS_SHOW_ACCESSORY_NEWS;
	public int ACCESSORY_NEW_RELEASE_VERSION;

	/// <summary>
	/// Starts null until assigned.
	/// </summary>
	public BadgeModel BADGE_PARAMS;

	//ログフラグ
	public int isSendLog;

	//たびにゃん用
	public TravelerModel travelerData = null;

	//フラワーポイントイベント
	public FlowerPointEventModel FLOWER_POINT_EVENT = new FlowerPointEventModel();

	//探しにゃん用
	public ExplorerPointEventModel EXPLORER_POINT_EVENT = new ExplorerPointEventModel();

	/// <summary>
	/// A plain lottery entry holding an item id, a count and a float rate. It has no constructor,
	/// so the object initializers in GetDefaultItemList set all three fields.
	/// </summary>
	public class LotItem
	{
		public int itemId;
		public int count;
		public float rate;
	}

	/// <summary>
	/// Builds a new list on each call, so callers may change it without affecting later calls. It
	/// holds 103 entries in ascending itemId order, and every rate is 1.0f. Count is 1 except for
	/// itemIds 895 to 899 and 922 to 924, which get 3.
	/// </summary>
	public static List<LotItem> GetDefaultItemList(){
		List<LotItem> itemList = new List<LotItem> ();
		itemList.Add( new LotItem(){itemId=0,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=1,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=2,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=3,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=4,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=5,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=6,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=7,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=8,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=9,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=403,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=404,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=500,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=501,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=502,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=503,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=504,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=505,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=506,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=511,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=512,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=513,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=514,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=515,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=516,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=517,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=518,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=519,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=520,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=521,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=522,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=523,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=524,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=525,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=526,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=527,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=528,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=529,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=530,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=531,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=532,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=533,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=534,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=535,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=536,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=537,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=538,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=539,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=540,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=541,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=542,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=543,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=544,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=545,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=546,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=547,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=548,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=549,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=550,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=551,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=552,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=553,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=554,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=555,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=556,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=557,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=558,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=559,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=560,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=561,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=820,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=821,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=822,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=823,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=830,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=831,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=832,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=837,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=838,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=839,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=840,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=841,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=848,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=849,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=850,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=851,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=852,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=853,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=856,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=857,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=858,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=859,count=1,rate=1.0f});
		// Count rises to 3 from here through itemId 924.
		itemList.Add( new LotItem(){itemId=895,count=3,rate=1.0f});
		itemList.Add( new LotItem(){itemId=896,count=3,rate=1.0f});
		itemList.Add( new LotItem(){itemId=897,count=3,rate=1.0f});
		itemList.Add( new LotItem(){itemId=898,count=3,rate=1.0f});
		itemList.Add( new LotItem(){itemId=899,count=3,rate=1.0f});
		itemList.Add( new LotItem(){itemId=922,count=3,rate=1.0f});
		itemList.Add( new LotItem(){itemId=923,count=3,rate=1.0f});
		itemList.Add( new LotItem(){itemId=924,count=3,rate=1.0f});
		// The last three entries go back to a count of 1.
		itemList.Add( new LotItem(){itemId=932,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=933,count=1,rate=1.0f});
		itemList.Add( new LotItem(){itemId=934,count=1,rate=1.0f});
		return itemList;
	}
}
