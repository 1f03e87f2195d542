using UnityEngine;

/// <summary>
/// Maps a prefab and part index to the texture applied to a named child object.
/// </summary>
public class CustomerColorPartsCsv : DataClassBase
{
    /// <summary> パーツ情報 </summary>
    [SerializeField]
    InnerClass[] m_Param;

    /// <summary> パーツ情報 </summary>
    /// <value> パーツ情報 </value>
    public InnerClass[] Param{
        get{
            return m_Param;
        }
    }
    [System.Serializable]
    public class InnerClass
    {
        /// <summary> プレハブ名 </summary>
        [SerializeField]
        string m_PrefabName = string.Empty;
        /// <summary> プレハブ名 </summary>
        /// <value> プレハブ名 </value>
        public string PrefabName{
            get{ return this.m_PrefabName;}
            set{ this.m_PrefabName = value;}
        }
        /// <summary> インデックス </summary>
        [SerializeField]
        int m_Index = -1;
        /// <summary> インデックス </summary>
        /// <value> インデックス </value>
        public int Index{
            get{ return this.m_Index;}
            set{ this.m_Index = value;}
        }
        /// <summary> テクスチャ名 </summary>
        [SerializeField]
        string m_TextureName = string.Empty;
        /// <summary> テクスチャ名 </summary>
        /// <value> テクスチャ名 </value>
        public string TextureName{
            get{ return this.m_TextureName;}
            set{ this.m_TextureName = value;}
        }
        /// <summary> 反映させたいゲームオブジェクト名 </summary>
        [SerializeField]
        string m_GameObjectName = string.Empty;
        /// <summary> 反映させたいゲームオブジェクト名 </summary>
        /// <value> 反映させたいゲームオブジェクト名 </value>
        public string GameObjectName{
            get{ return this.m_GameObjectName;}
            set{ this.m_GameObjectName = value;}
        }
    }
}
