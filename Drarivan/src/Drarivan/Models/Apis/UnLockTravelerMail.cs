/*
 * Posts one traveler message id to /user-travel-nya-message/unlock. It mirrors LockTravelerMail,
 * which posts the same field, and uses Null as its response type.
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
	/// たびとのメールを未読にする
	/// </summary>
	[EntryPoint("/user-travel-nya-message/unlock")]
	public class UnLockTravelerMail : Api<Null>
	{
		/// <summary>
		/// This is a long, the same type LockTravelerMail uses for the message id.
		/// </summary>
		[PostParam("userTravelNyaMessageId")]
		protected long m_userTravelNyaMessageId;

		public UnLockTravelerMail() { }

		public UnLockTravelerMail(long userTravelNyaMessageId)
		{
			m_userTravelNyaMessageId = userTravelNyaMessageId;
		}
	}
}
