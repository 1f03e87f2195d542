/*
 * Friend island response: the island save data string, like and friend flags, event state flags,
 * and extra event data in subData.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class FriendIslandGetIslandModel : BaseModel<FriendIslandGetIslandModel>
{

    public string saveData;
    public bool alreadyLike;
    public bool alreadyFriend;
    public bool isCatfood;
    // バタフライエフェクト get フレンドすることでバタフライエフェクトに参加するので「フレンド」になる。
    public bool isButterfly;
    public bool isFunassyi;
    public FriendIslandSubData subData;
}
