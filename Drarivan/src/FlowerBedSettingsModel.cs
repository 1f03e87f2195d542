/*
 * Holds the flower-bed tuning values as static fields that start from FlowerBedSettingsBase or
 * literal defaults and can be overwritten with server parameters. SetServerFlowerParameters copies
 * scalars directly and converts the server's list models through _SetDropPerItemList and
 * _SetFlowerPopRate, which map item ids to ItemList values with ItemUtility. IsEnable reports
 * whether a complete server set was applied. FlowerBedSettingsUtil's cache is cleared after every
 * call, so values derived from these fields are rebuilt from the new ones.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class FlowerBedSettingsModel
{
    //EnterGameで取得するサーバーパラメーター用データクラス
    private static bool m_IsEnable = false;

    /// <summary>
    /// これを変更したら、FlowerBedSettingsUtil.I.ClearCache()を忘れずに（Baseクラス上に記載あり）
    /// </summary>

    /// <summary>
    /// 種受け取り確率
    /// </summary>
    public static float ORDER_SEED_RATE = 0.05f;
    /// <summary>
    /// Until server values arrive, list and dictionary fields reference the same instances as
    /// FlowerBedSettingsBase, so changing their contents here also changes the base collections.
    /// </summary>
    public static List<DropPerItem> ORDER_SEED_TYPE_RATE = FlowerBedSettingsBase.ORDER_SEED_TYPE_RATE;

    /// <summary>
    /// 普通のモグラ出現率
    /// </summary>
    public static float NORMAL_MOLE_SEED_RATE = FlowerBedSettingsBase.NORMAL_MOLE_SEED_RATE;
    /// <summary>
    /// 普通のモグラがもらえる種内訳
    /// </summary>
    public static List<DropPerItem> NORMAL_MOLE_PARAM = FlowerBedSettingsBase.NORMAL_MOLE_PARAM;

    /// <summary>
    /// 大きいモグラは何匹につき、1回挑戦できるか。5000なら5000匹に１回挑戦できる、という意味
    /// </summary>
    public static int BIG_MOLE_SEED_RATIO = 10;
    /// <summary>
    /// 大きいモグラ最大表示個数
    /// </summary>
    public static int BIG_MOLE_MAX_COUNT = 1;
    /// <summary>
    /// 大きいモグラがもらえる種内訳
    /// </summary>
    public static List<DropPerItem> BIG_MOLE_PARAM = FlowerBedSettingsBase.BIG_MOLE_PARAM;

    /// <summary>
    /// 普通のガニ出現率
    /// </summary>
    public static float NORMAL_CRAB_SEED_RATE = FlowerBedSettingsBase.NORMAL_CRAB_SEED_RATE;
    /// <summary>
    /// 普通のガニがもらえる種内訳
    /// </summary>
    public static List<DropPerItem> NORMAL_CRAB_PARAM = FlowerBedSettingsBase.NORMAL_CRAB_PARAM;

    /// <summary>
    /// 大きいガニは何匹につき、1回挑戦できるか。5000なら5000匹に１回挑戦できる、という意味
    /// </summary>
    public static int BIG_CRAB_SEED_RATIO = 10;
    /// <summary>
    /// 大きいガニ最大表示個数
    /// </summary>
    public static int BIG_CRAB_MAX_COUNT = 1;
    /// <summary>
    /// 大きいガニがもらえる種内訳
    /// </summary>
    public static List<DropPerItem> BIG_CRAB_PARAM = FlowerBedSettingsBase.BIG_CRAB_PARAM;

    /// <summary>
    /// チョウチョ出現条件
    /// </summary>
    public static float BUTTERFLY_APPER_RATE = FlowerBedSettingsBase.BUTTERFLY_APPER_RATE;
    /// <summary>
    /// 普通のチョウチョがもらえる種内訳
    /// </summary>
    public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM = FlowerBedSettingsBase.NORMAL_BUTTERFLY_PARAM;
    /// <summary>
    /// チョウチョが出現する要求種数
    /// </summary>
    public static int BUTTERFLY_APPER_SEED_COUNT = FlowerBedSettingsBase.BUTTERFLY_APPER_SEED_COUNT;
    /// <summary>
    /// チョウチョMAX表示数
    /// </summary>
    public static int MAX_BUTTERFLY_COUNT = FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT;
    /// <summary>
    /// チョウチョMAX滞在数
    /// </summary>
    public static int MAX_BUTTERFLY_COUNT_IN_TERM = FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT_IN_TERM;

    /// <summary>
    /// チョウチョが再出現するまでのタイマー(秒)
    /// </summary>
    public static int BUTTERFLY_REAPPER_TIME = FlowerBedSettingsBase.BUTTERFLY_REAPPER_TIME;

    /// <summary>
    /// 花神が発現可能な割合
    /// </summary>
    public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE = FlowerBedSettingsBase.FLOWER_POP_RATE;

    /// <summary>
    /// Passing null (the default) keeps whatever values the fields already hold and only disables
    /// the flag.
    /// </summary>
    public static void SetServerFlowerParameters(ServerParameterModel param = null)
    {
        if (param == null)
        {
            m_IsEnable = false;
        }
        else
        {
            // Set before the conversions so that a converter finding a missing list can still turn
            // it back to false.
            m_IsEnable = true;

            ORDER_SEED_RATE = param.ORDER_SEED_RATE;
            // Each converter builds a new collection, so server values no longer share instances
            // with FlowerBedSettingsBase.
            ORDER_SEED_TYPE_RATE = _SetDropPerItemList(param.ORDER_SEED_TYPE_RATE);
            NORMAL_MOLE_SEED_RATE = param.NORMAL_MOLE_SEED_RATE;
            NORMAL_MOLE_PARAM = _SetDropPerItemList(param.NORMAL_MOLE_PARAM);
            BIG_MOLE_SEED_RATIO = param.BIG_MOLE_SEED_RATIO;
            BIG_MOLE_MAX_COUNT = param.BIG_MOLE_MAX_COUNT;
            BIG_MOLE_PARAM = _SetDropPerItemList(param.BIG_MOLE_PARAM);

            NORMAL_CRAB_SEED_RATE = param.NORMAL_CRAB_SEED_RATE;
            NORMAL_CRAB_PARAM = _SetDropPerItemList(param.NORMAL_CRAB_PARAM);
            BIG_CRAB_SEED_RATIO = param.BIG_CRAB_SEED_RATIO;
            BIG_CRAB_MAX_COUNT = param.BIG_CRAB_MAX_COUNT;
            BIG_CRAB_PARAM = _SetDropPerItemList(param.BIG_CRAB_PARAM);

            BUTTERFLY_APPER_RATE = param.BUTTERFLY_APPER_RATE;
            NORMAL_BUTTERFLY_PARAM = _SetDropPerItemList(param.NORMAL_BUTTERFLY_PARAM);
            BUTTERFLY_APPER_SEED_COUNT = param.BUTTERFLY_APPER_SEED_COUNT;
            MAX_BUTTERFLY_COUNT = param.MAX_BUTTERFLY_COUNT;
            MAX_BUTTERFLY_COUNT_IN_TERM = param.MAX_BUTTERFLY_COUNT_IN_TERM;

            FLOWER_POP_RATE = _SetFlowerPopRate(param.FLOWER_POP_RATE);
        }
        // Runs on both branches, after every assignment, so cached results are rebuilt from the
        // final field values.
        FlowerBedSettingsUtil.I.ClearCache();
    }

    /// <summary>
    /// Maps each model's per, item id and quantity into a new DropPerItem, keeping input order; an
    /// empty input gives an empty list rather than null.
    /// </summary>
    public static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
    {
        List<DropPerItem> list = new List<DropPerItem>();

        if (param != null)
        {
            foreach (var participant in param)
            {
                DropPerItem dropItem = new DropPerItem();
                dropItem.Per = participant.per;
                dropItem.Item = ItemUtility.GetItemListById(participant.item);
                dropItem.Qua = participant.quantity;
                list.Add(dropItem);
            }

            return list;
        }

        // A null input yields null, which the caller stores in the field while the other fields
        // keep the values already assigned.
        m_IsEnable = false;
        Debug.LogError("Flower Parameter Not Found");
        return null;
    }


    /// <summary>
    /// Builds seed to (flower to weight) lookups from the server models, for example a seed with
    /// flowers A:3 and B:1 becomes {seed: {A: 3, B: 1}}.
    /// </summary>
    public static Dictionary<ItemList, Dictionary<ItemList, int>> _SetFlowerPopRate(List<FlowerPopRateModel> param)
    {
        var dict = new Dictionary<ItemList, Dictionary<ItemList, int>>();
        if (param != null)
        {
            foreach (var popRate in param)
            {
                var seed = ItemUtility.GetItemListById(popRate.seedId);
                var weights = new Dictionary<ItemList, int>();
                foreach(var flowerWeight in popRate.flowerWeight)
                {
                    // Dictionary.Add throws ArgumentException if two entries for one seed map to
                    // the same ItemList.
                    weights.Add(ItemUtility.GetItemListById(flowerWeight.flowerId), flowerWeight.weight);
                }
                // Likewise throws if two models resolve to the same seed ItemList, ending the
                // conversion.
                dict.Add(seed, weights);
            }
            return dict;
        }
        m_IsEnable = false;
        Debug.LogError("Flower Parameter Not Found");
        return null;
    }

    /// <summary>
    /// Publicly settable, so callers can override the result that SetServerFlowerParameters
    /// recorded.
    /// </summary>
    public static bool IsEnable
    {
        get
        {
            return m_IsEnable;
        }
        set
        {
            m_IsEnable = value;
        }
    }

}
