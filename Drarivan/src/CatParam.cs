using System;
using UnityEngine;

/// <summary>
/// A cat's behaviour chances, each a percentage (0..100) compared with Random.Range(0, 100).
/// The "...InWalking" and "...InWalkingTap" groups are stacked bands, so each group sums to 100 or less.
/// </summary>
[Serializable]
public class CatParam
{
	// 歩行中の行動 (転ぶ・寝る・待つ・アクセサリーモーション)
	public int TumbleInWalking = 5;
	public int SleepInWalking = 5;
	public int WaitInWalking = 20;
	public int AccessoryMotionInWalking = 10;

	// 歩行中にタップされた時の反応 (喜ぶ・転ぶ・怒る、残りは驚く)
	public int GladInWalkingTap = 40;
	public int TumbleInWalkingTap = 20;
	public int AngryInWalkingTap = 20;

	// タップで転んだ時・ジャンプ後
	public int AngryInTapTumble = 30;
	public int TumbleAfterJump = 20;
	public int AngryAfterTapTumble = 30;

	// 破壊・世話の後に汗を拭く
	public int WipeAfterDestroy = 50;
	public int WipeAfterFeed = 30;

	// 世話でエサをやる回数 (1回・2回、残りは0回)
	public int Feed1 = 50;
	public int Feed2 = 30;

	// 使えないデコパーツに来た時
	public int AngryInNouseDecoparts = 30;
	public int SleepInNouseDecoparts = 20;

	// 空いている白いベンチの真ん中で寝る
	public int CenterSleepOnWhiteBench = 30;
}
