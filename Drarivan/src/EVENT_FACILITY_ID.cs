/// <summary>
/// ホーム画面用
/// 出現順番の都合上
/// EL_FACILITY_MAP_DATA.events[]への通し番号
/// 範囲は　-1 〜 MAX-1 
/// </summary>
public enum EVENT_FACILITY_ID {
	/// <summary>
	/// NONE is -1 so that a failed lookup never collides with a valid index.
	/// </summary>
	NONE		= -1,	// 失敗.
	LAWSONSHOP	= 1,
	MAX,

}
