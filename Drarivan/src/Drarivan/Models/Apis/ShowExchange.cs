/*
 * Asks for the exchange data of one exchange by its id; the reply is read as ExchangeDataModel.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// ねこ交換所の交換情報を取得
	/// </summary>
	[EntryPoint("/exchange/show")]
	public class ShowExchange : Api<ExchangeDataModel>
	{
		/// <summary>
		/// ねこ交換所のID
		/// </summary>
		[PostParam("exchangeId")]
		protected int m_exchangeId;

		/// <summary>
		/// This is the only constructor, so the request cannot be built without an exchange id.
		/// </summary>
		public ShowExchange(int exchangeId)
		{
            m_exchangeId = exchangeId;
		}
	}
}
