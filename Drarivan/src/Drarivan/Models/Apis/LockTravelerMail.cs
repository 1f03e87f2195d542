/*
 * Posts one traveler message id to /user-travel-nya-message/lock and uses Null as its response
 * type. UnLockTravelerMail posts the same field to the unlock path.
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
	/// たびとのメールを閲覧済みにする
	/// </summary>
	[EntryPoint("/user-travel-nya-message/lock")]
	public class LockTravelerMail : Api<Null>
	{
		/// <summary>
		/// This id is a long, whereas the traveler ids in the other requests are ints.
		/// </summary>
		[PostParam("userTravelNyaMessageId")]
		protected long m_userTravelNyaMessageId;

		public LockTravelerMail() { }

		public LockTravelerMail(long userTravelNyaMessageId)
		{
			m_userTravelNyaMessageId = userTravelNyaMessageId;
		}
	}
}
