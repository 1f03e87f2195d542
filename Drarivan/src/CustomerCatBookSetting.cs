/*
 * Holds the cat encyclopedia rows, one per customer, with an open flag and per-rank title, comment
 * and visit-count lists, and looks rows up by customer ID. GetParam builds an int-keyed dictionary
 * from the serialized array on its first call and answers every later call from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomerCatBookSetting : DataClassBase
{
    #region define

    public static int MAX_RANK_COUNT = 5;
    public static int TITLE_COUNT = 4;

    /// <summary>
    /// LOCK sits below the five ranks, which run from 0 to 4, so the non-lock members match
    /// MAX_RANK_COUNT.
    /// </summary>
    public enum RANK
    {
        LOCK = -1,
        RANK1 = 0,
        RANK2 = 1,
        RANK3 = 2,
        RANK4 = 3,
        RANK5 = 4,
    }

    #endregion define

    #region member

    [SerializeField]
    InnerClass[] m_Param; 

    /// <summary>
    /// Not serialized, so it starts null and is filled by the first GetParam call.
    /// </summary>
    Dictionary<int, InnerClass> m_CachedParam;
    #endregion member

    #region property

    public InnerClass[] Param{
        get{
            return m_Param;
        }
    }

    #endregion property

    /// <summary>
    /// Builds the cache once, keyed by the int value of each row's CustomerId. Two rows with the
    /// same CustomerId make Add throw ArgumentException, and an ID with no row makes the indexer
    /// throw KeyNotFoundException. Because the cache is never rebuilt, rows changed in m_Param
    /// after the first call are not seen here.
    /// </summary>
    public InnerClass GetParam(Customer.CUSTOMER_ID customerId)
    {
        if (m_CachedParam == null)
        {
            m_CachedParam = new Dictionary<int, InnerClass>();
            foreach (var inner in m_Param)
            {
                m_CachedParam.Add((int)inner.CustomerId, inner);
            }
        }
        return m_CachedParam[(int)customerId];
    }

    #region inner_class

    /// <summary>
    /// Titles, Comments and Counts are separate lists, and nothing in this class checks that their
    /// lengths agree.
    /// </summary>
    [System.Serializable]
    public class InnerClass
    {
        /// <summary> 猫の図鑑が開放しているかどうか </summary>
        [SerializeField]
        bool m_IsShowEnable;
        /// <summary> 猫の図鑑が開放しているかどうか </summary>
        /// <value> 猫の図鑑が開放しているかどうか </value>
        public bool IsShowEnable{
            get{ return this.m_IsShowEnable;}
            set{ this.m_IsShowEnable = value;}
        }
        /// <summary> お客様Id </summary>
        [SerializeField]
        Customer.CUSTOMER_ID m_CustomerId;
        /// <summary> お客様Id </summary>
        /// <value> お客様Id </value>
        public Customer.CUSTOMER_ID CustomerId{
            get{ return this.m_CustomerId;}
            set{ this.m_CustomerId = value;}
        }
        /// <summary> タイトルメッセージ </summary>
        [SerializeField]
        List<string> m_Title = new List<string>();
        /// <summary> タイトルメッセージ </summary>
        /// <value> タイトルメッセージ </value>
        public List<string> Titles{
            get{ return this.m_Title;}
            set{ this.m_Title = value;}
        }
        /// <summary> 解説メッセージ </summary>
        [SerializeField]
        List<string> m_Comment = new List<string>();
        /// <summary> 解説メッセージ </summary>
        /// <value> 解説メッセージ </value>
        public List<string> Comments{
            get{ return this.m_Comment;}
            set{ this.m_Comment = value;}
        }
        /// <summary> 来客回数 </summary>
        [SerializeField]
        List<int> m_Count = new List<int>();
        /// <summary> 来客回数 </summary>
        /// <value> 来客回数 </value>
        public List<int> Counts{
            get{ return this.m_Count;}
            set{ this.m_Count = value;}
        }
    }
    #endregion inner_class
}
