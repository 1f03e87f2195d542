/*
 * Stores per-event score data in Unity PlayerPrefs. Each key is a fixed prefix followed by the
 * event id and, for per-item values, the item id, with no separator between them. Each stored
 * value has a Get, Set (or Add) and Remove method. When a key is missing, getters fall back to 0,
 * -1, false or null. Server master data enters through SetScoreEventMasterServerModel and
 * SetScoreEventItemPointMasterServerModel, which pass it on to the individual setters. The item id
 * list is kept as one comma-joined string and read back by GetTargetItemList.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ScoreEventPrefsAccessor
{
    /// <summary>
    /// These three prefixes hold point values: the running gain per item, the event total, and the
    /// value recorded for the update check.
    /// </summary>
    private const string EVENT_GOT_POINT           = "ScoreEvent_GotPoint";
    private const string EVENT_TOTAL_POINT         = "ScoreEvent_TotalPoint";
    private const string EVENT_UPDATE_CHECK        = "ScoreEvent_EvolveCheck";

    /// <summary>
    /// Event state copied from the server master record: an enabled flag and two float remaining
    /// values.
    /// </summary>
    private const string EVENT_ID               = "ScoreEvent_EventId";
    private const string EVENT_REMAINING        = "ScoreEvent_EventRemaining";
    private const string PLAYABLE_REMAINING     = "ScoreEvent_PlayableRemaining";

    /// <summary>
    /// Banner display data; height and width are stored as strings, not as numbers.
    /// </summary>
    private const string ICON_IMAGE_NAME        = "ScoreEvent_IconImageName";
    private const string ICON_IMAGE_HEIGHT      = "ScoreEvent_IconImageHeight";
    private const string ICON_IMAGE_WIDTH       = "ScoreEvent_IconImageWidth";
    private const string URL                    = "ScoreEvent_URL";

    /// <summary>
    /// Per-item point values, and the comma-joined list of item ids that earn points in an event.
    /// </summary>
    private const string TARGET_ITEM            = "ScoreEvent_TargetItem";
    private const string TARGET_ITEM_LIST       = "ScoreEvent_TargetItemList";

    /// <summary>
    /// itemIdごとに獲得したイベントポイントの取得
    /// </summary>
    public static int GetItemCount(int scoreEventId, int itemId)
    {
        // The key is prefix, event id and item id joined as plain text; for example, event 5 and
        // item 12 give "ScoreEvent_GotPoint512". An unset key reads as 0.
        return PlayerPrefs.GetInt(EVENT_GOT_POINT + scoreEventId + itemId, 0);
    }

    /// <summary>
    /// itemIdごとに獲得したイベントポイントの保存
    /// </summary>
    public static void AddItemCount(int scoreEventId, int itemId, int count)
    {
        // Read-modify-write that adds count to the stored value, so a missing key starts from 0;
        // for example, a stored 30 with count 5 stores 35. A negative count lowers the tally.
        PlayerPrefs.SetInt(EVENT_GOT_POINT + scoreEventId + itemId, GetItemCount(scoreEventId, itemId) + count);
    }

    /// <summary>
    /// itemIdごとに獲得したイベントポイントのリセット
    /// </summary>
    public static void ResetItemCount(int scoreEventId, int itemId)
    {
        // Unlike RemoveItemCount, this keeps the key and writes 0, so PlayerPrefs.HasKey stays
        // true for it.
        PlayerPrefs.SetInt(EVENT_GOT_POINT + scoreEventId + itemId, 0);
    }

    /// <summary>
    /// itemIdごとに獲得したイベントポイントを削除
    /// </summary>
    public static void RemoveItemCount(int scoreEventId, int itemId)
    {
        PlayerPrefs.DeleteKey(EVENT_GOT_POINT + scoreEventId + itemId);
    }

    /// <summary>
    /// 獲得したイベントポイントの合計取得
    /// </summary>
    public static int GetTotalPoint(int scoreEventId)
    {
        return PlayerPrefs.GetInt(EVENT_TOTAL_POINT + scoreEventId, 0);
    }

    /// <summary>
    /// 獲得したイベントポイントの合計保存
    /// </summary>
    public static void SetTotalPoint(int scoreEventId, int point)
    {
        PlayerPrefs.SetInt(EVENT_TOTAL_POINT + scoreEventId, point);
    }

    /// <summary>
    /// 獲得したイベントポイントの合計削除
    /// </summary>
    public static void RemoveTotalPoint(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(EVENT_TOTAL_POINT + scoreEventId);
    }

    /// <summary>
    /// 獲得したイベントポイントの更新確認チェック
    /// </summary>
    public static bool IsUpdateCheckPointSame(int scoreEventId, int point)
    {
        // A missing key reads as -1, so with nothing recorded this returns false for any point
        // other than -1. For example, after SetUpdateCheckPoint(3, 120), point 120 gives true and
        // point 121 gives false.
        return PlayerPrefs.GetInt(EVENT_UPDATE_CHECK + scoreEventId, -1) == point;
    }

    /// <summary>
    /// 獲得したイベントポイントの更新確認チェック記録
    /// </summary>
    public static void SetUpdateCheckPoint(int scoreEventId, int point)
    {
        PlayerPrefs.SetInt(EVENT_UPDATE_CHECK + scoreEventId, point);
    }

    /// <summary>
    /// 獲得したイベントポイントの更新確認チェック削除
    /// </summary>
    public static void RemoveUpdateCheckPoint(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(EVENT_UPDATE_CHECK + scoreEventId);
    }

    /// <summary>
    /// イベントが有効か取得
    /// </summary>
    public static bool IsIdEnable(int scoreEventId)
    {
        // Only a stored 1 counts as enabled; a missing key reads as 0 and gives false.
        return PlayerPrefs.GetInt(EVENT_ID + scoreEventId, 0) == 1;
    }

    /// <summary>
    /// イベントの有効記録
    /// </summary>
    public static void SetIdEnable(int scoreEventId)
    {
        // Always writes 1; the event is disabled by deleting the key through RemoveIdEnable.
        PlayerPrefs.SetInt(EVENT_ID + scoreEventId, 1);
    }

    /// <summary>
    /// イベントの有効削除
    /// </summary>
    public static void RemoveIdEnable(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(EVENT_ID + scoreEventId);
    }

    /// <summary>
    /// イベント掲載終了時刻の取得
    /// </summary>
    public static float GetEventRemaining(int scoreEventId)
    {
        // A missing key returns 0f, which cannot be told apart from a stored zero.
        return PlayerPrefs.GetFloat(EVENT_REMAINING + scoreEventId, 0);
    }

    /// <summary>
    /// イベント掲載終了時刻の記録
    /// </summary>
    public static void SetEventRemaining(int scoreEventId, float eventRemaining)
    {
        PlayerPrefs.SetFloat(EVENT_REMAINING + scoreEventId, eventRemaining);
    }

    /// <summary>
    /// イベント掲載終了時刻の削除
    /// </summary>
    public static void RemoveEventRemaining(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(EVENT_REMAINING + scoreEventId);
    }

    /// <summary>
    /// イベントプレイ終了時刻の取得
    /// </summary>
    public static float GetPlayableRemaining(int scoreEventId)
    {
        return PlayerPrefs.GetFloat(PLAYABLE_REMAINING + scoreEventId, 0);
    }

    /// <summary>
    /// イベントプレイ終了時刻の記録
    /// </summary>
    public static void SetPlayableRemaining(int scoreEventId, float playableRemaining)
    {
        PlayerPrefs.SetFloat(PLAYABLE_REMAINING + scoreEventId, playableRemaining);
    }

    /// <summary>
    /// イベントプレイ終了時刻の削除
    /// </summary>
    public static void RemovePlayableRemaining(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(PLAYABLE_REMAINING + scoreEventId);
    }

    /// <summary>
    /// バナー画像名の取得
    /// </summary>
    public static string GetIconImageName(int scoreEventId)
    {
        // Returns null rather than an empty string when nothing has been stored for this event.
        return PlayerPrefs.GetString(ICON_IMAGE_NAME + scoreEventId, null);
    }

    /// <summary>
    /// バナー画像名の記録
    /// </summary>
    public static void SetIconImageName(int scoreEventId, string iconImageName)
    {
        PlayerPrefs.SetString(ICON_IMAGE_NAME + scoreEventId, iconImageName);
    }

    /// <summary>
    /// バナー画像名の削除
    /// </summary>
    public static void RemoveIconImageName(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(ICON_IMAGE_NAME + scoreEventId);
    }

    /// <summary>
    /// バナー画像の高さの取得
    /// </summary>
    public static string GetIconImageHeight(int scoreEventId)
    {
        // Returns the stored string as it is; no numeric conversion happens here.
        return PlayerPrefs.GetString(ICON_IMAGE_HEIGHT + scoreEventId, null);
    }

    /// <summary>
    /// バナー画像の高さの記録
    /// </summary>
    public static void SetIconImageHeight(int scoreEventId, string iconImageHeight)
    {
        PlayerPrefs.SetString(ICON_IMAGE_HEIGHT + scoreEventId, iconImageHeight);
    }

    /// <summary>
    /// バナー画像の高さの削除
    /// </summary>
    public static void RemoveIconImageHeight(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(ICON_IMAGE_HEIGHT + scoreEventId);
    }

    /// <summary>
    /// バナー画像の幅の取得
    /// </summary>
    public static string GetIconImageWidth(int scoreEventId)
    {
        return PlayerPrefs.GetString(ICON_IMAGE_WIDTH + scoreEventId, null);
    }

    /// <summary>
    /// バナー画像の幅の記録
    /// </summary>
    public static void SetIconImageWidth(int scoreEventId, string iconImageWidth)
    {
        PlayerPrefs.SetString(ICON_IMAGE_WIDTH + scoreEventId, iconImageWidth);
    }

    /// <summary>
    /// バナー画像の幅の削除
    /// </summary>
    public static void RemoveIconImageWidth(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(ICON_IMAGE_WIDTH + scoreEventId);
    }

    /// <summary>
    /// URLの取得
    /// </summary>
    public static string GetURL(int scoreEventId)
    {
        return PlayerPrefs.GetString(URL + scoreEventId, null);
    }

    /// <summary>
    /// URLの記録
    /// </summary>
    public static void SetURL(int scoreEventId, string url)
    {
        PlayerPrefs.SetString(URL + scoreEventId, url);
    }

    /// <summary>
    /// URLの削除
    /// </summary>
    public static void RemoveURL(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(URL + scoreEventId);
    }

    /// <summary>
    /// ポイントの取得
    /// </summary>
    public static int GetPoint(int scoreEventId, int itemId)
    {
        // Uses the same prefix, event id and item id concatenation as the item counts, but under
        // the TargetItem prefix; a missing key reads as 0.
        return PlayerPrefs.GetInt(TARGET_ITEM + scoreEventId + itemId, 0);
    }

    /// <summary>
    /// ポイントの記録
    /// </summary>
    public static void SetPoint(int scoreEventId, int itemId, int point)
    {
        PlayerPrefs.SetInt(TARGET_ITEM + scoreEventId + itemId, point);
    }

    /// <summary>
    /// ポイントの削除
    /// </summary>
    public static void RemovePoint(int scoreEventId, int itemId)
    {
        PlayerPrefs.DeleteKey(TARGET_ITEM + scoreEventId + itemId);
    }

    /// <summary>
    /// ポイント獲得アイテムリストの取得（','で区切られたString）
    /// </summary>

    private static string GetTargetItemListString(int scoreEventId)
    {
        // Raw comma-joined form written by SetScoreEventItemPointMasterServerModel; returns null
        // when missing.
        return PlayerPrefs.GetString(TARGET_ITEM_LIST + scoreEventId, null);
    }

    /// <summary>
    /// ポイント獲得アイテムリストの記録（','で区切られたString）
    /// </summary>
    private static void SetTargetItemList(int scoreEventId, string data)
    {
        PlayerPrefs.SetString(TARGET_ITEM_LIST + scoreEventId, data);
    }

    /// <summary>
    /// ポイント獲得アイテムリストの取得
    /// </summary>
    public static List<int> GetTargetItemList(int scoreEventId)
    {
        string result = GetTargetItemListString(scoreEventId);
        List<int> itemIds = new List<int>();
        // Missing or empty data gives an empty list instead of null.
        if (!string.IsNullOrEmpty(result))
        {
            // Each piece is parsed with int.Parse, which throws FormatException on any non-numeric
            // piece, including the empty piece that "1,,2" would produce.
            string[] items = result.Split(',');
            foreach (var item in items)
            {
                itemIds.Add(int.Parse(item));
            }
        }
        return itemIds;
    }

    /// <summary>
    /// ポイント獲得アイテムリストの削除
    /// </summary>
    public static void RemoveTargetItemList(int scoreEventId)
    {
        PlayerPrefs.DeleteKey(TARGET_ITEM_LIST + scoreEventId);
    }

    /// <summary>
    /// Copies one event's master record into prefs and marks the event enabled. It writes no points
    /// and no item list; those come only through SetScoreEventItemPointMasterServerModel.
    /// </summary>
    public static void SetScoreEventMasterServerModel(ScoreEventMasterServerModel model)
    {
        SetIdEnable(model.scoreEventId);
        SetEventRemaining(model.scoreEventId, model.eventRemaining);
        SetPlayableRemaining(model.scoreEventId, model.playableRemaining);
        SetIconImageName(model.scoreEventId, model.iconImageName);
        SetIconImageHeight(model.scoreEventId, model.iconImageHeight);
        SetIconImageWidth(model.scoreEventId, model.iconImageWidth);
        SetURL(model.scoreEventId, model.url);
    }

    /// <summary>
    /// Writes each item's point, then groups item ids by event in input order and stores one
    /// comma-joined list per event, replacing that event's previous list. For example, models
    /// (event 7, item 1), (7, 4) and (9, 2) store "1,4" for event 7 and "2" for event 9. Events
    /// absent from modelList keep their old list, and an empty modelList writes nothing.
    /// </summary>
    public static void SetScoreEventItemPointMasterServerModel(List<ScoreEventItemPointMasterServerModel> modelList)
    {
        //イベントごとにアイテムマスターサーバーモデルリストを作る
        Dictionary<int, List<string>> dict = new Dictionary<int, List<string>>();
        foreach (var model in modelList)
        {
            SetPoint(model.scoreEventId, model.itemId, model.point);
            if (!dict.ContainsKey(model.scoreEventId))
            {
                dict.Add(model.scoreEventId, new List<string>());
            }
            // A repeated item id for the same event is appended again, so it appears twice in the
            // stored list, while SetPoint keeps only the last point written.
            dict[model.scoreEventId].Add(model.itemId.ToString());
        }

        //１つのStringにしてデータ保存
        foreach (var scoreEventId in dict.Keys)
        {
            var itemIdList = dict[scoreEventId];
            // string.Join with "," produces the exact format that GetTargetItemList splits back
            // into ints.
            SetTargetItemList(scoreEventId, string.Join(",", itemIdList.ToArray()));
        }
    }
}
