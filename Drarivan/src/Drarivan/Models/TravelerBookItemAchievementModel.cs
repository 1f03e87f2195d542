/*
 * Pairs two lists read from JSON: total achievements under "total" and collection achievements
 * under "collect". The empty constructor sets neither, so both are null until deserialization
 * fills them. The getters return the lists themselves, not copies.
 */
namespace Drarivan.Models
{
	/// <summary>
	/// 図鑑達成モデル
	/// </summary>
	public class TravelerBookItemAchievementModel
	{
		[SerializableField("total", "総合達成")]
		protected System.Collections.Generic.List<TravelerBookItemTotalAchievementModel> m_total;

		public System.Collections.Generic.List<TravelerBookItemTotalAchievementModel> total { get { return m_total; } }

		[SerializableField("collect", "コレクション達成")]
		protected System.Collections.Generic.List<TravelerBookItemCollectionAchievementModel> m_collect;

		public System.Collections.Generic.List<TravelerBookItemCollectionAchievementModel> collect { get { return m_collect; } }

		public TravelerBookItemAchievementModel() { }
	}
}
