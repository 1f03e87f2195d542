/*
 * A serializable model whose single field carries recommended users as FriendListInfoModel
 * entries.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class RecommendUserListModel : BaseModel<RecommendUserListModel>
{
    /// <summary>
    /// おすすめユーザー一覧（無い場合あり）
    /// </summary>
    public List<FriendListInfoModel> randomUsers;

}
