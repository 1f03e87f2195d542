/*
 * Lays out one row of mannequins for a list of items, taking extra mannequins from the
 * controller's pool and keeping them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//* TravelerAccessoryShelf
public class TravelerAccessoryShelf : MonoBehaviour {
	[SerializeField]
	private TravelerAccController	m_accController;

	private List<TravelerAccessory> m_mannequin		= new List<TravelerAccessory>();

	///<summary>
	///	マネキンにアクセサリ設定
	///</summary>
	///<param name='_item'>
	///	アクセサリに渡すアイテム情報
	///</param>
	public void SetMannequin(List<ItemList> _item) {
		// Hides every owned mannequin, then re-shows only the first _item.Count; the rest stay
		// hidden but remain in this shelf's list.
		foreach(TravelerAccessory mannequin in m_mannequin)
			mannequin.gameObject.SetActive(false);

		for(int i = 0; i < _item.Count; ++i) {
			// マネキン
			TravelerAccessory mannequin		= null;

			if(i >= m_mannequin.Count) {
				// マネキンが足りない場合
				mannequin						= m_accController.GetMannequin();
				mannequin.transform.parent		= this.transform;
				m_mannequin.Add(mannequin);
			}else {
				mannequin						= m_mannequin[i];
			}

			// マネキンの座標設定
			mannequin.transform.localPosition	= new Vector3(i * 150, 0f, -1f);
			mannequin.transform.localScale		= Vector3.one;
			mannequin.gameObject.SetActive(true);

			// 装着アクセサリの設定
			if(m_accController.IsHead(_item[i])) {
				string head						= ItemNameCache.ToStringCache(_item[i]);
				if(head != mannequin.GetHeadName()) {
					mannequin.ResetAccessory();
					mannequin.SetAccessory(head, String.Empty);
				}
			}else {
				string body						= ItemNameCache.ToStringCache(_item[i]);
				if(body != mannequin.GetBodyName()) {
					mannequin.ResetAccessory();
					mannequin.SetAccessory(String.Empty, body);
				}
			}
		}
	}
}
