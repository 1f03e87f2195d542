/*
 * Drives a step-by-step guide through the customer book. Progress indexes StateList, and each
 * state has a same-named method that saves progress and sets up arrows, camera moves or speech.
 * Update then polls the dialog layer each frame for the states that wait on the player. It calls
 * NextTutorial when the expected dialog reaches the front, when the detail dialog shows the wanted
 * customer, or when no dialog is left open. The dialog and photo fields are filled lazily and kept
 * across steps, so a later step reuses what an earlier one found. The final steps add three fixed
 * customers, unlock the second order line and point at the cruise ship.
 */
using System;
using UnityEngine;

public class Tutorial_Island2_Opening3 : TutorialBase2<Tutorial_Island2_Opening3>
{
    /// <summary>
    /// The order of values is the step order, because Update casts Progress straight to this enum;
    /// inserting or reordering entries changes which step each Progress number selects.
    /// </summary>
    public enum StateList
    {
        WAIT_5_SEC = 0,
        SPEECH62,
        APPEAR_CUSTOMER_BOOK,
        WAIT_TAP_CUSTOMER_BOOK,
        WAIT_TAP_CUSTOMER_PATTERN006,
        WAIT_SHOW_RUBY_DIALOG,
        WAIT_RESHOW_CUSTOMER_PATTERN006,
        SPEECH63,
        WAIT_RESHOW_CUSTOMER_BOOK_TOP_1,
        WAIT_TAP_CUSTOMER_PATTERN015,
        SPEECH69,
        WAIT_RESHOW_CUSTOMER_BOOK_TOP_2,
        SPEECH73,
        WAIT_CLOSE_CUSTOMER_BOOK,
        SPEECH64,
        UNLOCK_ORDER_LINE,
        ARROW,
    }

    /// <summary>
    /// Set by the first instance whose Update runs and never cleared here; later instances leave it
    /// alone.
    /// </summary>
    public static Tutorial_Island2_Opening3 sInstance = null;
    /// <summary>
    /// Cached dialog lookups, filled on first need in Update or in WAIT_RESHOW_CUSTOMER_BOOK_TOP_2
    /// and reused by every later step.
    /// </summary>
    private CustomerBookDialog m_DialogCustomerBook = null;
    private CustomerBookDetailDialog m_DialogCustomerBookDetail = null;
    private CustomerBookAchieveAcceptDialog m_DialogCustomerBookAchieveAccept = null;
    /// <summary>
    /// Thumbnails that the UI arrows attach to; while one is non-null, Update neither looks it up
    /// again nor re-adds its arrow.
    /// </summary>
    private CustomerBookDialogPhotoObject m_Pattern006PhotoObject = null;
    private CustomerBookDialogPhotoObject m_Pattern015PhotoObject = null;

    /// <summary>
    /// Static offset shared by all instances, used for every game-world arrow aimed at the customer
    /// book manager.
    /// </summary>
    private static Vector3 m_GameCameraOffset = new Vector3(0.35f, -1f, -1f);
    /// <summary>
    /// Offset for the UI arrows that Update places on book thumbnails.
    /// </summary>
    private static Vector3 m_UICameraOffset = new Vector3(0f, 200f, -10f);

    /// <summary>
    /// Saves and advances with 5.0f, where most other steps here pass 0f.
    /// </summary>
    public void WAIT_5_SEC()
    {
        SaveProgress();
        NextTutorial(5.0f);
    }

    public void SPEECH62()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 62, 0f, true);
    }

    public void APPEAR_CUSTOMER_BOOK()
    {
        SaveProgress();

        // Brings the book out and refreshes its game object, then moves on at once with no wait.
        CustomerBookManager.sInstance.ApperCustomerBook();
        CustomerBookGameObject.sInstance.Check();

        NextTutorial(0f);
    }

    public void WAIT_TAP_CUSTOMER_BOOK()
    {
        SaveProgress();

        // Repeats the APPEAR_CUSTOMER_BOOK calls, so the book is present even when this step is
        // entered without that one having run first.
        CustomerBookManager.sInstance.ApperCustomerBook();
        CustomerBookGameObject.sInstance.Check();

        // パターン 006 のランクを取得していなかったら矢印
        CustomerCatBookSetting.RANK pattern006Rank = CustomerBookManager.sInstance.GetReceivedRank(Customer.CUSTOMER_ID.PATTERN006);

        // Only a LOCK rank gets the arrow and the camera move; any other rank advances at once and
        // skips the tap wait.
        if (pattern006Rank == CustomerCatBookSetting.RANK.LOCK)
        {
            Transform target = CustomerBookManager.sInstance.transform;

            // Logs and advances rather than leaving the player waiting on an arrow with no target.
            if (target == null)
            {
                Debug.LogError("Invalid Tutorial");
                NextTutorial(0f);
                return;
            }

            // Both the arrow and the camera target the book manager; Update advances once
            // DialogCustomerBook is front-most.
            line.ActiveGameArrow(m_GameCameraOffset, target);
            GameCamera.MoveHighSpeed((Vector2)target.position, -1f, null);
        }
        else
        {
            NextTutorial(0f);
        }
    }

    /// <summary>
    /// Entry check only: it skips the step when PATTERN006 is no longer locked, while the tap
    /// itself is detected in Update. Unlike most steps, it does not call SaveProgress.
    /// </summary>
    public void WAIT_TAP_CUSTOMER_PATTERN006()
    {
        CustomerCatBookSetting.RANK pattern006Rank = CustomerBookManager.sInstance.GetReceivedRank(Customer.CUSTOMER_ID.PATTERN006);

        if (pattern006Rank == CustomerCatBookSetting.RANK.LOCK)
        {
            // Nothing
        }
        else
        {
            NextTutorial(0f);
        }
    }

    /// <summary>
    /// Same rank check as the previous step; the wait for the accept dialog runs in Update.
    /// </summary>
    public void WAIT_SHOW_RUBY_DIALOG()
    {
        CustomerCatBookSetting.RANK pattern006Rank = CustomerBookManager.sInstance.GetReceivedRank(Customer.CUSTOMER_ID.PATTERN006);

        if (pattern006Rank == CustomerCatBookSetting.RANK.LOCK)
        {
            // Nothing
        }
        else
        {
            NextTutorial(0f);
        }
    }

    /// <summary>
    /// Re-aims the game arrow at the book and resets the cached PATTERN006 photo, so that Update
    /// looks the thumbnail up again and attaches a fresh UI arrow.
    /// </summary>
    public void WAIT_RESHOW_CUSTOMER_PATTERN006()
    {
        SaveProgress();

        // 猫めくりに矢印表示
        Transform target = CustomerBookManager.sInstance.transform;

        if (target != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, target);
        }

        // Without this reset, Update would keep the old reference and never re-add the UI arrow.
        m_Pattern006PhotoObject = null;
    }

    public void SPEECH63()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 63, 0f, false);
    }

    /// <summary>
    /// Points at the book again; Update advances once the book dialog is front-most.
    /// </summary>
    public void WAIT_RESHOW_CUSTOMER_BOOK_TOP_1()
    {
        SaveProgress();

        // 猫めくりに矢印表示
        Transform target = CustomerBookManager.sInstance.transform;

        if (target != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, target);
        }
    }

    /// <summary>
    /// Only sets the arrow on the book; the PATTERN015 thumbnail arrow and the advance check run in
    /// Update. This step does not call SaveProgress.
    /// </summary>
    public void WAIT_TAP_CUSTOMER_PATTERN015()
    {
        // 猫めくりに矢印表示
        Transform target = CustomerBookManager.sInstance.transform;

        if (target != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, target);
        }
    }

    public void SPEECH69()
    {
        SaveProgress();
        // Passes 0.5f as the third argument, where the other speeches in this class pass 0f.
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 69, 0.5f, false);
    }

    /// <summary>
    /// Combines two highlights: the game arrow on the book and a box over the detail dialog's
    /// Comment child.
    /// </summary>
    public void WAIT_RESHOW_CUSTOMER_BOOK_TOP_2()
    {
        SaveProgress();

        // 猫めくりに矢印表示
        Transform target2 = CustomerBookManager.sInstance.transform;

        if (target2 != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, target2);
        }

        // Reuses the detail dialog cached by the PATTERN006 or PATTERN015 steps, and looks it up
        // here only if neither set it.
        if (m_DialogCustomerBookDetail == null)
        {
            m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
        }

        // Without the dialog there is nothing to frame, so the step logs and advances instead of
        // stalling.
        if (m_DialogCustomerBookDetail == null)
        {
            Debug.LogError("Invalid Tutorial");
            NextTutorial(0f);
            return;
        }

        Transform target = m_DialogCustomerBookDetail.transform.FindChild("Comment");

        // The box is 825 by 150, placed on Comment at z -10 and tinted RGBA 255,72,124,220; alpha
        // 220 of 255 leaves it slightly see-through.
        line.ActiveUIBox(new Vector3(0f, 0f, -10f), Quaternion.identity, new Vector2(825f, 150f), new Color32(255, 72, 124, 220), target);
    }

    public void SPEECH73()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 73, 0f, false);
    }

    /// <summary>
    /// No setup is needed here; Update advances once no dialog is showing.
    /// </summary>
    public void WAIT_CLOSE_CUSTOMER_BOOK()
    {
        SaveProgress();

        // 何もしない
    }

    public void SPEECH64()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 64, 0f, true);
    }

    /// <summary>
    /// Adds three fixed customers, then unlocks the second order line and its button before
    /// advancing.
    /// </summary>
    public void UNLOCK_ORDER_LINE()
    {
        SaveProgress();

        // 決められた客を追加
        bool isAdded = false;
        // Each GenerateCustomer failure only logs its own tag (_1, _2, _3) and the method carries
        // on, so the unlock below runs even if no customer was added.
        isAdded = CustomerManager.sInstance.GenerateCustomer(-1, Customer.CUSTOMER_ID.PATTERN001, -1, null, false);

        if (isAdded == false)
        {
            Debug.LogError("UNLOCK_ORDER_LINE_1");
        }

        isAdded = CustomerManager.sInstance.GenerateCustomer(-1, Customer.CUSTOMER_ID.PATTERN012, -1, null, false);

        if (isAdded == false)
        {
            Debug.LogError("UNLOCK_ORDER_LINE_2");
        }

        isAdded = CustomerManager.sInstance.GenerateCustomer(-1, Customer.CUSTOMER_ID.PATTERN017, -1, null, false);

        if (isAdded == false)
        {
            Debug.LogError("UNLOCK_ORDER_LINE_3");
        }

        // Three writes open the second order line: the manager flag, the tutorial lock flag and
        // the visible button.
        CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = true;
        TutorialController.IsOrderLineButtonLock = false;
        TutorialController.sInstance.m_OrderLineButton.SetActive(true);

        // 客を追加して注文伝票ボタンのロックを解除
        NextTutorial(0f);
    }

    /// <summary>
    /// Points a game arrow at the current cruise ship when there is one, and sweeps the camera to
    /// the end of the cruise route.
    /// </summary>
    public void ARROW()
    {
        SaveProgress();

        // 動き回る船に矢印表示
        CruiseShip cruiship = CruiseShipManager.sInstance.CurrentCruiseShip();

        if (cruiship != null)
        {
            line.ActiveGameArrow(new Vector3(1.68f, 2.91f, -1f), cruiship.transform);
        }

        // The camera targets the route's end position rather than the ship the arrow is on.
        Vector2 arrivalPosition = CruiseShipManager.sInstance.GetCruiseEndPosition();
        float moveTime = -1f;

        // The callback is empty, so the camera's arrival does not move progress; advancing happens
        // in Update.
        System.Action action = this.OnArrivedCruiseEndPosition;

        GameCamera.MoveHighSpeed(arrivalPosition, moveTime, action);
    }

    private void OnArrivedCruiseEndPosition()
    {
        // Nothing
    }

    /// <summary>
    /// Runs the base update first, claims sInstance, then polls only the waiting states; any other
    /// state does nothing here.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (sInstance == null)
        {
            sInstance = this;
        }

        // There is no range check: a Progress value outside the enum matches no case and does
        // nothing.
        StateList eState = (StateList)Progress;

        switch (eState)
        {
            // Advances once the book dialog is the front-most dialog.
            case StateList.WAIT_TAP_CUSTOMER_BOOK:
            {
                // While the dialog is not found, this lookup repeats every frame.
                if (m_DialogCustomerBook == null)
                {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }

                // 猫めくり画面が見つからなければ処理は行わない
                if (m_DialogCustomerBook != null)
                {
                    if (Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))
                    {
                        NextTutorial(0f);
                    }
                }
            }

            break;

            // Puts a UI arrow on the PATTERN006 thumbnail and advances only when the front-most
            // detail dialog shows PATTERN006; a detail dialog for another customer keeps the step
            // waiting.
            case StateList.WAIT_TAP_CUSTOMER_PATTERN006:
            {
                if (m_DialogCustomerBook == null)
                {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }

                // 猫めくり画面にパターン 006 のサムネイルに矢印を表示
                if (m_DialogCustomerBook != null && m_Pattern006PhotoObject == null)
                {
                    m_Pattern006PhotoObject = m_DialogCustomerBook.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN006);

                    if (m_Pattern006PhotoObject != null)
                    {
                        line.ActiveUIArrow(m_UICameraOffset, m_Pattern006PhotoObject.transform);
                    }
                }

                if (m_DialogCustomerBookDetail == null)
                {
                    m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
                }

                if (m_DialogCustomerBookDetail != null)
                {
                    if (Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookDetail))
                    {
                        if (m_DialogCustomerBookDetail.CustomerId == Customer.CUSTOMER_ID.PATTERN006)
                        {
                            NextTutorial(0f);
                        }
                    }
                }
            }

            break;

            // Advances when the achievement-accept dialog reaches the front.
            case StateList.WAIT_SHOW_RUBY_DIALOG:
            {
                if (m_DialogCustomerBookAchieveAccept == null)
                {
                    m_DialogCustomerBookAchieveAccept = UIController._GetDialog("DialogCustomerBookAchieveAccept").GetComponent<CustomerBookAchieveAcceptDialog>();
                }

                if (m_DialogCustomerBookAchieveAccept != null)
                {
                    if (Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookAchieveAccept))
                    {
                        NextTutorial(0f);
                    }
                }
            }

            break;

            // Same test as WAIT_TAP_CUSTOMER_PATTERN006; because the state method reset the photo,
            // the thumbnail arrow is attached again here.
            case StateList.WAIT_RESHOW_CUSTOMER_PATTERN006:
            {
                if (m_DialogCustomerBook == null)
                {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }

                // 猫めくり画面にパターン 006 のサムネイルに矢印を表示
                if (m_DialogCustomerBook != null && m_Pattern006PhotoObject == null)
                {
                    m_Pattern006PhotoObject = m_DialogCustomerBook.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN006);

                    if (m_Pattern006PhotoObject != null)
                    {
                        line.ActiveUIArrow(m_UICameraOffset, m_Pattern006PhotoObject.transform);
                    }
                }

                if (m_DialogCustomerBookDetail == null)
                {
                    m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
                }

                if (m_DialogCustomerBookDetail != null)
                {
                    if (Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookDetail))
                    {
                        if (m_DialogCustomerBookDetail.CustomerId == Customer.CUSTOMER_ID.PATTERN006)
                        {
                            NextTutorial(0f);
                        }
                    }
                }
            }

            break;

            // Advances once the book dialog is front-most again.
            case StateList.WAIT_RESHOW_CUSTOMER_BOOK_TOP_1:
            {
                if (m_DialogCustomerBook == null)
                {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }

                // 猫めくりが出てきたら
                if (m_DialogCustomerBook != null)
                {
                    if (Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))
                    {
                        NextTutorial(0f);
                    }
                }
            }

            break;

            // Mirrors the PATTERN006 case with PATTERN015 and its own cached photo, so the two
            // arrows are tracked separately.
            case StateList.WAIT_TAP_CUSTOMER_PATTERN015:
            {
                if (m_DialogCustomerBook == null)
                {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }

                // 猫めくり画面にパターン 015 のサムネイルに矢印を表示
                if (m_DialogCustomerBook != null && m_Pattern015PhotoObject == null)
                {
                    m_Pattern015PhotoObject = m_DialogCustomerBook.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN015);

                    if (m_Pattern015PhotoObject != null)
                    {
                        line.ActiveUIArrow(m_UICameraOffset, m_Pattern015PhotoObject.transform);
                    }
                }

                if (m_DialogCustomerBookDetail == null)
                {
                    m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
                }

                if (m_DialogCustomerBookDetail != null)
                {
                    if (Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookDetail))
                    {
                        if (m_DialogCustomerBookDetail.CustomerId == Customer.CUSTOMER_ID.PATTERN015)
                        {
                            NextTutorial(0f);
                        }
                    }
                }
            }

            break;

            // Has two exits: the book returning to the front, or every dialog being closed. Either
            // one calls NextTutorial.
            case StateList.WAIT_RESHOW_CUSTOMER_BOOK_TOP_2:
            {
                if (m_DialogCustomerBook == null)
                {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }

                // 猫めくりが出てきたら
                if (m_DialogCustomerBook != null)
                {
                    if (Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))
                    {
                        NextTutorial(0f);
                    }
                }

                // ボタンがタップされて画面が閉じたとき
                if (m_DialogCustomerBook != null)
                {
                    if (!Singleton<DialogManager>.I.IsShowingDialog())
                    {
                        NextTutorial(0f);
                    }
                }
            }

            break;

            // Advances once IsShowingDialog reports that nothing is open; the cached book
            // reference only gates the check.
            case StateList.WAIT_CLOSE_CUSTOMER_BOOK:
            {
                if (m_DialogCustomerBook == null)
                {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }

                // ボタンがタップされて画面が閉じたとき
                if (m_DialogCustomerBook != null)
                {
                    if (!Singleton<DialogManager>.I.IsShowingDialog())
                    {
                        NextTutorial(0f);
                    }
                }
            }

            break;

            // Removes the ship arrow and advances as soon as WelComeManager's IsReady returns
            // false.
            case StateList.ARROW:
            {
                // 行く場所を選択可能になったら矢印削除
                if (Singleton<WelComeManager>.I.IsReady() == false)
                {
                    line.DeactiveGameArrow();
                    NextTutorial(0f);
                }
            }

            break;
        }
    }
}
