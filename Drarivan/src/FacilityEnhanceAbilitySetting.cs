using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-ability values indexed by enhancement level, plus a separate list of option effects.
/// </summary>
public class FacilityEnhanceAbilitySetting : DataClassBase
{
    [SerializeField]
    InnerClass[] m_Param;

    public InnerClass[] Param{
        get{
            return m_Param;
        }
    }

    [System.Serializable]
    public class InnerClass
    {
        /// <summary> 能力 </summary>
        [SerializeField]
        FacilityEnhanceUtil.ABILITY m_Ability;
        /// <summary> 能力 </summary>
        /// <value> 能力 </value>
        public FacilityEnhanceUtil.ABILITY Ability{
            get{ return this.m_Ability;}
            set{ this.m_Ability = value;}
        }

        /// <summary> レベルの数値 </summary>
        [SerializeField]
        List<int> m_LevelValues = new List<int>();
        /// <summary> レベルの数値 </summary>
        /// <value> レベルの数値 </value>
        public List<int> LevelValues{
            get{ return this.m_LevelValues;}
            set{ this.m_LevelValues = value;}
        }
        /// <summary> オプション効果 </summary>
        [SerializeField]
        List<int> m_OptionValues = new List<int>();
        /// <summary> オプション効果 </summary>
        /// <value> オプション効果 </value>
        public List<int> OptionValues{
            get{ return this.m_OptionValues;}
            set{ this.m_OptionValues = value;}
        }
    }
}
