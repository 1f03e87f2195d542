/// <summary>
/// 召喚ボタンを押した時に呼ぶネコの数の段階
/// </summary>
public static class Attracts
{
	public const int Higher = 4;	// 大勢で使うパーツ用
}
