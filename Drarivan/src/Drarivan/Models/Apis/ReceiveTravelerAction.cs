/*
 * Posts a traveler id and an action type to the port receive entry point and expects no reply body
 * (Null).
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
	/// たびの演出が完了しかつ引退する
	/// </summary>
	[EntryPoint("/user-travel-nya-port/receive")]
	public class ReceiveTravelerAction : Api<Null>
	{
		[PostParam("userTravelNyaId")]
		protected int m_userTravelNyaId;
		[PostParam("actionType")]
		protected UserTravelerActionTypeModel m_actionType;

		public ReceiveTravelerAction() { }

		/// <summary>
		/// Both values are stored as given and posted as userTravelNyaId and actionType. The empty
		/// constructor leaves the id at 0 and the action type at its default.
		/// </summary>
		public ReceiveTravelerAction(int userTravelNyaId, UserTravelerActionTypeModel actionType)
		{
			m_userTravelNyaId = userTravelNyaId;
			m_actionType = actionType;
		}
	}
}
