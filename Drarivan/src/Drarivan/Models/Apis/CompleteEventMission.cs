/*
 * Claims an event mission reward: the mission id is posted together with the level, fish level and
 * facilities fields set by the GetMissions constructor.
 */
using Drarivan.Networking;
using Drarivan.Models.Apis.Responses;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// イベントミッション達成報酬受け取り
	/// </summary>
	[EntryPoint("/mission/complete-event")]
	public class CompleteEventMission : GetMissions
	{
		/// <summary>
		/// 達成したミッションのID
		/// </summary>
		[PostParam("missionId")]
		protected int m_missionId;

		public CompleteEventMission() { }

		public CompleteEventMission(int level, int fishLevel, Bits facilities, global::MissionModel model)
			: base(level, fishLevel, facilities)
		{
			// Only the mission's mid is taken from the model.
			m_missionId = model.mid;
		}
	}
}
