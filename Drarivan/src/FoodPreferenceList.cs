/*
 * Holds, for each food item, a list of customer IDs with a matching list of preference points.
 * Lookup happens in two cached steps: GetParam finds the item's row through a dictionary built on
 * its first call, and that row's GetPreferencePoint finds the customer's points through its own
 * lazily built dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> お客様ごとの好みの料理ポイントを設定したリスト </summary>
public class FoodPreferenceList : DataClassBase
{
    /// <summary> 好みの料理ポイントリスト </summary>
    [SerializeField]
    InnerClass[] m_Param;

    /// <summary>
    /// Not serialized, so it is null until the first GetParam call fills it.
    /// </summary>
    Dictionary<ItemList, InnerClass> m_CachedParam;
    /// <summary> 好みの料理ポイントリスト </summary>
    /// <value> 好みの料理ポイントリスト </value>
    public InnerClass[] Param{
        get{
            return m_Param;
        }
    }

    /// <summary>
    /// ItemListを代入したらパラメータが取れる関数ですm(__)m
    /// </summary>
    public InnerClass GetParam(ItemList item)
    {
        // Builds the cache once, keyed by each row's ItemList. A duplicate item throws from Add,
        // and an unknown item throws KeyNotFoundException. Rows changed after the first call are
        // not seen here.
        if (m_CachedParam == null)
        {
            m_CachedParam = new Dictionary<ItemList, InnerClass>();
            foreach (var inner in m_Param)
            {
                m_CachedParam.Add(inner.ItemList, inner);
            }
        }
        return m_CachedParam[item];
    }
    [System.Serializable]
    public class InnerClass
    {
        /// <summary> ID </summary>
        [SerializeField]
        int m_Id;
        /// <summary> ID </summary>
        /// <value> ID </value>
        public int Id{
            get{ return this.m_Id;}
            set{ this.m_Id = value;}
        }
        /// <summary> アイテム名 </summary>
        [SerializeField]
        ItemList m_ItemList;
        /// <summary> アイテム名 </summary>
        /// <value> アイテム名 </value>
        public ItemList ItemList{
            get{ return this.m_ItemList;}
            set{ this.m_ItemList = value;}
        }

        /// <summary>
        /// Not serialized, so each row builds its own table on the first GetPreferencePoint call
        /// and keeps it afterwards.
        /// </summary>
        Dictionary<Customer.CUSTOMER_ID, int> m_CachedPreferencePoint;
        /// <summary> お客様ID </summary>
        [SerializeField]
        List<Customer.CUSTOMER_ID> m_CustomerIdList = new List<Customer.CUSTOMER_ID>();
        /// <summary> お客様ID </summary>
        /// <value> お客様ID </value>
        public List<Customer.CUSTOMER_ID> CustomerIdList{
            get{ return this.m_CustomerIdList;}
            set{ this.m_CustomerIdList = value;}
        }
        /// <summary> 料理ポイント </summary>
        [SerializeField]
        List<int> m_PreferencePointList = new List<int>();
        /// <summary> 料理ポイント </summary>
        /// <value> 料理ポイント </value>
        public List<int> PreferencePointList{
            get{ return this.m_PreferencePointList;}
            set{ this.m_PreferencePointList = value;}
        }

        //CustomerIDを代入したらパラメータが取れる関数
        public int GetPreferencePoint(Customer.CUSTOMER_ID customerId)
        {
            if (m_CachedPreferencePoint == null)
            {
                m_CachedPreferencePoint = new Dictionary<Customer.CUSTOMER_ID, int>();
                // Pairs the two lists by index. For example, IDs [A, B] with points [3, 5] map B
                // to 5. A shorter point list throws ArgumentOutOfRangeException, extra points are
                // ignored, and a repeated customer ID throws from Add.
                for (int i = 0; i < m_CustomerIdList.Count; i++)
                {
                    m_CachedPreferencePoint.Add(m_CustomerIdList[i], m_PreferencePointList[i]);
                }
            }
            // Only logs the missing ID. The indexer below still throws KeyNotFoundException for
            // it.
            if(!m_CachedPreferencePoint.ContainsKey(customerId)){
                Debug.Log(customerId);
            }
            return m_CachedPreferencePoint[customerId];
        }

    }
}
