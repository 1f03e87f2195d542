/*
 * Shows an event order board whose logic lives in m_orderManager. Setup loads the save data, fills
 * m_itemList with each order's item, count and completion flag, and builds the bonus list. If the
 * manager reports time left, the dialog starts in WAIT. Update counts m_restTime down and switches
 * back to ACTIVE at zero, and SetState decides which panels and buttons are visible in each state.
 * GivePresent hands over selected orders and, once the board is complete, collects the bonus and
 * resets it. ResetOrder and UnlockLevelUp change the manager first and then repaint the item slots
 * from GetOrderList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventOrderDialog : DialogBase
{

    /// <summary>
    /// ACTIVE shows the reward, bonus, stock and action buttons. WAIT hides them and shows the wait
    /// meter. MAX is never passed to SetState in this class.
    /// </summary>
    enum State
    {
        ACTIVE,    //通常時
        WAIT,    //待機中

        MAX,
    }

    [SerializeField]
    private EventBoardOrder m_orderManager;
    [SerializeField]
    private UseRubyManager m_useRubyManager;

    [SerializeField]
    private EventOrderReward m_reward;
    [SerializeField]
    private EventOrderBonus m_bonus;
    [SerializeField]
    private EventOrderItemList m_itemList;

    [SerializeField]
    private ItemStock m_itemStock;

    //---
    [SerializeField]
    private GameObject m_waitMeter;
    [SerializeField]
    private GameObject m_presentButton;
    [SerializeField]
    private GameObject m_resetButton;
    [SerializeField]
    private GameObject m_shopButton;

    [SerializeField]
    private TextMeshHelper m_titleText;

    /* メンバ変数 */
    private State m_state; //!< 状態保存

    /// <summary>
    /// Set by Setup. Only CloseDialog invokes it, and it always passes false.
    /// </summary>
    private Action<bool> m_onComplete;

    /// <summary>
    /// Seconds left in WAIT. ResetOrder and Setup load it, Update counts it down, and OnSkipTime
    /// zeroes it.
    /// </summary>
    private float m_restTime;

    //======================================================
    // Public
    //======================================================

    //! イベントデータ取得
    public BoardOrderEventModel GetEventData()
    {
        return m_orderManager.GetEventData();
    }

    //! セーブデータ取得
    public BoardOrderEventSaveData GetSaveData()
    {
        var sd = m_orderManager.GetSaveData();
        return sd;
    }

    //! ウェイト中かどうか
    public bool IsWaitTime()
    {
        return m_state == State.WAIT;
    }

    //! ウェイト時間取得
    public float GetWaitTime()
    {
        return m_restTime;
    }

    //! ウェイトMAX時間を取得
    public float GetWaitMaxTime()
    {
        // ResetOrder loads this same termSec into m_restTime, so it is the starting value of every
        // countdown that follows a reset.
        return GetEventData().termSec;
    }

    protected override void StartOpen()
    {
    }

    protected override void Opened()
    {
        this.CheckTouch();
    }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        ScreenPlacement screenPlacement = GetComponent<ScreenPlacement>();

        if (screenPlacement != null)
        {
            screenPlacement.m_Camera = UICamera.Get();
            screenPlacement.Reposition();
        }
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();

        // Example: m_restTime 2.5 at 60 fps falls by about 0.0167 per frame and crosses zero after
        // roughly 150 frames. It is then clamped to 0 and the state returns to ACTIVE.
        if (m_state == State.WAIT)
        {
            m_restTime -= Time.deltaTime;
            if (m_restTime <= 0)
            {
                m_restTime = 0;
                SetState(State.ACTIVE);
            }
        }
    }

    //押された時のアクション
    public override void ButtonReleased(ButtonManager iButton)
    {
        GameObject dialog;
        // Buttons are matched by their GameObject name, so a renamed button loses its action.
        switch (iButton.name)
        {
            case "CloseButton":
                CloseDialog();
                break;

            case "PresentButton":
                GivePresent();
                break;

            case "ResetButton":
                // ResetOrder runs only when the confirmation dialog reports OK. If OpenDialogEx
                // returns null, nothing happens.
                dialog = UIController.OpenDialogEx("DialogResetOrder_Rascal");
                if (dialog != null)
                {
                    var com = dialog.GetComponent<EventOrderResetOrderDialog>();
                    com.Setup((bool isOK) =>
                    {
                        if (isOK)
                        {
                            ResetOrder();
                        }
                    });
                }
                break;

            case "ShopButton":
                UIController.sInstance.OpenShopDialogAfterClose(name);
                break;

            case "AddCount":
                dialog = UIController.OpenDialogEx("DialogExtendBox_Rascal");
                if (dialog != null)
                {
                    var event_data = m_orderManager.GetEventData();
                    // extendList is indexed by unlock level minus one, so level 1 reads
                    // extendList[0]. The lambda captures need and passes it on to UnlockLevelUp.
                    BoardOrderEventModel.OrderExtend extend = event_data.extendList[m_orderManager.GetUnlockLevel() - 1];
                    int need = extend.count;

                    var com = dialog.GetComponent<EventOrderExtendBoxDialog>();
                    com.Setup(need, (bool isOK) =>
                    {
                        if (isOK)
                        {
                            UnlockLevelUp(need);
                        }
                    });
                }
                break;
        }
    }

    public void Setup(List<BoardOrderEventSaveData> _saveData, Action<bool> _onComplete)
    {
        m_onComplete = _onComplete;

        // The literal 1 is passed through unchanged. On failure the dialog closes and reports
        // false without building any list.
        bool success = m_orderManager.Setup(1, _saveData);
        if (!success)
        {
            Debug.LogError("BoardOrder Event setup Failed!!");
            CloseDialog();
            return;
        }

        // The list is initialized with the current unlock level before SetItem fills its slots by
        // index.
        m_itemList.Initialize(this, m_orderManager.GetUnlockLevel(), OnPressedItem);

        //Itemのリストを再格納
        var rewards = m_orderManager.GetOrderList();
        for (int i = 0; i < rewards.Count; ++i)
        {
            m_itemList.SetItem(i, (ItemList)rewards[i].itemID, rewards[i].itemCount, rewards[i].isComplete);
        }

        //ボーナス情報を格納
        UpdateBonusInfo();

        //タイマーの設定
        m_restTime = m_orderManager.GetRestTime();
        // m_state defaults to ACTIVE, the enum's first value. On a first Setup, choosing ACTIVE is
        // therefore a no-op, and only WAIT changes the layout.
        SetState(m_restTime > 0 ? State.WAIT : State.ACTIVE);
    }

    public void OnSkipTime()
    {
        // The next Update sees zero and switches to ACTIVE. Outside WAIT nothing reads the value
        // until it is reloaded.
        m_restTime = 0;
    }

    //======================================================
    // Private
    //======================================================

    private void SetState(State _state)
    {
        // The early return stops repeated calls from re-toggling objects or calling SetNextUnlock
        // again.
        if (m_state == _state)
            return;

        m_state = _state;
        switch (m_state)
        {
            case State.ACTIVE:    //通常時
                m_reward.gameObject.SetActive(true);
                m_bonus.gameObject.SetActive(true);
                m_itemStock.gameObject.SetActive(true);
                m_presentButton.SetActive(true);
                m_resetButton.SetActive(true);
                m_shopButton.SetActive(true);
                m_waitMeter.SetActive(false);
                m_itemList.SetAllAwake(true);
                m_itemList.SetNextUnlock();
                break;
            case State.WAIT:    //待機中
                m_reward.gameObject.SetActive(false);
                m_bonus.gameObject.SetActive(false);
                m_itemStock.gameObject.SetActive(false);
                m_presentButton.SetActive(false);
                m_resetButton.SetActive(false);
                m_shopButton.SetActive(false);
                m_waitMeter.SetActive(true);
                m_itemList.SetAllAwake(false);
                break;
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    private void CloseDialog()
    {
        if (m_onComplete != null)
        {
            // Always reports false, then closes this dialog by its object name.
            m_onComplete(false);
        }
        UIController.CloseDialog(name, null);
    }

    private void UnlockLevelUp(int need)
    {
        //アンロックアップデート
        m_orderManager.ExtendOrder();
        m_itemList.UpdateLevel(m_orderManager.GetUnlockLevel());

        //Itemのリストを再格納
        var rewards = m_orderManager.GetOrderList();

        for (int i = 0; i < rewards.Count; ++i)
        {
            m_itemList.SetItem(i, (ItemList)rewards[i].itemID, rewards[i].itemCount, rewards[i].isComplete);
        }

        UpdateBonusInfo();
    }

    //ボーナス情報更新
    private void UpdateBonusInfo()
    {
        var coin = m_orderManager.GetBonusEventCoin();
        var items = m_orderManager.GetBonusItemList();

        // The coin entry comes first and only if it is positive, followed by one entry per bonus
        // item. Example: coin 50 and two items give three entries with COIN at index 0.
        var rewards = new List<EventOrderBonus.BonusItem>();

        if (coin > 0)
        {
            //コイン報酬
            var reward = new EventOrderBonus.BonusItem();
            reward.item = ItemList.COIN;
            reward.count = coin;
            rewards.Add(reward);
        }

        //アイテム報酬
        foreach (var item in items)
        {
            var reward = new EventOrderBonus.BonusItem();
            reward.item = (ItemList)item.itemID;
            reward.count = item.itemCount;
            rewards.Add(reward);
        }
        m_bonus.SetBonus(rewards);
    }

    //アイテム選択
    private void OnPressedItem(int _idx, bool isSelect)
    {
        // Only a selection updates the panels; a deselect leaves them showing the last order. An
        // index past the order list is ignored.
        if (isSelect)
        {
            var rewards = m_orderManager.GetOrderList();
            if (_idx < rewards.Count)
            {
                m_reward.SetItem((ItemList)rewards[_idx].itemID, rewards[_idx].itemCount);
                m_reward.SetReward(rewards[_idx].coin, rewards[_idx].exp, rewards[_idx].eventCoin);
                m_itemStock.SetItem((ItemList)rewards[_idx].itemID, -1);
            }
        }
    }

    //プレゼントを渡す
    private void GivePresent()
    {
        // If GetSelectIndex returns null, no order is handed over, but GivePresents and the
        // completion check still run.
        var indexes = m_itemList.GetSelectIndex();

        if (indexes != null)
        {
            // CheckPresent returns the indexes that cannot be filled, and only the first one
            // drives the shortage flow. Example: an order needs 5 and the player holds 2, so
            // shortfall_count is 3. The purchase callback re-enters GivePresent so the whole
            // selection is checked again.
            var noitemIndexes = m_orderManager.CheckPresent(indexes);
            if (noitemIndexes!=null && noitemIndexes.Count > 0)
            {
                //プレゼント出来るアイテム数が足りない
                var order = m_orderManager.GetOrderList()[noitemIndexes[0]];
                //不足数
                int shortfall_count = order.itemCount - PlayerController.GetItemCount((ItemList)order.itemID);

                //足りないアイテムを使用するダイアログに切替る
                m_useRubyManager.Setup((ItemList)order.itemID, shortfall_count, () =>
                {
                    //注文状況やその他情報を全て整理した上で、渡し切る
                    GivePresent();
                });

                //不足具合
                var args = new Dictionary<string, int>();
                args.Add("ItemId", order.itemID);
                args.Add("NeedCount", order.itemCount);

                //アイテム不足画面を開く演出
                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, args, null, () =>
                {
                    return m_useRubyManager.gameObject;
                });
                // Returning here means no order in the selection is handed over while any one of
                // them is short.
                return;
            }

            foreach (var index in indexes)
            {
                //プレゼント
                m_orderManager.GivePresent(index);
            }
        }

        //コンポーネント側でお渡し格納
        m_itemList.GivePresents();

        // The completion bonus is collected before ResetOrder, because Lot(true) replaces the
        // order list.
        if (m_orderManager.IsOrderComplete())
        {
            //次に進む前に完了報酬もらっとく
            m_orderManager.RecvCompleteBonus();

            ResetOrder();
        }

    }

    //オーダーリセット
    private void ResetOrder()
    {
        //パラメーター上げる
        //ここでは時間にしている
        m_restTime = m_orderManager.GetEventData().termSec;

        // m_restTime is loaded first and WAIT is set last, so Update begins counting down from
        // termSec. If the dialog is already in WAIT, only the time is refreshed.
        m_orderManager.Lot(true);

        //Itemのリストを再格納
        var rewards = m_orderManager.GetOrderList();
        for (int i = 0; i < rewards.Count; ++i)
        {
            m_itemList.SetItem(i, (ItemList)rewards[i].itemID, rewards[i].itemCount, rewards[i].isComplete);
        }

        //待機状態にする
        SetState(State.WAIT);
    }
}
