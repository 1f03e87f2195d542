/*
 * Drives the exchange shop screen. Initialize stores the data model and close callback, pushes the
 * dialog to its depth, shows the currency count, computes group offsets and hands the data to
 * ExchangeScroll. StartOpen sets the scroll limit from the number of non-empty lines and swaps the
 * BGM. Opened handles touch and scrolling and shifts the background texture by the scroll
 * movement. Tapping an icon scales in a detail view and locks the back button until OnFinish
 * scales it out. FinishClose destroys the shelves and reports the CloseStatus to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ExchangeDialog : DialogBase
{

    /// <summary>
    /// Tells the close callback whether to open the shop afterwards. Button 255 sets OPEN_SHOP, and
    /// Initialize resets it to NONE.
    /// </summary>
    public enum CloseStatus
    {
        NONE = 0,
        OPEN_SHOP = 1,
    }

    private CloseStatus m_closeStatus;

    [SerializeField]
    private UnityEngine.Object m_shelfPrefab;

    [SerializeField]
    private Transform m_shelfRoot;

    [SerializeField]
    private ExchangeView m_detail;

    [SerializeField]
    private Transform m_detailView;

    [SerializeField]
    private GameObject m_blackBG;

    [SerializeField]
    private ShopBackground m_bg;

    [SerializeField]
    private ItemIconSprite m_moneyIcon;
    [SerializeField]
    private TextMeshHelper m_moneyCount;

    [SerializeField]
    private ExchangeScroll m_scroll;

    [SerializeField]
    private ScreenPlacement m_catUI;

    private Transform m_cacheTrans;

    private ExchangeDataModel m_exchangeData;
    private int m_curShelfNo;

    /// <summary>
    /// Captured in Awake, so SetActiveScroll(true) can restore the mode after it was set to NONE.
    /// </summary>
    private ScrollState m_defaultState;

    private BGMClips m_bgm = BGMClips.BGM_Exchange_DL;

    private List<CommonShelf> m_shelfList = new List<CommonShelf>();
    private List<CommonShelf> m_freeShelfList = new List<CommonShelf>();
    private List<float> m_groupOffsetList = new List<float>();

    /// <summary>
    /// Example: a scroll of 100 units shifts the background texture by 100 × -0.0068 = -0.68.
    /// </summary>
    private static readonly float BG_SCROLL_SPEED = 0.0068f;//!< BG固定用計算比率

    private static readonly int SHELF_MAX_COUNT = 5;//!< 棚の最大数
    /// <summary>
    /// The height of one shelf line, used for both the scroll limit and the group offsets.
    /// </summary>
    private static readonly float SHELF_OFFSET_Y = 300f;

    private static readonly float SCROLL_MAX_SPEED = 200f;//!< スクロール量最大値
    private static readonly float SCROLL_TIME = 1f;//!< スクロール量を一定時間で消化

    //!< CallBack
    private Action<CloseStatus> m_onClose;
    private bool m_isPlayBgm;

    /// <summary>
    /// True while the detail view is open, which blocks closing through button 0.
    /// </summary>
    private bool m_isLockBack;

    protected override void Awake()
    {
        m_cacheTrans = transform;
        base.Awake();

        // Copied after base.Awake, so it holds whatever m_ScrollState the base class leaves.
        m_defaultState = m_ScrollState;
    }

    public void SetActiveScroll(bool isActive)
    {
        m_ScrollState = isActive ? m_defaultState : ScrollState.NONE;
    }

    //!< Scroll取得
    public ExchangeScroll GetScrollController()
    {
        return m_scroll;
    }

    public void Initialize(ExchangeDataModel _data, Action<CloseStatus> _onClose, bool _isPlayBgm = true, float _offsetZ = 0)
    {
        m_isPlayBgm = _isPlayBgm;
        m_exchangeData = _data;
        m_onClose = _onClose;
        // Only Z changes: -140 plus the offset, so an offset of 10 gives -130. X and Y are kept.
        m_cacheTrans.localPosition = new Vector3(m_cacheTrans.localPosition.x, m_cacheTrans.localPosition.y, -140f + _offsetZ);
        m_closeStatus = CloseStatus.NONE;
        m_moneyCount.SetColor(_data.layout.fontColor);

        UpdateMoney();

        m_groupOffsetList.Clear();
        // Each entry after the first is the previous group's own height, not a running total.
        // Example: groups with 3 and 2 lines give [0, -900, -600]. A group with a null lineList
        // adds no entry, which shifts later indexes.
        if (_data.groupList != null)
        {
            m_groupOffsetList.Add(0);
            for (int i = 1; i < _data.groupList.Count; ++i)
            {
                if (_data.groupList[i - 1].lineList != null)
                    m_groupOffsetList.Add(_data.groupList[i - 1].lineList.Count * -SHELF_OFFSET_Y);
            }
        }

        m_curShelfNo = 0;

        // SetData must come before Initialize. The scroll reports taps through OnTappedIcon.
        m_scroll.SetData(_data, OnTappedIcon);
        m_scroll.Initialize();

        m_catUI.Reposition();
    }

    public void UpdateMoney()
    {
        m_moneyIcon.SetSprite((ItemList)m_exchangeData.layout.srcItemID);
        m_moneyCount.text = Util.Number2StringComma(PlayerController.GetItemCount((ItemList)m_exchangeData.layout.srcItemID));
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        // ButtonNo 0 is close, which m_isLockBack can block, and 255 sends the player to the shop.
        if (iButton.ButtonNo == 0)
        {
            if (!m_isLockBack)
            {
                //閉じる
                UIController.CloseDialogNonAnimation(name);
            }
        }
        else if (iButton.ButtonNo == 255)
        {
            //ショップを飛ばす
            m_closeStatus = CloseStatus.OPEN_SHOP;
            UIController.sInstance.OpenShopDialogAfterClose(name);
        }
    }

    System.Collections.IEnumerator OnViewDetail(float timer, bool _isOpen, System.Action _onComplete)
    {
        //スケールを急激に変更させてみる
        m_detailView.localScale = Vector3.one * (!_isOpen ? 1.0f : 0.0f);
        m_detailView.gameObject.SetActive(true);
        m_blackBG.SetActive(_isOpen);
        float t = 0;
        while (t < timer)
        {
            float f = t / timer;
            m_detailView.localScale = Vector3.one * (!_isOpen ? (1.0f - f) : f);

            t += Time.deltaTime;

            yield return null;
        }
        m_detailView.localScale = Vector3.one * (!_isOpen ? 0.0f : 1.0f);
        m_detailView.gameObject.SetActive(_isOpen);
        _onComplete();
    }

    //=============================================
    //継承
    //=============================================
    //! 出現演出開始
    protected override void StartOpen()
    {
        m_detailView.gameObject.SetActive(false);

        // Counts lines holding at least one object. Four such lines give a limit of 3 × 300 = 900,
        // and zero or one line gives 0.
        int groupLine = 0;
        foreach (var group in m_exchangeData.groupList)
        {
            if (group.lineList == null) continue;
            foreach (var line in group.lineList)
            {
                if (line.objList != null && line.objList.Count > 0) groupLine++;
            }
        }

        SetLimit(Mathf.Max(0, (groupLine - 1) * SHELF_OFFSET_Y));

        // Fades the current BGM out over 1 second, stops all sound effects, then fades in the
        // exchange BGM.
        if (m_isPlayBgm)
            SoundManager.GetInstance().FadeoutBGM(1, () =>
            {
                SoundManager.GetInstance().StopAllSE();
                SoundManager.GetInstance().FadeinBGM(1, m_bgm, null);
            });
    }

    //! 出現演出
    protected override void Open() { }

    //! 出現演出終了
    protected override void FinishOpen()
    {
        //-------------
        // モノリスをカメラから遠ざける
        GameController.CameraFarOff();
        //-------------
    }

    //! 表示中
    protected override void Opened()
    {
        // memory holds Y before this call's scroll update, so offset is the movement made during
        // this call.
        float memory = m_ScrollObj.transform.localPosition.y;
        this.CheckTouch();
        UpdateReverb();
        OverLimitCheck();
        m_scroll.UpdatePosY(m_ScrollObj.transform.localPosition.y);

        // BG固定処理
        float offset = m_ScrollObj.transform.localPosition.y - memory;
        m_bg.AddTextureOffset(new Vector2(0.0f, offset * -BG_SCROLL_SPEED));
    }

    //! 終了演出開始
    protected override void StartClose()
    {
        //-------------
        // モノリスをカメラに近付ける
        GameController.CameraFarOn();
        //-------------
        if (m_isPlayBgm)
            SoundManager.GetInstance().FadeoutBGM(1, () =>
            {
                SoundManager.GetInstance().StopAllSE();
                SoundManager.GetInstance().FadeinBGM(1, SoundManager.GetMainBGM());
            });
    }

    //! 終了演出
    protected override void Close()
    {
    }

    //! 終了演出終了
    protected override void FinishClose()
    {
        // Destroys the shelf objects, then empties both lists. The callback receives the status
        // before the dialog deactivates.
        for (int i = 0; i < m_shelfList.Count; i++)
        {
            Destroy(m_shelfList[i].gameObject);
        }
        m_shelfList.Clear();
        m_freeShelfList.Clear();

        if (m_onClose != null)
            m_onClose(m_closeStatus);
        gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    //--------------------------
    // アイコンを押した時
    //--------------------------
    private void OnTappedIcon(CommonIcon icon)
    {
        int iconId = icon.GetID();

        //IDからデータ取得
        ExchangeObject data = GetExchangeData(iconId);

        //引渡し限度数の場合何もしない
        if (data == null || data.isLimit)
        {
            return;
        }

        m_isLockBack = true;
        OpenDetailView(iconId);
    }

    //--------------------------
    // 詳細画面を開く
    //--------------------------
    private void OpenDetailView(int exchangeID)
    {
        // 詳細を開く
        m_detail.Initialize(this, exchangeID, OnFinish);
        // The view scales in over 0.1 seconds, and accessories are shown only after it reaches
        // full size.
        StartCoroutine(OnViewDetail(0.1f, true, () =>
        {
            m_detail.ShowAccessory();
        }));
    }

    //--------------------------
    // IDからデータ取得
    //--------------------------
    public ExchangeObject GetExchangeData(int exchangeID)
    {
        // Searches groups, then lines, then objects in order, so with duplicate ids the earliest
        // match wins.
        foreach (var group in m_exchangeData.groupList)
            foreach (var line in group.lineList)
                foreach (var obj in line.objList)
                {
                    if (obj.id == exchangeID)
                    {
                        return obj;
                    }
                }
        return null;
    }

    //=============================================
    //詳細画面
    //=============================================
    //主に使うプリズンストーン取得
    public ItemList GetMainCurrency()
    {
        return (ItemList)m_exchangeData.layout.srcItemID;
    }

    private void OnFinish()
    {
        //数値更新
        m_moneyIcon.SetSprite((ItemList)m_exchangeData.layout.srcItemID);
        // Re-reads the player's count so the display is current when the detail view closes.
        m_moneyCount.text = Util.Number2StringComma(PlayerController.GetItemCount((ItemList)m_exchangeData.layout.srcItemID));

        //詳細画面を閉じる
        StartCoroutine(OnViewDetail(0.1f, false, () => { }));
        // Cleared at once, so back is allowed again while the 0.1 second scale-out is still
        // running.
        m_isLockBack = false;
    }
}
