/*
 * Holds the server's fishing event data: the event version id and how many fish have been
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

[Serializable]
public class FishingEventModel : BaseModel<FishingEventModel>
{
    public int versionId; // 釣りのバージョンID
    public int alreadyGotPresentNum; // お魚回収数
}
