/*
 * One total achievement read from JSON: id, item count, description, rewards and an accepted flag.
 * It has the collection achievement's shape, but its count uses the key itemCount.
 */
namespace Drarivan.Models
{
	/// <summary>
	/// 図鑑達成モデル
	/// </summary>
	public class TravelerBookItemTotalAchievementModel
	{
		[SerializableField("id", "図鑑達成ID")]
		protected long m_id;

		public long id { get { return m_id; } }

		[SerializableField("itemCount", "アイテム数")]
		protected int m_itemCount;

		public int itemCount { get { return m_itemCount; } }

		[SerializableField("description", "説明")]
		protected string m_description;

		public string description { get { return m_description; } }

		[SerializableField("rewards", "報酬")]
		protected System.Collections.Generic.List<RewardModel> m_rewards;

		public System.Collections.Generic.List<RewardModel> rewards { get { return m_rewards; } }

		/// <summary>
		/// False by default, so it reads as not accepted when nothing sets it.
		/// </summary>
		[SerializableField("accepted", "受取済みかどうか")]
		protected bool m_accepted;

		public bool accepted { get { return m_accepted; } }

		public TravelerBookItemTotalAchievementModel() { }
	}
}
