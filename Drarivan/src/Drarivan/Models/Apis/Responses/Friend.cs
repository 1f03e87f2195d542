/*
 * Reply to ShowFriend describing another user. It carries their UserModel, whether they are liked,
 * whether they are a friend, a list of catfood strings and a butterfly flag, each read from its
 * own key.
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
	/// 仲間の情報
	/// </summary>
	public class Friend
	{
		[SerializableField("user")]
		protected UserModel m_user;

		[SerializableField("liked")]
		protected bool m_liked;

		[SerializableField("isFriend")]
		protected bool m_isFriend;

		/// <summary>
		/// Unlike the lists in Refresh and Traveler, this one has no initial value.
		/// </summary>
		[SerializableField("catfoods")]
		protected List<string> m_catfoods;

		[SerializableField("isButterfly")]
		protected bool m_isButterfly;

		public Friend() { }

		public UserModel user { get { return m_user; } }

		public bool liked { get { return m_liked; } }

		public bool isFriend { get { return m_isFriend; } }

		public List<string> catfoods { get { return m_catfoods; } }

		public bool isButterfly { get { return m_isButterfly; } }
	}
}
