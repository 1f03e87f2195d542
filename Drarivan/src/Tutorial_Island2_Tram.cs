/*
 * Waits for six total orders, shows a speech, then swings the camera to the tram and advances when
 * the camera callback runs. Update polls the order count, and OnTappedTram ends the tutorial from
 * any step.
 */
using System;
using UnityEngine;

/// <summary>
/// 島2 チュートリアル「レトロ列車が止まった！」
/// </summary>
public class Tutorial_Island2_Tram : TutorialBase2<Tutorial_Island2_Tram>
{
    /// <summary>
    /// 島2 チュートリアル「レトロ列車が止まった！」
    /// </summary>
    public enum StateList
    {
        WAIT_CLEAR_ORDER_COUNT_6 = 0,   // 総オーダー数 が 6 以上になったら処理終了
        SPEECH65,                       // セリフ
        FOCUS_TRAM,                     // レトロトラムにフォーカスする
    }

    public static Tutorial_Island2_Tram sInstance = null;
    /// <summary>
    /// Taken lazily from MapController in FOCUS_TRAM and kept afterwards.
    /// </summary>
    private TramController m_TramController = null;

    private static Vector3 m_GameCameraOffset = new Vector3(0f, 3f, -1f);

    /// <summary>
    /// 総オーダー数 が 6 以上
    /// </summary>
    public void WAIT_CLEAR_ORDER_COUNT_6()
    {
        SaveProgress();
        // オーダー完了を監視したら OK
    }

    /// <summary>
    /// 島2 チュートリアル「レトロ列車が止まった！」
    /// </summary>
    public void SPEECH65()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 65, 0f, true);
    }

    /// <summary>
    /// レトロトラムにフォーカスAPI
    /// </summary>
    public void FOCUS_TRAM()
    {
        SaveProgress();

        if (m_TramController == null)
        {
            m_TramController = MapController.sInstance.m_tramObject;
        }

        System.Action action = null;
        // NextTutorial runs only from this callback, so the step ends when the camera move calls
        // back rather than immediately.
        action = delegate
        {
            NextTutorial(0f);
        };

        // トラムにフォーカス
        GameCamera.MoveHighSpeed((Vector2)m_TramController.transform.localPosition, -1f, action);
    }

    protected override void Update()
    {
        base.Update();

        if (sInstance == null)
        {
            sInstance = this;
        }

        StateList eState = (StateList)Progress;

        switch (eState)
        {
            case StateList.WAIT_CLEAR_ORDER_COUNT_6:
            {
                int total = CustomerManager.sInstance.LotContoller.TotalOrder;

                // For example, a total of 5 keeps waiting, while 6 or more advances.
                if (6 <= total)
                {
                    NextTutorial(0f);
                }
            }

            break;
        }
    }

    /// <summary>
    /// トラムがタップされた
    /// </summary>
    public void OnTappedTram()
    {
        // Quits whatever the current Progress value is.
        QuitTutorial();
    }
}
