using System.Collections.Generic;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// 達成済みミッション一覧取得
	/// </summary>
	[EntryPoint("/mission/archive")]
	public class GetArchivedMissions : Api<List<MissionModel>> { }
}
