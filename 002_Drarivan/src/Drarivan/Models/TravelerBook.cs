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

	/// <summary>
	/// 図鑑コレクション達成モデル
	/// </summary>
	public class TravelerBookItemCollectionAchievementModel
	{
		[SerializableField("id", "図鑑コレクション達成ID")]
		protected long m_id;

		public long id { get { return m_id; } }

		[SerializableField("collectCount", "コレクション数")]
		protected int m_itemCount;

		public int itemCount { get { return m_itemCount; } }

		[SerializableField("description", "説明")]
		protected string m_description;

		public string description { get { return m_description; } }

		[SerializableField("rewards", "報酬")]
		protected System.Collections.Generic.List<RewardModel> m_rewards;

		public System.Collections.Generic.List<RewardModel> rewards { get { return m_rewards; } }

		[SerializableField("accepted", "受取済みかどうか")]
		protected bool m_accepted;

		public bool accepted { get { return m_accepted; } }

		public TravelerBookItemCollectionAchievementModel() { }
	}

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
		/// Uses the indexer, so an id missing from objectsItemList throws instead of giving NONE.
		/// </summary>
		public ItemList item { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }

		public TravelerBookItemModel() { }
	}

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

		[SerializableField("accepted", "受取済みかどうか")]
		protected bool m_accepted;

		public bool accepted { get { return m_accepted; } }

		public TravelerBookItemTotalAchievementModel() { }
	}

	/// <summary>
	/// 旅人カラーモデル
	/// </summary>
	public class TravelerColorModel
	{
		[SerializableField("id", "カラーID")]
		protected int m_id;

		public int id { get { return m_id; } }

		[SerializableField("colorCode", "カラー")]
		protected string m_travelerColorCode;

		public UnityEngine.Color travelerColor
		{
			get
			{
				UnityEngine.Color color;
				// The server sends the code without "#", so one is added before parsing. If
				// parsing fails, a fixed pale-yellow default is used.
				if (!UnityEngine.ColorUtility.TryParseHtmlString("#" + m_travelerColorCode, out color))
				{
					color = new UnityEngine.Color(1.0f, (254.0f / 255.0f), (169.0f / 255.0f));
				}

				// Alpha is forced to 1 so a code that carries alpha can never make the traveler
				// see-through.
				color.a = 1.0f;

				return color;
			}
		}

		public TravelerColorModel() { }
	}
}
