using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

/// <summary>
/// Base for response models; the type parameter is the concrete subclass so Serialize can write it
/// as its own type.
/// </summary>
[Serializable]
public class BaseModel<T> : IErrorResponseModel where T : BaseModel<T>
{
    public List<string> error;
    public List<string> clearCache;
    public string message;
    public Maintenance maintenance;
    public bool m;
    public string update;
    public int id;
    public string uhkey;
    public int sd;

    public BaseModel() { }

    public int serverDate { get { return sd; } }

    public string Serialize()
    {
        // The cast relies on T being this object's actual type; a mismatch passes null to the
        // serializer.
        return JSONSerializer.Serialize<T>(this as T);
    }

    public bool IsError()
    {
        // A null or empty error list both count as success.
        return error != null && error.Count > 0;
    }

    public ErrorCode GetErrorCode()
    {
        if (IsError())
        {
            // The first error entry must be numeric; a non-numeric code makes int.Parse throw.
            return (ErrorCode)int.Parse(error[0]);
        }
        return ErrorCode.NON_ERROR;
    }

    public string GetErrorNumber()
    {
        if (IsError())
        {
            // Returns the raw first entry without parsing, so it never throws on odd codes.
            return error[0];
        }
        return string.Empty;
    }

    public string GetErrorMessage()
    {
        if (IsError())
        {
            // With a code but no message, a localized fatal network text is shown instead.
            if (error.Count > 1)
            {
                return error[1];
            }
            return GameString.GetString("NETWORK_ERROR_FATAL", false, true);
        }
        return string.Empty;
    }

    /// <summary>
    /// Empty by default; subclasses may override it.
    /// </summary>
    public virtual void Remove(int id)
    {
    }
}

[Serializable]
public class Maintenance
{
    public bool status;
    public string message;
}

/// <summary>
/// The generic argument only marks the socket model; its own base type is fixed to this wrapper.
/// </summary>
public class BaseWebSocketModel<T> : BaseModel<BaseWebSocketModel<T>>
{
    public string token;
    public long timeStamp;
    public int status;
    public bool isCtrl;
    public int msgType;
}

public class CommonItemModel
{
    public ItemList itemID;
    public int cnt;
}

[Serializable]
public class CheckRubyModel : BaseModel<CheckRubyModel>
{
    public MyModel my;
    public int useRubyCount;
}

[Serializable]
public class CatfoodGetItemModel : BaseModel<CatfoodGetItemModel>
{

    public int type;
    public int itemId;
    public int count;
    public string text;

    /// <summary>
    /// 商品アイテムのタイプを取得する
    /// </summary>
    public ItemList GetItemType()
    {

        // Type 1 and 2 are fixed currencies; other types resolve through the item table, where an
        // unknown id leaves a null entry and ObjectName throws.
        if (type == 1)
        {
            return ItemList.RUBY;
        }
        else if (type == 2)
        {
            return ItemList.COIN;
        }
        else
        {
            var itemData = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectId == itemId);
            return itemData.ObjectName;
        }
    }
}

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

[Serializable]
public class BackupIslandList
{
    public string island_1;
    public string island_2;
}

[Serializable]
public class IslandPartialModel : BaseModel<IslandPartialModel>
{

    public string common;
    public string island_1;
    public string island_2;
}

[Serializable]
public class FriendIslandSubData : BaseModel<FriendIslandSubData>
{
    public List<string> eventList;
}

[Serializable]
public class FriendIslandPartialModel : BaseModel<FriendIslandPartialModel>
{

    // 共通データStringを連結した文字列
    public string common;

    // 1番目の島データStringを連結した文字列
    public string island_1;

    // 2番目の島データStringを連結した文字列
    public string island_2;

    // いいね! 済みか
    public bool alreadyLike;

    // フレンド済みか
    public bool alreadyFriend;

    // ごはん(たびから)か
    public bool isCatfood;

    // バタフライエフェクト中か
    // バタフライエフェクト get フレンドすることでバタフライエフェクトに参加するので「フレンド」になる。
    public bool isButterfly;

    // フニャッシー中か
    public bool isFunassyi;

    public FriendIslandSubData subData;
}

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

[Serializable]
public class FriendListModel : BaseModel<FriendListModel>
{
    /// <summary>
    /// フレンド一覧（無い場合あり）
    /// </summary>
    public List<FriendListInfoModel> friends;
    /// <summary>
    /// 自分の島情報
    /// </summary>
    public FriendListInfoModel myIsland;
}

[Serializable]
public class RecommendUserListModel : BaseModel<RecommendUserListModel>
{
    /// <summary>
    /// おすすめユーザー一覧（無い場合あり）
    /// </summary>
    public List<FriendListInfoModel> randomUsers;

}

[Serializable]
public class FriendFollowModel : BaseModel<FriendFollowModel>
{

    /// <summary>
    ///  フレンドを取得しているか
    /// </summary>
    public bool alreadyFriend;
}

[Serializable]
public class DecoHasEvolvedRecvModel : BaseModel<DecoHasEvolvedRecvModel>
{
    public bool hasEvolved;
    public int point;

    public DecoHasEvolvedRecvModel() { }

    /// <summary>
    /// Builds the result on the client without a server reply.
    /// </summary>
    public DecoHasEvolvedRecvModel(bool hasEvolved, int point)
    {
        this.hasEvolved = hasEvolved;
        this.point = point;
    }
}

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

[Serializable]
public class FriendInviteModel : BaseModel<FriendInviteModel>
{
    public int FriendUserId;
}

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

[Serializable]
public class CustomerAchievementRank
{
    /// <summary>
    /// お客さんの受け取り上限有無
    /// </summary>
    public bool hasAccepted;
}

public class EmptyModel : BaseModel<EmptyModel>
{
}

[Serializable]
public class BackupModel : BaseModel<BackupModel>
{
    public string seed;
}

/// <summary> AssetBundle用ModelClass </summary>
[Serializable]
public class AssetBundleModel : BaseModel<AssetBundleModel>
{
    public string name;
    public int version;
}
