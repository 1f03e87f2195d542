using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-animation list of optional parts to attach, each with a placement order.
/// </summary>
public class CharaAnimeOptionParam : DataClassBase
{
    #region member

    [SerializeField]
    InnerClass[] m_Param;

    #endregion member

    #region property

    public InnerClass[] Param{
        get{
            return m_Param;
        }
    }

    #endregion property

    [System.Serializable]
    public class InnerClass
    {
        /// <summary> アニメーション名 </summary>
        [SerializeField]
        string m_AnimeName;
        /// <summary> オプション </summary>
        [SerializeField]
        List<OptionParts> m_OptionParts = new List<OptionParts>();
        /// <summary> アニメーション名 </summary>
        /// <value> アニメーション名 </value>
        public string AnimeName{
            get{ return this.m_AnimeName;}
            set{ this.m_AnimeName = value;}
        }
        /// <summary> オプション </summary>
        /// <value>  オプション </value>
        public List<OptionParts> OptionParts{
            // Setter may replace the list with null; readers then get null instead of an empty
            // list.
            get{ return this.m_OptionParts;}
            set{ this.m_OptionParts = value;}
        }
    }
    [System.Serializable]
    public class OptionParts
    {
        /// <summary> オプション名 </summary>
        [SerializeField]
        string m_OptionName;
        /// <summary> オプション名 </summary>
        /// <value> オプション名 </value>
        public string OptionName{
            get{ return this.m_OptionName;}
            set{ this.m_OptionName = value;}
        }

        /// <summary> オプションの配置順インデックス </summary>
        [SerializeField]
        int m_OptionOrderIndex = 0;
        /// <summary> オプションの配置順インデックス </summary>
        /// <value> オプションの配置順インデックス </value>
        public int OptionOrderIndex{
            get{ return this.m_OptionOrderIndex;}
            set{ this.m_OptionOrderIndex = value;}
        }
    }
}
