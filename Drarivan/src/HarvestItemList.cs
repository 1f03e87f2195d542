using UnityEngine;

/// <summary> 施設における収穫アイテムリスト </summary>
public class HarvestItemList : DataClassBase
{
    /// <summary> 変換アイテムリスト </summary>
    [SerializeField]
    InnerClass[] m_Param;

    /// <summary> 変換アイテムリスト </summary>
    /// <value> 変換アイテムリスト </value>
    public InnerClass[] Param{
        get{
            return m_Param;
        }
    }
    [System.Serializable]
    public class InnerClass
    {
        /// <summary> オブジェクト名 </summary>
        [SerializeField]
        string m_ObjectName = string.Empty;
        /// <summary> オブジェクト名 </summary>
        /// <value> オブジェクト名 </value>
        public string ObjectName{
            get{ return this.m_ObjectName;}
            set{ this.m_ObjectName = value;}
        }
        /// <summary> 経験値 </summary>
        [SerializeField]
        int m_ExperiencePoint;
        /// <summary> 経験値 </summary>
        /// <value> 経験値 </value>
        public int ExperiencePoint{
            get{ return this.m_ExperiencePoint;}
            set{ this.m_ExperiencePoint = value;}
        }
        /// <summary> 所持金 </summary>
        [SerializeField]
        int m_Money;
        /// <summary> 所持金 </summary>
        /// <value> 所持金 </value>
        public int Money{
            get{ return this.m_Money;}
            set{ this.m_Money = value;}
        }
        /// <summary> 生成するまでの時間 </summary>
        [SerializeField]
        float m_WaitTime = 0f;
        /// <summary> 生成するまでの時間 </summary>
        /// <value> 生成するまでの時間 </value>
        public float WaitTime{
            get{ return this.m_WaitTime;}
            set{ this.m_WaitTime = value;}
        }
    }
}
