/*
 * Serializable response model holding a win flag and the number of rubies won, with the upper-case
 * field names as they stand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

[Serializable]
public class ExplorerRubyLotteryModel : BaseModel<ExplorerRubyLotteryModel>
{

    /// <summary>
    /// 当選判定
    /// </summary>
    public bool IS_WIN;

    /// <summary>
    /// 当選したルビー
    /// </summary>
    public int RUBY_COUNT;
}
