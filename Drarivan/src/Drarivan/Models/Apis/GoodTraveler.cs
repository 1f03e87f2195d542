/*
 * Posts one user traveler id to /user-travel-nya/nice and reads the reply as a list of item
 * rewards.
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
	/// よかったねボタン押下
	/// </summary>
	[EntryPoint("/user-travel-nya/nice")]
	public class GoodTraveler : Api<List<ItemRewardModel>>
	{
		[PostParam("userTravelNyaId")]
		protected int m_userTravelNyaId;

		/// <summary>
		/// Leaves the traveler id at 0.
		/// </summary>
		public GoodTraveler() { }

		public GoodTraveler(int userTravelNyaId)
		{
			m_userTravelNyaId = userTravelNyaId;
		}
	}
}
