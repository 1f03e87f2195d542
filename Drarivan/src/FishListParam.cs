/*
 * Holds the fish list with per-fish size, rarity, speed, tap and achievement settings. It offers a
 * uniform random pick from that list and a check for the gold fish items.
 */
using System;
using UnityEngine;

/// <summary>
/// 釣りの魚リストパラメータ
/// </summary>
public class FishListParam : DataClassBase
{
    /// <summary> 魚リスト </summary>
    [SerializeField]
    InnerClass[] m_Param;
    /// <summary> 魚リスト </summary>
    /// <value> 魚リスト </value>
    public InnerClass[] Param{
        get{ return this.m_Param;}
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so a 4-entry list yields indexes
    /// 0 to 3 with equal chance. An empty array gives Range(0, 0), which returns 0 and makes the
    /// indexing throw IndexOutOfRangeException.
    /// </summary>
    public InnerClass GetRandomFish{
        get{
            return m_Param[UnityEngine.Random.Range(0, m_Param.Length)];
        }
    }

    [Serializable]
    public class InnerClass
    {
        public int Id;
        public ItemList Name;
        public int X_Scale;
        public int Y_Scale;
        public int ImageScale;
        public int Exp;
        public ItemList[] ChangeItem;
        public int MinSize;
        public int MaxSize;
        public FishRare Rare;
        public float[] MedalValues;
        public string MoveType;
        public string[] FightTypes;
        public ItemList[] Bait;
        public float MinSpeed;
        public float MaxSpeed;
        public float GaugeDec;
        public float TapA;
        public float TapB;
        public float TapC;
        public float TapBad;
        public float VisionDegree;
        /// <summary> 実績種別 </summary>
        public FishingAchievementType Achieve1;
        /// <summary> 実績判定XX種以上/XX匹以上/XXサイズ </summary>
        public string Achieve1Value;
        public FishingAchievementType Achieve2;
        public string Achieve2Value;
        public FishingAchievementType Achieve3;
        public string Achieve3Value;
        /// <summary>
        /// 図鑑のサイズを倍率で表示する.(デフォルトは1.0f)
        /// </summary>
        public float DictionarySizeRate;
    }


    // ゴールドフィッシュ判定
    public static bool IsGoldFish(ItemList name)
    {
        // Only these two ItemList values count as gold fish. Any other value returns false.
        if (name == ItemList.FISHFISHGOLD1 || name == ItemList.FISHFISHGOLD2)
        {
            return true;
        }
        return false;
    }


}
