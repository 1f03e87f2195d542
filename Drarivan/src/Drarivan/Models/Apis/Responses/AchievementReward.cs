/*
 * Reply part that holds the reward items and traveler colors, read from items and colors. The
 * getters return the lists themselves.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis.Responses
{
	/// <summary>
	/// 達成報酬
	/// </summary>
	public class AchievementReward
	{
		[SerializableField("items")]
		protected List<UserItemModel> m_items;

		[SerializableField("colors")]
		protected List<UserTravelerColorModel> m_colors;

		public AchievementReward() { }

		public List<UserItemModel> items { get { return m_items; } }

		public List<UserTravelerColorModel> colors { get { return m_colors; } }

		/// <summary>
		/// Counts both lists, so a reward made only of colors still counts. Both lists must be
		/// present, because neither has a default.
		/// </summary>
		public bool hasReward { get { return m_items.Count + m_colors.Count > 0; } }
	}
}
