/*
 * A lazily created singleton that holds one explorer point event's save data: the event key, how
 * many times points were added, the running point total and a present count. Callers compare the
 * current key with IsNewEvent and call Initialize to reset the counters and enable the event board
 * objects. ChangeToPoint turns collected ore counts into points, AddPoint adds them, and
 * IsReachToAchievement, called with that same amount, tells whether the addition crossed a target
 * in the event's table. SendExplorerEventData posts the totals and opens the event news dialog.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// おいしいエクスプローラーのイベント中の処理をまとめたクラス
/// 当クラスはシングルトンに繋がっているので、ステートの中に保持することはしない
/// </summary>
public class ExplorerPointEventController
{
    //pointの種類
    //鉱坑エリア内で採れる鉱石の種類ごとに加算する量を定義しておく
    private const int SILVER_POINT	= 1;  //銀の場合
    private const int GOLD_POINT	= 2;  //金の場合
    private const int DIAMOND_POINT = 10; //ダイヤの場合

    private static ExplorerPointEventController m_Instance = null;

    public ExplorerPointEventSaveModel m_SaveData	= new ExplorerPointEventSaveModel();

    private ExplorerPointEventController() { }
    // Gets the instance.
    public static ExplorerPointEventController I
    {
        get { return GetInstance(); }
    }
    //インスタンスの生成
    private static ExplorerPointEventController GetInstance()
    {

        if (m_Instance == null)
        {
            m_Instance = new ExplorerPointEventController();
        }

        return m_Instance;
    }

    /// <summary>
    /// おいしいエクスプローラー開幕時処理
    /// </summary>
    public bool IsNewEvent(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }
        // A null or empty key is never treated as new; any other key that differs from the stored
        // one is, and Initialize then stores it.
        return m_SaveData.key != key;
    }

    public void Initialize(string key)
    {
        m_SaveData.key = key;
        m_SaveData.count = 0;
        m_SaveData.point = 0;
		m_SaveData.presentNum = 0; //最初からもらえる報酬はないので
		

        EventObjectsController.I.EnableBoardAction();
        EventObjectsController.I.ShowBalloon();
    }

    /// <summary>
    /// 回数とポイントを加算する
    /// </summary>
    public void AddPoint(string key, int point)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        // count counts calls, not points: AddPoint(k, 12) followed by AddPoint(k, 0) leaves count
        // 2 and point 12. The key is only checked for emptiness and is not compared with the
        // stored key.
        m_SaveData.count += 1;
        m_SaveData.point += point;
    }

    /// <summary>
    /// 保持しているPointを参照して、目標Pointに到達出来るかどうか 
    /// </summary>
    public bool IsReachToAchievement(int point)
    {
        //保存されているポイント
        int curPoint	= m_SaveData.point;

        //加算前のポイントに変換
        int curPrev		= m_SaveData.point - point;

        // The argument must be the amount most recently passed to AddPoint, so (prev, cur] is the
        // range just covered. Example: targets {10, 30}, total 32 after adding 5 gives prev 27. 30
        // lies in (27, 32] and returns true, while 10 does not. Each target is therefore reported
        // once, on the addition that crosses it, whatever the table order.
        int[] table		= EventController.EXPLORER_POINT_EVENT.targets;
        for (int i = 0; i < table.Length; i++)
        {
            if (curPrev < table[i] && table[i] <= curPoint)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// イベント終了時、総獲得Pointを送信します
    /// </summary>
    public void SendExplorerEventData()
    {
        ExplorerPointEventSaveModel saveData = this.m_SaveData;

        Debug.Log("@@@ Key : " + saveData.key + " Point : " + saveData.point + " Count : " + saveData.count);

        EventNewsDialog eventNewsDialog = UIController.GetDialog<EventNewsDialog>("DialogEventNews");
        // The success callback lets the dialog load its web page; failure only writes a log line.
        WebRequest.sInstance.setExplorerPointEventParameters(eventNewsDialog, saveData.key, saveData.point, saveData.count
            , (ExplorerPointEventRecvModel result) =>
            {
                eventNewsDialog.EnableLoadWebPage();
                Debug.Log("Success Request");
            }
            , () =>
            {
                Debug.Log("Failed Request");
            }
        );
        // Runs straight after the request is issued and does not wait for either callback.
        UIController.sInstance.OpenEventNewsDialog(EventController.EXPLORER_POINT_EVENT.url, false);
    }

    /// <summary>
    /// ImportantItemsListから、該当する鉱石の本数を計算し、アチーブメントポイントに変換する
    /// </summary>
    public int ChangeToPoint(Dictionary<ItemList, int> ores)
    {
        int point = 0;

        //ポイントを計算して返す
        foreach (var ore in ores)
        {
            // Weights are silver 1, gold 2 and diamond 10, so {silver 3, gold 2, diamond 1} gives
            // 3 + 4 + 10 = 17. Other items add nothing, and an empty dictionary gives 0.
            switch(ore.Key)
            {
                case ItemList.EXPLORERSILVER:
                    point += (SILVER_POINT * ore.Value);
                    break;
                case ItemList.EXPLORERGOLD:
                    point += (GOLD_POINT * ore.Value);
                    break;
                case ItemList.EXPLORERDIAMOND:
                    point += (DIAMOND_POINT * ore.Value);
                    break;
                default:	//該当しないので処理はしない
                    break;
            }
        }

        return point;
    }

}
