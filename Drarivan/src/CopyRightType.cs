/// <summary>
/// Values are explicit, so a new brand takes the next free number rather than reordering.
/// </summary>
public enum CopyRightType
{
    NONE    = 0x0000,			// 指定なし
	SNOOPY  = 0x0001,			// スヌーピー
	FUNASSYI= 0x0002,			// ふなっしー
	PKIDS   = 0x0003,			// プリキュア
	RASCAL  = 0x0004,			// レスカル
	NAMEKO  = 0x0005,			// なめこちゃん
	SKYTREE = 0x0006,			// スカイツリー
	TOKYOTOWER = 0x0007,		// 東京タワー
	WELSATEC = 0x0008,			// ローソン
}
