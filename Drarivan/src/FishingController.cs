/*
 * Central singleton for fishing. Awake sets sInstance, which every static member except
 * AbortFishing reads without a check. It holds the parameter tables, level and experience, owned
 * rods keyed by rod-name string with durability counts, and collection-book records keyed by
 * fish-name string. It also holds the rare-fish timer and signboard event progress. Rod repair is
 * delegated to a FishingRodRepairer on the same object, and each catch flows through SetFishRecord
 * into FishingAchievement.UpdateRecord.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 釣りの管理（レベル・経験値・竿・餌・図鑑・イベント）
/// </summary>
public class FishingController : MonoBehaviour
{
	public static FishingController sInstance = null;

	// テーブル
	public FishingRodParam		fishRodParam;
	public FishingBaitParam		fishBaitParam;
	public FishingLevelParam	fishingLevelParam;
	public FishListParam		fishListParam;
	public FishMoveParam		fishMoveParam;
	public FishFightParam		fishFightParam;

	// 釣り場
	public FishingPoint				m_FishingPoint;
	public ExtendBuildingObject		m_BrokenFishingPoint;

	// 釣りレベル・経験値
	public int m_FishingLevel = 1;
	public int m_FishingExp = 0;
	// 演出用の釣りレベル（UIに出したレベル。まだ出していなければ実際のレベル）
	private int m_ShownLevel = -1;
	/// <summary>
	/// m_ShownLevel stays -1 until UpdateFishingUI first runs; until then this returns the real
	/// level.
	/// </summary>
	public int m_DummyLevel { get { return (m_ShownLevel < 0) ? m_FishingLevel : m_ShownLevel; } }
	private bool m_LvUpFlag = false;

	// 所持竿（竿の名前がキー）
	public SortedDictionary<string, FishingModel.RodInfo> m_RodList = new SortedDictionary<string, FishingModel.RodInfo>();
	public ItemList m_UsingRod = ItemList.NONE;

	// 図鑑
	public Dictionary<string, FishingModel.FishRecord> m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();

	// 金魚（レア魚）
	public long RAREFISH_LATEST_GET_TIME = 0;
	public int RAREFISH_SPAWN_INTERVAL = 0;
	[SerializeField] private float m_GoldFishRate = 0.1f;

	// ファイトの限界値
	public float LimitGaugeDec = -0.02f;
	public float LimitMinSpeed = 0.5f;
	public float LimitMaxSpeed = 1.0f;

	// 一度に並ぶ釣り注文の上限
	[SerializeField] private int m_FishingOrderLimit = 1;

	private FishingModel.Event m_FishingEvent = new FishingModel.Event();
	private bool m_IsUnlockFishOrder = false;
	private FishingRodRepairer m_RodRepairer;
	/// <summary>
	/// Built on the first GetFishParam(ItemList) call and never rebuilt afterwards.
	/// </summary>
	private Dictionary<ItemList, FishListParam.InnerClass> m_FishTable;

	private void Awake()
	{
		sInstance = this;
		m_RodRepairer = GetComponent<FishingRodRepairer>();
		// Adds the repairer when the object lacks one, so the repair calls below always have a
		// component to use.
		if (m_RodRepairer == null)
		{
			m_RodRepairer = gameObject.AddComponent<FishingRodRepairer>();
		}
	}

	//-----------------------------------------------
	// レベル・経験値

	public static int GetLevel()
	{
		return sInstance.m_FishingLevel;
	}

	public static int GetExp()
	{
		return sInstance.m_FishingExp;
	}

	public static FishingLevelParam.Param GetFishingLevelParam(int level)
	{
		return sInstance.fishingLevelParam.GetParamByLevel(level);
	}

	public static void SetLvUpFlag(bool flag)
	{
		sInstance.m_LvUpFlag = flag;
	}

	public static bool GetLvUpFlag()
	{
		return sInstance.m_LvUpFlag;
	}

	/// <summary>
	/// 経験値を加算する。余りは次のレベルへ持ち越し、表の最後のレベルで止まる
	/// </summary>
	public void AddExp(int exp)
	{
		m_FishingExp += exp;
		FishingLevelParam.Param param = GetFishingLevelParam(m_FishingLevel);
		// Example: Exp is 100 at level 1 and 150 at level 2, with 80 held. Adding 200 gives 280,
		// then level 2 with 180, then level 3 with 30, and the loop stops once 30 is below level
		// 3's Exp. Each level gained sends a log and sets the level-up flag.
		while (param != null && m_FishingExp >= param.Exp)
		{
			// 次のレベルが無ければ上限
			if (GetFishingLevelParam(m_FishingLevel + 1) == null)
			{
				// At the last table level, experience is held at that level's requirement instead
				// of rising further.
				m_FishingExp = param.Exp;
				break;
			}
			m_FishingExp -= param.Exp;
			m_FishingLevel++;
			m_LvUpFlag = true;
			WebRequest.sInstance.sendFishingLevelUpActionLog(m_FishingLevel);
			param = GetFishingLevelParam(m_FishingLevel);
		}
	}

	public void AddExpWithUpdateUI(int exp)
	{
		AddExp(exp);
		UpdateFishingUI();
	}

	/// <summary>
	/// 釣りUIのレベル・経験値表示を更新
	/// </summary>
	public void UpdateFishingUI()
	{
		// Marks the current level as shown, so m_DummyLevel follows the real level from now on.
		m_ShownLevel = m_FishingLevel;
		FishingLevelParam.Param param = GetFishingLevelParam(m_FishingLevel);
		FishingFightUI ui = FishingFightUI.sInstance;
		if (ui != null)
		{
			// A level missing from the table passes 0 as the bar's maximum.
			ui.SetExp(m_FishingLevel, m_FishingExp, (param != null) ? param.Exp : 0);
		}
	}

	//-----------------------------------------------
	// テーブル参照

	public static FishingRodParam.Param GetRodParam(ItemList rod)
	{
		return sInstance.fishRodParam.GetParamByName(rod);
	}

	public static FishingBaitParam.Param GetFishingBaitParam(ItemList bait)
	{
		// A linear scan that returns the first match, or null when the item is not a bait.
		foreach (FishingBaitParam.Param param in sInstance.fishBaitParam.Params)
		{
			if (param.ObjectName == bait)
			{
				return param;
			}
		}
		return null;
	}

	public static FishListParam.InnerClass GetFishParam(ItemList fish)
	{
		if (sInstance.m_FishTable == null)
		{
			sInstance.m_FishTable = new Dictionary<ItemList, FishListParam.InnerClass>();
			foreach (FishListParam.InnerClass param in sInstance.fishListParam.Param)
			{
				// A later row with the same Name overwrites an earlier one.
				sInstance.m_FishTable[param.Name] = param;
			}
		}
		FishListParam.InnerClass result;
		sInstance.m_FishTable.TryGetValue(fish, out result);
		return result;
	}

	/// <summary>
	/// レアリティと餌で釣れる魚の候補
	/// </summary>
	public static FishListParam.InnerClass[] GetFishParam(FishRare rare, ItemList bait)
	{
		// Rows whose Bait list is null never appear as candidates.
		return sInstance.fishListParam.Param.Where(fish => fish.Rare == rare && fish.Bait != null && fish.Bait.Contains(bait)).ToArray();
	}

	public static FishMoveParam.Param GetFishMoveParam(string moveType)
	{
		return sInstance.fishMoveParam.GetParamByName(moveType);
	}

	/// <summary>
	/// 竿の値で書き換えられるので複製を返す
	/// </summary>
	public static FishFightParam.Param GetFishFightParam(string fightType)
	{
		return (FishFightParam.Param)sInstance.fishFightParam.GetParamByName(fightType).Clone();
	}

	//-----------------------------------------------
	// 餌・竿

	/// <summary>
	/// 餌でないアイテムは制限しない
	/// </summary>
	public static bool IsUnlockBait(ItemList item)
	{
		FishingBaitParam.Param param = GetFishingBaitParam(item);
		return param == null || param.UnlockLevel <= GetLevel();
	}

	public static bool IsUnlockRod(ItemList item)
	{
		FishingRodParam.Param param = GetRodParam(item);
		// Unlike bait, a rod with no table row counts as locked.
		return param != null && param.UnlockFishingLevel <= GetLevel();
	}

	public static bool GetRodBuyStatus(string rodName)
	{
		FishingModel.RodInfo info;
		return sInstance.m_RodList.TryGetValue(rodName, out info) && info.isBuy;
	}

	public static int GetRodCount(string rodName)
	{
		FishingModel.RodInfo info;
		return sInstance.m_RodList.TryGetValue(rodName, out info) ? info.count : 0;
	}

	public static void BuyRod(string rodName)
	{
		ItemList rod = GameController.GetItemNameByName(rodName);
		FishingRodParam.Param param = GetRodParam(rod);
		FishingModel.RodInfo info;
		if (!sInstance.m_RodList.TryGetValue(rodName, out info))
		{
			info = new FishingModel.RodInfo();
			sInstance.m_RodList.Add(rodName, info);
		}
		info.isBuy = true;
		// Buying sets the count to MaxCount even for a rod already listed, so buying again refills
		// its durability.
		info.count = (param != null) ? param.MaxCount : 0;
		// The first rod bought is equipped when none is in use.
		if (sInstance.m_UsingRod == ItemList.NONE)
		{
			EquipRod(rod);
		}
	}

	/// <summary>
	/// 竿を装備する。釣り中なら猫の竿も持ち替える
	/// </summary>
	public static void EquipRod(ItemList rod)
	{
		sInstance.m_UsingRod = rod;
		FishingPoint point = sInstance.m_FishingPoint;
		if (point != null && point.HasCatSummoned())
		{
			point.SetFishingRod();
		}
	}

	public static FishingModel.RodInfo GetCurrentRodInfo()
	{
		FishingModel.RodInfo info;
		// NONE or an unowned rod gives null.
		sInstance.m_RodList.TryGetValue(sInstance.m_UsingRod.ToString(), out info);
		return info;
	}

	public static bool IsCurrentRodBroken()
	{
		FishingModel.RodInfo info = GetCurrentRodInfo();
		// A rod with no entry is not broken here, while IsRodBroken treats an unknown name as
		// broken because its count reads as 0.
		return info != null && info.count <= 0;
	}

	public static bool IsRodBroken(string rodName)
	{
		return GetRodCount(rodName) <= 0;
	}

	/// <summary>
	/// 竿の耐久値を1減らす
	/// </summary>
	public static void UseFishingRod(string rodName)
	{
		FishingModel.RodInfo info;
		// Durability stops at 0, and unknown names are ignored.
		if (sInstance.m_RodList.TryGetValue(rodName, out info) && info.count > 0)
		{
			info.count--;
		}
	}

	// 竿の強さ（修理時間が長いほど上位）
	static float _GetRodRank(ItemList rod)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam(rod);
		return (param != null) ? param.WaitTime : 0f;
	}

	/// <summary>
	/// 未購入で買える竿。checkLevel:釣りレベルで解禁済みのみ, superior:使用中の竿より上位のみ
	/// </summary>
	public static ItemList GetBuyableRod(bool checkLevel, bool superior)
	{
		// NONE or a rod with no item row ranks 0, so with superior set any rod with a positive
		// WaitTime qualifies.
		float usingRank = _GetRodRank(sInstance.m_UsingRod);
		foreach (FishingRodParam.Param param in sInstance.fishRodParam.Params)
		{
			if (GetRodBuyStatus(param.Name.ToString())) continue;
			if (checkLevel && param.UnlockFishingLevel > GetLevel()) continue;
			if (superior && _GetRodRank(param.Name) <= usingRank) continue;
			// Returns the first qualifying rod in rod-table order, not the strongest one.
			return param.Name;
		}
		return ItemList.NONE;
	}

	/// <summary>
	/// 購入済みで壊れていない、使用中より上位の竿
	/// </summary>
	public static ItemList GetSuperordinateRod()
	{
		float usingRank = _GetRodRank(sInstance.m_UsingRod);
		// Walks the owned rods in name order and returns the first one stronger than the rod in
		// use, not necessarily the strongest.
		foreach (KeyValuePair<string, FishingModel.RodInfo> pair in sInstance.m_RodList)
		{
			ItemList rod = GameController.GetItemNameByName(pair.Key);
			if (pair.Value.isBuy && pair.Value.count > 0 && rod != sInstance.m_UsingRod && _GetRodRank(rod) > usingRank)
			{
				return rod;
			}
		}
		return ItemList.NONE;
	}

	/// <summary>
	/// 竿表の並びで整列した所持竿
	/// </summary>
	public Dictionary<string, FishingModel.RodInfo> m_RodListIndexSorted
	{
		get
		{
			Dictionary<string, FishingModel.RodInfo> sorted = new Dictionary<string, FishingModel.RodInfo>();
			// A new dictionary is filled on every read, ordered by each rod's ItemList value.
			foreach (KeyValuePair<string, FishingModel.RodInfo> pair in m_RodList.OrderBy(p => (int)GameController.GetItemNameByName(p.Key)))
			{
				sorted.Add(pair.Key, pair.Value);
			}
			return sorted;
		}
	}

	//-----------------------------------------------
	// 竿の修理

	public static void StartRepairRod(ItemList rod)
	{
		sInstance.m_RodRepairer.StartRepair(rod);
	}

	public static void ResumeRodRepaier()
	{
		sInstance.m_RodRepairer.ResumeRepair();
	}

	public static bool IsRepairingRodExist()
	{
		return sInstance.m_RodRepairer.IsExistRepairingRod();
	}

	public static ItemList GetRepairingRod()
	{
		return sInstance.m_RodRepairer.GetRepairingRod();
	}

	public static bool IsRodRepairing(string rodName)
	{
		// Also requires an entry in the owned-rod list.
		return sInstance.m_RodList.ContainsKey(rodName) && sInstance.m_RodRepairer.IsRepairering(GameController.GetItemNameByName(rodName));
	}

	public static bool IsRepairRodScale()
	{
		return sInstance.m_RodRepairer.IsTimeScaling();
	}

	public static void SetRepairRodScale(float scale)
	{
		sInstance.m_RodRepairer.UpdateRepairTime(scale);
	}

	public static void SkipRepairTime(ItemList rod)
	{
		// Finishes the repair at once, then runs the same notification as a normal completion.
		sInstance.m_RodRepairer.FinishRepairRod(rod);
		sInstance.OnFinishRepairingRod(rod);
	}

	/// <summary>
	/// 修理完了通知：時短ダイアログが開いていれば閉じる
	/// </summary>
	public void OnFinishRepairingRod(ItemList rod)
	{
		UseRubyDialog ruby = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
		// Closes the ruby dialog only when its m_FishingRodDialog is set.
		if (ruby != null && ruby.m_FishingRodDialog != null)
		{
			ruby.PlayCloseAnimation("CloseDialog", null);
		}
	}

	//-----------------------------------------------
	// 図鑑

	public static FishingModel.FishRecord GetFishRecord(ItemList fish)
	{
		FishingModel.FishRecord record;
		sInstance.m_FishRecordList.TryGetValue(fish.ToString(), out record);
		return record;
	}

	public static void SetFishRecord(FishingModel.FishRecord record, ItemList fish)
	{
		sInstance.m_FishRecordList[fish.ToString()] = record;
	}

	/// <summary>
	/// 釣った魚を図鑑に記録し実績を判定
	/// </summary>
	public void SetFishRecord(FishListParam.InnerClass info, float size, int missCount)
	{
		// Passes the rod equipped now and the existing record, which is null for a first catch.
		SetFishRecord(FishingAchievement.UpdateRecord(GetFishRecord(info.Name), info, size, missCount, m_UsingRod), info.Name);
	}

	/// <summary>
	/// 漁で獲れた魚を図鑑に記録（竿・ミス回数は無し）
	/// </summary>
	public void SetFisheryFishRecord(FishListParam.InnerClass info, float size)
	{
		// A miss count of -1 and a NONE rod mean fishery catches can never meet NOMISS or ROD
		// conditions.
		SetFishRecord(FishingAchievement.UpdateRecord(GetFishRecord(info.Name), info, size, -1, ItemList.NONE), info.Name);
	}

	//-----------------------------------------------
	// 金魚

	public bool IsGoldFishSpawanable()
	{
		return GameController.GetDiffTime(RAREFISH_LATEST_GET_TIME) >= RAREFISH_SPAWN_INTERVAL;
	}

	public bool LotGoldFish()
	{
		// Random.value lies in [0,1], so the default 0.1 succeeds about one time in ten.
		return Random.value < m_GoldFishRate;
	}

	//-----------------------------------------------
	// 釣り場

	public static bool IsModeFishing()
	{
		return FishingPoint.IsActive;
	}

	/// <summary>
	/// 釣り中か、猫を呼んでいる途中なら中断させる
	/// </summary>
	public static void AbortFishing()
	{
		FishingPoint point = (sInstance != null) ? sInstance.m_FishingPoint : null;
		// Checks sInstance for null, so this is the one static member callable before Awake.
		if (point != null && (FishingPoint.IsActive || point.HasCatSummoned()))
		{
			point.AbortFishing();
		}
	}

	public bool HasExtended()
	{
		return m_BrokenFishingPoint.HasExtended();
	}

	public bool GetBrokenFishingPointHasExtended()
	{
		return m_BrokenFishingPoint.HasExtended();
	}

	public FishingModel.BrokenInfo GetBrokenInfo()
	{
		FishingModel.BrokenInfo brokenInfo = new FishingModel.BrokenInfo();
		brokenInfo.extendStartTime = m_BrokenFishingPoint.GetExtendStartTime().ToString();
		brokenInfo.hasExtended = m_BrokenFishingPoint.HasExtended();
		return brokenInfo;
	}

	public void SetSaveDataToBroken(long startTime, bool hasExtended, bool isSummon)
	{
		m_BrokenFishingPoint.SetSaveData(startTime, hasExtended, isSummon);
		// An extended spot shows the working fishing point; otherwise the broken one is shown and
		// the working one hidden.
		if (hasExtended)
		{
			UnlockFishing();
		}
		else
		{
			m_BrokenFishingPoint.gameObject.SetActive(true);
			m_FishingPoint.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 釣り場の修復完了
	/// </summary>
	public void UnlockFishing()
	{
		m_BrokenFishingPoint.gameObject.SetActive(false);
		m_FishingPoint.gameObject.SetActive(true);
	}

	/// <summary>
	/// 島二では釣り場を出さない
	/// </summary>
	public void UndispFishingObjects()
	{
		// Hides the parent object, so every sibling under it goes too.
		m_FishingPoint.transform.parent.gameObject.SetActive(false);
	}

	public static Transform GetSignBoard()
	{
		GameObject game = GameObject.Find("Game");
		// Returns null when no object named "Game" exists.
		return (game != null) ? game.transform.FindChild("FishingPointLocater/FishingPoint/Signboard") : null;
	}

	public static Transform GetBaitFactory()
	{
		return GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/FISHBAITFACTORY");
	}

	//-----------------------------------------------
	// 注文

	/// <summary>
	/// 島一で釣り注文チュートリアルを終えていれば解禁（島二へはセーブで引き継ぐ）
	/// </summary>
	public bool IsUnlockFishOrder()
	{
		// Once true, the flag stays true unless SetUnlockFishOrder resets it; it is only ever
		// raised on the first map.
		if (!m_IsUnlockFishOrder && PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP && TutorialController.IsTutorialEnd("FishingOrderComplete"))
		{
			m_IsUnlockFishOrder = true;
		}
		return m_IsUnlockFishOrder;
	}

	public void SetUnlockFishOrder(bool isUnlock)
	{
		m_IsUnlockFishOrder = isUnlock;
	}

	public static int GetFishingOrderLimit()
	{
		return sInstance.m_FishingOrderLimit;
	}

	//-----------------------------------------------
	// 釣りイベント（看板）

	public static FishingModel.Event GetFishingEventModel()
	{
		return sInstance.m_FishingEvent;
	}

	public static void SetFishingEventModel(FishingModel.Event ev)
	{
		// A null event is replaced with a fresh one, so the event accessors always have an object
		// to work on.
		sInstance.m_FishingEvent = (ev != null) ? ev : new FishingModel.Event();
	}

	/// <summary>
	/// イベントの版が変わったら記録を新しくする
	/// </summary>
	public static void CheckFishingEventNumber(int version)
	{
		// A new version discards length, count, presents taken and the camera flag.
		if (sInstance.m_FishingEvent.number != version)
		{
			sInstance.m_FishingEvent = new FishingModel.Event();
			sInstance.m_FishingEvent.number = version;
		}
	}

	public static void AddEventLength(float size)
	{
		sInstance.m_FishingEvent.length += size;
	}

	public static void AddEventCount()
	{
		sInstance.m_FishingEvent.count++;
	}

	public static int GetGetPresentNum()
	{
		return sInstance.m_FishingEvent.getPresentNum;
	}

	public static void UpdateGetPresentNum(int num)
	{
		sInstance.m_FishingEvent.getPresentNum = num;
	}

	/// <summary>
	/// 目標値を今回またいだか
	/// </summary>
	public static bool isReachToAchievement(int before, int after)
	{
		int[] aims = EventController.FISHING_EVENT_AIM_VALUE_ARRAY;
		if (aims == null) return false;
		foreach (int aim in aims)
		{
			// Example: with aims {10, 50}, before 8 and after 12 gives true, while before 10 and
			// after 12 gives false. Aims of 0 or less are skipped.
			if (aim > 0 && before < aim && aim <= after)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// キャンペーン開始時に一度だけ看板へカメラを寄せる
	/// </summary>
	public static void EventMoveCamera()
	{
		Transform board = GetSignBoard();
		// With no signboard the flag stays unset, so a later call can still move the camera.
		if (board == null || sInstance.m_FishingEvent.finishTutorialCameraMove) return;
		// Set before the move, so the camera moves once per event record until a new version
		// resets it.
		sInstance.m_FishingEvent.finishTutorialCameraMove = true;
		GameCamera.MoveHighSpeed(board.position, 8f, null);
	}
}
