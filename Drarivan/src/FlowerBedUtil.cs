/*
 * Provides flower-shop helpers through one lazily created instance reached via I.
 * GetDecreasingOrder pairs each configured flower with the player's held count and returns the
 * pairs largest first. The two GetFacilitySprite overloads turn a flower item or a variety into a
 * sprite name; the item overload resolves the variety and then reuses the variety overload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 花屋さんがらみの便利処理
/// </summary>
public class FlowerBedUtil
{
    private static FlowerBedUtil m_Instance = null;

    /// <summary>
    /// プライベートコンストラクタ
    /// </summary>
    private FlowerBedUtil() { }

    /// <summary>
    /// シングルトン生成用
    /// </summary>
    public static FlowerBedUtil I
    {
        get
        {
            return GetInstance();
        }
    }

    /// <summary>
    /// 花屋さんの素材の数を多い順に返す
    /// </summary>
    /// <returns>花屋さんの素材の数.多い順.</returns>
    public Dictionary<ItemList, int> GetDecreasingOrder()
    {
        Dictionary<ItemList, int> ret = new Dictionary<ItemList, int>();
        // Pairs go into a list first because a list can be sorted by value; the dictionary is only
        // filled after sorting.
        List<KeyValuePair<ItemList, int>> temp = new List<KeyValuePair<ItemList,int>>();
        // There is one pair per FlowerList entry, so if the same item appears twice the later Add
        // into ret throws ArgumentException, because dictionary keys must be unique.
        foreach (ItemList item in FlowerBedSettingsUtil.I.FlowerList)
        {
            var kv = new KeyValuePair<ItemList, int>(item, PlayerController.GetItemCount(item));
            temp.Add(kv);
        }
        // Descending comparator: b.Value - a.Value is positive when b holds more, so b sorts
        // first. Example: rose 3, tulip 7, pansy 3 gives tulip 7 and then the two 3s. List.Sort is
        // not stable, so equal counts may come in either order.
        temp.Sort((a, b) => {return b.Value - a.Value;});
        foreach(var kv in temp)
        {
            ret.Add(kv.Key, kv.Value);
        }
        return ret;
    }

    /// <summary>
    /// インスタンスを生成する
    /// </summary>
    /// <returns>FlowerBedUtilのインスタンス</returns>
    private static FlowerBedUtil GetInstance()
    {
        if (m_Instance == null)
        {
            m_Instance = new FlowerBedUtil();
        }
        return m_Instance;
    }

    /// <summary>
    /// 設定された花バラエティ別の加工素材スプライトを返す
    /// </summary>
    /// <param name="item">花の種類.</param>
    /// <returns>アイテムの設備スプライトパス.</returns>
    public string GetFacilitySprite(ItemList item)
    {
        // Looks up the item's variety in FLOWER_MATERIAL and defers to the variety overload, so
        // items of one variety share one sprite name.
        return GetFacilitySprite(FlowerBedSettings.FLOWER_MATERIAL[item].Variety);
    }

    /// <summary>
    /// 設定された花バラエティ別の加工素材スプライトを返す
    /// </summary>
    /// <param name="variety">花の品種.</param>
    /// <returns>アイテムの設備スプライトパス.</returns>
    public string GetFacilitySprite(FlowerBedSettingsBase.VARIETY variety)
    {
        // Each listed variety maps to exactly one sprite name; a variety without its own case here
        // falls into default.
        switch (variety)
        {
            case FlowerBedSettingsBase.VARIETY.FLORIST_ROSE:
                return "COLORVARI_ROSE";
            case FlowerBedSettingsBase.VARIETY.FLORIST_TULIP:
                return "COLORVARI_TURIP";
            case FlowerBedSettingsBase.VARIETY.FLORIST_PANSY:
                return "COLORVARI_PANSY";
            case FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET:
                return "COLORVARI_VIOLET";
            case FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA:
                return "COLORVARI_SWEETPEA";
            case FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS:
                return "COLORVARI_NARCISSUS";
            case FlowerBedSettingsBase.VARIETY.FLORIST_CARNATION:
                return "COLORVARI_CARNATION";
            case FlowerBedSettingsBase.VARIETY.FLORIST_HIBISCUS:
                return "COLORVARI_HIBISCUS";
            case FlowerBedSettingsBase.VARIETY.FLORIST_LILY:
                return "COLORVARI_LILY";
            case FlowerBedSettingsBase.VARIETY.FLORIST_HYDRANGEA:
                return "COLORVARI_HYDRANGEA";
            case FlowerBedSettingsBase.VARIETY.FLORIST_MARUGOLD:
                return "COLORVARI_MARUGOLD";
            case FlowerBedSettingsBase.VARIETY.FLORIST_MORNINGGLORY:
                return "COLORVARI_MORNINGGLORY";
            case FlowerBedSettingsBase.VARIETY.FLORIST_SUNFLOWER:
                return "COLORVARI_SUNFLOWER";
            case FlowerBedSettingsBase.VARIETY.FLORIST_POINSETTIA:
                return "COLORVARI_POINSETTIA";
            case FlowerBedSettingsBase.VARIETY.FLORIST_CATTLEYA:
                return "COLORVARI_CATTLEYA";
            case FlowerBedSettingsBase.VARIETY.FLORIST_COSMOS:
                return "COLORVARI_COSMOS";
            case FlowerBedSettingsBase.VARIETY.FLORIST_CHRISTMASROSE:
                return "COLORVARI_CHRISTMASROSE";
            case FlowerBedSettingsBase.VARIETY.FLORIST_CAMELLIA:
                return "COLORVARI_CAMELLIA";
            case FlowerBedSettingsBase.VARIETY.FLORIST_DAISY:
                return "COLORVARI_DAISY";
            case FlowerBedSettingsBase.VARIETY.FLORIST_THISTLE:
                return "COLORVARI_THISTLE";
            case FlowerBedSettingsBase.VARIETY.FLORIST_CYCLAMEN:
                return "COLORVARI_CYCLAMEN";
            case FlowerBedSettingsBase.VARIETY.FLORIST_MUM:
                return "COLORVARI_MUM";
            default:
                // Unlisted varieties are logged as errors instead of throwing, so the caller still
                // receives a sprite name.
                Debug.LogError(variety + " is not registered.");
                return "item1733"; //エラーになる場合はダミーが表示される
        }
    }
}
