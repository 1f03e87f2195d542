/*
 * Posts an exchange id and a list of source items to /exchange/reward, and reads the reply as an
 * ExchangeRewardModel with the rewards and the remaining limit.
 */
using System.Collections.Generic;
using Drarivan.Networking;
using Drarivan.Models.Apis.Responses;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// ねこ交換所で交換する
	/// </summary>
	[EntryPoint("/exchange/reward")]
	public class ExchangeReward : Api<ExchangeRewardModel>
	{
		/// <summary>
		/// ねこ交換所のID
		/// </summary>
		[PostParam("exchangeId")]
		protected int m_exchangeId;

		/// <summary>
		/// 交換元アイテム
		/// </summary>
		[PostParam("items")]
		protected List<ExchangeItem.ItemData> m_items;

		public ExchangeReward() { }

		public ExchangeReward(int exchangeId, List<ExchangeItem.ItemData> items)
		{
			m_exchangeId = exchangeId;
			// The reference to the caller's list is stored, so the caller should not change it
			// before the request is sent.
			m_items = items;
		}
	}
}
