using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// あとで表記宣言するため作成
/// </summary>
[System.Serializable]
public class FunassyiServerParameterModel {
	/// <summary>
	/// Per-instance counterpart of FunassyiParameterModel with the server's raw DropPerItemModel
	/// lists.
	/// </summary>
	private bool				m_IsEnable;

	/// <summary>
	/// ピアフェス期間
	/// </summary>
	public FunassyiPearEventModel FUNASSYI_PEAR_EVENT;

	/// <summary>
	/// メインの梨の木からピアフ星人が落ちてくる確率
	/// </summary>
	public float PEARTREE_BEAR_PEARFUNASSYI_RATE;

	/// <summary>
	/// メインの梨の木から落ちてくるピアフ星人の割合
	/// </summary>
	public List<DropPerItemModel> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;

	/// <summary>
	/// どうぶつふぇあーのもぐらからピアフ星人が出てくる確率
	/// </summary>
	public float FUNASSYIMOLE_APPER_RATE;

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を落としてくる最大数
	/// </summary>
	public int MAX_FUNASSYIMOLE_COUNT;

	public int MAX_FUNASSYIMOLE_COUNT_IN_TERM;

	/// <summary>
	/// もぐらが再出現するまでの時間
	/// </summary>
	public int FUNASSYIMOLE_REAPPER_TIME;

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を落としてくる確率
	/// </summary>
	public float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;

	/// <summary>
	/// どうぶつふぇあーのもぐらから落ちてくるピアフ星人の割合
	/// </summary>
	public List<DropPerItemModel> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

	/// <summary>
	/// おおきいもぐらからピアフ星人が出てくる確率
	/// </summary>
	public float FUNASSYIBIGMOLE_APPER_RATE;

	/// <summary>
	/// おおきいもぐらが出現した際、すごいピアフ星人がいる割合
	/// </summary>
	public int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;

	/// <summary>
	/// おおきいもぐらが落とすすごいピアフ星人の数
	/// </summary>
	public int FUNASSYIBIGMOLE_MAX_COUNT;

	/// <summary>
	/// おおきいもぐらから落ちてくるすごいピアフ星人の割合
	/// </summary>
	public List<DropPerItemModel> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

	/// <summary>
	/// 客がピアフ星人を連れてくる確率
	/// </summary>
	public float ORDER_PEARFUNASSYI_RATE;

	/// <summary>
	/// 客が持ってくるピアフ星人の割合
	/// </summary>
	public List<DropPerItemModel> ORDER_PEARFUNASSYI_TYPE_RATE;

	#region Property
	public bool IsEnable {
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}
	#endregion

	#region ServerData to LocalParameters
	/// <summary>
	/// ピアフェスの隠しイベントが発生するかどうか
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void SetServerFunassyiParameters(ServerParameterModel param = null) {
		// Only turns this instance off; param is not read and the static model is left unchanged.
		IsEnable = false;
	}

	/// <summary>
	/// パラメーターをセット
	/// </summary>
	/// <returns>The drop per item list.</returns>
	/// <param name="param">Parameter.</param>
	public List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param) {
		// Builds runtime drop entries from the server list; an empty list gives an empty result.
		List<DropPerItem> models = new List<DropPerItem>();

		if (param != null) {
			foreach (var rate in param) {
				DropPerItem item 	= new DropPerItem ();
				item.Per 			= rate.per;
				item.Item			= ItemUtility.GetItemListById(rate.item);
				item.Qua 			= rate.quantity;
				models.Add(item);
			}

			return models;
		}
		// A null list disables this instance and returns null rather than an empty list.
		IsEnable = false;
		Debug.Log("Parameter Not Found");
		return null;
	}

	public void SetFunassyiParameters() {
	}
	#endregion
}
