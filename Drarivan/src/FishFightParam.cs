/*
 * Holds named fish-fight parameter sets and finds them by name. OnEnable rebuilds the name-keyed
 * table from the Params array, and GetParamByName reads that table directly, so lookups need
 * OnEnable to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 釣りの戦闘パラメータ
/// </summary>
public class FishFightParam : DataClassBase
{
    #region field

    public Param[] Params;

    /// <summary>
    /// Built only in OnEnable, so before that it is null and GetParamByName throws
    /// NullReferenceException.
    /// </summary>
    Dictionary<string, Param> paramTable;

    #endregion field


    #region sub_class

    [Serializable]
    public class Param : ICloneable
    {
        /// <summary>
        /// 生成するデータの識別名
        /// </summary>
        public string Name;

        /// <summary>
        /// 移動タイプの排他制御用のレア度による重み比率
        /// </summary>
        public int[] Ratio;

        /// <summary>
        /// 重み比率の合計
        /// </summary>
        public int SumRatio;

        /// <summary>
        /// 退避行動中の向き変更の頻度
        /// </summary>
        public float QuickTurnFreq;

        /// <summary>
        /// 集中タイプの移動速度の設定オフセット
        /// </summary>
        public float MinSpeedOffset;

        /// <summary>
        /// 持久タイプの移動距離のスケール値
        /// </summary>
        public float MoveRadiusScale;

        /// <summary>
        /// 退避タイプの退避運動の回転中心値
        /// </summary>
        public float DodgeCenter;

        #region ICloneable メンバ

        /// <summary>
        /// MemberwiseClone shares reference fields, so Ratio is cloned separately to give the copy
        /// its own array. The other fields are values or an immutable string. A null Ratio throws
        /// here.
        /// </summary>
        public object Clone()
        {
            Param p = (Param)this.MemberwiseClone();
            p.Ratio = (int[])p.Ratio.Clone();
            return p;
        }

        #endregion
    }
    #endregion sub_class


    #region public_method

    /// <summary>
    /// Creates a fresh table each time it runs. Two entries with the same Name make Add throw,
    /// which leaves the table partly filled.
    /// </summary>
    void OnEnable()
    {
        paramTable = new Dictionary<string, Param>();
        if (Params != null)
        {
            foreach (var p in Params)
            {
                paramTable.Add(p.Name, p);
            }
        }
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException instead of returning null.
    /// </summary>
    public Param GetParamByName(string name)
    {
        return paramTable[name];
    }
    #endregion public_method
}
