/*
 * Follow list response: the followed islands, which may be absent, plus the player's own island
 * entry.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class FriendFollowListModel : BaseModel<FriendFollowListModel>
{
    /// <summary>
    /// フォロー一覧（無い場合あり）
    /// </summary>
    public List<FriendListInfoModel> friends;
    /// <summary>
    /// 自分の島情報
    /// </summary>
    public FriendListInfoModel myIsland;
}
