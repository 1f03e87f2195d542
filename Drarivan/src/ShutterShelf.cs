using System;
using UnityEngine;

/// <summary>
/// シャッターの棚1段: three item boxes. Set stores the shelf's items; the boxes are redrawn in
/// UpdateInternal, which the manager calls for every shown shelf each frame.
/// </summary>
public class ShutterShelf : MonoBehaviour
{
	[Serializable]
	public class Item
	{
		public GameObject box;					// 商品の箱 (タップ判定)
		public ItemIconSprite icon;
		public TextMeshHelper counter;
		[NonSerialized] public ItemList item = ItemList.NONE;
		[NonSerialized] public int count;
		[NonSerialized] public int needCount;
	}

	[SerializeField]
	private Item[] m_Items = new Item[3];

	[NonSerialized]
	public ShutterNormalManager parent;

	private bool m_Dirty;

	public void Set(ShutterNormalManager.ShelfInfo info)
	{
		_Set(m_Items[0], info.item0);
		_Set(m_Items[1], info.item1);
		_Set(m_Items[2], info.item2);
	}

	private void _Set(Item slot, ShutterNormalManager.ShelfItem shelfItem)
	{
		if (slot.item == shelfItem.item && slot.count == shelfItem.count && slot.needCount == shelfItem.needCount)
		{
			return;
		}
		slot.item = shelfItem.item;
		slot.count = shelfItem.count;
		slot.needCount = shelfItem.needCount;
		m_Dirty = true;
	}

	public void UpdateInternal()
	{
		if (!m_Dirty)
		{
			return;
		}
		m_Dirty = false;
		foreach (Item slot in m_Items)
		{
			bool show = slot.item != ItemList.NONE;
			slot.box.SetActive(show);
			if (!show)
			{
				continue;
			}
			slot.icon.SetSprite(slot.item);
			slot.counter.SetText(Util.Number2StringComma(slot.count));
			// 足りない数は赤で表示する
			slot.counter.SetColor(slot.count < slot.needCount ? Color.red : Color.white);
		}
	}

	/// <summary>
	/// The slot whose box (or a child of it) is box, or null for an empty slot or another object.
	/// </summary>
	public Item GetItemInfo(GameObject box)
	{
		foreach (Item slot in m_Items)
		{
			if (slot.item == ItemList.NONE)
			{
				continue;
			}
			for (Transform t = box.transform; t != null; t = t.parent)
			{
				if (t == slot.box.transform)
				{
					return slot;
				}
			}
		}
		return null;
	}
}
