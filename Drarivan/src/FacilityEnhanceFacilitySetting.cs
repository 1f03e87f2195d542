using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Upgrade cost table per facility: coin, cat coin and item lists are each read by level index, so
/// they are expected to be equal in length.
/// </summary>
public class FacilityEnhanceFacilitySetting : DataClassBase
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
        /// <summary> 施設のオブジェクト名 </summary>
        [SerializeField]
        ItemList m_ObjectName = ItemList.NONE;
        /// <summary> 施設のオブジェクト名 </summary>
        /// <value> 施設のオブジェクト名 </value>
        public ItemList ObjectName{
            get{ return this.m_ObjectName;}
            set{ this.m_ObjectName = value;}
        }

        /// <summary> 施設の能力 </summary>
        [SerializeField]
        List<FacilityEnhanceUtil.ABILITY> m_Abilities = new List<FacilityEnhanceUtil.ABILITY>();
        /// <summary> 施設の能力 </summary>
        /// <value> 施設の能力 </value>
        public List<FacilityEnhanceUtil.ABILITY> Abilities{
            get{ return this.m_Abilities;}
            set{ this.m_Abilities = value;}
        }

        /// <summary> 強化に必要なコイン </summary>
        [SerializeField]
        List<int> m_UpgradeCoins = new List<int>();
        /// <summary> 強化に必要なコイン </summary>
        /// <value> 強化に必要なコイン </value>
        public List<int> UpgradeCoins{
            get{ return this.m_UpgradeCoins;}
            set{ this.m_UpgradeCoins = value;}
        }

        /// <summary> 強化に必要なキャットコイン </summary>
        [SerializeField]
        List<int> m_UpgradeCatCoins = new List<int>();
        /// <summary> 強化に必要なキャットコイン </summary>
        /// <value> 強化に必要なキャットコイン </value>
        public List<int> UpgradeCatCoins{
            get{ return this.m_UpgradeCatCoins;}
            set{ this.m_UpgradeCatCoins = value;}
        }

        /// <summary>
        /// target and count are parallel lists: count[i] is the quantity of target[i] needed.
        /// </summary>
        [System.Serializable]
        public class UpgradeItemsModel
        {
            public List<ItemList> target;
            public List<int> count;
        }
        /// <summary> 強化に必要アイテム </summary>
        [SerializeField]
        List<UpgradeItemsModel> m_UpgradeItems = new List<UpgradeItemsModel>();
        /// <summary> 強化に必要アイテム </summary>
        /// <value> 強化に必要アイテム </value>
        public List<UpgradeItemsModel> UpgradeItems{
            get{ return this.m_UpgradeItems;}
            set{ this.m_UpgradeItems = value;}
        }
    }
}
