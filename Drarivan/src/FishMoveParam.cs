/*
 * Holds named fish movement parameter sets and finds them by name. OnEnable rebuilds the
 * name-keyed table from Params, and GetParamByName reads it with no missing-key check. Values come
 * in min/max pairs for speed, move interval and move length, plus rotation limits and vision.
 * Nothing in this class checks that each min is not greater than its max.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 釣りの魚の移動パラメータ
/// </summary>
public class FishMoveParam : DataClassBase
{
    #region field

    public Param[] Params;

    /// <summary>
    /// Null until OnEnable runs, so an earlier lookup throws NullReferenceException.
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
        /// 最低行動スピード
        /// </summary>
        public float MinSpeed;

        /// <summary>
        /// 最大行動スピード
        /// </summary>
        public float MaxSpeed;

        /// <summary>
        /// 最小移動間隔
        /// </summary>
        public float MinMoveInterval;

        /// <summary>
        /// 最大移動間隔
        /// </summary>
        public float MaxMoveInterval;

        /// <summary>
        /// 最小移動距離
        /// </summary>
        public float MinMoveLength;

        /// <summary>
        /// 最大移動距離
        /// </summary>
        public float MaxMoveLength;

        /// <summary>
        /// 回転制限
        /// </summary>
        public float RotateLimit;

        /// <summary>
        /// 回転制限割合（回遊型）
        /// </summary>
        public float RotateLimitTimeParam;

        /// <summary>
        /// 視野の大きさ
        /// </summary>
        public float Vision;

        #region ICloneable メンバ

        /// <summary>
        /// A shallow copy is enough here, because every field is a float or a string, so the clone
        /// shares no mutable state with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #endregion sub_class
    }

    #region public_method

    /// <summary>
    /// Rebuilds the table each time it runs. A duplicate Name throws from Add, and a null Params
    /// leaves the table empty.
    /// </summary>
    void OnEnable()
    {
        paramTable = new Dictionary<string, Param>();
        if (Params != null)
        {
            foreach (var p in Params)
            {
                paramTable.Add(p.Name,p);
            }
        }
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException, and a null name throws ArgumentNullException.
    /// </summary>
    public Param GetParamByName(string name)
    {
        return paramTable[name];
    }
    #endregion public_method
}
