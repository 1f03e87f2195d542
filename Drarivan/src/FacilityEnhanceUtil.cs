/*
 * Reads facility enhancement levels and turns them into bonuses: coin multipliers, rare-drop rolls
 * and production-time cuts. The item table maps an item to up to two facility IDs. Each facility's
 * save model keeps one level per ability, keyed by the ability number as a string. Level n picks
 * entry n - 1 of that ability's LevelValues or OptionValues, which are percentages. The save model
 * comes from the placed facility manager when one exists, otherwise from common save data. Ability
 * and facility settings are loaded from Resources on first use and cached for the run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FacilityEnhanceUtil
{
    /// <summary>
    /// Null until GetAbilitySettings or GetFacilitySettings first fills them.
    /// </summary>
    private static Dictionary<ABILITY, FacilityEnhanceAbilitySetting.InnerClass> m_CachedAbilitySettings;
    private static Dictionary<ItemList, FacilityEnhanceFacilitySetting.InnerClass> m_CachedFacilitySettings;

    public enum ABILITY
    {
        NONE = 0,
        COINUP = 1,
        NYANCOINUP = 2,
        SHORTENTIME = 3,
        DROPRAREITEM = 4,
    }

    static FacilityEnhanceUtil()
    {
    }

    public static float GetCoinBonusMagnification(ItemList item)
    {
        // Save data keys abilities by their number as text, so COINUP is looked up as "1".
        string key = ((int)ABILITY.COINUP).ToString();

        FACILITY_ID firstFacilityId = GetFirstFacilityId(item);
        FACILITY_ID secondFacilityId = GetSecondFacilityId(item);

        float firstMagnification = 0f;
        float secondMagnification = 0f;

        if (firstFacilityId != FACILITY_ID.NONE)
        {
            FacilityCommonModel.FacilityEnhanceSaveDataModel firstModel = GetCurrentModel(firstFacilityId);
            if (firstModel != null && firstModel.lv != null && firstModel.lv.ContainsKey(key) && firstModel.lv[key] > 0)
            {
                // Save data levels start at 1, so a level n reads LevelValues[n - 1]; a stored
                // level of 0 gives no bonus.
                firstMagnification = GetAbilitySettings()[ABILITY.COINUP].LevelValues[firstModel.lv[key] - 1] / 100f;
            }
            else
            {
                firstMagnification = 0f;
            }
        }
        if (secondFacilityId != FACILITY_ID.NONE)
        {
            FacilityCommonModel.FacilityEnhanceSaveDataModel secondModel = GetCurrentModel(secondFacilityId);
            if (secondModel != null && secondModel.lv != null && secondModel.lv.ContainsKey(key) && secondModel.lv[key] > 0)
            {
                secondMagnification = GetAbilitySettings()[ABILITY.COINUP].LevelValues[secondModel.lv[key] - 1] / 100f;
            }
            else
            {
                secondMagnification = 0f;
            }
        }

        // Two facilities for the same item don't add up; the larger bonus wins, so 0.1 and 0.25
        // give 0.25.
        return Mathf.Max(firstMagnification, secondMagnification);
    }

    public static float GetNyanCoinBonusMagnification(ItemList item)
    {
        // Works like GetCoinBonusMagnification but reads the NYANCOINUP level, key "2", and its
        // LevelValues.
        string key = ((int)ABILITY.NYANCOINUP).ToString();

        FACILITY_ID firstFacilityId = GetFirstFacilityId(item);
        FACILITY_ID secondFacilityId = GetSecondFacilityId(item);

        float firstMagnification = 0f;
        float secondMagnification = 0f;

        if (firstFacilityId != FACILITY_ID.NONE)
        {
            FacilityCommonModel.FacilityEnhanceSaveDataModel firstModel = GetCurrentModel(firstFacilityId);
            if (firstModel != null && firstModel.lv != null && firstModel.lv.ContainsKey(key) && firstModel.lv[key] > 0)
            {
                firstMagnification = GetAbilitySettings()[ABILITY.NYANCOINUP].LevelValues[firstModel.lv[key] - 1] / 100f;
            }
            else
            {
                firstMagnification = 0f;
            }
        }
        if (secondFacilityId != FACILITY_ID.NONE)
        {
            FacilityCommonModel.FacilityEnhanceSaveDataModel secondModel = GetCurrentModel(secondFacilityId);
            if (secondModel != null && secondModel.lv != null && secondModel.lv.ContainsKey(key) && secondModel.lv[key] > 0)
            {
                secondMagnification = GetAbilitySettings()[ABILITY.NYANCOINUP].LevelValues[secondModel.lv[key] - 1] / 100f;
            }
            else
            {
                secondMagnification = 0f;
            }
        }

        return Mathf.Max(firstMagnification, secondMagnification);
    }

    public static bool HasRareItemDropped(FacilityCommonModel.FacilityEnhanceSaveDataModel model)
    {
        string key = ((int)ABILITY.DROPRAREITEM).ToString();

        // Unlike the bonus lookups, this does not check model or its level table for null; a
        // missing or zero level never drops.
        if (!model.lv.ContainsKey(key) || model.lv[key] == 0)
        {
            return false;
        }

        // 初回呼び出し時は必ず加算する
        if (SaveDataManager.GetSaveData().m_commonData.facilityCommonData.ri == false)
        {
            // Once this flag is set, every later call goes on to the random roll.
            SaveDataManager.GetSaveData().m_commonData.facilityCommonData.ri = true;
            return true;
        }

        // LevelValues holds a percent chance: a value of 30 succeeds when Range(0, 100) returns
        // 0–29.
        return UnityEngine.Random.Range(0, 100) < GetAbilitySettings()[ABILITY.DROPRAREITEM].LevelValues[model.lv[key] - 1];
    }

    public static KeyValuePair<ItemList, int> GetRareItem()
    {
        string key = ((int)ABILITY.DROPRAREITEM).ToString();

        // OptionValues[0] is an object ID turned into the item, and OptionValues[1] is the count;
        // neither depends on the facility's level.
        ItemList rareItem = GameController.GetItemParamByObjectId(GetAbilitySettings()[ABILITY.DROPRAREITEM].OptionValues[0]).ObjectName;
        int rareCount = GetAbilitySettings()[ABILITY.DROPRAREITEM].OptionValues[1];

        return new KeyValuePair<ItemList, int>(rareItem, rareCount);
    }

    public static float GetTimeCoefficient(FacilityCommonModel.FacilityEnhanceSaveDataModel model)
    {
        string key = ((int)ABILITY.SHORTENTIME).ToString();

        // Returns 1, meaning no change, when the ability is missing, at level 0, or the roll
        // fails; short-circuiting means the roll and the level - 1 index run only for a level of
        // at least 1.
        if (!model.lv.ContainsKey(key) || model.lv[key] == 0 || UnityEngine.Random.Range(0, 100) >= GetAbilitySettings()[ABILITY.SHORTENTIME].LevelValues[model.lv[key] - 1])
        {
            return 1f;
        }

        // A successful roll scales the time by the option percentage for that level, so 60 gives
        // 0.6.
        return GetAbilitySettings()[ABILITY.SHORTENTIME].OptionValues[model.lv[key] - 1] / 100f;
    }

    public static FACILITY_ID GetFirstFacilityId(ItemList item)
    {
        return (FACILITY_ID)GameController.sInstance.m_ItemList.Param[(int)item].FacilityId;
    }

    public static FACILITY_ID GetSecondFacilityId(ItemList item)
    {
        // A NewFacilityId of -1 in the item table means the item has no second facility.
        if (GameController.sInstance.m_ItemList.Param[(int)item].NewFacilityId == -1)
        {
            return FACILITY_ID.NONE;
        }
        return (FACILITY_ID)GameController.sInstance.m_ItemList.Param[(int)item].NewFacilityId;
    }

    public static ProcessingFacilityManager GetProcessingFacilityManager(FACILITY_ID facilityId)
    {
        ProcessingFacilityManager result = null;
        
        // Takes the first placed manager whose ID matches, or null when none is placed.
        foreach (ProcessingFacilityManager manager in GameController.GetAllProcessingFacility())
        {
            if (manager.m_ProcessingFacilityId == (int)facilityId)
            {
                result = manager;
                break;
            }
        }

        return result;
    }

    public static int GetAllAbilitiesCount(ItemList facilityItemList)
    {
        if (!GetFacilitySettings().ContainsKey(facilityItemList))
        {
            Debug.LogWarning("GetAllAbilitiesCount was specified invalid itemlist. " + facilityItemList);
            return 0;
        }

        int count = 0;
        // Counts the configured ability slots and skips NONE placeholders.
        foreach (ABILITY ability in GetFacilitySettings()[facilityItemList].Abilities)
        {
            if (ability == ABILITY.NONE)
            {
                continue;
            }
            count++;
        }

        return count;
    }

    public static int GetUnlockedStarCount(FACILITY_ID facilityId)
    {
        FacilityCommonModel.FacilityEnhanceSaveDataModel model = GetCurrentModel(facilityId);

        int count = 0;
        // Stars are the sum of all ability levels, so levels 2 and 1 give 3; a null model from
        // GetCurrentModel throws here.
        foreach (KeyValuePair<string, int> kv in model.lv)
        {
            ABILITY ability = (ABILITY)int.Parse(kv.Key);
            if (ability == ABILITY.NONE)
            {
                continue;
            }
            count += kv.Value;
        }

        return count;
    }

    public static bool IsUnlockedAbility(FACILITY_ID facilityId, ABILITY targetAbility)
    {
        FacilityCommonModel.FacilityEnhanceSaveDataModel model = GetCurrentModel(facilityId);

        foreach (KeyValuePair<string, int> kv in model.lv)
        {
            // Keys are parsed back into ABILITY, and a key that is not numeric makes int.Parse
            // throw.
            ABILITY ability = (ABILITY)int.Parse(kv.Key);
            if (targetAbility == ability && kv.Value > 0)
            {
                return true;
            }
        }

        return false;
    }

    public static FacilityEnhanceFacilitySetting.InnerClass GetFacilitySetting(ItemList facilityItemList)
    {
        // Throws KeyNotFoundException for an item with no settings row; GetAllAbilitiesCount
        // checks ContainsKey before reading.
        return GetFacilitySettings()[facilityItemList];
    }

    public static FacilityCommonModel.FacilityEnhanceSaveDataModel GetCurrentModel(FACILITY_ID facilityId)
    {
        string key = ((int)facilityId).ToString();

        ProcessingFacilityManager manager = GetProcessingFacilityManager(facilityId);
        // A placed facility gives its own live data; the saved copy is used only when none is
        // placed, and null comes back when neither exists.
        if (manager == null)
        {
            if (SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance.ContainsKey(key))
            {
                return SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance[key];
            }

            return null;
        }

        return manager.GetEnhanceSaveData();
    }

    public static Dictionary<ABILITY, FacilityEnhanceAbilitySetting.InnerClass> GetAbilitySettings()
    {
        if (m_CachedAbilitySettings == null)
        {
            // The cache is assigned before loading, so if the load throws, later calls get this
            // empty dictionary back as it is.
            m_CachedAbilitySettings = new Dictionary<ABILITY, FacilityEnhanceAbilitySetting.InnerClass>();

            FacilityEnhanceAbilitySetting settings = Resources.Load("Parameter/FacilityEnhanceAbilitySetting.param") as FacilityEnhanceAbilitySetting;
            foreach (FacilityEnhanceAbilitySetting.InnerClass setting in settings.Param)
            {
                // Two rows with the same Ability make Add throw.
                m_CachedAbilitySettings.Add(setting.Ability, setting);
            }
        }

        return m_CachedAbilitySettings;
    }

    public static Dictionary<ItemList, FacilityEnhanceFacilitySetting.InnerClass> GetFacilitySettings()
    {
        if (m_CachedFacilitySettings == null)
        {
            m_CachedFacilitySettings = new Dictionary<ItemList, FacilityEnhanceFacilitySetting.InnerClass>();

            FacilityEnhanceFacilitySetting settings = Resources.Load("Parameter/FacilityEnhanceFacilitySetting.param") as FacilityEnhanceFacilitySetting;
            foreach (FacilityEnhanceFacilitySetting.InnerClass setting in settings.Param)
            {
                // Two rows with the same ObjectName make Add throw.
                m_CachedFacilitySettings.Add(setting.ObjectName, setting);
            }
        }

        return m_CachedFacilitySettings;
    }

    public static float GetIsland1OrderMagnification(int orderId)
    {
        float magnification = 0f;

        OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param[orderId];
        // Island 1 adds up the coin bonus of up to three order slots, so 0.1 on two items gives
        // 0.2.
        magnification += order.Order_0 != ItemList.NONE ? GetCoinBonusMagnification(order.Order_0) : 0f;
        magnification += order.Order_1 != ItemList.NONE ? GetCoinBonusMagnification(order.Order_1) : 0f;
        magnification += order.Order_2 != ItemList.NONE ? GetCoinBonusMagnification(order.Order_2) : 0f;

        return magnification;
    }

    public static float GetIsland2OrderMagnification(int orderId)
    {
        float magnification = 0f;

        OrderListIsland2.InnerClass order = GameController.sInstance.OrderListIsland2.Param[orderId];
        for (int i = 0, count = order.GetItemCount(); i < count; i++)
        {
            ItemList item = order.GetOrderItem(i);
            if (item != ItemList.NONE)
            {
                // Island 2 adds up the NYANCOINUP bonus of every non-NONE item in the order.
                magnification += GetNyanCoinBonusMagnification(item);
            }
        }

        return magnification;
    }
}
