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
    /// 旅人報酬情報取得
    /// </summary>
    [EntryPoint("/user-travel-nya-book-achievement/index")]
    public class GetTravelerBookAchievement : Api<TravelerBookItemAchievementModel> { }
}
