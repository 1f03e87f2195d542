/*
 * Friend island response with the save data split into a common string and two island strings. It
 * also carries the same like, friend and event flags and subData as the whole-island response.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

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
