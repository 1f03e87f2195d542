/*
 * Static set of pear event parameters that FunassyiSettings reads while IsEnable is true. Each
 * field is initialized from the matching FunassyiSettings property at type initialization, while
 * the flag is still false. At that moment the main tree and mole appearance rates come out as 0,
 * and the rest match FunassyiParameterBase. SetServerFunassyiParameters ignores its argument,
 * turns the flag off and clears the FunassyiSettings lottery caches. _SetDropPerItemList converts
 * server weight models into DropPerItem lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member is static, so serializing an instance records no data from these fields.
/// </summary>
[System.Serializable]
public class FunassyiParameterModel {
	/// <summary>
	/// Declared first so it is already false while the later initializers read FunassyiSettings,
	/// which then hands back fallback values rather than these fields.
	/// </summary>
	private static bool m_IsEnable = false;

	/// <summary>
	/// ピアフェス期間
	/// </summary>
	public static FunassyiPearEventModel FUNASSYI_PEAR_EVENT = new FunassyiPearEventModel();

	/// <summary>
	/// メインの梨の木からピアフ星人が落ちてくる確率
	/// </summary>
	public static float PEARTREE_BEAR_PEARFUNASSYI_RATE                 = FunassyiSettings.PEARTREE_BEAR_PEARFUNASSYI_RATE;

	/// <summary>
	/// メインの梨の木から落ちてくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;

	/// <summary>
	/// どうぶつふぇあーのもぐらからピアフ星人が出てくる確率
	/// </summary>
	public static float FUNASSYIMOLE_APPER_RATE                         = FunassyiSettings.FUNASSYIMOLE_APPER_RATE;

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を落としてくる最大数
	/// </summary>
	public static int MAX_FUNASSYIMOLE_COUNT                            = FunassyiSettings.MAX_FUNASSYIMOLE_COUNT;

	/// <summary>
	/// Cap on mole drops within one term, taken from FunassyiSettings like the other fields.
	/// </summary>
	public static int MAX_FUNASSYIMOLE_COUNT_IN_TERM                    = FunassyiSettings.MAX_FUNASSYIMOLE_COUNT_IN_TERM;

	/// <summary>
	/// もぐらが再出現するまでの時間
	/// </summary>
	public static int FUNASSYIMOLE_REAPPER_TIME                         = FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME;

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を落としてくる確率
	/// </summary>
	public static float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE             = FunassyiSettings.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;

	/// <summary>
	/// どうぶつふぇあーのもぐらから落ちてくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

	/// <summary>
	/// おおきいもぐらからピアフ星人が出てくる確率
	/// </summary>
	public static float FUNASSYIBIGMOLE_APPER_RATE                      = FunassyiSettings.FUNASSYIBIGMOLE_APPER_RATE;

	/// <summary>
	/// おおきいもぐらが出現した際、すごいピアフ星人がいる割合
	/// </summary>
	public static int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO                = FunassyiSettings.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;

	/// <summary>
	/// おおきいもぐらが落とすすごいピアフ星人の数
	/// </summary>
	public static int FUNASSYIBIGMOLE_MAX_COUNT                         = FunassyiSettings.FUNASSYIBIGMOLE_MAX_COUNT;

	/// <summary>
	/// おおきいもぐらから落ちてくるすごいピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

	/// <summary>
	/// 客がピアフ星人を連れてくる確率
	/// </summary>
	public static float ORDER_PEARFUNASSYI_RATE                         = FunassyiSettings.ORDER_PEARFUNASSYI_RATE;

	/// <summary>
	/// 客が持ってくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE        = FunassyiSettings.ORDER_PEARFUNASSYI_TYPE_RATE;

	#region Property
	/// <summary>
	/// Checked by every FunassyiSettings property read to choose these values over the fallbacks.
	/// </summary>
	public static bool IsEnable {
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}
	#endregion

	#region LocalData to ServerParameters
	/// <summary>
	/// ピアフェスの隠しイベントが発生するかどうか
	/// </summary>
	/// <param name="param">Parameter.</param>
	public static void SetServerFunassyiParameters(ServerParameterModel param = null) {
		// The param argument is not read; every call ends with the flag off.
		IsEnable = false;
		// After the clear, the next draw rebuilds its cache from whichever table the flag now
		// selects.
		FunassyiSettings.I.ClearCache();
	}

	/// <summary>
	/// パラメーターをセット
	/// </summary>
	/// <returns>The drop per item list.</returns>
	/// <param name="param">Parameter.</param>
	public static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param) {
		// Each server entry becomes one DropPerItem: its per value, its item id mapped through
		// ItemUtility.GetItemListById, and its quantity.
		List<DropPerItem> models = new List<DropPerItem>();

		if (param != null) {
			foreach (var rate in param) {
				DropPerItem item 	= new DropPerItem ();
				item.Per 			= rate.per;
				item.Item			= ItemUtility.GetItemListById(rate.item);
				item.Qua 			= rate.quantity;
				models.Add(item);
			}

			// An empty input gives back an empty list and leaves the flag as it was.
			return models;
		}
		// A null input turns the flag off and returns null, so FunassyiSettings reads the base
		// tables instead.
		IsEnable = false;
		return null;
	}
	#endregion
}
