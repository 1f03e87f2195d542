/*
 * Refresh reply: the traveler data under travelNya and the hide-and-seek events under hideSeeks.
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
	public class Refresh
	{
		[SerializableField("travelNya")]
		protected UserTravelerModel m_traveler;
		/// <summary>
		/// Unlike travelNya, this field is marked Optional and starts as an empty list rather than
		/// null.
		/// </summary>
		[Optional]
		[SerializableField("hideSeeks")]
		protected List<UserHideSeekEventModel> m_hideSeeks = new List<UserHideSeekEventModel>();

		public Refresh() { }

		public UserTravelerModel traveler { get { return m_traveler; } }

		public List<UserHideSeekEventModel> hideSeeks { get { return m_hideSeeks; } }
	}
}
