/*
 * Holds the harbor state: which boats are bought and how many uses each has left, the route
 * records, and the boat and route in use. Most of it is reached through the static sInstance set
 * in Awake. Save data comes in through the SetSaveDataTo methods and goes out through
 * GetBrokenInfo, GetBoatInfo, GetRouteInfo and GetFishingInfo. Boats are matched to scene objects
 * whose game object name equals the item name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 漁業（漁港・漁船・航路）の管理
/// </summary>
public class FisheryController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Most static members read it directly, so they need Awake to have run first.
	/// </summary>
	public static FisheryController sInstance = null;

	// テーブル
	public FisheryBoatParam		m_FisheryBoatParam;
	public FisheryRouteParam	m_FisheryRouteParam;
	public FisheryResultParam	m_FisheryResultParam;

	public FisheryManager		m_FisheryManager;
	// 漁港（修復済み）と壊れた漁港
	[SerializeField] private GameObject				m_FisheryLocater;
	[SerializeField] private ExtendBuildingObject	m_BrokenFisheryHarbor;
	// 船（ゲームオブジェクト名は船のアイテム名）
	[SerializeField] private FisheryBoat[]			m_Boats = new FisheryBoat[0];

	public bool		m_HasExtended = false;
	public ItemList	m_UsingBoat = ItemList.NONE;
	public ItemList	m_UsingRoute = ItemList.NONE;

	public Dictionary<string, FisheryModel.BoatInfo>	m_BoatList = new Dictionary<string, FisheryModel.BoatInfo>();
	public Dictionary<string, FisheryModel.RouteInfo>	m_RouteList = new Dictionary<string, FisheryModel.RouteInfo>();

	public GameObject m_Bollard { get { return m_FisheryManager.m_Bollard; } }

	private void Awake()
	{
		sInstance = this;
		if (m_FisheryManager == null)
		{
			// When no manager is assigned in the inspector, falls back to the first FisheryManager
			// among the children, inactive ones included.
			m_FisheryManager = GetComponentInChildren<FisheryManager>(true);
		}
	}

	private void Start()
	{
		// セーブデータが無くても全船・全航路の枠を持つ
		if (m_BoatList.Count == 0)
		{
			// Loading an empty dictionary with an empty boat name adds a blank entry for every
			// boat in the table and falls back to the first boat, so lookups work before any save
			// is loaded.
			SetSaveDataToBoatInfo(string.Empty, new Dictionary<string, FisheryModel.BoatInfo>());
		}
		if (m_RouteList.Count == 0)
		{
			// The same for routes: one blank entry is added for each route in the table.
			SetSaveDataToRouteInfo(new Dictionary<string, FisheryModel.RouteInfo>());
		}
	}

	//-----------------------------------------------
	// 機能の解禁

	private void UnlockFishery()
	{
		m_FisheryLocater.SetActive(true);
	}

	public void OnFunctionInfoLoaded()
	{
		// Shows the harbor when the function is unlocked. Otherwise, if the preference record has
		// the function, it is first turned into a real unlock.
		if (FunctionController.I.IsFunctionUnlocked(FunctionType.FISHERY))
		{
			UnlockFishery();
		}
		else if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.FISHERY))
		{
			FunctionController.I.AddUnlockedFunction(FunctionType.FISHERY);
			UnlockFishery();
		}
	}

	public void OnFriendFunctionInfoLoaded()
	{
		// This path only reads the preference record and never adds an unlock.
		if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.FISHERY))
		{
			UnlockFishery();
		}
	}

	/// <summary>
	/// 漁港の修復完了。最初の船を持っていなければ渡す
	/// </summary>
	public void UnlockFishing(bool hasExtended)
	{
		m_HasExtended = hasExtended;
		// The broken harbor and the working harbor are always shown as opposites of hasExtended.
		m_BrokenFisheryHarbor.gameObject.SetActive(!hasExtended);
		m_FisheryManager.transform.parent.gameObject.SetActive(hasExtended);
		// When the harbor is extended and no boat is bought yet, the first boat in the table is
		// given and ChangeUsingBoat then selects it. With an empty table, nothing is given.
		if (hasExtended && !m_BoatList.Values.Any(boat => boat.isBuy) && _GetFirstBoat() != ItemList.NONE)
		{
			BuyBoat(_GetFirstBoat().ToString());
			ChangeUsingBoat(false);
		}
	}

	/// <summary>
	/// 島二では漁港を出さない
	/// </summary>
	public void UndispFishingObjects()
	{
		m_FisheryLocater.SetActive(false);
	}

	public void SetSaveDataToBrokenInfo(long startTime, bool hasExtended)
	{
		// Unlike UnlockFishing, this does not hand out the first boat.
		m_BrokenFisheryHarbor.SetSaveData(startTime, hasExtended, true);
		m_HasExtended = hasExtended;
		m_BrokenFisheryHarbor.gameObject.SetActive(!hasExtended);
		m_FisheryManager.transform.parent.gameObject.SetActive(hasExtended);
	}

	public FisheryModel.BrokenInfo GetBrokenInfo()
	{
		FisheryModel.BrokenInfo brokenInfo = new FisheryModel.BrokenInfo();
		brokenInfo.extendStartTime = m_BrokenFisheryHarbor.GetExtendStartTime().ToString();
		brokenInfo.hasExtended = m_BrokenFisheryHarbor.HasExtended();
		return brokenInfo;
	}

	//-----------------------------------------------
	// 船

	public static FisheryBoat GetUsingBoatComponent()
	{
		// Returns null when the controller or the boat array is missing, or when no boat object is
		// named after m_UsingBoat.
		if (sInstance == null || sInstance.m_Boats == null) return null;
		string name = sInstance.m_UsingBoat.ToString();
		foreach (FisheryBoat boat in sInstance.m_Boats)
		{
			if (boat != null && boat.name == name)
			{
				return boat;
			}
		}
		return null;
	}

	public static GameObject GetUsingBoatObject()
	{
		FisheryBoat boat = GetUsingBoatComponent();
		return (boat != null) ? boat.gameObject : null;
	}

	public static Transform GetUsingBoatTransform()
	{
		FisheryBoat boat = GetUsingBoatComponent();
		return (boat != null) ? boat.transform : null;
	}

	public static int GetUsingBoatCount()
	{
		FisheryModel.BoatInfo info;
		// A boat missing from m_BoatList counts as zero uses, and _ShowUsingBoat then shows it as
		// broken.
		return sInstance.m_BoatList.TryGetValue(sInstance.m_UsingBoat.ToString(), out info) ? info.count : 0;
	}

	public static bool GetBoatBuyStatus(string boatName)
	{
		FisheryModel.BoatInfo info;
		return sInstance.m_BoatList.TryGetValue(boatName, out info) && info.isBuy;
	}

	public static void BuyBoat(string boatName)
	{
		FisheryModel.BoatInfo info;
		// Buying a name that is not yet listed adds it. Buying again refills the count to
		// MaxUseCount and resets the repair time and speed.
		if (!sInstance.m_BoatList.TryGetValue(boatName, out info))
		{
			info = new FisheryModel.BoatInfo();
			sInstance.m_BoatList.Add(boatName, info);
		}
		FisheryBoatParam.Param param = sInstance.GetBoatParamByName(GameController.GetItemNameByName(boatName));
		info.isBuy = true;
		// A name with no table row gets zero uses.
		info.count = (param != null) ? param.MaxUseCount : 0;
		info.time = "0";
		info.repairSpeed = 1.0f;
	}

	/// <summary>
	/// 漁から戻った船の使用回数を減らし、0になったら壊す
	/// </summary>
	public static void UseUsingBoat()
	{
		FisheryModel.BoatInfo info;
		// Does nothing when the boat is missing or already at zero. The count therefore never goes
		// below zero, and the broken dialog opens only on the use that reaches zero.
		if (!sInstance.m_BoatList.TryGetValue(sInstance.m_UsingBoat.ToString(), out info) || info.count <= 0) return;
		info.count--;
		if (info.count <= 0)
		{
			FisheryBoat boat = GetUsingBoatComponent();
			if (boat != null)
			{
				boat.SetActiveBrokenTexture(true);
			}
			UIController.sInstance.OpenFisheryBoatBrokenDialog();
		}
	}

	/// <summary>
	/// 買った中で一番後の船に乗り換える
	/// </summary>
	public void ChangeUsingBoat(bool isResume)
	{
		// There is no break, so the last bought boat in table order wins. Example: with boats A, B
		// and C, and A and C bought, C is selected. If none is bought, m_UsingBoat keeps its
		// value.
		foreach (FisheryBoatParam.Param param in FisherySettings.FISHERY_BOAT_PARAMS)
		{
			if (GetBoatBuyStatus(param.Name.ToString()))
			{
				m_UsingBoat = param.Name;
			}
		}
		_ShowUsingBoat();
		FisheryBoat boat = GetUsingBoatComponent();
		// On resume the position is left as it is.
		if (boat != null && !isResume)
		{
			boat.transform.position = boat.m_OriginPosition;
		}
	}

	private void _ShowUsingBoat()
	{
		if (m_Boats == null) return;
		foreach (FisheryBoat boat in m_Boats)
		{
			if (boat == null) continue;
			bool isUsing = boat.name == m_UsingBoat.ToString();
			// Only the boat in use is active; every other boat object is hidden.
			boat.gameObject.SetActive(isUsing);
			if (isUsing)
			{
				boat.SetActiveBrokenTexture(GetUsingBoatCount() <= 0);
			}
		}
	}

	private ItemList _GetFirstBoat()
	{
		List<FisheryBoatParam.Param> boats = FisherySettings.FISHERY_BOAT_PARAMS;
		// Returns ItemList.NONE for an empty table, and UnlockFishing tests for that before
		// buying.
		return (boats.Count > 0) ? boats[0].Name : ItemList.NONE;
	}

	public FisheryBoatParam.Param GetBoatParamByName(ItemList boat)
	{
		return FisherySettings.FISHERY_BOAT_PARAMS.FirstOrDefault(param => param.Name == boat);
	}

	public FisheryBoatParam.Param GetUsingBoatParamByName()
	{
		return GetBoatParamByName(m_UsingBoat);
	}

	public bool IsUnlockBoat(ItemList boat)
	{
		FisheryBoatParam.Param param = GetBoatParamByName(boat);
		// A boat with no table row is never unlocked.
		return param != null && param.UnlockFishingLevel <= FishingController.GetLevel();
	}

	/// <summary>
	/// この船より解禁レベルが下の船を全部買っているか
	/// </summary>
	public bool HasBoughtBoatBeforeRank(ItemList boat)
	{
		FisheryBoatParam.Param target = GetBoatParamByName(boat);
		if (target == null) return false;
		foreach (FisheryBoatParam.Param param in FisherySettings.FISHERY_BOAT_PARAMS)
		{
			// Only strictly lower unlock levels are checked, so boats at the target's own level,
			// and the target itself, do not count.
			if (param.UnlockFishingLevel < target.UnlockFishingLevel && !GetBoatBuyStatus(param.Name.ToString()))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 店に並べる次の船（表の順で最初の未購入の船）
	/// </summary>
	public ItemList GetNextBoatInShop()
	{
		foreach (FisheryBoatParam.Param param in FisherySettings.FISHERY_BOAT_PARAMS)
		{
			if (!GetBoatBuyStatus(param.Name.ToString()))
			{
				// Stops at the first unbought boat: if it is still locked, NONE is returned even
				// when a later boat in the table is unlocked.
				return IsUnlockBoat(param.Name) ? param.Name : ItemList.NONE;
			}
		}
		return ItemList.NONE;
	}

	/// <summary>
	/// 船の表の並びで整列した船一覧
	/// </summary>
	public Dictionary<string, FisheryModel.BoatInfo> m_BoatListIndexSorted
	{
		get
		{
			// Only boats found in both the table and m_BoatList are added, in table order.
			Dictionary<string, FisheryModel.BoatInfo> sorted = new Dictionary<string, FisheryModel.BoatInfo>();
			foreach (FisheryBoatParam.Param param in FisherySettings.FISHERY_BOAT_PARAMS)
			{
				FisheryModel.BoatInfo info;
				if (m_BoatList.TryGetValue(param.Name.ToString(), out info))
				{
					sorted.Add(param.Name.ToString(), info);
				}
			}
			return sorted;
		}
	}

	public Dictionary<string, FisheryModel.BoatInfo> GetBoatInfo()
	{
		Dictionary<string, FisheryModel.BoatInfo> boats = new Dictionary<string, FisheryModel.BoatInfo>(m_BoatList);
		// 使用中の船の修理状況
		FisheryModel.BoatInfo info;
		if (m_FisheryManager != null && boats.TryGetValue(m_UsingBoat.ToString(), out info))
		{
			// The start time is written only while the manager reports a repair; otherwise "0" is
			// written, which SetSaveDataToBoatInfo reads as no repair.
			info.time = m_FisheryManager.m_IsReparBoat ? m_FisheryManager.m_RepairStartTime.ToString() : "0";
			info.repairSpeed = m_FisheryManager.RepairTimeScale;
		}
		return boats;
	}

	/// <summary>
	/// 船の情報を戻す。使用中の船が修理中なら修理の猫も戻す
	/// </summary>
	public void SetSaveDataToBoatInfo(string usingBoat, Dictionary<string, FisheryModel.BoatInfo> boats)
	{
		// The given dictionary is used as is, not copied, and gains a blank entry for each table
		// boat it lacks.
		m_BoatList = boats;
		foreach (FisheryBoatParam.Param param in FisherySettings.FISHERY_BOAT_PARAMS)
		{
			if (!m_BoatList.ContainsKey(param.Name.ToString()))
			{
				m_BoatList.Add(param.Name.ToString(), new FisheryModel.BoatInfo());
			}
		}
		// An unknown saved name falls back to the first boat. If that boat is not bought,
		// ChangeUsingBoat picks the last bought one without moving it.
		m_UsingBoat = GameController.IsExistItem(usingBoat) ? GameController.GetItemNameByName(usingBoat) : _GetFirstBoat();
		if (!GetBoatBuyStatus(m_UsingBoat.ToString()))
		{
			ChangeUsingBoat(true);
		}
		_ShowUsingBoat();

		FisheryModel.BoatInfo info;
		long repairStartTime;
		// A repair resumes only for a positive parsed start time. "0", an empty time or one that
		// does not parse leaves the repair state unchanged.
		if (m_BoatList.TryGetValue(m_UsingBoat.ToString(), out info) && long.TryParse(info.time, out repairStartTime) && repairStartTime > 0 && m_FisheryManager != null)
		{
			m_FisheryManager.m_RepairStartTime = repairStartTime;
			m_FisheryManager.UpdateRepairTime(info.repairSpeed);
			m_FisheryManager.m_IsReparBoat = true;
			CatController.ResumeBoatRepair(m_FisheryManager);
		}
	}

	//-----------------------------------------------
	// 航路

	public FisheryRouteParam.Param GetRouteParamByRouteName(ItemList route)
	{
		// A route row matches only together with the boat in use, so one route name can have a
		// different row per boat. For a boat without that route, the result is null.
		return FisherySettings.FISHERY_ROUTE_PARAMS.FirstOrDefault(param => param.Name == route && param.BoatName == m_UsingBoat);
	}

	public float GetTimeByName(ItemList route)
	{
		FisheryRouteParam.Param param = GetRouteParamByRouteName(route);
		// Zero when the route has no row for the boat in use.
		return (param != null) ? param.FisheryTime : 0f;
	}

	/// <summary>
	/// 使用中の船で行ける航路（表のId順）
	/// </summary>
	public Dictionary<string, FisheryModel.RouteInfo> m_RouteListIndexSorted
	{
		get
		{
			Dictionary<string, FisheryModel.RouteInfo> sorted = new Dictionary<string, FisheryModel.RouteInfo>();
			// Rows are filtered to the boat in use and ordered by Id. The ContainsKey check keeps
			// a repeated route name from throwing on Add.
			foreach (FisheryRouteParam.Param param in FisherySettings.FISHERY_ROUTE_PARAMS.Where(p => p.BoatName == m_UsingBoat).OrderBy(p => p.Id))
			{
				FisheryModel.RouteInfo info;
				if (m_RouteList.TryGetValue(param.Name.ToString(), out info) && !sorted.ContainsKey(param.Name.ToString()))
				{
					sorted.Add(param.Name.ToString(), info);
				}
			}
			return sorted;
		}
	}

	public Dictionary<string, FisheryModel.RouteInfo> GetRouteInfo()
	{
		// The dictionary itself is copied, so callers cannot add or remove entries in m_RouteList.
		return new Dictionary<string, FisheryModel.RouteInfo>(m_RouteList);
	}

	public void SetSaveDataToRouteInfo(Dictionary<string, FisheryModel.RouteInfo> routes)
	{
		// Used as given and padded with a blank entry for each table route it lacks.
		m_RouteList = routes;
		foreach (FisheryRouteParam.Param param in FisherySettings.FISHERY_ROUTE_PARAMS)
		{
			if (!m_RouteList.ContainsKey(param.Name.ToString()))
			{
				m_RouteList.Add(param.Name.ToString(), new FisheryModel.RouteInfo());
			}
		}
	}

	//-----------------------------------------------
	// 漁の結果

	/// <summary>
	/// 使用中の航路で獲れる魚と確率
	/// </summary>
	public Dictionary<ItemList, float> GetResultItemListByUsingRoute()
	{
		Dictionary<ItemList, float> rates = new Dictionary<ItemList, float>();
		foreach (FisheryResultParam.Param param in FisherySettings.FISHERY_RESULT_PARAMS)
		{
			// The first row for each fish wins; later rows for the same fish on this route are
			// ignored.
			if (param.Name == m_UsingRoute && !rates.ContainsKey(param.FishName))
			{
				rates.Add(param.FishName, param.Rate);
			}
		}
		return rates;
	}

	/// <summary>
	/// 漁で獲れる魚ならFISH_DATA.SEA
	/// </summary>
	public int IsSeaFish(ItemList fish)
	{
		// Takes the first row for the fish on any route; a fish with no row counts as
		// FISH_DATA.NONE.
		FisheryResultParam.Param param = FisherySettings.FISHERY_RESULT_PARAMS.FirstOrDefault(p => p.FishName == fish);
		return (param != null) ? param.Sea : (int)FISH_DATA.NONE;
	}

	/// <summary>
	/// その魚が獲れる航路
	/// </summary>
	public ItemList GetSeaKind(ItemList fish)
	{
		FisheryResultParam.Param param = FisherySettings.FISHERY_RESULT_PARAMS.FirstOrDefault(p => p.FishName == fish);
		return (param != null) ? param.Name : ItemList.NONE;
	}

	//-----------------------------------------------
	// 漁の状態

	public FisheryModel.FishingInfo GetFishingInfo()
	{
		FisheryModel.FishingInfo info = new FisheryModel.FishingInfo();
		info.boat = m_UsingBoat.ToString();
		info.route = m_UsingRoute.ToString();
		if (m_FisheryManager != null)
		{
			info.isFishing = m_FisheryManager.FisheryFlag;
			info.startTime = m_FisheryManager.m_StartFisheryTime.ToString();
			info.richLevel = m_FisheryManager.m_richLevel;
		}
		return info;
	}

	/// <summary>
	/// 漁の途中・帰港後の状態を戻し、乗組員を船に戻す
	/// </summary>
	public void SetSaveDataToFishing(string boat, string route, bool isFishing, string startTime, int richLevel)
	{
		long start;
		// Nothing is restored when the start time is missing, zero or does not parse, or when the
		// route item does not exist.
		if (!long.TryParse(startTime, out start) || start == 0L || !GameController.IsExistItem(route)) return;
		m_UsingRoute = GameController.GetItemNameByName(route);
		FisheryRouteParam.Param routeParam = GetRouteParamByRouteName(m_UsingRoute);
		FisheryBoat boatComponent = GetUsingBoatComponent();
		// Needs a route row for the boat in use and that boat's object, so the boat in use has to
		// be set already, as SetSaveDataToBoatInfo does.
		if (routeParam == null || boatComponent == null) return;

		FisheryManager manager = m_FisheryManager;
		manager.m_StartFisheryTime = start;
		// The trip length is taken from the current route row, not from the save.
		manager.m_FisheryTime = routeParam.FisheryTime;
		manager.m_richLevel = richLevel;
		manager.FisheryFlag = isFishing;
		// 帰港済みなら獲物をここで決める
		if (!isFishing)
		{
			manager.m_DeliverableItems = manager.SelectDeliverableItems();
			manager.SetDeliverables();
		}
		if (isFishing)
		{
			// A trip still under way puts the boat at the outside point; a finished trip sets
			// FINISH without moving the boat.
			manager.SetState(FisheryManager.FisheryState.OUTFISHING);
			boatComponent.SetPositionOutSide();
		}
		else
		{
			manager.SetState(FisheryManager.FisheryState.FINISH);
		}
		manager.IsWorkingCat = true;
		// ResumeCatController sets the riding count to the full crew, so TakeRidingCat can bring
		// it down to zero as the cats get off.
		manager.m_Cats = boatComponent.ResumeCatController(routeParam.NeedPeople);
	}
}
