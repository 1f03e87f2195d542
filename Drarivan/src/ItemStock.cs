/*
 * Shows an item's count as text, plus one icon per step of _perItem. A negative _count reads the
 * player's stock instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemStock : MonoBehaviour
{
	[SerializeField]
	private List<ItemIconSprite>	m_itemList;
	[SerializeField]
	private TextMeshHelper			m_itemCountText;

	public void SetItem(ItemList _item, int _count = -1, int _perItem = 10)
	{
		if(_count < 0)
		{
			int[] itemCount = PlayerController.I.m_ItemCount;
			if((int)_item < itemCount.Length)
			{
				_count = itemCount[(int)_item];
			}
		}
		
		m_itemCountText.SetText(_count.ToString());
		
		for(int i = 0 ; i < m_itemList.Count; i++)
		{
			// Icon i shows when the count is at least i * _perItem. For example, 25 with the
			// default 10 shows icons 0 to 2.
			if(_count >= i * _perItem)
			{
				m_itemList[i].SetSprite(_item, null);
				m_itemList[i].gameObject.SetActive(true);
			}
			else
			{
				m_itemList[i].gameObject.SetActive(false);
			}
		}
	}

}
