/*
 * Holds fishing rod rows with unlock level, use count, repair time, weights, tap and gauge tuning,
 * display stats and image keys. OnEnable builds an ItemList-keyed table, and GetParamByName
 * returns null for rods that are not in it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 釣りの竿のパラメータ
/// </summary>
public class FishingRodParam : DataClassBase
{
    #region field

    public Param[] Params;

    Dictionary<ItemList, Param> paramTable;

    #endregion field


    #region sub_class

    [Serializable]
    public class Param : ICloneable
    {
        public ItemList Name;
        public int UnlockFishingLevel;
        public int MaxCount;
        public int RepairTime;
        public int[] Ratio;
        public float MinSpeedOffset;
        public float MoveRadiusScale;
        public float DodgeCenter;
        public float GaugeDec;
        public float TapA;
        public float TapB;
        public float TapC;
        public float TapBad;
        public int TextAttack;
        public int TextDeffence;
        public int TextSpeed;

        // 余りテーブルパラメータ
        public float MinSpeed;
        public float MaxSpeed;
        public string FloatImageKey;
        public string WaterImageKey;
        public string BreakImageKey;

        #region ICloneable メンバ

        /// <summary>
        /// Shallow copy: the Ratio array is shared, so writing into a clone's Ratio also changes
        /// the stored row. FishFightParam.Param.Clone copies its Ratio instead.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
    #endregion sub_class


    #region public_method

    /// <summary>
    /// Replaces any earlier table. A repeated Name throws from Add, and a null Params leaves the
    /// table empty.
    /// </summary>
    void _CreateTable()
    {
        paramTable = new Dictionary<ItemList, Param>();
        if (Params != null)
        {
            foreach (var p in Params)
            {
                paramTable.Add(p.Name, p);
            }
        }
    }
    void OnEnable()
    {
        _CreateTable();
    }

    /// <summary>
    /// Returns null for a rod that is not in the table. If OnEnable has not run yet, paramTable is
    /// null and this throws NullReferenceException.
    /// </summary>
    public Param GetParamByName(ItemList name)
    {
        if (!paramTable.ContainsKey(name))
        {
            return null;
        }
        return paramTable[name];
    }
    #endregion public_method
}
