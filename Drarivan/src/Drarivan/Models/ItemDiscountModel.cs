/*
 * Read-only discount entry holding a group id, an item id and a PriceModel. The item id is turned
 * into an ItemList, its parameters and its facility on every read, with no caching.
 */
using Drarivan;

namespace Drarivan.Models
{
	public class ItemDiscountModel
	{
		[SerializableField("groupId", "Group ID")]
		protected int m_groupId;

		[SerializableField("itemId", "Item ID")]
		protected int m_itemId;

		[SerializableField("price", "価格")]
		protected PriceModel m_price;

		public int groupId
		{
			get
			{
				return m_groupId;
			}
		}

		/// <summary>
		/// Maps m_itemId through GameController.sInstance.objectsItemList, or gives ItemList.NONE
		/// when no GameController instance exists. param, facility and facilityId all build on
		/// this.
		/// </summary>
		public ItemList item
		{
			get
			{
				return (!(GameController.sInstance != null)) ? ItemList.NONE : GameController.sInstance.objectsItemList[m_itemId];
			}
		}

		public ItemListParam.InnerClass param
		{
			get
			{
				return GameController.GetItemParam(item);
			}
		}

		public FACILITY_ID facility
		{
			get
			{
				return FacilityUtil.ItemList2FacilityId(item);
			}
		}

		public int facilityId
		{
			get
			{
				return (int)facility;
			}
		}

		public PriceModel price
		{
			get
			{
				return m_price;
			}
		}
	}
}
