using UnityEngine;

/// <summary>
/// 釣りの達成条件定数(master/定数定義/fish_achievement)のfish_needに適用
/// </summary>
public enum FishingAchievementType{
	/// <summary>
	/// NONE is -1 so that 0 can stand for SCALE.
	/// </summary>
	NONE	= -1,
	SCALE	= 0,//大きさ
	COUNT	= 1,//回数
	ROD		= 2,//伸ばした数
	NOMISS	= 3,//一発で釣った数
}
