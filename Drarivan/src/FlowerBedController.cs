/*
 * Keeps per-flower collection records (count, opened flag and achievement states) in one lazily
 * created shared instance and answers the flower dictionary screen's questions about them. Records
 * are keyed by a string form of the ItemList value, and counting, achievement checks and the
 * detail dialog all read and write that one dictionary. New records and newly reached achievements
 * call FlowerDictionary.sInstance.Check() when that instance exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowerBedController
{
	private static FlowerBedController m_Instance;
	private static FlowerBedController GetInstance()
	{
		if (m_Instance == null) {
			m_Instance = new FlowerBedController ();
		}
		return m_Instance;
	}

	private FlowerBedController()
	{
	}

	[SerializeField]
	private Dictionary<string, FlowerDictionaryModel.Info> m_dictionaryInfos = new Dictionary<string, FlowerDictionaryModel.Info>();

	public static FlowerBedController I {
		get {
			return GetInstance ();
		}
	}

	/// <summary>
	/// The setter swaps in a whole dictionary; later calls work on the assigned object itself.
	/// </summary>
	public Dictionary<string, FlowerDictionaryModel.Info> Achieve {
		set{ m_dictionaryInfos = value; }
		get{ return m_dictionaryInfos; }
	}

	[SerializeField]
	private bool m_HasUnited = false;
	public bool HasUnited { get{ return m_HasUnited; } set{ m_HasUnited = value; } }

	/// <summary>
	/// Adds to an existing count. A missing entry is created with the given count, and only then is
	/// Check called; two calls with count 1 leave count 2 and call Check once.
	/// </summary>
	public void AddTotalCountDictionary(ItemList item, int count = 1)
	{
		if (m_dictionaryInfos.ContainsKey (item.ToStringCache ())) {
			m_dictionaryInfos [item.ToStringCache ()].count += count;
		} else {
			FlowerDictionaryModel.Info info = new FlowerDictionaryModel.Info ();
			info.count = count;
			m_dictionaryInfos.Add (item.ToStringCache (), info);
			if (null != FlowerDictionary.sInstance) {
				FlowerDictionary.sInstance.Check ();
			}
		}
	}

	/// <summary>
	/// True when no record exists or its count is 0 or less, since CheckAchievement can create
	/// records without adding to the count.
	/// </summary>
	public bool IsFirstGet(ItemList item)
	{
		if (m_dictionaryInfos.ContainsKey (item.ToStringCache ()) && 0 < m_dictionaryInfos [item.ToStringCache ()].count) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Stores the caller's list itself, not a copy, and only when it holds the two states
	/// CheckAchievement indexes and a record already exists.
	/// </summary>
	public void SetAchievementState(ItemList item, List<int> stateList)
	{
		if (stateList.Count >= 2 && m_dictionaryInfos.ContainsKey (item.ToString ())) {
			m_dictionaryInfos [item.ToString ()].IsAchieveClearedList = stateList;
		}
	}

	public void CheckAchievement(ItemList item)
	{
		FlowerParam.Param param = GameController.sInstance.m_FlowerParam.GetParamByName(item);
		if (param == null) {
			return;
		}

		// A missing record is created empty, so the list a new Info carries must already hold at
		// least two states.
		FlowerDictionaryModel.Info info;
		if (m_dictionaryInfos.ContainsKey (item.ToString ())) {
			info = m_dictionaryInfos [item.ToString ()];
		} else {
			m_dictionaryInfos.Add (item.ToString (), new FlowerDictionaryModel.Info ());
			info = m_dictionaryInfos [item.ToString ()];
		}
			
		// 達成条件1
		if (info.IsAchieveClearedList [0] == Const.FLOWER_ACHIEVE_NONE) {
			// Evaluated only while still NONE, so a state once raised is never recomputed or
			// lowered here.
			info.IsAchieveClearedList [0] = _CheckAchievement (info, param.AchieveType1, param.AchieveValue1);
			if (info.isAchieveClearedList [0] > Const.FLOWER_ACHIEVE_NONE && null != FlowerDictionary.sInstance) {
				FlowerDictionary.sInstance.Check ();
			}
		}

		// 達成条件2
		if (info.IsAchieveClearedList [1] == Const.FLOWER_ACHIEVE_NONE) {
			info.IsAchieveClearedList [1] = _CheckAchievement (info, param.AchieveType2, param.AchieveValue2);
			if (info.isAchieveClearedList [1] > Const.FLOWER_ACHIEVE_NONE && null != FlowerDictionary.sInstance) {
				FlowerDictionary.sInstance.Check ();
			}
		}

		m_dictionaryInfos [item.ToString ()] = info;
	}

	/// <summary>
	/// Only COUNT conditions are handled; any other type leaves NONE. Example: a target of "10"
	/// with count 12 gives GOT, and with count 9 gives NONE; int.Parse throws on a non-numeric
	/// target.
	/// </summary>
	public int _CheckAchievement(FlowerDictionaryModel.Info flowerInfo, FlowerParam.FlowerAchivementType type, string targetValue)
	{
		int result = Const.FLOWER_ACHIEVE_NONE;
		switch (type) {
		case FlowerParam.FlowerAchivementType.COUNT:
			if (int.Parse (targetValue) <= flowerInfo.count) {
				result = Const.FLOWER_ACHIEVE_GOT;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Marks an existing record opened without creating one, then passes conditions 1 and 2 as
	/// parallel type and value lists; an item missing from FLOWER_MATERIAL shows
	/// FLORISTSEEDSPRINGNORMAL as its seed.
	/// </summary>
	public void OpenDictionaryDetail(ItemList item, FlowerParam.Param param)
	{
		if (m_dictionaryInfos.ContainsKey (item.ToString ())) {
			m_dictionaryInfos [item.ToString ()].opened = true;
		}
		List<FlowerParam.FlowerAchivementType> achieveTypes = new List<FlowerParam.FlowerAchivementType> ();
		achieveTypes.Add (param.AchieveType1);
		achieveTypes.Add (param.AchieveType2);

		List<string> achieveValues = new List<string> ();
		achieveValues.Add (param.AchieveValue1);
		achieveValues.Add (param.AchieveValue2);


		ItemList seed = FlowerBedSettings.FLOWER_MATERIAL.ContainsKey (item) ? FlowerBedSettings.FLOWER_MATERIAL [item].Seed : ItemList.FLORISTSEEDSPRINGNORMAL;

		FlowerDictionaryDetailDialog.Data data = new FlowerDictionaryDetailDialog.Data ( 
			param.Number, item, seed, param.Season, GetFlowerCountOnDictionary (item), achieveTypes, achieveValues, GetFlowerAchieveStateList (item));

		UIController.OpenDialogFlowerDictionaryDetail (data);
	}

	private int GetFlowerCountOnDictionary(ItemList item)
	{
		if (m_dictionaryInfos.ContainsKey (item.ToString ())) {
			return m_dictionaryInfos [item.ToString ()].count;
		}
		return 0;
	}

	/// <summary>
	/// Returns the stored list itself, so changing it changes the record; unknown items get a fresh
	/// default list that is not stored.
	/// </summary>
	public List<int> GetFlowerAchieveStateList(ItemList item)
	{
		if (m_dictionaryInfos.ContainsKey (item.ToString ())) {
			return m_dictionaryInfos [item.ToString ()].IsAchieveClearedList;
		}
		FlowerDictionaryModel.Info flowerInfo = new FlowerDictionaryModel.Info ();
		return flowerInfo.IsAchieveClearedList;
	}

	public bool HasGettedFlowerOnDictionary(ItemList item)
	{
		if (m_dictionaryInfos.ContainsKey (item.ToString ())) {
			if (0 < m_dictionaryInfos [item.ToString ()].count) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True only for an obtained flower that either has a new achievement or has not been opened
	/// yet.
	/// </summary>
	public bool IsNewFlowerOnDictionary(ItemList item)
	{
		string itemName = item.ToString ();
		if(false == HasGettedFlowerOnDictionary(item)) {
			return false;
		}
		if (m_dictionaryInfos.ContainsKey (itemName)) {
			if(false == HasNewAchieve(item))
			{
				if(m_dictionaryInfos [itemName].opened)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A new achievement is any state strictly between NONE and COMPLETED.
	/// </summary>
	public bool HasNewAchieve(ItemList item)
	{
		string itemName = item.ToString ();
		if (m_dictionaryInfos.ContainsKey (itemName)) {
			foreach (int i in m_dictionaryInfos[itemName].IsAchieveClearedList) {
				if(i < Const.FLOWER_ACHIEVE_COMPLETED && i > Const.FLOWER_ACHIEVE_NONE)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike HasNewAchieve, this matches only states equal to GOT.
	/// </summary>
	public bool HasNewAchieveAllFlower()
	{
		foreach (var dic in m_dictionaryInfos) {
			foreach (var state in dic.Value.IsAchieveClearedList) {
				if(state == Const.FLOWER_ACHIEVE_GOT)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Also true for any record not yet opened; count is not checked here, unlike in
	/// IsNewFlowerOnDictionary.
	/// </summary>
	public bool HasNewFlowerAllFlower()
	{
		if (HasNewAchieveAllFlower()) {
			return true;
		}
		foreach (var dic in m_dictionaryInfos) {
			if (false == dic.Value.opened) {
				return true;
			}
		}
		return false;
	}
}
