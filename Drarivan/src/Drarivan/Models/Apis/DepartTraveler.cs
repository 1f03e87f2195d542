using Drarivan.Networking;
using UnityEngine;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// たびに出す
	/// </summary>
	[EntryPoint("/user-travel-nya/depart")]
	public class DepartTraveler : Api<Null>
	{
		[PostParam("timeId", "時間ID")]
		protected int m_timeId;

		/// <summary>
		/// Without '#', as TravelerColorModel reads it back, for example "FFFEA9".
		/// </summary>
		[PostParam("colorCode", "カラー")]
		protected string m_colorCode;

		[PostParam("headId", "頭かざり")]
		protected int m_headId;

		[PostParam("bodyId", "体かざり")]
		protected int m_bodyId;

		public DepartTraveler() { }

		public DepartTraveler(int time, Color color, ItemList head, ItemList body)
		{
			m_timeId = time;
			m_colorCode = string.Format("{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(color.r * 255f), Mathf.RoundToInt(color.g * 255f), Mathf.RoundToInt(color.b * 255f));
			m_headId = GetItemId(head);
			m_bodyId = GetItemId(body);
		}

		/// <summary>
		/// An item with no parameter entry, NONE for example, is sent as 0.
		/// </summary>
		private static int GetItemId(ItemList item)
		{
			var itemData = GameController.GetItemParam(item);
			return itemData == null ? 0 : itemData.ObjectId;
		}
	}
}
