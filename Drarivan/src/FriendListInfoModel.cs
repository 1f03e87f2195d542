/*
 * One friend list entry: the friend's details and fireworks state, which FriendIslandIcon uses to
 * name the island and show fireworks.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class FriendListInfoModel
{
    /// <summary>
    /// 詳細情報
    /// </summary>
    public FriendListDetailModel friendDetail;

    /// <summary>
    /// 打ち上げ花火残弾数
    /// </summary>
    public FireworksInfoModel fireworks;
}
