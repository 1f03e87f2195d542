/*
 * Posts a user id to /user/show and reads the reply as a Friend describing that user.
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
	/// 仲間の情報を取得
	/// </summary>
	[EntryPoint("/user/show")]
	public class ShowFriend : Api<Responses.Friend>
	{
		[PostParam("userId")]
		protected int m_userId;

		/// <summary>
		/// Leaves the user id at 0.
		/// </summary>
		public ShowFriend() { }

		public ShowFriend(int userId)
		{
			m_userId = userId;
		}
	}
}
