/// <summary>
/// NONE is 0, so an unset value is NONE rather than HIDE.
/// </summary>
public enum WindowType
{
	NONE,				//該当なし
	HIDE,				//非表示
	DEFAULT,			//初期フォント、背景
	FISHING,			//漁港用背景
	FISHING_SHUTTER,
	PUTAWAY
}
