using System.Collections.Generic;

/// <summary>
/// Enhancement of one processing facility as the upgrade dialogs show it. The facility setting's
/// lists are parallel: Abilities[i] costs UpgradeCoins[i], UpgradeCatCoins[i] and UpgradeItems[i].
/// Levels are those of the placed facility, else of the save data.
/// </summary>
public class FacilityEnhanceDataModel
{
	public FACILITY_ID m_FacilityId;
	public ItemList m_FacilityItemList;

	public FacilityEnhanceDataModel(FACILITY_ID facilityId)
	{
		m_FacilityId = facilityId;
		m_FacilityItemList = FacilityUtil.FacilityId2ItemList(facilityId);
	}

	public bool HasAbility(FacilityEnhanceUtil.ABILITY ability)
	{
		return GetAbilityIndex(ability) >= 0;
	}

	public int GetAbilityLevel(FacilityEnhanceUtil.ABILITY ability)
	{
		var model = FacilityEnhanceUtil.GetCurrentModel(m_FacilityId);
		int level;
		if (model == null || model.lv == null || !model.lv.TryGetValue(((int)ability).ToString(), out level))
		{
			return 0;
		}
		return level;
	}

	public int GetUpgradeCoin(FacilityEnhanceUtil.ABILITY ability)
	{
		return GetCost(FacilityEnhanceUtil.GetFacilitySetting(m_FacilityItemList).UpgradeCoins, ability);
	}

	public int GetUpgradeCatCoin(FacilityEnhanceUtil.ABILITY ability)
	{
		return GetCost(FacilityEnhanceUtil.GetFacilitySetting(m_FacilityItemList).UpgradeCatCoins, ability);
	}

	/// <summary>
	/// Items and counts the ability needs; empty when it needs none.
	/// </summary>
	public Dictionary<ItemList, int> GetUpgradeItems(FacilityEnhanceUtil.ABILITY ability)
	{
		var result = new Dictionary<ItemList, int>();
		var upgradeItems = FacilityEnhanceUtil.GetFacilitySetting(m_FacilityItemList).UpgradeItems;
		int index = GetAbilityIndex(ability);
		if (index < 0 || index >= upgradeItems.Count || upgradeItems[index].target == null)
		{
			return result;
		}
		for (int i = 0; i < upgradeItems[index].target.Count; i++)
		{
			ItemList item = upgradeItems[index].target[i];
			if (item != ItemList.NONE)
			{
				result[item] = upgradeItems[index].count[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Raises the ability one level in the facility's enhancement data, which is made when the
	/// facility has none yet.
	/// </summary>
	public void LevelUpAbility(FacilityEnhanceUtil.ABILITY ability)
	{
		var model = FacilityEnhanceUtil.GetCurrentModel(m_FacilityId);
		if (model == null)
		{
			model = new FacilityCommonModel.FacilityEnhanceSaveDataModel();
			SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance[((int)m_FacilityId).ToString()] = model;
		}
		string key = ((int)ability).ToString();
		int level;
		model.lv.TryGetValue(key, out level);
		model.lv[key] = level + 1;
	}

	/// <summary>
	/// Plays the level-up effect on the placed facility; nothing when it is not placed.
	/// </summary>
	public void StartEnhanceLevelUpEffect()
	{
		ProcessingFacilityManager manager = FacilityEnhanceUtil.GetProcessingFacilityManager(m_FacilityId);
		if (manager != null)
		{
			manager.StartEnhanceLevelUpEffect();
		}
	}

	private int GetAbilityIndex(FacilityEnhanceUtil.ABILITY ability)
	{
		if (ability == FacilityEnhanceUtil.ABILITY.NONE || !FacilityEnhanceUtil.GetFacilitySettings().ContainsKey(m_FacilityItemList))
		{
			return -1;
		}
		return FacilityEnhanceUtil.GetFacilitySetting(m_FacilityItemList).Abilities.IndexOf(ability);
	}

	private int GetCost(List<int> costs, FacilityEnhanceUtil.ABILITY ability)
	{
		int index = GetAbilityIndex(ability);
		return index >= 0 && index < costs.Count ? costs[index] : 0;
	}
}
