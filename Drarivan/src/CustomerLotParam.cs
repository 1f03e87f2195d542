/*
 * Holds customer lottery rows, each with a group, a draw weight, a cruise-ship level and a list of
 * conditions, and finds a row by customer ID. Lookup uses the same pattern as CustomerGroupParam:
 * an ID-to-index cache, then a linear scan that caches the first match and returns null when
 * nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomerLotParam : DataClassBase
{
    [SerializeField]
    public List<InnerClass> param = new List<InnerClass>();

    Dictionary<int, int> m_indexCache = new Dictionary<int, int>();

    /// <summary>
    /// The cache is keyed by the int value of the enum. A missing ID returns null and is scanned
    /// again on every later call.
    /// </summary>
    public InnerClass GetParam(Customer.CUSTOMER_ID _customerID)
    {
        if(m_indexCache.ContainsKey((int)_customerID))
        {
            return param[m_indexCache[(int)_customerID]];
        }

        for (int i = 0; i < param.Count; ++i)
        {
            if(param[i].customerID == _customerID)
            {
                m_indexCache.Add((int)_customerID,i);
                return param[i];
            }
        }

        return null;
    }

    [System.Serializable]
    public class InnerClass
    {
        public Customer.CUSTOMER_ID customerID;
        public int groupID;
        public int weight;          // 抽選時のウエイト
        public CruiseShipInfo.KIND cruiseShipLevel = CruiseShipInfo.KIND.NONE;

        public List<LotParam> lotParam = new List<LotParam>();
        [System.Serializable]
        public class LotParam
        {
            /// <summary>
            /// Inside LotParam, the name Customer refers to this nested enum rather than the outer
            /// Customer type. That is why the fields below hold plain ints and use these negative
            /// sentinels.
            /// </summary>
            public enum Customer{
                ANYONE = -1     // 誰でもいい
            }

            public enum Item{
                ANYTHING = -1,      // 何でもいい(無条件で来客扱い)(ただし、今受けてるオーダーは除く)
                ORDER = -2,            // 今受けてるオーダーに対しての来客チャンス
            }

            /// <summary>
            /// Defaults to -1 (ANYONE) and -1 (ANYTHING), so a condition with only count set
            /// matches any customer and any item.
            /// </summary>
            public int customerID = (int)Customer.ANYONE;
            public int itemID = (int)Item.ANYTHING;
            public int count;
        }
    }
}
