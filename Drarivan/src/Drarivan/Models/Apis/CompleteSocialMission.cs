/*
 * Claims a social mission reward by posting the mission id plus the level, fish level and facility
 * fields that the GetMissions base constructor fills in.
 */
using Drarivan.Networking;
using Drarivan.Models.Apis.Responses;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// ソーシャルミッション達成報酬受け取り
	/// </summary>
	[EntryPoint("/mission/complete-social")]
	public class CompleteSocialMission : GetMissions
	{
		/// <summary>
		/// 達成したミッションのID
		/// </summary>
		[PostParam("missionId")]
		protected int m_missionId;

		public CompleteSocialMission() { }

		public CompleteSocialMission(int level, int fishLevel, Bits facilities, global::MissionModel model)
			: base(level, fishLevel, facilities)
		{
			// Stores the model's mid as the posted mission id.
			m_missionId = model.mid;
		}
	}
}
