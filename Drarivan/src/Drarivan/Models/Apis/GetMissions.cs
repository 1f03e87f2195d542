/*
 * Fetches the challenge board from /mission/index by posting cat level, fish pond level and
 * facility bits. The mission-completion requests derive from this class and reuse its fields and
 * constructor.
 */
using Drarivan.Networking;
using Drarivan.Models.Apis.Responses;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// チャレンジボード取得
	/// </summary>
	[EntryPoint("/mission/index")]
	public class GetMissions : Api<ChallengeBoardModel>
	{
		/// <summary>
		/// ネコレベル
		/// </summary>
		[PostParam("level")]
		protected int m_level;

		/// <summary>
		/// 釣り堀レベル
		/// </summary>
		[PostParam("fishLevel")]
		protected int m_fishLevel;

		/// <summary>
		/// 施設データBits
		/// </summary>
		[PostParam("facilities")]
		protected string m_facilities;

		public GetMissions() { }

		public GetMissions(int level, int fishLevel, Bits facilities)
		{
			m_level = level;
			m_fishLevel = fishLevel;
			// Bits is converted with ToString, so the facilities are posted as a string rather
			// than a number.
			m_facilities = facilities.ToString();
		}
	}
}
