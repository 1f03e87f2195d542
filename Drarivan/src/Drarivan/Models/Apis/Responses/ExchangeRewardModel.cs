/*
 * Reply to ExchangeReward, holding the items received in the exchange and the remaining exchange
 * count, read from the "rewards" and "limitCount" keys.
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
	/// 交換先(報酬)
	/// </summary>
	public class ExchangeRewardModel
	{
		[SerializableField("rewards", "交換先アイテム")]
		protected List<ExchangeItem.ItemData> m_rewards;

		/// <summary>
		/// A negative value other than -1 makes both isLimit and unlimited false.
		/// </summary>
		[SerializableField("limitCount", "残交換上限")]
		protected int m_limitCount;

		public ExchangeRewardModel(){}

		/// <summary>
		/// Exposes the "rewards" list under the name destinationItem.
		/// </summary>
		public List<ExchangeItem.ItemData> destinationItem { get { return m_rewards; } }

		/// <summary>
		/// 残交換上限
		/// </summary>
		public int limitCount { get { return m_limitCount; } }

		/// <summary>
		/// 交換上限に達しているか
		/// </summary>
		public bool isLimit { get { return m_limitCount == 0; } }

		/// <summary>
		/// 交換上限が無いか
		/// </summary>
		public bool unlimited { get { return m_limitCount == -1; } }
	}
}
