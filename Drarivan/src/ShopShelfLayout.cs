using UnityEngine;
using System;

public class ShopShelfLayout
{
	[Serializable]
	public class ShelfLayout
	{
		/// <summary>
		/// Chooses which shelf variant is built.
		/// </summary>
		public ShelfType m_shelfType = ShelfType.DEFAULT;	//シェルフの種類
		public exGUIBorder m_border;	//バーの形
		public Color m_color;			//バーの色
	}

	public enum ShelfType
	{
		DEFAULT = 0,	//デフォルト（通常生成シェルフ）100個

		SHELF2,		//？？？？使用していない？
		SHELF3,		//？？？？使用していない？
		SHELF4,		//？？？？使用していない？
		
		SEASON,		//季節物専用(4/16時点では使用していない)
		NEW,		//NEW専用
		
		LIMITED,	//限定物専用
		EFFECT,		//演出用(暖炉など)
		COLLABO_NAMEKO,	//なめこコラボ専用
	}

	/// <summary>
	/// ラベルレイアウト
	/// </summary>
	[Serializable]
	public class LabelLayout
	{
		/// <summary>
		/// LabelType values are listed after this class and used by shelf layouts.
		/// </summary>
		public LabelType m_Type = LabelType.NONE;	//拡張用：拡張する際は、"AllLabelLayoutIDs"も拡張してください
		public Color m_color;						//バーの色
		public Color m_textColor;					//文字の色
	}

	/// <summary>
	/// ラベルの種類
	/// </summary>
	public enum LabelType
	{
		NONE = 0,
		DEFAULT,				// DEFAULT	300万,iff下にタブ表示
		NEW,					// NEW		NEW!,シェルフ左端にタブ表示
		EFFECT,					// EFFECT	効果、シェルフ左端にタブ表示
		COLLABO_NAMEKO,			// COLLABO	コラボ、デフォルト以外にタブ表示
	}

	/// <summary>
	/// 得意技バッジレイアウト
	/// </summary>
	[Serializable]
	public class BadgeLayout
	{
		/// <summary>
		/// BadgeType names are compared as text against shelf data, so renaming a member breaks
		/// lookups.
		/// </summary>
		public BadgeType m_badgeType = BadgeType.DEFAULT;	//拡張用：拡張する際は、"AllBadgeLayoutIDs"も拡張してください
		public string m_badgeImageName;						//バッチの名前（AO限定）
		public Color m_badgeColor;							//バッジの色
		public string m_badgeIconImageName;					//バッジ上に乗せるアイコンの名前（AO限定）
		public float m_badgeIconScale = 2f;					//バッジ上に乗せるアイコンのサイズ
		public Color m_badgeIconColor = Color.white;		//バッジ上に乗せるアイコンの色
		public Color m_textColor;							//バッジ上に乗せる文字の色（アプリ内側で処理）
	}

	/// <summary>
	/// Members are matched by name via ToString, so names must equal the badge text in shelf data.
	/// </summary>
	public enum BadgeType
	{
		DEFAULT = 0,
		BUILDING,				// なめこハウス(うちっこ)
		TOOL,					// はたき
		TREE,					// 季節の家具
		ANIMAL,					// ねこ
		DECOPART,				// アイテムパレット
		NYANKO,					// なめこ
		FISHING,				// つり場
		SEASON,					// 季節の家具
		NEW,					// NEW

		LIMITED,				// 限定
		BUILDING_BLUE_GREEN,	// 豪華＆カフェ&ペット建物のみ
		CRUISESHIP,				// 豪華客船
		COLOR_CHANGE,			// 快適
		EFFECT,					// 演出用(季節の家具ではない)
		PUZZLE,					// パズル
	}

}
