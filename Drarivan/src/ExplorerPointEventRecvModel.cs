/*
 * Serializable response model holding a string key and an integer count of presents already
 * received, built on the shared BaseModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

[Serializable]
public class ExplorerPointEventRecvModel : BaseModel<ExplorerPointEventRecvModel>
{

    /// <summary>
    /// 回収結果のキー
    /// </summary>
    public string key;

    /// <summary>
    /// クリア済み数
    /// </summary>
    public int alreadyGotPresentNum;
}
