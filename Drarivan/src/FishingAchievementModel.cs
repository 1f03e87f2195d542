/*
 * Serializable BaseModel holding acceptCount and three achievement values, one more than
 * FlowerAchieveServerModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

[Serializable]
public class FishingAchievementModel : BaseModel<FishingAchievementModel>
{
    public int acceptCount;
    public int achieve1;
    public int achieve2;
    public int achieve3;
}
