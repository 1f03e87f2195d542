using UnityEngine;

/// <summary>
/// default(OrderGenreIsland2) is NORMAL (0); NONE, -1, must be set explicitly.
/// </summary>
public enum OrderGenreIsland2
{
	NONE = -1,		//なし（エラー）

	NORMAL,			//ノーマル
}
