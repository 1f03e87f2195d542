/*
 * Holds bait rows with unlock level, sort order, summon value, target-fish string, gold-fish limit
 * flag and a weight array with its stored sum. Nothing here computes SumRatio from Ratio or checks
 * it.
 */
using System;
using UnityEngine;


/// <summary>
/// 釣りのえさのパラメータ
/// </summary>
public class FishingBaitParam : DataClassBase
{
    #region field

    public Param[] Params;

    #endregion field


    #region sub_class

    [Serializable]
    public class Param
    {
        public ItemList ObjectName;
        public int UnlockLevel;
        public int SortId;
        public int Summon;
        public string targetFishOnly;
        public bool isGoldFishLimitEnable;
        public int[] Ratio;
        public int SumRatio;
    }

    #endregion sub_class
}
