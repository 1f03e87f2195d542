using UnityEngine;

/// <summary>
/// NONE is -1, so default(ItemType) is WHEAT (0), not NONE.
/// </summary>
public enum ItemType
{
    NONE = -1,  // 何でもない

    WHEAT,      // 小麦・パン・ベーグル
    CORN,       // トウモロコシ
    CARROT,     // ニンジン
}
