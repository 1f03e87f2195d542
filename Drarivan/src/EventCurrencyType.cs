using UnityEngine;

/// <summary>
/// イベント限定通貨(アイテム)タイプ
/// </summary>
public enum EventCurrencyType {

	/// <summary>
	/// Numbered implicitly from 0, so stored or sent values depend on this order.
	/// </summary>
	NONE,
	ORDER,
	TREE,//樹
	MOLE,//モグラ叩き
	FRIENDISLAND,//フレンド島

}
