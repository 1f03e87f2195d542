/*
 * Serializable reply data: a count of entries at their receive limit, plus a list of
 * CustomerAchievementRank entries that each flag that limit.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class CustomerAchievementModel : BaseModel<CustomerAchievementModel>
{
    /// <summary>
    /// 受け取り上限に達している数
    /// </summary>
    public int acceptCount;

    /// <summary>
    /// 覚醒条件情報
    /// </summary>
    public List<CustomerAchievementRank> ranks;
}
