/*
 * Revisit timing constants; MAX_REVIST_TIME and REVISIT_TIME_BYEBYE both equal 300.
 */
using UnityEngine;

public static class ShopLineSettings
{
	//秒の値としてDBに格納している。
	public const long MAX_REVIST_TIME = 300;
	public const long REVISIT_TIME_BYEBYE = 300;
	public const long REVISIT_TIME_DEFAULT = 3;
	public const long REVISIT_TIME_CLEAR = 3;
}
