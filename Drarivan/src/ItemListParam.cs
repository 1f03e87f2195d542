/*
 * Stores the main item table and answers lookups on it: each row describes one item's prices,
 * currencies, unlock levels, shop placement, crafting materials and display settings. OnEnable
 * indexes the rows by ObjectName into a dictionary, and the name-based price lookups read from
 * that dictionary, so OnEnable must run before them. The other queries scan the Param array
 * directly. A row's unlock state comes from comparing its stored levels with PlayerController and
 * FishingController, and for fishing shop types from the fishing and fishery controllers.
 * OnFunctionInfoLoaded goes through a fixed list of function types, then a set from
 * RequiredFishingLevelItemInfo, and marks entries unlocked in FunctionController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemListParam : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_ObjectId;

		[SerializeField]
		private ItemList m_ObjectName;

		[SerializeField]
		private int m_BuyMoney;

		[SerializeField]
		private int m_SellMoney;

		[SerializeField]
		private int m_Ruby;

		[SerializeField]
		private int m_catCoin;

		[SerializeField]
		private int m_eventFacilityPoint;

		[SerializeField]
		private int m_EventCurrency;

		[SerializeField]
		private int m_EventId;

		[SerializeField]
		private int m_ExperiencePoint;

		[SerializeField]
		private int m_UnLockLevel;

		[SerializeField]
		private bool m_IsBarnItem;

		[SerializeField]
		private bool m_IsSiloItem;

		[SerializeField]
		private float m_WaitTime;

		[SerializeField]
		private float m_NewWaitTime;

		[SerializeField]
		private ShopType m_ShopType = ShopType.NONE;

		/// <summary>
		/// Facility ids default to -1 and facility item counts to 1, so a row that leaves these
		/// unset still has a defined value.
		/// </summary>
		[SerializeField]
		private int m_FacilityId = -1;

		[SerializeField]
		private int m_NewFacilityId = -1;

		[SerializeField]
		private EVENT_FACILITY_ID m_EventFacilityId = EVENT_FACILITY_ID.NONE;

		[SerializeField]
		private ShopType m_AnyThingShopType = ShopType.NONE;

		[SerializeField]
		private int m_AnyThingShopTypeCount = -1;

		[SerializeField]
		private int m_FacilityItemCount = 1;

		[SerializeField]
		private int m_EventFacilityItemCount = 1;

		/// <summary>
		/// Up to five material slots, each pairing an ItemList entry with the count stored next to
		/// it.
		/// </summary>
		[SerializeField]
		private ItemList m_Material_0;

		[SerializeField]
		private int m_MaterialCount_0;

		[SerializeField]
		private ItemList m_Material_1;

		[SerializeField]
		private int m_MaterialCount_1;

		[SerializeField]
		private ItemList m_Material_2;

		[SerializeField]
		private int m_MaterialCount_2;

		[SerializeField]
		private ItemList m_Material_3;

		[SerializeField]
		private int m_MaterialCount_3;

		[SerializeField]
		private ItemList m_Material_4;

		[SerializeField]
		private int m_MaterialCount_4;

		[SerializeField]
		private int m_DiamondSide;

		[SerializeField]
		private ShopOptionIconType m_OptionIconType;

		[SerializeField]
		private Customer.SERIF_GENRE m_ItemSerifGenre = Customer.SERIF_GENRE.NONE;

		[SerializeField]
		private CopyRightType m_CopyRightType;

		[SerializeField]
		private bool m_IsFloristItem;

		[SerializeField]
		private FunctionType m_FunctionType;

		[SerializeField]
		private int m_UnLockFishingLevel;

		[SerializeField]
		private bool m_PreinstallAndroidFlag;

		[SerializeField]
		private bool m_PreinstalliOSFlag;

		[SerializeField]
		private bool m_FenceFlag;

		[SerializeField]
		private bool m_FenceHighFlag;

		[SerializeField]
		private bool m_FenceNotJumpFlag;

		/// <summary>
		/// Both icon scales default to 1.6 rather than 1.
		/// </summary>
		[SerializeField]
		private float m_IconScaleX = 1.6f;

		[SerializeField]
		private float m_IconScaleY = 1.6f;

		[SerializeField]
		private string m_AccLabelBackFix = string.Empty;

		public int ObjectId
		{
			get
			{
				return m_ObjectId;
			}
			set
			{
				m_ObjectId = value;
			}
		}

		public ItemList ObjectName
		{
			get
			{
				return m_ObjectName;
			}
			set
			{
				m_ObjectName = value;
			}
		}

		/// <summary>
		/// Read-only alias for ObjectName; it has no setter, so changes go through ObjectName.
		/// </summary>
		public ItemList ItemList
		{
			get
			{
				return m_ObjectName;
			}
		}

		public int BuyMoney
		{
			get
			{
				return m_BuyMoney;
			}
			set
			{
				m_BuyMoney = value;
			}
		}

		public int SellMoney
		{
			get
			{
				return m_SellMoney;
			}
			set
			{
				m_SellMoney = value;
			}
		}

		/// <summary>
		/// Builds a new PriceModel on each read from the ruby, buy money and cat coin fields.
		/// Changing those fields later does not update a model that was read earlier.
		/// </summary>
		public Drarivan.Models.PriceModel price
		{
			get
			{
				return new Drarivan.Models.PriceModel(m_Ruby, m_BuyMoney, m_catCoin);
			}
		}

		public int Ruby
		{
			get
			{
				return m_Ruby;
			}
			set
			{
				m_Ruby = value;
			}
		}

		public int CatCoin
		{
			get
			{
				return m_catCoin;
			}
			set
			{
				m_catCoin = value;
			}
		}

		public int EventFacilityPoint
		{
			get
			{
				return m_eventFacilityPoint;
			}
			set
			{
				m_eventFacilityPoint = value;
			}
		}

		public int EventCurrency
		{
			get
			{
				return m_EventCurrency;
			}
			set
			{
				m_EventCurrency = value;
			}
		}

		public int EventId
		{
			get
			{
				return m_EventId;
			}
			set
			{
				m_EventId = value;
			}
		}

		public int ExperiencePoint
		{
			get
			{
				return m_ExperiencePoint;
			}
			set
			{
				m_ExperiencePoint = value;
			}
		}

		public int UnLockLevel
		{
			get
			{
				return m_UnLockLevel;
			}
			set
			{
				m_UnLockLevel = value;
			}
		}

		public ShopType ShopType
		{
			get
			{
				return m_ShopType;
			}
			set
			{
				m_ShopType = value;
			}
		}

		public bool IsBarnItem
		{
			get
			{
				return m_IsBarnItem;
			}
			set
			{
				m_IsBarnItem = value;
			}
		}

		public bool IsSiloItem
		{
			get
			{
				return m_IsSiloItem;
			}
			set
			{
				m_IsSiloItem = value;
			}
		}

		public float WaitTime
		{
			get
			{
				return m_WaitTime;
			}
			set
			{
				m_WaitTime = value;
			}
		}

		public float NewWaitTime
		{
			get
			{
				return m_NewWaitTime;
			}
			set
			{
				m_NewWaitTime = value;
			}
		}

		public int FacilityId
		{
			get
			{
				return m_FacilityId;
			}
			set
			{
				m_FacilityId = value;
			}
		}

		public int NewFacilityId
		{
			get
			{
				return m_NewFacilityId;
			}
			set
			{
				m_NewFacilityId = value;
			}
		}

		public EVENT_FACILITY_ID EventFacilityId
		{
			get
			{
				return m_EventFacilityId;
			}
			set
			{
				m_EventFacilityId = value;
			}
		}

		public ShopType AnyThingShopType
		{
			get
			{
				return m_AnyThingShopType;
			}
			set
			{
				m_AnyThingShopType = value;
			}
		}

		public ItemList Material_0
		{
			get
			{
				return m_Material_0;
			}
			set
			{
				m_Material_0 = value;
			}
		}

		public int MaterialCount_0
		{
			get
			{
				return m_MaterialCount_0;
			}
			set
			{
				m_MaterialCount_0 = value;
			}
		}

		public ItemList Material_1
		{
			get
			{
				return m_Material_1;
			}
			set
			{
				m_Material_1 = value;
			}
		}

		public int MaterialCount_1
		{
			get
			{
				return m_MaterialCount_1;
			}
			set
			{
				m_MaterialCount_1 = value;
			}
		}

		public ItemList Material_2
		{
			get
			{
				return m_Material_2;
			}
			set
			{
				m_Material_2 = value;
			}
		}

		public int MaterialCount_2
		{
			get
			{
				return m_MaterialCount_2;
			}
			set
			{
				m_MaterialCount_2 = value;
			}
		}

		public ItemList Material_3
		{
			get
			{
				return m_Material_3;
			}
			set
			{
				m_Material_3 = value;
			}
		}

		public int MaterialCount_3
		{
			get
			{
				return m_MaterialCount_3;
			}
			set
			{
				m_MaterialCount_3 = value;
			}
		}

		public ItemList Material_4
		{
			get
			{
				return m_Material_4;
			}
			set
			{
				m_Material_4 = value;
			}
		}

		public int MaterialCount_4
		{
			get
			{
				return m_MaterialCount_4;
			}
			set
			{
				m_MaterialCount_4 = value;
			}
		}

		public int DiamondSide
		{
			get
			{
				return m_DiamondSide;
			}
			set
			{
				m_DiamondSide = value;
			}
		}

		public ShopOptionIconType OptionIconType
		{
			get
			{
				return m_OptionIconType;
			}
			set
			{
				m_OptionIconType = value;
			}
		}

		public int FacilityItemCount
		{
			get
			{
				return m_FacilityItemCount;
			}
			set
			{
				m_FacilityItemCount = value;
			}
		}

		public int EventFacilityItemCount
		{
			get
			{
				return m_EventFacilityItemCount;
			}
			set
			{
				m_EventFacilityItemCount = value;
			}
		}

		public CopyRightType CopyRightType
		{
			get
			{
				return m_CopyRightType;
			}
			set
			{
				m_CopyRightType = value;
			}
		}

		public string m_GameStringCopyRight
		{
			get
			{
				return "COPYRIGHT_" + CopyRightType;
			}
		}

		public bool IsFloristItem
		{
			get
			{
				return m_IsFloristItem;
			}
			set
			{
				m_IsFloristItem = value;
			}
		}

		public FunctionType FunctionType
		{
			get
			{
				return m_FunctionType;
			}
			set
			{
				m_FunctionType = value;
			}
		}

		public int UnLockFishingLevel
		{
			get
			{
				return m_UnLockFishingLevel;
			}
			set
			{
				m_UnLockFishingLevel = value;
			}
		}

		public bool PreinstallAndroidFlag
		{
			get
			{
				return m_PreinstallAndroidFlag;
			}
			set
			{
				m_PreinstallAndroidFlag = value;
			}
		}

		public bool PreinstalliOSFlag
		{
			get
			{
				return m_PreinstalliOSFlag;
			}
			set
			{
				m_PreinstalliOSFlag = value;
			}
		}

		public Customer.SERIF_GENRE ItemSerifGenre
		{
			get
			{
				return m_ItemSerifGenre;
			}
			set
			{
				m_ItemSerifGenre = value;
			}
		}

		public bool FenceFlag
		{
			get
			{
				return m_FenceFlag;
			}
			set
			{
				m_FenceFlag = value;
			}
		}

		public bool FenceHighFlag
		{
			get
			{
				return m_FenceHighFlag;
			}
			set
			{
				m_FenceHighFlag = value;
			}
		}

		public bool FenceNotJumpFlag
		{
			get
			{
				return m_FenceNotJumpFlag;
			}
			set
			{
				m_FenceNotJumpFlag = value;
			}
		}

		public float IconScaleX
		{
			get
			{
				return m_IconScaleX;
			}
			set
			{
				m_IconScaleX = value;
			}
		}

		public float IconScaleY
		{
			get
			{
				return m_IconScaleY;
			}
			set
			{
				m_IconScaleY = value;
			}
		}

		public string AccLabelBackFix
		{
			get
			{
				return m_AccLabelBackFix;
			}
			set
			{
				m_AccLabelBackFix = value;
			}
		}

		/// <summary>
		/// Picks the unlock rule from the row. SUSHISHOP checks only the fishing level, with no
		/// player level check. Bait and rod rows need FishingController to report the item unlocked
		/// and HasExtended to be true. Boat rows need FisheryController to report the boat unlocked
		/// and m_HasExtended to be true. Every other row must pass both the player level and the
		/// fishing level checks.
		/// </summary>
		public bool IsUnlocked()
		{
			if (m_ObjectName == ItemList.SUSHISHOP)
			{
				return IsUnlockedFishingLevel;
			}
			switch (ShopType)
			{
			case ShopType.FISHINGBAIT:
				return FishingController.IsUnlockBait(ObjectName) && FishingController.sInstance.HasExtended();
			case ShopType.FISHINGROD:
				return FishingController.IsUnlockRod(ObjectName) && FishingController.sInstance.HasExtended();
			case ShopType.FISHERYBOAT:
				return FisheryController.sInstance.IsUnlockBoat(ObjectName) && FisheryController.sInstance.m_HasExtended;
			default:
				return IsUnlockedLevel;
			}
		}

		public bool IsUnlockedPlayerLevel
		{
			get
			{
				// A level equal to UnLockLevel counts as unlocked. With UnLockLevel 5, player
				// level 5 passes and level 4 fails.
				return UnLockLevel <= PlayerController.GetLevel();
			}
		}

		public bool IsUnlockedFishingLevel
		{
			get
			{
				return UnLockFishingLevel <= FishingController.GetLevel();
			}
		}

		public bool IsUnlockedLevel
		{
			get
			{
				return IsUnlockedPlayerLevel && IsUnlockedFishingLevel;
			}
		}

		/// <summary>
		/// A row needs a fishing level only when UnLockFishingLevel is above zero, so a value of 0
		/// or below means no fishing requirement.
		/// </summary>
		public bool IsRequiredFishingLevel
		{
			get
			{
				return UnLockFishingLevel > 0;
			}
		}
	}

	public class PriceParam
	{
		public bool isRuby;

		public int count;
	}

	public class EventCurrencyPriceParam
	{
		public int eventId;

		public int count;
	}

	public class UnlockLevelInfo
	{
		public int unlockLevel { get; private set; }

		public int unlockFishingLevel { get; private set; }

		public UnlockLevelInfo(int unlockLevel, int unlockFishingLevel)
		{
			this.unlockLevel = unlockLevel;
			this.unlockFishingLevel = unlockFishingLevel;
		}
	}

	[SerializeField]
	private InnerClass[] m_Param;

	public ItemList minItem;

	public ItemList maxItem;

	/// <summary>
	/// Maps each ObjectName to its row. OnEnable fills it, and it stays null until OnEnable has
	/// run.
	/// </summary>
	private Dictionary<ItemList, InnerClass> paramTable;

	/// <summary>
	/// Function types that OnFunctionLoadedItems checks and may mark as unlocked, in this order.
	/// </summary>
	private readonly FunctionType[] m_unlockItemList = new FunctionType[22]
	{
		FunctionType.CANDYMAKER, FunctionType.PUMPKIN, FunctionType.AUTUMN_FLOWER, FunctionType.FLOWERBOOK, FunctionType.SECOND_ISLAND, FunctionType.MISSION, FunctionType.SECOND_ANNIVERSARY, FunctionType.DRESSMAKER, FunctionType.BENTO, FunctionType.FACILITY_ENHANCE,
		FunctionType.PASTASHOP, FunctionType.GELATOSHOP, FunctionType.TRAVELER, FunctionType.MUSHROOMSHOP, FunctionType.PUZZLE_EVENT, FunctionType.FISHBAIT14, FunctionType.RESTAURANT, FunctionType.ANNIV3RD, FunctionType.FISHBAIT15, FunctionType.WOODWORK,
		FunctionType.PUTAWAY, FunctionType.CAFESHOP
	};

	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}

	/// <summary>
	/// Each call builds a new dictionary. Dictionary.Add throws on a duplicate key, so two rows
	/// with the same ObjectName stop the indexing at the second one. When Param is null, the table
	/// is left empty.
	/// </summary>
	private void OnEnable()
	{
		paramTable = new Dictionary<ItemList, InnerClass>();
		if (Param == null)
		{
			return;
		}
		foreach (InnerClass innerClass in Param)
		{
			paramTable.Add(innerClass.ObjectName, innerClass);
		}
	}

	public PriceParam GetPrice(ItemList name)
	{
		// The dictionary indexer throws KeyNotFoundException when name has no row.
		InnerClass item = paramTable[name];
		return _GetPrice(item);
	}

	public PriceParam GetPrice(InnerClass item)
	{
		return _GetPrice(item);
	}

	/// <summary>
	/// A ruby price takes precedence: when Ruby is above zero, the result is a ruby price of that
	/// amount, and otherwise it is BuyMoney in coins. Ruby 5 with BuyMoney 200 gives isRuby true
	/// and count 5. Ruby 0 with BuyMoney 200 gives isRuby false and count 200. CatCoin is not
	/// considered here.
	/// </summary>
	public PriceParam _GetPrice(InnerClass item)
	{
		PriceParam priceParam = new PriceParam();
		priceParam.isRuby = item.Ruby > 0;
		priceParam.count = ((item.Ruby > 0) ? item.Ruby : item.BuyMoney);
		return priceParam;
	}

	public EventCurrencyPriceParam GetEventCurrencyPrice(ItemList name)
	{
		InnerClass itemInfo = paramTable[name];
		return _GetEventCurrencyPrice(itemInfo);
	}

	public EventCurrencyPriceParam GetEventCurrencyPrice(InnerClass item)
	{
		return _GetEventCurrencyPrice(item);
	}

	/// <summary>
	/// Copies EventId and EventCurrency into a new result without checking them, so a row with no
	/// event price returns whatever those fields hold.
	/// </summary>
	public EventCurrencyPriceParam _GetEventCurrencyPrice(InnerClass item)
	{
		EventCurrencyPriceParam eventCurrencyPriceParam = new EventCurrencyPriceParam();
		eventCurrencyPriceParam.eventId = item.EventId;
		eventCurrencyPriceParam.count = item.EventCurrency;
		return eventCurrencyPriceParam;
	}

	public UnlockLevelInfo GetUnlockLevelInfo(InnerClass item)
	{
		return new UnlockLevelInfo(item.UnLockLevel, item.UnLockFishingLevel);
	}

	public IEnumerable<InnerClass> GetItemsRequiredFishingLv()
	{
		// Lazily filters Param, so the rows are read when the result is enumerated, not when this
		// method is called.
		return Param.Where((InnerClass x) => x.IsRequiredFishingLevel);
	}

	public IEnumerable<InnerClass> GetLockedItemsRequiredFishingLv()
	{
		// Also lazy, and it re-reads the player and fishing levels each time the result is
		// enumerated. A row is included only if it has a fishing requirement and fails the
		// combined level check.
		return Param.Where((InnerClass x) => !x.IsUnlockedLevel && x.IsRequiredFishingLevel);
	}

	/// <summary>
	/// Returns the BUILDING row with the highest UnLockLevel strictly between 0 and lv. For
	/// buildings at levels 3, 7, 7 and 12 with lv 10, the result is the first level-7 row in array
	/// order, because a tie does not pass the strict &gt; test. The result is null when no building
	/// qualifies, and rows with UnLockLevel 0 are never chosen.
	/// </summary>
	public InnerClass GetBeforeUnlockedBuilding(int lv)
	{
		int beforeLv = 0;
		InnerClass output = null;
		Array.ForEach(Param, delegate(InnerClass x)
		{
			if (x.UnLockLevel > beforeLv && x.UnLockLevel < lv && x.ShopType == ShopType.BUILDING)
			{
				beforeLv = x.UnLockLevel;
				output = x;
			}
		});
		return output;
	}

	public void OnFunctionInfoLoaded()
	{
		// The fixed list is processed first, then the function types returned by
		// RequiredFishingLevelItemInfo.
		OnFunctionLoadedItems();
		HashSet<FunctionType> itemListFunctionType = RequiredFishingLevelItemInfo.GetItemListFunctionType();
		foreach (FunctionType item in itemListFunctionType)
		{
			// A function is added only when it is not already unlocked and
			// HasPrefsAccessorFunction reports true for it, so already-unlocked entries are never
			// added again.
			if (!FunctionController.I.IsFunctionUnlocked(item) && FunctionController.I.HasPrefsAccessorFunction(item))
			{
				FunctionController.I.AddUnlockedFunction(item);
			}
		}
	}

	private void OnFunctionLoadedItems()
	{
		foreach (FunctionType functionType in m_unlockItemList)
		{
			if (!FunctionController.I.IsFunctionUnlocked(functionType) && FunctionController.I.HasPrefsAccessorFunction(functionType))
			{
				FunctionController.I.AddUnlockedFunction(functionType);
			}
		}
	}
}
