/*
 * Holds an Inspector-serialized array of achievement rows and exposes it read-only through Param.
 * Each row pairs a numeric ID with a name, an unlock flag, a target count and a per-platform
 * achievement ID string, stored in serialized fields behind plain get/set properties.
 */
using UnityEngine;

public class AchievementList : DataClassBase
{
    [SerializeField]
    InnerClass[] m_Param;
     
    /// <summary>
    /// Returns the serialized array itself, so changes made through the returned array or its rows
    /// change this asset's data. There is no setter, so the array reference can only be replaced by
    /// serialization.
    /// </summary>
    public InnerClass[] Param
    {
        get{return m_Param;}
    }
    
    [System.Serializable]
    public class InnerClass
    {
        /// <summary>識別ID</summary>
        [SerializeField]
        int m_ID;
        public int ID{
            get{ return this.m_ID;}
            set{ this.m_ID = value;}
        }
        /// <summary>実績名</summary>
        [SerializeField]
        string m_AchievementName = string.Empty;
        public string AchievementName{
            get{ return this.m_AchievementName;}
            set{ this.m_AchievementName = value;}
        }
        /// <summary>解除可能か</summary>
        [SerializeField]
        bool m_IsSupportsUnlock;
        public bool IsSupportsUnlock{
            get{ return this.m_IsSupportsUnlock;}
            set{ this.m_IsSupportsUnlock = value;}
        }

        /// <summary>目標回数</summary>
        [SerializeField]
        int m_Count;
        public int Count{
            get{ return this.m_Count;}
            set{ this.m_Count = value;}
        }

        /// <summary>プラットフォームの各実績ID</summary>
        [SerializeField]
        string m_AchievementID = string.Empty;
        public string AchievementID{
            get{ return this.m_AchievementID;}
            set{ this.m_AchievementID = value;}
        }

    }
}
