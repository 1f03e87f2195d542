/*
 * Holds the built-in fallback values for the pear event: chances, per-term caps, timings and
 * weighted drop tables. FunassyiSettings returns these whenever FunassyiParameterModel.IsEnable is
 * false. The exceptions are the main tree chance and the mole appearance chance, where it returns
 * 0 instead. The term length FUNASSYIMOLE_TERM_OF_MIN is read from here regardless of the flag.
 * Each table is a list of DropPerItem weights. FunassyiSettings expands each weight into that many
 * equal lottery slots, so an entry's chance is its weight over the table total, as the 641 / 1000
 * notes on the main tree table show.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Has no instance state. The tables are static fields that are not readonly, so other code can
/// replace or edit them. FunassyiSettings builds its lottery caches from them on the first draw and
/// sees no later edit until ClearCache. The order table weights add up to 100, so its fifth entry
/// is drawn with 20 chances out of 100, and the one-entry mole tables always give their single
/// entry.
/// </summary>
public static class FunassyiParameterBase {
	/// <summary>
	/// メインの梨の木からピアフ星人が落ちてくる確率
	/// </summary>
	public const float PEARTREE_BEAR_PEARFUNASSYI_RATE = 0.0f;

	/// <summary>
	/// どうぶつふぇあーのもぐらからピアフ星人が出てくる確率
	/// </summary>
	public const float FUNASSYIMOLE_APPER_RATE = 0.0f;

	/// <summary>
	/// ピアフ星人がいるもぐらが出てくるまでの時間
	/// </summary>
	public const int FUNASSYIMOLE_TERM_OF_MIN = 360;

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を１時間に落とす最大数
	/// </summary>
	public const int MAX_FUNASSYIMOLE_COUNT = 1;

	/// <summary>
	/// １タームでもぐらがピアフ星人を落とす最大数
	/// </summary>
	public const int MAX_FUNASSYIMOLE_COUNT_IN_TERM = 3;

	/// <summary>
	/// もぐらが再出現するまでの時間
	/// </summary>
	public const int FUNASSYIMOLE_REAPPER_TIME = 180;

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を落としてくる確率
	/// </summary>
	public const float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE = 0.1f;

	/// <summary>
	/// おおきいもぐらからピアフ星人が出てくる確率
	/// </summary>
	public const float FUNASSYIBIGMOLE_APPER_RATE = 0.0f;

	/// <summary>
	/// おおきいもぐらが出現した際、すごいピアフ星人がいる割合
	/// </summary>
	public const int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO = 10;

	/// <summary>
	/// おおきいもぐらが落とすすごいピアフ星人の数
	/// </summary>
	public const int FUNASSYIBIGMOLE_MAX_COUNT = 5;

	/// <summary>
	/// 客がピアフ星人を連れてくる確率
	/// </summary>
	public const float ORDER_PEARFUNASSYI_RATE = 1.0f;

	/// <summary>
	/// メインの梨の木から落ちてくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>() {
		new DropPerItem( 641, ItemList.PEARFUNASSYI, 0),   //  641 / 1000 ---> (64.100%)
		new DropPerItem( 180, ItemList.PEARFUNASSYI, 0),   //  180 / 1000 ---> (18.000%)
		new DropPerItem(  90, ItemList.PEARFUNASSYI, 0),   //   90 / 1000 ---> (9.000%)
		new DropPerItem(  45, ItemList.PEARFUNASSYI, 0),   //   45 / 1000 ---> (4.500%)
		new DropPerItem(  23, ItemList.PEARFUNASSYI, 0),   //   23 / 1000 ---> (2.300%)
		new DropPerItem(  11, ItemList.PEARFUNASSYI, 0),   //   11 / 1000 ---> (1.100%)
		new DropPerItem(   6, ItemList.PEARFUNASSYI, 0),   //    6 / 1000 ---> (0.600%)
		new DropPerItem(   3, ItemList.PEARFUNASSYI, 0),   //    3 / 1000 ---> (0.300%)
		new DropPerItem(   1, ItemList.PEARFUNASSYI, 0),   //    1 / 1000 ---> (0.100%)
	};

	/// <summary>
	/// どうぶつふぇあーのもぐらから落ちてくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>() {
		new DropPerItem( 1, ItemList.PEARFUNASSYI, 1),    //   1 / 1 ---> (100.000%)
	};

	/// <summary>
	/// おおきいもぐらから落ちてくるすごいピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>() {
		new DropPerItem( 1, ItemList.PEARFUNASSYI, 1),    //   1 / 1 ---> (100.000%)
	};

	/// <summary>
	/// 客が持ってくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>() {
		new DropPerItem( 5   , ItemList.PEARFUNASSYI,  9),
		new DropPerItem( 10  , ItemList.PEARFUNASSYI, 10),
		new DropPerItem( 15  , ItemList.PEARFUNASSYI, 12),
		new DropPerItem( 10  , ItemList.PEARFUNASSYI, 14),
		new DropPerItem( 20  , ItemList.PEARFUNASSYI, 15),
		new DropPerItem( 10  , ItemList.PEARFUNASSYI, 16),
		new DropPerItem( 15  , ItemList.PEARFUNASSYI, 18),
		new DropPerItem( 10  , ItemList.PEARFUNASSYI, 19),
		new DropPerItem( 5   , ItemList.PEARFUNASSYI, 20),
	};
}
