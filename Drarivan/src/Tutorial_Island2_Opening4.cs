/*
 * Runs a short reward sequence. Update waits until the total order count reaches two, the
 * merchant-cat speeches play in turn, ADDCATCOIN grants a cat-coin amount read from item data, and
 * a red-apron cat speech closes it. Every step saves progress first; only the order wait and the
 * coin grant call NextTutorial.
 */
using UnityEngine;

/// <summary>
/// 島2 チュートリアル「手動って難しい?！」
/// </summary>
public class Tutorial_Island2_Opening4 : TutorialBase2<Tutorial_Island2_Opening4>
{
    /// <summary>
    /// 島2 チュートリアル「手動って難しい?！」
    /// </summary>
    public enum StateList
    {
        WAIT_CLEAR_ANY_ORDER = 0,   // WAIT order completion
        AKINDOSPEECH48,             // SPEECH order completion
        AKINDOSPEECH49,             // SPEECH order completion
        AKINDOSPEECH50,             // SPEECH order completion
        ADDCATCOIN,                 // Send Ruby
        SPEECH58,                   // SPEECH red-eproncat
    };

    /// <summary>
    /// Claimed by the first instance whose Update runs.
    /// </summary>
    public static Tutorial_Island2_Opening4 sInstance;

    /// <summary>
    /// オーダー完了を待つ
    /// </summary>
    public void WAIT_CLEAR_ANY_ORDER()
    {
        SaveProgress();

        // 指定無しのオーダーをクリアすればＯＫ
    }

    /// <summary>
    /// あきんどねこ「はい! 注文完成です」
    /// </summary>
    public void AKINDOSPEECH48()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 48, 0f, true);
    }

    /// <summary>
    /// あきんどねこ「ありがとうございます」
    /// </summary>
    public void AKINDOSPEECH49()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 49, 0f, true);
    }

    /// <summary>
    /// あきんどねこ「こちら報酬です」
    /// </summary>
    public void AKINDOSPEECH50()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 50, 0f, true);
    }

    public void ADDCATCOIN()
    {
        SaveProgress();

        // The amount is the CatCoin field of entry 2381 in m_ItemList, so changing that entry
        // changes the reward.
        int cat_coin = GameController.sInstance.m_ItemList.Param[2381].CatCoin;
        // Credits the coins to the player under the "tutorial" tag, then adds the same amount to
        // the displayed count.
        PlayerController.AddCatCoin(cat_coin, "tutorial");
        PlayerController.AddDisplayCatCoin(cat_coin, true);
        NextTutorial(0f);
    }

    /// <summary>
    /// SPEECH58「動いている船は…」
    /// </summary>
    public void SPEECH58()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 58, 0f, true);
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
            case StateList.WAIT_CLEAR_ANY_ORDER:
            {
                // TotalOrder is read every frame; for example, 1 keeps waiting and 2 or more
                // advances. Because it is a running total, orders finished before this step also
                // count.
                int total = CustomerManager.sInstance.LotContoller.TotalOrder;
                bool bIsClearAnyOrder = false;

                if (2 <= total)
                {
                    bIsClearAnyOrder = true;
                }

                if (bIsClearAnyOrder)
                {
                    NextTutorial(0f);
                }
            }

            break;
        }
    }
}
