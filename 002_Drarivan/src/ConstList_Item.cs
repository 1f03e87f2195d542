using UnityEngine;

/// <summary>
/// Default is 0, so an unset field holds Default.
/// </summary>
public enum ItemMaterialType
{
	Default,
	SimpleColor,
}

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
