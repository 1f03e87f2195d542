/*
 * Holds an item id, a count and a hide-icon flag.
 */
using Drarivan;

public class OrderSpecialPresentModel
{
	public int m_ItemId;

	public int m_ItemCount;

	public bool m_IsHideIcon;

	public OrderSpecialPresentModel(int itemId, int itemCount, bool isHideIcon)
	{
		m_ItemId = itemId;
		m_ItemCount = itemCount;
		m_IsHideIcon = isHideIcon;
	}

	/// <summary>
	/// Copies ItemId, ItemCount and HideIcon from an OrderShopModel.SpecialPresent.
	/// </summary>
	public OrderSpecialPresentModel(OrderShopModel.SpecialPresent present)
	{
		m_ItemId = present.ItemId;
		m_ItemCount = present.ItemCount;
		m_IsHideIcon = present.HideIcon;
	}
}
