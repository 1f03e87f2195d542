/*
 * Holds fishing level rows with experience, a rank string and parallel present and count arrays.
 * OnEnable builds a level-keyed table, and lookups return null for levels that are not in it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 釣りのレベルパラメータ
/// </summary>
public class FishingLevelParam : DataClassBase
{
    #region field

    public Param[] Params;

    Dictionary<int, Param> paramTable;

    #endregion field


    #region sub_class

    [Serializable]
    public class Param
    {
        public int Level;
        public int Exp;
        public string Rank;
        /// <summary> アイテムを配列で.</summary>
        public ItemList[] Present;
        /// <summary>
        /// Read alongside Present, though nothing in this class checks that the two arrays are the
        /// same length.
        /// </summary>
        public int[] PresentCount;
    }

    #endregion sub_class


    #region public_method

    /// <summary>
    /// A repeated Level throws from Add. A null Params leaves the table empty, so every lookup
    /// returns null.
    /// </summary>
    void OnEnable()
    {
        paramTable = new Dictionary<int, Param>();
        if (Params != null)
        {
            foreach (var p in Params)
            {
                paramTable.Add(p.Level, p);
            }
        }
    }

    /// <summary>
    /// Unlike the name lookups in the fish fight and move classes, a missing level returns null
    /// here rather than throwing. Callers must handle that null.
    /// </summary>
    public Param GetParamByLevel(int level)
    {
        if (paramTable.ContainsKey(level))
        {
            return paramTable[level];
        }
        else
        {
            return null;
        }
    }
    #endregion public_method
}
