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
    /// バージョン情報取得
    /// </summary>
    [EntryPoint("/ver/index")]
    public class GetVers : Api<VerModel> { }
}
