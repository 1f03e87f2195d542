/*
 * Response to a follow request, telling whether the user was already a friend.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class FriendFollowModel : BaseModel<FriendFollowModel>
{

    /// <summary>
    ///  フレンドを取得しているか
    /// </summary>
    public bool alreadyFriend;
}
