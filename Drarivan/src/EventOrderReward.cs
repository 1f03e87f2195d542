using UnityEngine;

/// <summary>
/// Reward of the selected event order: the item with its count, and the coins, exp and event coins
/// it gives.
/// </summary>
public class EventOrderReward : MonoBehaviour
{
	[SerializeField]
	private ItemIconSprite	m_itemIcon;
	[SerializeField]
	private TextMeshHelper	m_itemCountText;
	[SerializeField]
	private TextMeshHelper	m_coinText;
	[SerializeField]
	private TextMeshHelper	m_expText;
	[SerializeField]
	private TextMeshHelper	m_eventCoinText;

	public void SetItem(ItemList _item, int _count)
	{
		m_itemIcon.SetSprite(_item, null);
		m_itemCountText.SetText(_count.ToString());
	}

	public void SetReward(int _coin, int _exp, int _eventCoin)
	{
		m_coinText.SetText(_coin.ToString());
		m_expText.SetText(_exp.ToString());
		m_eventCoinText.SetText(_eventCoin.ToString());
	}
}
