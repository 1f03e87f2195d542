/*
 * Builds the POST body of the mission update call, which returns a ChallengeBoardModel. The filled
 * constructor wraps each given MissionModel in a MissionProgressModel and stores the cat level,
 * fish level and facility bits as a string.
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
	/// チャレンジボードアップデート
	/// </summary>
	[EntryPoint("/mission/update")]
	public class UpdateMissions : Api<ChallengeBoardModel>
	{
		/// <summary>
		/// ミッションデータ
		/// </summary>
		[PostParam("missions")]
		protected List<MissionProgressModel> m_missions;

		/// <summary>
		/// ネコレベル
		/// </summary>
		[PostParam("level")]
		protected int m_level;

		/// <summary>
		///釣り堀レベル
		/// </summary>
		[PostParam("fishLevel")]
		protected int m_fishLevel;

		/// <summary>
		/// 施設データBits
		/// </summary>
		[PostParam("facilities")]
		protected string m_facilities;

		/// <summary>
		/// Leaves every field at its default, so m_missions stays null.
		/// </summary>
		public UpdateMissions() { }

		public UpdateMissions(IEnumerable<global::MissionModel> models, int level, int fishLevel, Bits facilities)
		{
			// A fresh list is made on each call, so an empty sequence gives an empty list; a null
			// models throws at the foreach.
			m_missions = new List<MissionProgressModel>();
			foreach (var m in models)
			{
				m_missions.Add(new MissionProgressModel(m));
			}
			m_level = level;
			m_fishLevel = fishLevel;
			// Only the string form of the Bits is kept.
			m_facilities = facilities.ToString();
		}
	}
}
