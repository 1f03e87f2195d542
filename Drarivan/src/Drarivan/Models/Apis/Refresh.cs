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
    /// 引き継ぎキー発行 & 継続ログイン
    /// </summary>
    [EntryPoint("/user/refresh")]
    public class Refresh : Api<Responses.Refresh> { }
}
