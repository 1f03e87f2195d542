using UnityEngine;

/// <summary>
/// Shared constants. The flower dictionary goal states are stored as ints (IsAchieveClearedList, saved):
/// NONE 0 not reached, GOT 1 reached and not yet received, COMPLETED 2 received.
/// </summary>
public static class Const
{
	public const int FLOWER_ACHIEVE_NONE = 0;		// 未達成
	public const int FLOWER_ACHIEVE_GOT = 1;		// 達成・未受取
	public const int FLOWER_ACHIEVE_COMPLETED = 2;	// 受取済み
}
