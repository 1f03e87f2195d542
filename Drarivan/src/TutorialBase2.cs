using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the step tutorials. T names the class whose nested enum StateList lists the steps; each
/// step is the public method of the same name, run when Progress reaches its value. Past the last
/// value the tutorial ends and the line moves on.
/// </summary>
public abstract class TutorialBase2<T> : TutorialBase
{
    static readonly Type s_StateType = typeof(T).GetNestedType("StateList", BindingFlags.Public | BindingFlags.NonPublic);

    // 今何を待っているか
    enum WaitType
    {
        NONE,
        POPUP_OPEN,
        POPUP_ITEM,
        TAP_BUTTON,
        SHOP_OPEN,
        SHOP_TAB,
        SHOP_ITEM,
        PURCHASE,
        TAP_EXTEND,
        TAP_ORDER_CAT,
        ORDER_SHOP_OPEN,
        CLEAR_ORDER,
        OPEN_DIALOG,
        CLOSE_PANEL,
    }

    public int Progress { get; private set; }

    /// <summary>
    /// How many steps PrevTutorial goes back; every step starts with 1 and may change it.
    /// </summary>
    protected int PrevTutorialOffset = 1;

    WaitType m_Wait = WaitType.NONE;
    string m_WaitName;
    int m_WaitId;
    Tutorial.PopupType m_WaitPopup;
    Tutorial.ButtonType m_WaitButton;
    bool m_WaitTapItem;
    int m_ShopButtonProgress = -1;
    bool m_Quit;
    Coroutine m_StepRoutine;
    Coroutine m_ArrowRoutine;
    Coroutine m_AdvertiseRoutine;
    float m_AdvertiseSize;
    GameObject m_DialogObject;

    //--------------------------------------------------------------
    // 進行

    public override void Setup(int progress)
    {
        CurrentState = State.RUNNING;
        // サーバーでスキップ指定されたラインは補填だけして進める
        if (TutorialSkipController.I != null && TutorialSkipController.I.IsTutorialSkip(line.GetLineName(), PlayerController.GetUserId()))
        {
            OnTutorialSkipFromServer();
            QuitTutorial();
            return;
        }
        if (IsAbort())
        {
            QuitTutorial();
            return;
        }
        if (progress == 0)
        {
            OnTutorialStart();
        }
        else
        {
            OnTutorialResume(progress);
        }
        MoveTutorial(progress);
    }

    protected virtual void Update()
    {
        if (CurrentState == State.RUNNING && !m_Quit && IsAbort())
        {
            QuitTutorial();
        }
    }

    public void NextTutorial(float waitTime = 0f)
    {
        MoveTutorial(Progress + 1, waitTime);
    }

    public void PrevTutorial(float waitTime = 0f)
    {
        MoveTutorial(Mathf.Max(0, Progress - PrevTutorialOffset), waitTime);
    }

    /// <summary>
    /// With no wait and no other tutorial holding the lock, the step runs at once, inside the
    /// caller; otherwise a coroutine runs it later. A newer move cancels a pending one.
    /// </summary>
    public void MoveTutorial(int progress, float waitTime = 0f)
    {
        if (m_Quit)
        {
            return;
        }
        if (m_StepRoutine != null)
        {
            StopCoroutine(m_StepRoutine);
            m_StepRoutine = null;
        }
        m_Wait = WaitType.NONE;
        if (waitTime > 0f || _IsLocked())
        {
            m_StepRoutine = StartCoroutine(_MoveTutorial(progress, waitTime));
            return;
        }
        _RunStep(progress);
    }

    IEnumerator _MoveTutorial(int progress, float waitTime)
    {
        if (waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime);
        }
        // 他のチュートリアルが吹き出しやダイアログを出している間は待つ
        while (_IsLocked())
        {
            yield return null;
        }
        m_StepRoutine = null;
        _RunStep(progress);
    }

    void _RunStep(int progress)
    {
        Progress = progress;
        PrevTutorialOffset = 1;
        string step = Enum.GetName(s_StateType, progress);
        if (step == null)
        {
            // 最後まで遊んだ
            QuitTutorial();
            return;
        }
        GetType().GetMethod(step, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
    }

    public void SaveProgress()
    {
        TutorialSaveManager.SetCurrentTutorialSubState(line.GetLineName(), Progress);
    }

    /// <summary>
    /// Ends this tutorial at once: guides are put away, the lock is given back and the line starts
    /// its next tutorial.
    /// </summary>
    public void QuitTutorial()
    {
        if (m_Quit)
        {
            return;
        }
        m_Quit = true;
        StopAllCoroutines();
        m_Wait = WaitType.NONE;
        ResetAdvertise();
        DeactiveUIArrow();
        DeactiveGameArrow();
        DeactiveGhostHand();
        _IfUnlock();
        OnTutorialQuit();
        CurrentState = State.NONE;
        line.CompleteTutorial(this);
        Destroy(gameObject);
    }

    // 自分の島のショップがオープン済みか
    protected bool IsShopOpend()
    {
        return TutorialSaveManager.GetShopOpenData();
    }

    //--------------------------------------------------------------
    // 吹き出し・ダイアログ

    /// <summary>
    /// Shows the speaker's bubble after waitTime seconds and moves to the next step when it is
    /// closed. With delay the guide arrows are put away while the bubble shows; without it they
    /// stay where they are.
    /// </summary>
    public void Speech(Tutorial.SpeechCatType type, int id, float waitTime = 0f, bool delay = true)
    {
        if (delay)
        {
            DeactiveUIArrow();
            DeactiveGameArrow();
            DeactiveGhostHand();
        }
        _Lock();
        TutorialController.sInstance.SetSpeech(_GetSpeechPrefab(type), _OnSpeechEnd, _GetSpeechKey(type, id), waitTime);
    }

    void _OnSpeechEnd(GameObject obj)
    {
        obj.GetComponent<SpeechManager>().TextureReleases();
        Destroy(obj);
        _IfUnlock();
        NextTutorial();
    }

    static string _GetSpeechKey(Tutorial.SpeechCatType type, int id)
    {
        // 白ネコは SPEECH{id}、それ以外は話し手ごとの SPEECH{id}
        switch (type)
        {
        case Tutorial.SpeechCatType.CAT:
        case Tutorial.SpeechCatType.NOBG_CAT:
            return "SPEECH" + id;
        case Tutorial.SpeechCatType.VISITOR_CAT:
            return "AKINDOSPEECH" + id;
        }
        return type.ToString().Replace("_NO_IMG", string.Empty) + "SPEECH" + id;
    }

    static GameObject _GetSpeechPrefab(Tutorial.SpeechCatType type)
    {
        switch (type)
        {
        case Tutorial.SpeechCatType.NOBG_CAT: return TutorialController.GetSpeechNoBgCat();
        case Tutorial.SpeechCatType.AKINDO: return TutorialController.GetSpeechAkindoCat();
        case Tutorial.SpeechCatType.VISITOR_CAT: return TutorialController.GetSpeechVisitorCat();
        case Tutorial.SpeechCatType.SAILOR_CAT: return TutorialController.GetSpeechSailorCat();
        case Tutorial.SpeechCatType.SAILOR_CAT_NO_IMG: return TutorialController.GetSpeechSailorCatNoImg();
        case Tutorial.SpeechCatType.FUNASSYI: return TutorialController.GetSpeechFunassyi();
        case Tutorial.SpeechCatType.TAILOR: return TutorialController.GetSpeechTailor();
        case Tutorial.SpeechCatType.GACHAPIN: return TutorialController.GetSpeechGachapin();
        case Tutorial.SpeechCatType.MUKKU: return TutorialController.GetSpeechMukku();
        case Tutorial.SpeechCatType.CUSTOMER_PATTERN006:
        case Tutorial.SpeechCatType.CUSTOMER_PATTERN006_NO_IMG:
        case Tutorial.SpeechCatType.CUSTOMER_CELEB001:
        case Tutorial.SpeechCatType.CUSTOMER_CELEB001_NO_IMG: return TutorialController.GetSpeechCustomerPattern006();
        case Tutorial.SpeechCatType.RED_EPRON_CAT: return TutorialController.GetSpeechRedEpronCat();
        case Tutorial.SpeechCatType.WORKER: return TutorialController.GetSpeechWorker();
        case Tutorial.SpeechCatType.GATENYAN: return TutorialController.GetSpeechGatenyan();
        case Tutorial.SpeechCatType.TRAVELER: return TutorialController.GetSpeechTraveler();
        case Tutorial.SpeechCatType.NAMEKO: return TutorialController.GetSpeechNameko();
        }
        return TutorialController.GetSpeechCat();
    }

    /// <summary>
    /// Opens the explanation paper with the child picture objectName, playing its clip animeName
    /// when there is one (the close button then shows after the first loop). With waitClose the
    /// next step waits for the close button; without it the flow goes on at once.
    /// </summary>
    public void OpenDialog(string title, string comment, string objectName, string animeName, bool waitClose = true)
    {
        var controller = TutorialController.sInstance;
        Transform child = controller.m_BgPaper.transform.Find(objectName);
        m_DialogObject = (child != null) ? child.gameObject : null;
        TutorialAnimeBase anime = null;
        if (m_DialogObject != null)
        {
            m_DialogObject.SetActive(true);
            anime = m_DialogObject.GetComponent<TutorialAnimeBase>();
        }
        controller.m_CloseButton.gameObject.SetActive(false);
        controller.SetDialog(title, comment);
        if (anime != null && !string.IsNullOrEmpty(animeName))
        {
            anime.Play(this, animeName);
        }
        else
        {
            TutorialController.ActiveCloseButton();
        }

        if (waitClose)
        {
            _Lock();
            m_Wait = WaitType.CLOSE_PANEL;
        }
        else
        {
            NextTutorial();
        }
    }

    public override void OnCloseButtonOnPanel()
    {
        if (m_DialogObject == null)
        {
            return;
        }
        m_DialogObject.SetActive(false);
        m_DialogObject = null;
        TutorialController.sInstance.m_CloseButton.gameObject.SetActive(false);
        if (m_Wait == WaitType.CLOSE_PANEL)
        {
            _IfUnlock();
            NextTutorial();
        }
    }

    protected void WaitFinishOpenDialog(string dialogName)
    {
        _SetWait(WaitType.OPEN_DIALOG, dialogName);
    }

    public override void OnFinishOpenDialog(string name)
    {
        if (m_Wait == WaitType.OPEN_DIALOG && name == m_WaitName)
        {
            _Done();
        }
    }

    //--------------------------------------------------------------
    // カメラ

    protected void MoveCamera(Vector3 position, float cameraSize = -1f)
    {
        GameCamera.Move(position, cameraSize);
    }

    protected void MoveCameraOnField(Vector2Int coord, float cameraSize = -1f)
    {
        MoveCamera(MapController.sInstance.GetPositionByCoord(coord), cameraSize);
    }

    protected void StartCameraTracking(Transform target, Vector2 offset, bool toDefaultSize)
    {
        if (toDefaultSize)
        {
            GameCamera.StartTrackingToDefaultSize(target, offset);
        }
        else
        {
            GameCamera.StartTracking(target, offset);
        }
    }

    protected void StopCameraTracking()
    {
        GameCamera.StopTracking();
    }

    /// <summary>
    /// Below the controller's advertise level a game arrow comes with a slow zoom in and out of
    /// the game camera that draws the eye; this stops it and puts the camera size back.
    /// </summary>
    protected void ResetAdvertise()
    {
        if (m_AdvertiseRoutine == null)
        {
            return;
        }
        StopCoroutine(m_AdvertiseRoutine);
        m_AdvertiseRoutine = null;
        TouchController.sInstance.m_GameCamera.orthographicSize = m_AdvertiseSize;
    }

    IEnumerator _Advertise()
    {
        var controller = TutorialController.sInstance;
        var camera = TouchController.sInstance.m_GameCamera;
        m_AdvertiseSize = camera.orthographicSize;
        // ピクセル数をカメラサイズに換算
        float zoom = m_AdvertiseSize * controller.m_AdvertiseZoomPixel / (Screen.height * 0.5f);
        while (true)
        {
            yield return new WaitForSeconds(controller.m_AdvertiseZoomInterval);
            for (float t = 0f; t < controller.m_AdvertiseZoomTime; t += Time.deltaTime)
            {
                camera.orthographicSize = m_AdvertiseSize - zoom * Mathf.Sin(Mathf.PI * t / controller.m_AdvertiseZoomTime);
                yield return null;
            }
            camera.orthographicSize = m_AdvertiseSize;
        }
    }

    //--------------------------------------------------------------
    // 矢印・手

    protected void ActiveGameArrow(Vector3 position)
    {
        line.ActiveGameArrow(position);
        if (m_AdvertiseRoutine == null && PlayerController.GetLevel() < TutorialController.sInstance.m_AdvertiseLimitLevel)
        {
            m_AdvertiseRoutine = StartCoroutine(_Advertise());
        }
    }

    protected void DeactiveGameArrow()
    {
        ResetAdvertise();
        line.DeactiveGameArrow();
    }

    protected void ActiveUIArrow(Vector3 offset, Transform parent)
    {
        line.ActiveUIArrow(offset, parent);
    }

    protected void ActiveUIArrow(Vector3 offset, Quaternion rotate, Transform parent)
    {
        line.ActiveUIArrow(offset, rotate, parent);
    }

    protected void DeactiveUIArrow()
    {
        if (m_ArrowRoutine != null)
        {
            StopCoroutine(m_ArrowRoutine);
            m_ArrowRoutine = null;
        }
        line.DeactiveUIArrow();
    }

    protected void ActiveArrowOnField(Transform target)
    {
        line.ActiveArrowOnField(target, Vector3.zero);
    }

    protected void ActiveArrowOnField(Transform target, Vector3 offset)
    {
        line.ActiveArrowOnField(target, offset);
    }

    // 対象の子にせず、今の位置の上に出す
    protected void ActiveArrowOnField2(Transform target, Vector3 offset)
    {
        line.ActiveArrowOnField(target.position + offset);
    }

    protected void ActiveGhostHand(Vector3 position, string animationName)
    {
        TutorialController.sInstance.ActiveGhostHand(position, animationName);
    }

    protected void DeactiveGhostHand()
    {
        TutorialController.sInstance.DeactiveGhostHand();
    }

    //--------------------------------------------------------------
    // 待ち

    void _SetWait(WaitType type, string name = null)
    {
        m_Wait = type;
        m_WaitName = name;
    }

    // 待っていたことが起きた
    void _Done()
    {
        m_Wait = WaitType.NONE;
        DeactiveUIArrow();
        DeactiveGameArrow();
        NextTutorial();
    }

    /// <summary>
    /// Points at the target on the field and waits for the popup of that type (and that object
    /// name, when given) to open.
    /// </summary>
    protected void ActiveArrowAndWaitPopupOpen(Tutorial.PopupType type, Transform target, Vector3 offset = default(Vector3), string name = null)
    {
        line.ActiveArrowOnField(target, offset);
        m_WaitPopup = type;
        _SetWait(WaitType.POPUP_OPEN, name);
    }

    public override void OnPopUpOpen(Tutorial.PopupType type, string name)
    {
        if (m_Wait == WaitType.POPUP_OPEN && type == m_WaitPopup && (m_WaitName == null || m_WaitName == name))
        {
            _Done();
        }
    }

    /// <summary>
    /// Points at the item in the open popup and waits for it to be tapped; closing the popup first
    /// goes back PrevTutorialOffset steps.
    /// </summary>
    protected void ActiveArrowOnPopupItemAndWait(Tutorial.PopupType type, string itemName)
    {
        line.ActiveArrowOnPopupItem(type, itemName);
        m_WaitPopup = type;
        _SetWait(WaitType.POPUP_ITEM, itemName);
    }

    protected void ActiveArrowOnPopupItemAndWait(Tutorial.PopupType type, ItemList item)
    {
        ActiveArrowOnPopupItemAndWait(type, item.ToString());
    }

    public override void OnTapPopupItem(string itemName)
    {
        if (m_Wait == WaitType.POPUP_ITEM && itemName == m_WaitName)
        {
            _Done();
        }
    }

    public override void OnPopUpClose(Tutorial.PopupType type)
    {
        if (m_Wait == WaitType.POPUP_ITEM && type == m_WaitPopup)
        {
            DeactiveUIArrow();
            PrevTutorial();
        }
    }

    protected void ActiveArrowAndWaitTapButton(Tutorial.ButtonType type)
    {
        if (type == Tutorial.ButtonType.FACILITY_COOK)
        {
            line.ActiveArrowOnFacilityPopupCookButton();
        }
        m_WaitButton = type;
        _SetWait(WaitType.TAP_BUTTON);
    }

    public override void OnTapButton(Tutorial.ButtonType type)
    {
        if (m_Wait == WaitType.TAP_BUTTON && type == m_WaitButton)
        {
            _Done();
        }
    }

    protected void WaitTapExtend(int signboardId)
    {
        m_WaitId = signboardId;
        _SetWait(WaitType.TAP_EXTEND);
    }

    public override void OnTapExtendField(ExtendFieldManager extend)
    {
        if (m_Wait == WaitType.TAP_EXTEND && extend.m_SignboardId == m_WaitId)
        {
            _Done();
        }
    }

    //--------------------------------------------------------------
    // ショップ

    /// <summary>
    /// Points at the shop button and waits for the shop to open. Every shop type opens from the one
    /// button; the item step that follows scrolls to the shelf.
    /// </summary>
    protected void SetArrowOnShopButtonAndWait(ShopType type)
    {
        m_ShopButtonProgress = Progress;
        if (ShopDialog.sInstance != null && ShopDialog.sInstance.IsShowShop())
        {
            NextTutorial();
            return;
        }
        line.ActiveArrowOnShopButton();
        _SetWait(WaitType.SHOP_OPEN);
    }

    public override void OnOpenShopDialog()
    {
        if (m_Wait == WaitType.SHOP_OPEN)
        {
            _Done();
        }
        else if ((m_Wait == WaitType.SHOP_TAB || m_Wait == WaitType.SHOP_ITEM) && m_ArrowRoutine == null)
        {
            // 閉じて開き直した: 今のステップをやり直す
            MoveTutorial(Progress);
        }
    }

    public override void OnCloseShopDialog()
    {
        if (m_Wait == WaitType.SHOP_TAB || m_Wait == WaitType.SHOP_ITEM)
        {
            // 開き直すまでショップボタンを指す
            DeactiveUIArrow();
            line.ActiveArrowOnShopButton();
        }
    }

    protected void SetArrowOnShopTab()
    {
        _ArrowOnShopTab(true);
    }

    protected void SetArrowOnShopStandartTab()
    {
        _ArrowOnShopTab(false);
    }

    void _ArrowOnShopTab(bool itemBox)
    {
        _SetWait(WaitType.SHOP_TAB);
        m_ArrowRoutine = StartCoroutine(_ArrowOnShopTab(itemBox, null));
    }

    IEnumerator _ArrowOnShopTab(bool itemBox, Transform tab)
    {
        yield return null;
        // ショップの看板ができるまで待つ
        while ((tab = itemBox ? TutorialUtility.GetItemBoxTab() : TutorialUtility.GetStandardBoxTab()) == null)
        {
            yield return null;
        }
        m_ArrowRoutine = null;
        m_WaitName = tab.name;
        line.ActiveUIArrow(new Vector3(0, 100, -5f), tab);
    }

    public override void OnShopTabButtonReleased(string buttonName)
    {
        if (m_Wait == WaitType.SHOP_TAB && buttonName == m_WaitName)
        {
            _Done();
        }
    }

    /// <summary>
    /// Points at the item in the shop and waits for it to be chosen. show_shop_item_ scrolls the
    /// shelf to it, autoTab opens the item box first, event_report_ looks for it on the shelf shown
    /// now (event presents sit in the box). A tap on the item tile counts unless enabled_button_
    /// asks for the purchase button; enabled_shop_item_ lets the tile count all the same.
    /// </summary>
    protected void SetArrowOnShopItemAndWait(string itemName, bool show_shop_item_ = true, bool enabled_shop_item_ = false, bool enabled_button_ = false, bool event_report_ = false, bool autoTab = false)
    {
        m_WaitTapItem = enabled_shop_item_ || !enabled_button_;
        _SetWait(WaitType.SHOP_ITEM, itemName);
        m_ArrowRoutine = StartCoroutine(_ArrowOnShopItem(itemName, show_shop_item_, event_report_ || autoTab, autoTab));
    }

    IEnumerator _ArrowOnShopItem(string itemName, bool show, bool currentShelf, bool autoTab)
    {
        yield return null;
        while (ShopDialog.sInstance == null || !ShopDialog.sInstance.IsShowShop())
        {
            yield return null;
        }
        if (autoTab)
        {
            ShopDialog.sInstance.OnTappedCategoryButton(ShopData.BOX_ITEM_CATEGORY_NAME);
        }
        else if (show)
        {
            ShopDialog.sInstance.AutoScrollToItem((int)GameController.GetItemNameByName(itemName));
        }
        Transform item = null;
        // 棚が並ぶまで待つ
        while (currentShelf ? !TutorialUtility.GetItemOnShopFromCurrentShelf(itemName, ref item) || item == null
                            : !TutorialUtility.GetItemOnShop(itemName, ref item) || item == null)
        {
            yield return null;
        }
        m_ArrowRoutine = null;
        line.ActiveUIArrow(new Vector3(0, 100, -5f), item);
    }

    public override void OnShopButtonReleased(string buttonName, string name, bool purchase)
    {
        if (m_Wait == WaitType.SHOP_ITEM && name == m_WaitName && (purchase || m_WaitTapItem))
        {
            _Done();
        }
    }

    /// <summary>
    /// Waits for the bought object to be placed. If the player cancels the placing, the flow is
    /// forced back to the shop button step so the purchase is made again.
    /// </summary>
    protected void WaitPurchaseObjectIfEndForceDisposition(string objectName)
    {
        _SetWait(WaitType.PURCHASE, objectName);
    }

    public override void OnPurchaseObject(ObjectManager obj)
    {
        if (m_Wait == WaitType.PURCHASE && obj.name == m_WaitName)
        {
            _Done();
        }
    }

    public override void OnAssistButtonCancel(ObjectManager target)
    {
        if (m_Wait == WaitType.PURCHASE && target != null && target.name == m_WaitName && m_ShopButtonProgress >= 0)
        {
            MoveTutorial(m_ShopButtonProgress);
        }
    }

    //--------------------------------------------------------------
    // 注文

    // 店の前で待つお客さんを指して、タップを待つ
    protected void SetArrowOnShop()
    {
        line.ActiveArrowOnField(OrderShopPositionManager.sInstance.m_Mat.transform, Vector3.zero);
        _SetWait(WaitType.TAP_ORDER_CAT);
    }

    public override void OnTapOrderChara()
    {
        if (m_Wait == WaitType.TAP_ORDER_CAT)
        {
            _Done();
        }
    }

    protected void WaitOrderShopOpened()
    {
        _SetWait(WaitType.ORDER_SHOP_OPEN);
    }

    public override void OnOrderShopFinishOpen(OrderIsland1CharaManager cat)
    {
        if (m_Wait == WaitType.ORDER_SHOP_OPEN)
        {
            _Done();
        }
    }

    /// <summary>
    /// Points at the named part of the first order item once the order dialog shows it; the next
    /// step then waits for the order to be cleared.
    /// </summary>
    protected void ActiveArrowOnPlayerShopItemAndWait(string partName)
    {
        _SetWait(WaitType.CLEAR_ORDER);
        m_ArrowRoutine = StartCoroutine(_ArrowOnPlayerShopItem(partName));
    }

    IEnumerator _ArrowOnPlayerShopItem(string partName)
    {
        yield return null;
        while (!TutorialUtility.IsOpeningShopDialog())
        {
            yield return null;
        }
        m_ArrowRoutine = null;
        Transform item = TutorialUtility.GetShopOrderItem();
        Transform part = item.Find(partName);
        line.ActiveUIArrow(new Vector3(0, 100, -5f), part != null ? part : item);
        NextTutorial();
    }

    protected void WaitClearOrder()
    {
        _SetWait(WaitType.CLEAR_ORDER);
    }

    public override void OnClearOrder(OrderIsland1CharaManager cat)
    {
        if (m_Wait == WaitType.CLEAR_ORDER)
        {
            _Done();
        }
    }

    // 納品しないで閉じたらお客さんのところまで戻る
    public override void OnCloseShopOrderDialog()
    {
        if (m_Wait == WaitType.CLEAR_ORDER || m_Wait == WaitType.ORDER_SHOP_OPEN)
        {
            DeactiveUIArrow();
            PrevTutorial();
        }
    }
}
