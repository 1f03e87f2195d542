/// <summary>
/// 漁の結果表(FisheryResultParam.Sea)での魚の種別
/// </summary>
public enum FISH_DATA
{
	NONE	= 0,	// 釣りでしか獲れない
	SEA		= 1,	// 漁で獲れる
}
