using UnityEngine;

/// <summary>店舗ポイント制/増減タイプ</summary>
public enum AddPointType {
	/// <summary>不定</summary>
	NONE = 0,
	/// <summary>★ 経験値</summary>
	ORDER_EXP = 1,
	/// <summary>★ 金座ル</summary>
	ORDER_COIN = 2,
}
