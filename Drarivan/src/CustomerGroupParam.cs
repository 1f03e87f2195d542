/*
 * Holds customer groups, each with a weight used when drawing, and finds a group by customer ID.
 * Lookups first try an ID-to-index cache and otherwise scan the list once, caching the index they
 * find.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomerGroupParam : DataClassBase
{
    // グループID (InnerClass.customerID に入る値)
    public enum GROUP_ID { NORMAL1 }

    public List<InnerClass> param = new List<InnerClass>();

    /// <summary>
    /// Maps a customer ID to its position in param. The stored index is wrong if param is later
    /// reordered or has items removed.
    /// </summary>
    Dictionary<int, int> m_indexCache = new Dictionary<int, int>();

    // 指定customerIDのGroupを返してくれる
    public InnerClass GetParam(int _customerID)
    {
        if(m_indexCache.ContainsKey(_customerID))
        {
            return param[m_indexCache[_customerID]];
        }

        // Linear scan in which the first matching row wins and its index is cached. An ID with no
        // row is not cached, so every miss repeats the full scan and returns null.
        for (int i = 0; i < param.Count; ++i)
        {
            if(param[i].customerID == _customerID)
            {
                m_indexCache.Add(_customerID,i);
                return param[i];
            }
        }

        return null;
    }

    [System.Serializable]
    public class InnerClass
    {
        public int customerID;
        public int weight;          // 抽選時のウエイト
    }
}
