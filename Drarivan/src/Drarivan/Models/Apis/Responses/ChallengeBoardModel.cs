/*
 * Response shared by GetMissions, the mission-completion requests and UpdateMissions. It holds the
 * mission list, a title and a next count, each read from its own reply key and exposed through a
 * read-only property.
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
	/// Challenge Board response
	/// </summary>
	public class ChallengeBoardModel
	{
		[SerializableField("missions")]
		protected List<MissionModel> m_missions;

		[SerializableField("title")]
		protected MissionTitleModel m_title;

		[SerializableField("nextCount")]
		protected long m_nextCount;

		public ChallengeBoardModel() { }

		public List<MissionModel> missions { get { return m_missions; } }

		public MissionTitleModel title { get { return m_title; } }

		public long nextCount { get { return m_nextCount; } }
	}
}
