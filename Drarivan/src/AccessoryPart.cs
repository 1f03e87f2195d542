/*
 * Defines bit flags for accessory parts. Each single part has its own power-of-two bit, and the
 * named combinations OR together only the five main parts, HEAD through BODYDOWN, so a mask can be
 * tested with bitwise AND. NONE is 1, the lowest bit, rather than zero.
 */
using UnityEngine;

// アクセサリのパーツフラグ
public enum AccessoryPart {
	// ひとつもない
	NONE	= 1,
	// 頭
	HEAD	= ( 0x01 << 1 ),
	// 目
	EYE		= ( 0x01 << 2 ),
	// 口
	MOUTH	= ( 0x01 << 3 ),
	// 上半身
	BODYUP	= ( 0x01 << 4 ),
	// 下半身
	BODYDOWN = ( 0x01 << 5 ),
	// 頭 - 耳
	COL_HEAD_EAR = ( 0x01 << 6 ),
	// 頭 - スジ
	COL_HEAD_SUJI = ( 0x01 << 7 ),
	// 頭 - 目
	COL_HEAD_EYE = ( 0x01 << 8 ),
	// 尻尾の付け根
	COL_TAIL_BASE = ( 0x01 << 9 ),
	// 尻尾のしっぽ
	COL_TAIL_PAT = ( 0x01 << 10 ),
	// 背中：位置1
	COL_BACK_1 = ( 0x01 << 11 ),
	// 背中: 位置2
	COL_BACK_2 = ( 0x01 << 12 ),

	// 2つの組み合わせ
	HEAD_EYE			= ( HEAD | EYE ),
	/// <summary>
	/// HEAD_MOUTH is 2 | 8 = 10. Each pair adds two main-part bits, and no combination includes any
	/// COL_ bit.
	/// </summary>
	HEAD_MOUTH			= ( HEAD | MOUTH ),
	HEAD_BODYUP			= ( HEAD | BODYUP ),
	HEAD_BODYDOWN		= ( HEAD | BODYDOWN ),
	EYE_MOUTH			= ( EYE | MOUTH ),
	EYE_BODYUP			= ( EYE | BODYUP ),
	EYE_BODYDOWN		= ( EYE | BODYDOWN ),
	MOUTH_BODYUP		= ( MOUTH | BODYUP ),
	MOUTH_BODYDOWN		= ( MOUTH | BODYDOWN ),
	BODYUP_BODYDOWN		= ( BODYUP | BODYDOWN ),
	
	// 3つの組み合わせ
	HEAD_EYE_MOUTH		= ( HEAD | EYE | MOUTH ),
	/// <summary>
	/// Three-part masks: HEAD_EYE_BODYUP is 2 | 4 | 16 = 22.
	/// </summary>
	HEAD_EYE_BODYUP		= ( HEAD | EYE | BODYUP ),
	HEAD_EYE_BODYDOWN	= ( HEAD | EYE | BODYDOWN ),
	HEAD_MOUTH_BODYUP	= ( HEAD | MOUTH | BODYUP ),
	HEAD_MOUTH_BODYDOWN	= ( HEAD | MOUTH | BODYDOWN ),
	HEAD_BODYUP_BODYDOWN = ( HEAD | BODYUP | BODYDOWN ),
	EYE_MOUTH_BODYUP	= ( EYE | MOUTH | BODYUP ),
	EYE_MOUTH_BODYDOWN	= ( EYE | MOUTH | BODYDOWN ),
	EYE_BODYUP_BODYDOWN = ( EYE | BODYUP | BODYDOWN ),
	MOUTH_BODYUP_BODYDOWN = ( MOUTH | BODYUP | BODYDOWN ),
	
	// 4つの組み合わせ
	HEAD_EYE_MOUTH_BODYUP = ( HEAD | EYE | MOUTH | BODYUP ),
	/// <summary>
	/// HEAD_EYE_MOUTH_BODYDOWN is 2 | 4 | 8 | 32 = 46, which leaves out only BODYUP.
	/// </summary>
	HEAD_EYE_MOUTH_BODYDOWN = ( HEAD | EYE | MOUTH | BODYDOWN ),
	HEAD_EYE_BODYUP_BODYDOWN = ( HEAD | EYE | BODYUP | BODYDOWN ),
	HEAD_MOUTH_BODYUP_BODYDOWN = ( HEAD | MOUTH | BODYUP | BODYDOWN ),
	EYE_MOUTH_BODYUP_BODYDOWN = ( EYE | MOUTH | BODYUP | BODYDOWN ),
	
	// 5つの組み合わせ
	// 汎用アイテム用(今後は HEAD, EYE, MOUTH, BODYUP, BODYDOWNを利用する)
	ALL	= ( HEAD | EYE | MOUTH | BODYUP | BODYDOWN ),
}
