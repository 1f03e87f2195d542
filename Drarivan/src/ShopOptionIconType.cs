/*
 * Flags start at bit 1, so the value 1 belongs to no member.
 */
using System;

[Serializable]
public enum ShopOptionIconType
{
	NONE		= 0,
	CAT			= (1 << 1),
	SOUND		= (1 << 2),
	TILE		= (1 << 3),
	MOVE		= (1 << 4),
	PREMIUM		= (1 << 5),
	CDP			= (1 << 6),
}
