/*
 * Result of a HideSeekEventSeek request: the hide-and-seek id, the reward earned and the remaining
 * seek counts, read from the "id", "reward" and "seeks" keys.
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
	/// かくれんぼ結果
	/// </summary>
	public class HideSeekEventSeekModel
	{
		/// <summary>
		/// This field is read from the plain "id" key but exposed as hideSeekEventId.
		/// </summary>
		[SerializableField("id", "かくれんぼID")]
		protected int m_hideSeekEventId;

		[SerializableField("reward", "報酬")]
		protected ItemRewardModel m_reward;

		[SerializableField("seeks", "叩ける残り叩ける回数")]
		protected List<UserHideSeekEventRemainingModel> m_seeks;

		public HideSeekEventSeekModel() { }

		public int hideSeekEventId { get { return m_hideSeekEventId; } }

		public ItemRewardModel reward { get { return m_reward; } }

		public List<UserHideSeekEventRemainingModel> seeks { get { return m_seeks; } }
	}
}
