/*
 * Guides the purchase of the donut shop and its first cooking action. The early steps hand arrows
 * and tap waits to base helpers. Update caches the donut shop once it exists and advances
 * WAIT_END_BUILD when the shop reports IsOpening. WAIT_OPEN_POPUP then branches on whether the
 * shop exists and what it is already making.
 */
using UnityEngine;

public class Tutorial_Island2_Opening5 : TutorialBase2<Tutorial_Island2_Opening5>
{
    public enum StateList
    {
        UNLOCK_FACILITY_SHELF = 0,  // 施設の棚、ボタンのロック解除
        WAIT_PURCHASE_DONUTSHOP1,   // 施設の棚、ボタンをタップするまで待機
        WAIT_PURCHASE_DONUTSHOP2,   // 施設の新規購入画面でドーナツショップをタップするまで待機
        WAIT_PURCHASE_DONUTSHOP3,   // 施設の新規購入画面で購入ボタンをタップするまで待機
        WAIT_END_BUILD,             // 施設の建設完了まで待機
        SPEECH59,                   // セリフ表示
        WAIT_OPEN_POPUP,            // ドーナツショップのポップアップ表示または客離散まで待機
        WAIT_CREATE1,               // ドーナツのチュートリアル1
        WAIT_CREATE2,               // ドーナツのチュートリアル2
    }

    public static Tutorial_Island2_Opening5 sInstance;

    /// <summary>
    /// Filled in Update from TutorialUtility.GetDonutShop; it stays null until that returns a
    /// transform, and the lookup repeats every frame until then.
    /// </summary>
    private ProcessingFacilityManager m_DonutShop = null;

    /// <summary>
    /// 施設の棚ボタンをタップできるか
    /// </summary>
    public bool IsUnlockedBuildShelf()
    {
        // True for any Progress of zero or more; for example, 0 at UNLOCK_FACILITY_SHELF gives
        // true, and only a negative Progress gives false.
        return 0 <= Progress;
    }

    /// <summary>
    /// 施設の棚購入ボタンデリゲート
    /// </summary>
    public void UNLOCK_FACILITY_SHELF()
    {
        SaveProgress();
        NextTutorial(0f);
    }

    /// <summary>
    /// 施設の棚購入ボタンをタップするまで待機
    /// </summary>
    public void WAIT_PURCHASE_DONUTSHOP1()
    {
        SetArrowOnShopButtonAndWait(ShopType.BUILDING);
    }

    /// <summary>
    /// 施設の新規購入画面でドーナツショップをタップするまで待機
    /// </summary>
    public void WAIT_PURCHASE_DONUTSHOP2()
    {
        SetArrowOnShopItemAndWait(FACILITY_ID.DONUTSHOP.ToString(), true, false, false, false);
    }

    /// <summary>
    /// 施設の新規購入画面で購入ボタンをタップするまで待機
    /// </summary>
    public void WAIT_PURCHASE_DONUTSHOP3()
    {
        WaitPurchaseObjectIfEndForceDisposition(FACILITY_ID.DONUTSHOP.ToString());
    }

    /// <summary>
    /// ドーナツショップの建設終了待ち
    /// </summary>
    public void WAIT_END_BUILD()
    {
        // Only saves; Update advances once the cached shop reports IsOpening.
        SaveProgress();
    }

    /// <summary>
    /// 島2 チュートリアル「ドーナツって作れるの?!」
    /// </summary>
    public void SPEECH59()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 59, 0.0f, true);
    }

    /// <summary>
    /// ドーナツショップのポップアップが表示されるまで待つ
    /// </summary>
    public void WAIT_OPEN_POPUP()
    {
        SaveProgress();

        // With no shop found there is nothing to point at, so the step is skipped.
        if (m_DonutShop == null)
        {
            NextTutorial(0f);
        }
        else
        {
            // If the old-fashioned donut is already being made, the tutorial ends rather than
            // asking for it again.
            if (m_DonutShop.IsCreatingItem(ItemList.DONUTOLDFASHIONED))
            {
                // オールドファッションを作っている場合は、強制終了
                QuitTutorial();
            }
            else
            {
                // The arrow sits at offset (0, 3.5, 4) from the shop, and the popup wait is keyed
                // by the DONUTSHOP name.
                ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.FACILITY, m_DonutShop.transform, new Vector3(0f, 3.5f, 4f), FACILITY_ID.DONUTSHOP.ToString());
            }
        }
    }

    public void WAIT_CREATE1()
    {
        // Sets PrevTutorialOffset to 1 before waiting on Button_0 of the facility popup.
        PrevTutorialOffset = 1;
        ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.FACILITY, "Button_0");
    }

    public void WAIT_CREATE2()
    {
        ActiveArrowAndWaitTapButton(Tutorial.ButtonType.FACILITY_COOK);
    }


    protected override void Update()
    {
        base.Update();

        if (sInstance == null)
        {
            sInstance = this;
        }

        if (m_DonutShop == null)
        {
            Transform trans = TutorialUtility.GetDonutShop();

            if (trans != null)
            {
                m_DonutShop = trans.GetComponent<ProcessingFacilityManager>();
            }
        }

        StateList eState = (StateList)Progress;

        switch (eState)
        {
            case StateList.WAIT_END_BUILD:
            {
                // The null test is needed because the shop may not have been found yet when this
                // state starts.
                if (m_DonutShop != null && m_DonutShop.IsOpening)
                {
                    NextTutorial(0f);
                }
            }

            break;
        }
    }
}
