/*
 * One page of followers: the entries, which may be absent, a flag saying whether another page
 * follows, and the total follower count.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class FriendFollowerListModel : BaseModel<FriendFollowerListModel>
{
    /// <summary>
    /// フォロワー一覧（無い場合あり）
    /// </summary>
    public List<FriendListInfoModel> friends;
    /// <summary>
    /// 次のリストがあるかどうか
    /// </summary>
    public bool hasNext;
    /// <summary>
    /// フォロワー数
    /// </summary>
    public int followerCount;
}
