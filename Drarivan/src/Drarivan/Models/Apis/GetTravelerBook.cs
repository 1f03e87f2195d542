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
    /// 旅人一覧取得
    /// </summary>
    [EntryPoint("/data/travel-nya-book")]
    public class GetTravelerBook : Api<List<TravelerBookItemModel>> { }
}
