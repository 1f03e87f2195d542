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
    /// setting_cmn_002 はじめるボタンタップ
    /// </summary>
    [EntryPoint("/actionlog/pushstart")]
    public class PushStart : Api<Null> { }
}
