/*
 * Plain serializable record of four integers for one event's point currency, extending BaseModel
 * with itself as the type argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

[Serializable]
public class EventCurrencyStatusModel : BaseModel<EventCurrencyStatusModel>
{
    /// <summary>
    /// Event these point counts belong to.
    /// </summary>
    public int eventId;

    /// <summary>
    /// ポイントのアイテムID
    /// </summary>
    public int itemId;

    /// <summary>
    /// 所持しているポイント数
    /// </summary>
    public int count;

    /// <summary>
    /// 獲得済みのポイント総数
    /// </summary>
    public int totalCount;

}
