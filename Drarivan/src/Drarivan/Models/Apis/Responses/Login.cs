/*
 * Reply to the Login request, carrying the user's UserModel and a boolean logger flag read from
 * the "user" and "logger" keys.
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
	/// ログインモデル.
	/// </summary>
	public class Login
	{
		[SerializableField("user")]
		protected UserModel m_user;

		[SerializableField("logger")]
		protected bool m_logger;

		public Login() { }

		public UserModel user { get { return m_user; } }

		public bool logger { get { return m_logger; } }
	}
}
