/*
 * PresentItemManagerクラス内の enum 
 * 外部からも使用しておりますのでこのような形になりました
 * 
 */

public enum PresentItemType
{
	/// <summary>
	/// NONE is 0; COIN here is 2 but PresentType.COIN is 1, so casting between them mixes kinds.
	/// </summary>
	NONE,
	SPECIALPRESENT,
	COIN,
	DECOPART,
	PRODUCT,
}
