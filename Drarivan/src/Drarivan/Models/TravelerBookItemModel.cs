/*
 * A book entry read from JSON, holding an id and an item id.
 */
namespace Drarivan.Models
{
	/// <summary>
	/// 図鑑アイテムモデル
	/// </summary>
	public class TravelerBookItemModel
	{
		[SerializableField("id", "図鑑ID")]
		protected long m_id;

		public long id { get { return m_id; } }

		[SerializableField("itemId", "アイテムID")]
		protected int m_itemId;

		/// <summary>
		/// Maps the server item id through objectsItemList, and gives ItemList.NONE while no
		/// GameController exists.
		/// </summary>
		public ItemList item { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }

		public TravelerBookItemModel() { }
	}
}
