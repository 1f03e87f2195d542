/*
 * Holds an item and an amount set by Setup. OnAddItem gives that amount of the item to the player,
 * then runs the stored callback if there is one.
 */
using System;
using UnityEngine;

public class UseRubyManager : MonoBehaviour
{
	public UseRubyManager()
	{
	}

	private int m_needCount;
	private Action m_onAddItem;
	private ItemList m_item = ItemList.NONE;

	public void Setup(ItemList _item, int _needCount, Action _onUseRuby)
	{
		this.m_needCount = _needCount;
		this.m_item = _item;
		this.m_onAddItem = _onUseRuby;
	}

	public void OnAddItem()
	{
		PlayerController.AddItemCount(this.m_item, this.m_needCount);
		Action onAddItem = this.m_onAddItem;
		if (onAddItem != null)
			onAddItem();
	}

	public ItemList GetItem()
	{
		return this.m_item;
	}
}
