/*
 * Runs the order screen for one customer on the second shop island. SetOrder must run before the
 * dialog opens, because StartOpen reads m_LastSetOrderCat. SetOrder sets up the visitor cat's
 * colours, equipment and face, the two requested item slots, the NyanCoin and experience rewards,
 * and the special-present icons, all read from the island-2 order table. The DialogBase hooks then
 * drive it: StartOpen and FinishOpen prepare the scene, Opened runs each frame to count the start
 * and clear delays, and StartClose and FinishClose tear everything down. SetClearAnimation sets
 * m_ClearDelayFlag; Opened then closes the dialog once m_DelayTimer reaches m_ClearDelayTime,
 * unless CloseDialog or TouchShopOrderButton completes the clear first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopOrderIsland2Dialog : DialogBase
{
    /// <summary>
    /// Set to this instance in StartOpen, so the most recently opened dialog can be reached without
    /// a reference.
    /// </summary>
    public static ShopOrderIsland2Dialog sInstance;
    public exSprite[] m_CatBodySprite;
    public exSprite m_CatEye;
    public exSprite m_OrderItemSprite;
    public Transform[] m_OrderSpriteBase;
    public TextMeshHelper[] m_OrderCountFont;
    public Transform[] m_OrderAddCounter;
    public Transform m_VisitorCat;
    public Transform m_ClerkCat;

    public exSpriteBorder m_OrderMemoBorder;
    public GameObject [] m_ItemCheckMark;
    bool m_CuteEyeFlag;
    public string m_SelectCatName;

    /// <summary>
    /// Four slots that SetOrder resets to zero; the code here only ever writes zero to them.
    /// </summary>
    int[] m_ItemCount = new int[4];
    /// <summary>
    /// Required count per order slot, written by SetOrderItemSprite (SetOrder fills slots 0 and 1)
    /// and compared in AddItemCount.
    /// </summary>
    int[] m_NeedItemCount = new int[4];
    public TextMeshHelper m_MemoTitle;

    [SerializeField] private NyanCoinUI m_NyanCoinUI;
    public OrderAddMoneyIsland2 NormalOrderAddMoney;
    [SerializeField] private ExpUI m_ExpUI;
    public exSprite[] m_ShopItemSprite;
    public exSprite[] m_SoldOutItemSprite;
    public OrderUserItemIsland2[] m_ShopItemCount;
    public List<GameObject> m_UseItemObjList;
    public Transform m_KagoCollider;
    public Animation m_KagoAnimation;
    /// <summary>
    /// Set at the end of SetOrder and cleared by Opened after 1.5 seconds of accumulated frame
    /// time.
    /// </summary>
    public bool m_StartDelayFlag = false;
    /// <summary>
    /// While set, Opened counts toward m_ClearDelayTime and AddItemCount ignores updates;
    /// CloseDialog, TouchShopOrderButton and FinishClose clear it.
    /// </summary>
    public bool m_ClearDelayFlag = false;   //クリアディレイ
    public bool m_ByeByeDelayFlag = false;  //退場ディレイ
    /// <summary>
    /// One timer serves both the start delay and the clear delay: both add frame time to the same
    /// value, and only the start branch and FinishClose reset it.
    /// </summary>
    float m_DelayTimer;
    /// <summary>
    /// Default 4 seconds, overwritten by ClearAnimation or ClearCampaignAnimation before each
    /// clear.
    /// </summary>
    float m_ClearDelayTime = 4.0f;
    public Transform m_BagPrefab;
    public GameObject m_SpecialItemInfo;
    /// <summary>
    /// Refers to the same list as cat.SpecialItems after SetOrder; its Count decides where the info
    /// popup places Item_0.
    /// </summary>
    List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();
    public List<GameObject> m_SpecialItems = new List<GameObject>();
    /// <summary>
    /// Icons whose dynamic sprite load is pending; their renderers stay disabled until FixedUpdate
    /// sees the load complete.
    /// </summary>
    List<exSprite> m_LoadSprite = new List<exSprite>();
    public GameObject m_BonusMoney;        // ボーナスお手玉
    float m_MoneyTimer;
    public GameObject[] m_GetSpecialItemCounts;
    public GameObject[] m_SpecialItemIcon;
    public Transform m_OrderListButton;

    /// <summary>
    /// ToString of these members is built into clip names by UIAnimation, e.g. an object "Cat" with
    /// tap looks up "Cat_tapAnimation", so renaming a member changes which clips play.
    /// </summary>
    public enum AnimationType
    {
        start = 0, // お手玉なし
        clear,     // お手玉なし
        tap,       // お手玉なし
        usual,
        clearCampaign, // お手玉あり
        stop,
    };

    /// <summary>
    /// The customer whose order is on screen; StartOpen, FinishOpen, ClearCampaignAnimation and
    /// SetVisitorCatFace all read it.
    /// </summary>
    public OrderShopModel.CustomerData m_LastSetOrderCat;
    private readonly Color COIN_CAMPAIGN_COLOR = new Color(1.0f, 0.26666668f, 0.44705883f, 1.0f);
    private readonly Color DEFAULT_SHOP_LABEL_COLOR_BLUE = new Color(0.3019608f, 0.76862746f, 1.0f           , 1.0f);
    private readonly Color DEFAULT_SHOP_LABEL_COLOR_RED  = new Color(1.0f      , 0.38431373f, 0.57254905f    , 1.0f);
    private readonly Color EVENT_SHOP_LABEL_COLOR        = new Color(0.3019608f, 0.76862746f, 1.0f           , 1.0f);
    /// <summary>
    /// Character size of the total-coin text; BONUS_TEXT_SIZE is used for the "(+bonus)" blink
    /// segment.
    /// </summary>
    private readonly int MONEY_TEXT_SIZE = 14;
    private readonly int BONUS_TEXT_SIZE = 13;
    public TextMesh m_MessageText;            // メッセージ
    public TextMeshHelper m_TextMeshHelper;   // メッセージ
    public int m_LastSetOrderId = 0;
    /// <summary>
    /// When true, StartOpen hides this object's renderer and FinishOpen skips moving the camera
    /// away; FinishOpen then clears it, so it affects only one opening.
    /// </summary>
    public bool KakouFlag = false;
    public exSprite m_catHeartSprite;
    public Animation m_catHeartAnime;
    [SerializeField] GameObject m_eventHat;
    [SerializeField] ShopCustomerSpeechManager m_ShopCustomerSpeechPrefab;

    public exSprite[] ShopEquip;
    public exAtlas ShopCustomerEquipItemAtlas;
    public Material ShopCustomerEquipItemMat;
    public Material ShopCustomerPartsMat;

    // Use this for initialization
    protected override void StartOpen()
    {
        // Publishes this instance before the other setup steps run.
        sInstance = this;

        m_OrderListButton = UIController.sInstance.m_OrderLineButton.transform;
        // Keeps the button's x and y but sets its z to 5 less than this dialog's local z;
        // FinishClose puts it back at the ScreenPlacement default position.
        m_OrderListButton.localPosition = new Vector3(m_OrderListButton.localPosition.x, m_OrderListButton.localPosition.y, this.transform.localPosition.z - 5.0f);
        // Needs SetOrder to have run first, because m_LastSetOrderCat supplies the title key.
        m_MemoTitle.SetTextByKeyString(m_LastSetOrderCat.SerifKey);

        //かごあにめーしょんとり
        foreach (Transform KagoChild in m_KagoCollider)
            Destroy(KagoChild.gameObject);
        // Clears any money animation left over from a previous customer before the dialog is
        // shown.
        NormalOrderAddMoney.ResetAnimation();

        if (ShopCustomerPartsMat != null)
        {
            // The parts atlas texture is loaded on open; FinishClose sets it back to null and
            // unloads unused assets, so the texture is held only while the dialog is open.
            ShopCustomerPartsMat.mainTexture = Resources.Load("ShopCustomerPartsAtlas") as Texture;
        }

        // This is the renderer on the dialog's own GameObject, not on m_VisitorCat; KakouFlag
        // decides whether it is drawn.
        Renderer visitorCatRenderer = this.GetComponent<Renderer>();
        if (KakouFlag)
        {
            if (visitorCatRenderer != null) visitorCatRenderer.enabled = false;
        }
        else
        {
            if (visitorCatRenderer != null) visitorCatRenderer.enabled = true;
        }
        // Hides each shop slot's background item; empty entries in the array are skipped.
        for (int i = 0; i < m_ShopItemCount.Length; i++)
        {
            if (m_ShopItemCount[i] != null) m_ShopItemCount[i].BgItemHide();
        }

        // お金を出す
        Singleton<DialogManager>.I.RepositionMoneyUI(true);
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
        TutorialController.OnOrderShopIsland2FinishOpen(m_LastSetOrderCat);
        NormalOrderAddMoney.m_HasMoneyAlreadyAdded = false;

        if (!KakouFlag)
        {
        // The camera is moved away on a normal open; StartClose brings it back with CameraFarOn.
        GameController.CameraFarOff();    // カメラ退避
        }
        // Cleared here so the next open behaves normally unless the flag is set again.
        KakouFlag = false;

        // ようこそセリフ
        if (!CustomerBookManager.sInstance.HasWelcomeMessaged(m_LastSetOrderCat.CustomerId)) {
            string messageKey = GameController.sInstance.CustomerCatSetting.GetParam(m_LastSetOrderCat.CustomerId).WelcomeMessageKey;
            if (!string.IsNullOrEmpty(messageKey)) {
                Speech(messageKey);
            }
            CustomerBookManager.sInstance.UpdateWelcomeMessaged(m_LastSetOrderCat.CustomerId);
        }
    }

    protected override void Opened()
    {
        //ダイアログに触れたかどうかのチェック
        CheckTouch();
        if (m_StartDelayFlag)
        {
            // Start delay: the flag drops once 1.5 seconds have accumulated, and the timer is
            // reset so the clear delay starts counting from zero.
            m_DelayTimer += Time.deltaTime;
            if (m_DelayTimer >= 1.5f)
            {
                m_DelayTimer = 0;
                m_StartDelayFlag = false;
            }
        }
        //クリア遅延
        if (m_ClearDelayFlag)
        {
            // Example: with m_ClearDelayTime 4 the dialog closes on the first frame after about 4
            // seconds have added up; the timer is only reset in FinishClose.
            m_DelayTimer += Time.deltaTime;
            if (m_DelayTimer >= m_ClearDelayTime)
            {
                // The order field is completed before the close request, and m_SelectCatName is
                // emptied the same way CloseDialog does it.
                CustomerManager.sInstance.ClearOrderFieldAction();
                m_SelectCatName = string.Empty;
                UIController.CloseDialog(name);
            }
        }
        else
        {
            // Idle animations are restarted only while the reward money has not yet been added.
            if (!NormalOrderAddMoney.m_HasMoneyAlreadyAdded)
                UsualAnimationCheck();

        }
        // Runs every frame, so the order-list button follows the number of bag objects at all
        // times.
        OrderListIconCheck();
    }

    protected override void StartClose()
    {
        GameController.CameraFarOn();    // カメラ戻し
        // Drops pending icon loads so FixedUpdate stops touching sprites for a closing dialog.
        m_LoadSprite.Clear();
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        // Rewinds every clear clip in the hierarchy so the next customer does not start from a
        // finished pose.
        StopClearAnimation();
        //顧客ごとの使用アイテムを戻す
        foreach (GameObject obj in m_UseItemObjList)
            Destroy(obj);
        foreach (Transform KagoChild in m_KagoCollider)
            Destroy(KagoChild.gameObject);
        foreach (exSprite SpriteChild in m_ShopItemSprite)
            SpriteChild.GetComponent<OrderUserItemIsland2>().ResetItemParam();
        CustomerManager.sInstance.ResetItemCount();
        //使用アイテムリストの解放
        m_UseItemObjList.Clear();
        // Resets both delay flags and the shared timer, so a reopen starts with no pending clear.
        m_DelayTimer = 0;
        m_StartDelayFlag = false;
        m_ClearDelayFlag = false;
        m_SelectCatName = string.Empty;
        NormalOrderAddMoney.ResetMoneyCounterPos();
        m_OrderListButton.position = m_OrderListButton.GetComponent<ScreenPlacement>().m_DefaultPosition;
        // Money from a special item is credited with AddDummyMoney once, guarded by
        // m_AddDummyMoneyFlag; the object is destroyed whether or not it carried money.
        foreach (GameObject specialItem in m_SpecialItems)
        {
            if (specialItem != null && specialItem.GetComponent<UISpecialItemManager>().m_MoneyCount > 0 && specialItem.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag == false)
            {
                specialItem.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag = true;
                PlayerController.AddDummyMoney(specialItem.GetComponent<UISpecialItemManager>().m_MoneyCount);
            }
            Destroy(specialItem);
        }
        // Restores the order-list button that OrderListIconCheck may have dimmed and disabled.
        m_OrderListButton.GetComponent<exSprite>().color = Color.white;
        m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = Color.white;
        m_OrderListButton.GetComponent<BoxCollider>().enabled = true;
        if (m_VisitorCat.gameObject.activeSelf)
            SetVisitorCatFace(false);
        gameObject.SetActive(false);

        // Once the bags are destroyed, OrderListIconCheck sees no children and re-enables the
        // order-list button next time.
        foreach (Transform BagObj in m_BagPrefab)
            Destroy(BagObj.gameObject);
        NormalOrderAddMoney.ResetAnimation();
        TutorialController.OnCloseShopOrderDialog();

        if (ShopCustomerPartsMat != null)
        {
            // The texture is released before UnloadUnusedAssets, so the atlas loaded in StartOpen
            // is no longer referenced and can be freed.
            ShopCustomerPartsMat.mainTexture = null;
        }
         Resources.UnloadUnusedAssets();
         System.GC.Collect();
    }

    void ResetDialog()
    {
    }

    public void ButtonPressed(ButtonManager iButton)
    {
	    // Pressing the special-item area pops up the present info; ButtonReleased hides it again.
	    switch (iButton.name)
        {
            case "SpecialItemCollider":  // お玉手彩しょんせつめい
                m_SpecialItemInfo.SetActive(true);
                m_SpecialItemInfo.GetComponent<Animation>().Play("PopSpecialPresentInformation");
                break;
        }
    }

    /// <summary>
    /// If a clear is still pending, the coin counter and the order field are completed first, so
    /// closing early still finishes the delivery. onFinish is passed on to UIController.
    /// </summary>
    public void CloseDialog(System.Action onFinish = null)
    {
        if (m_ClearDelayFlag)
        {
            NormalOrderAddMoney.AddNyanCoinCounter();
            CustomerManager.sInstance.ClearOrderFieldAction();
            m_ClearDelayFlag = false;
        }
        m_SelectCatName = string.Empty;

        UIController.CloseDialog(name, onFinish);
        m_SpecialItemInfo.SetActive(false);
    }


    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "SpecialItemCollider": 
                m_SpecialItemInfo.SetActive(false);
                break;
            case "CloseButton":
                // The close button does nothing while the order tutorial is running.
                if (!TutorialController.PlayingOrderTutorial()) {
                    CloseDialog();
                }
                break;
            case "Casher":
                iButton.GetComponent<Animation>().Play("Casher_tapAnimation");
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher);
                break;
            case "KagoCollider":
                m_KagoAnimation.Play("Kago_tapAnimation");
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BasketTap);
                break;
            case "ClerkCat":
                // parentanimation is true, so a "ClerkCat_tapAnimation" clip on the button itself
                // plays too, along with matching clips on its children.
                UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
        break;
            case "Cat":
                UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
                break;
            case "HurtButton":
                UIController.OpenDialog("DialogShopLevel");
                break;
        }

    }

    public OrderShopModel.CustomerData GetOrderCat()
    {
        return m_LastSetOrderCat;
    }

    protected override void Update ()
    {
        base.Update ();

        // Every frame, the event hat is shown or hidden to match whether the ANNIV3RD function is
        // unlocked.
        if(m_eventHat!=null)
        {
            if(!FunctionController.I.IsFunctionUnlocked(FunctionType.ANNIV3RD) && m_eventHat.activeSelf)
            {
                //3rdイベント開催期間中じゃないのに表示されてたら非表示に
                m_eventHat.SetActive(false);
            }
            else if(FunctionController.I.IsFunctionUnlocked(FunctionType.ANNIV3RD) && !m_eventHat.activeSelf)
            {
                //3rdイベント開催期間中なのに非表示になってたら表示に
                m_eventHat.SetActive(true);
            }
        }
    }

    private void FixedUpdate()
    {
        for (int i = 0; i < m_LoadSprite.Count; i++)
        {
            // Removing the current entry shifts the next one into index i, and --i makes the loop
            // check that index again. Example: with [A, B] and A complete, A is removed, i goes
            // back to 0, and B is checked at 0.
            if (m_LoadSprite[i].IsLoadComplete())
            {
                DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_LoadSprite[i]);
                // Re-enables the renderer that SetOrderSpecialItemSprite disabled when the load
                // was queued.
                m_LoadSprite[i].GetComponent<Renderer>().enabled = true;
                m_LoadSprite.Remove(m_LoadSprite[i]);
                --i;
            }
        }
    }

    public void SetOrder(OrderShopModel.CustomerData cat)
    {
        m_LastSetOrderCat = cat;
        // The order id also indexes OrderListIsland2.Param below, so it must lie within that
        // table.
        m_LastSetOrderId = cat.OrderId;

        // Clears money animation and heart display left from the previous clear before the new
        // customer appears.
        NormalOrderAddMoney.ResetAnimation();
        m_catHeartAnime.Stop();
        m_catHeartSprite.enabled = false;

        Tutorial_ExtendsOrder.SetOrder(cat);

        //客の名前の保存
        m_SelectCatName = cat.CustomerId.ToString();
        NormalOrderAddMoney.ResetMoneyCounterPos();
        // 消耗品使用状況リセット
        foreach (exSprite SpriteChild in m_ShopItemSprite)
            SpriteChild.GetComponent<OrderUserItemIsland2>().ResetItemParam();
        CustomerManager.sInstance.ResetItemCount();
        m_UseItemObjList.Clear();


        //顧客見た目
        Color CatVisitorColor = Color.white;
        // Every body part is hidden first and then shown only if GetPartsColor returns a colour
        // for its mapped part; a child whose name matches none of the cases stays hidden.
        foreach (exSprite CatChild in m_CatBodySprite)
        {
            CatChild.gameObject.SetActive(false);
            if (CatChild.name.Equals("Cat"))
            {
                if (Customer.GetPartsColor(m_LastSetOrderCat.CustomerId, Customer.COLOR_PARTS.BASE, out CatVisitorColor))
                {
                    CatChild.color = CatVisitorColor;
                    CatChild.gameObject.SetActive(true);
                }
            }
            else if (CatChild.name.Equals("BODY"))
            {
                if (Customer.GetPartsColor(m_LastSetOrderCat.CustomerId, Customer.COLOR_PARTS.BODY_2_BASE, out CatVisitorColor))
                {
                    CatChild.color = CatVisitorColor;
                    CatChild.gameObject.SetActive(true);
                }
            }
            else if (CatChild.name.Equals("BUCHICHEEK"))
            {
                if (Customer.GetPartsColor(m_LastSetOrderCat.CustomerId, Customer.COLOR_PARTS.CHEEKS_RIGHT, out CatVisitorColor))
                {
                    CatChild.color = CatVisitorColor;
                    CatChild.gameObject.SetActive(true);
                }
            }
            else if (CatChild.name.Equals("BUCHILARGE"))
            {
                if (Customer.GetPartsColor(m_LastSetOrderCat.CustomerId, Customer.COLOR_PARTS.SABI_LEFT, out CatVisitorColor))
                {
                    CatChild.color = CatVisitorColor;
                    CatChild.gameObject.SetActive(true);
                }
            }
            else if (CatChild.name.Equals("BUCHISMALL"))
            {
                if (Customer.GetPartsColor(m_LastSetOrderCat.CustomerId, Customer.COLOR_PARTS.EAR_RIGHT, out CatVisitorColor))
                {
                    CatChild.color = CatVisitorColor;
                    CatChild.gameObject.SetActive(true);
                }
            }
            else if (CatChild.name.Equals("HACHI"))
            {
                if (Customer.GetPartsColor(m_LastSetOrderCat.CustomerId, Customer.COLOR_PARTS.HACHI, out CatVisitorColor))
                {
                    CatChild.color = CatVisitorColor;
                    CatChild.gameObject.SetActive(true);
                }
            }
            else if (CatChild.name.Equals("TORA"))
            {
                if (Customer.GetPartsColor(m_LastSetOrderCat.CustomerId, Customer.COLOR_PARTS.TORA_HEAD, out CatVisitorColor))
                {
                    CatChild.color = CatVisitorColor;
                    CatChild.gameObject.SetActive(true);
                }
            }            
        }

        // SetAccessory sets the equipment, and SetCatLooks then hides and re-shows the visitor cat
        // with the default face.
        SetAccessory(cat);
        SetCatLooks(cat);

        //欲しいアイテム
        int catFlag = cat.OrderId;
        m_SpecialItemList = cat.SpecialItems;

        int itemOrderId = catFlag;
        //どのアイテムを持っていくかを判定する
        int TargetItem = 0;
        UnityEngine.GameObject BonusCoinUpArrow1;
        int TargetBonusCoinUpArrowFlag;

        // Only slots 0 and 1 are filled from the table; the other entries of the per-slot arrays
        // are left as they were.
        TargetItem += SetOrderItemSprite(0, GameController.sInstance.OrderListIsland2.Param[itemOrderId].OrderItem0,
                GameController.sInstance.OrderListIsland2.Param[itemOrderId].OrderItemCount0) ? 1 : 0;
        TargetItem += SetOrderItemSprite(1, GameController.sInstance.OrderListIsland2.Param[itemOrderId].OrderItem1, 
            GameController.sInstance.OrderListIsland2.Param[itemOrderId].OrderItemCount1) ? 1 : 0;

        for (int i = 0; i < m_ItemCount.Length; i++) m_ItemCount[i] = 0;
        // The same second argument, 2, is passed here, to IsExpEventEnable and to the coin check
        // in SetClearAnimation.
        bool isNyanCoinCampaign = OrderCoinExpController.I.IsCoinEventEnable(itemOrderId, 2);

        // 到着時のNyanCoinの量
        int bonusNyanCoin = (int)Mathf.Ceil(FacilityEnhanceUtil.GetIsland2OrderMagnification(itemOrderId) * cat.NyanCoinCount);

        BonusCoinUpArrow1 = m_NyanCoinUI.m_MoneyUpArrow;
        // The up arrow is shown only when the bonus is nonzero.
        TargetBonusCoinUpArrowFlag = bonusNyanCoin == 0 ? 0 : 1;
        BonusCoinUpArrow1.SetActive(TargetBonusCoinUpArrowFlag != 0);
        if (bonusNyanCoin == 0)
        {
            // With no bonus, the total is plain text: black, or the increase colour while a coin
            // campaign runs.
            m_NyanCoinUI.CountText.SetColor(!isNyanCoinCampaign
                    ? Color.black
                    : ColorTable.ORDERLINE.INCREASE_MONEY);
            m_NyanCoinUI.CountText.SetText(Util.Number2StringComma(cat.NyanCoinCount + bonusNyanCoin));
            m_NyanCoinUI.CountText.SetCharacterSize(MONEY_TEXT_SIZE);
        }
        else
        {
            // With a bonus, the text alternates between two segments: the total and "(+bonus)" in
            // the bonus colour at the smaller size.
            List<TextMeshHelper.BlinkParam> param = new List<TextMeshHelper.BlinkParam>();
            param.Add(new TextMeshHelper.BlinkParam(Util.Number2StringComma(cat.NyanCoinCount + bonusNyanCoin),
                    !isNyanCoinCampaign
                    ? ColorTable.ORDERLINE.BONUS_MONEY
                    : ColorTable.ORDERLINE.INCREASE_MONEY, MONEY_TEXT_SIZE));
            param.Add(new TextMeshHelper.BlinkParam("(＋" + Util.Number2StringComma(bonusNyanCoin) + ")",
                    ColorTable.ORDERLINE.BONUS_MONEY, BONUS_TEXT_SIZE));
            m_NyanCoinUI.CountText.StartBlink(param);
        }
        // The animation counter always shows the full total, bonus included.
        m_NyanCoinUI.AnimationCountText.SetText(Util.Number2StringComma(cat.NyanCoinCount + bonusNyanCoin));

        bool isExpCampaign = OrderCoinExpController.I.IsExpEventEnable(itemOrderId, 2);
        m_ExpUI.m_ExpCount.SetText(Util.Number2StringComma(GameController.sInstance.OrderListIsland2.Param[itemOrderId].ExperiencePoint));
        m_ExpUI.m_ExpCount.SetColor(!isExpCampaign
                ? ColorTable.SHOPORDER.NORMAL_EXP
                : ColorTable.SHOPORDER.INCREASE_EXP);

        // Old pending loads are discarded before SetOrderSpecialItemSprite queues the new icons.
        m_LoadSprite.Clear();
        SetOrderSpecialItemSprite(cat);

        UIAnimation(AnimationType.start.ToString(), transform);
        // The start delay begins after the start clips are triggered across the whole dialog tree.
        m_StartDelayFlag = true;
    }

    void SetOrderSpecialItemSprite(OrderShopModel.CustomerData cat)
    {
        // i walks the icon slots and j walks cat.SpecialItems. A Halloween 2015 item outside its
        // event advances only j, so the next item fills that slot. Example: items [H, X] with the
        // event off and two slots: X goes into slot 0, and slot 1 is hidden because j is past the
        // end.
        int j = 0;
        int i = 0;
        // A null list logs an error and returns, leaving the icons as the previous order set them.
        if (cat.SpecialItems == null) {
            Debug.LogError("cat.SpecialItems");
            return;
        }
        while (i < m_SpecialItemIcon.Length)
        {
            if (j < cat.SpecialItems.Count && ItemGetCountEventUtil.IsHalloween2015Item(cat.SpecialItems[j].ItemId) && !ItemGetCountEventUtil.IsHalloween2015EventEnable())
            {
                ++j;
                continue;
            }
            // An ItemId of -1, or running out of items, hides the slot.
            if(j < cat.SpecialItems.Count && cat.SpecialItems[j].ItemId != -1)
            {
                OrderShopModel.SpecialPresent sp = cat.SpecialItems[j];
                ItemList item = GameController.sInstance.m_ItemList.Param[sp.ItemId].ObjectName;

                m_SpecialItemIcon[i].gameObject.SetActive(true);
                Transform item1 = m_SpecialItemIcon[i].transform.FindChild("Item");
                Transform itemC = m_SpecialItemIcon[i].transform.FindChild("Item_Coin");
                // The coin variant is always hidden here; only the item child is used.
                itemC.gameObject.SetActive(false);
                ItemIconSprite it = item1.GetComponent<ItemIconSprite>();
                exSprite iconSprite = item1.GetComponent<exSprite>();

                // With HideIcon set, a red present box is shown instead of the item, and the item
                // is not passed through ExchangePieceType.
                if(!sp.HideIcon)
                {
                    item = OrderUtilCommon.ExchangePieceType(item);
                    it.SetSprite(item);
                    iconSprite.CancelLoad();
                    if (iconSprite != null)
                    {
                        SpriteUtility.SetItemSprite3(iconSprite, item);
                    }
                }
                else
                {
                    it.SetImage("PresentBoxRed");
                    iconSprite.CancelLoad();
                    if (iconSprite != null)
                    {
                        SpriteUtility.SetSpriteFromName(iconSprite, "PresentBoxRed");
                    }
                }
                if (iconSprite != null)
                {
                    // The icon loads at high priority with its renderer off; Contains keeps the
                    // same sprite from being queued twice.
                    iconSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
                    iconSprite.GetComponent<Renderer>().enabled = false;
                    if (!m_LoadSprite.Contains(iconSprite))
                    {
                        m_LoadSprite.Add(iconSprite);
                    }
                }

                // Looked up with the possibly exchanged item, so its EventId decides the label
                // colour and whether the count is shown.
                ItemListParam.InnerClass il = GameController.sInstance.m_ItemList.Param[(int)item];
                int eventId = il.EventId;
                // Event items get the event colour, a fixed 57x57 icon scale and an always-visible
                // count.
                if (eventId > 0)
                {
                    //イベントアイテムは色を変える
                    m_SpecialItemIcon[i].GetComponent<exSprite>().color = EVENT_SHOP_LABEL_COLOR;
                    it.SetScale(new Vector2(57,57));
                    
                        m_GetSpecialItemCounts[i].SetActive(true);
                        m_GetSpecialItemCounts[i].transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(sp.ItemCount.ToString());
                }
                else
                {

                    // Flower seeds always show their count and keep their current label colour.
                    if(FlowerBedSettingsUtil.I.FlowerSeedList.Contains(item))
                  {
                    m_GetSpecialItemCounts[i].SetActive(true);
                      m_GetSpecialItemCounts[i].transform.FindChild("Count").
                        GetComponent<TextMeshHelper>().SetText(sp.ItemCount.ToString());
                  }
                  else
                  {
                    //デフォルトのアイテムは個数が1以下の場合は表示をなくす
                    if (sp.ItemCount > 1)
                    {
                        m_GetSpecialItemCounts[i].SetActive(true);
                        m_GetSpecialItemCounts[i].transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(sp.ItemCount.ToString());
                    }
                    else
                    {
                        m_GetSpecialItemCounts[i].SetActive(false);
                    }
                    //デフォルトのアイテムはラベルの色を変える
                    m_SpecialItemIcon[i].GetComponent<exSprite>().color = (i == 0) ? DEFAULT_SHOP_LABEL_COLOR_BLUE : DEFAULT_SHOP_LABEL_COLOR_RED;
                  }
                }

                item1.gameObject.SetActive(true);
                // The info popup is updated on each filled slot: Hurt shows shop level plus one,
                // Title gets its text key, and the Item entries are placed by slot index.
                foreach (Transform child in m_SpecialItemInfo.transform)
                {
                    switch (child.name)
                    {
                        case "Hurt":
                            child.FindChild("Count").GetComponent<TextMeshHelper>().SetText((ShopLevelController.GetShopLevel() + 1).ToString());
                            break;

                        case "Item_0":
                            if (i != 0)
                            {
                                break;
                            }
                            // Item_0 is filled only while processing slot 0; it moves to x 60 when
                            // the list has exactly one entry, otherwise to x -30 to leave room for
                            // Item_1.
                            child.localPosition = (m_SpecialItemList.Count == 1) ? new Vector3(60, 0, -1) : new Vector3(-30, 0, -1);
                            child.gameObject.SetActive(true);
                            child.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(item);
                            child.FindChild("ItemCount").GetComponent<TextMeshHelper>().SetText(sp.ItemCount.ToString());
                            break;

                        case "Item_1":
                            // Item_1 is filled on slot 1 when the list has at least two entries;
                            // while processing slot 0 it is hidden first, so a single-present
                            // order shows only Item_0.
                            if (m_SpecialItemList.Count >= 2 && i == 1)
                            {
                                child.localPosition = new Vector3(140, 0, -1);
                                child.gameObject.SetActive(true);
                                child.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(item);
                                child.FindChild("ItemCount").GetComponent<TextMeshHelper>().SetText(sp.ItemCount.ToString());
                            }
                            else if (i == 0)
                            {
                                child.gameObject.SetActive(false);
                            }
                            break;

                        case "Title":
                            // お土産ボーナス
                            child.GetComponent<TextMeshHelper>().SetTextByKeyString("SPECIAL_PRESENT_BONUS");
                            break;
                    }
                }
            }
            else
            {
                m_SpecialItemIcon[i].gameObject.SetActive(false);
            }
            j++;
            i++;
        }
    }

    void MoneyBonusOnStart()
    {
        // Resets each child of the bonus display to full opacity and white, then activates it.
        foreach(Transform child in m_BonusMoney.transform)
        {
            TextMeshHelper t = child.GetComponent<TextMeshHelper>();
            if(t != null) t.SetAlpha(1.0f);
            exSprite s = child.GetComponent<exSprite>();
            if(s != null) s.color = Color.white;

            child.gameObject.SetActive(true);
        }
    }
    void MoneyBonusOnUpdate()
    {
        m_MoneyTimer += Time.deltaTime;
        // Alpha is (1 - t) / 0.3 and is applied only once t passes 0.7 s: it is 1 at 0.7, 0.5 at
        // 0.85 and 0 at 1.0, and goes negative after that.
        float alpha = (1.0f - m_MoneyTimer) / 0.3f;
        if(m_MoneyTimer > 0.7f)
        {
            foreach(Transform child in m_BonusMoney.transform)
            {
                TextMeshHelper t = child.GetComponent<TextMeshHelper>();
                if(t != null) t.SetAlpha(alpha);
                exSprite s = child.GetComponent<exSprite>();
                if(s != null) s.color = new Color(1.0f,1.0f,1.0f,alpha);
            }
        }
    }

    private void SetCatLooks(OrderShopModel.CustomerData cat)
    {
        ResetVisitorLooks();
        m_VisitorCat.gameObject.SetActive(true);
        // With no setting for the customer, the visitor is shown but the face sprite stays as it
        // was.
        CustomerCatSetting.InnerClass CatParam = CustomerManager.sInstance.GetCustomerSetting(cat.CustomerId);
        if (CatParam != null)
        {
            int index = -1;
            // Male customers use the plain face sprite; others use the "CatE" variant of the same
            // face.
            if (CatParam.Male)
            {
                index = m_CatEye.atlas.GetIndexByName("order_catFaceNormal");
            }
            else
            {
                index = m_CatEye.atlas.GetIndexByName("order_catFaceNormalCatE");
            }
            m_CatEye.SetSprite(m_CatEye.atlas, index);
        }
    }
    private void SetAccessory(OrderShopModel.CustomerData cat)
    {
        CustomerCatSetting.InnerClass CatParam = CustomerManager.sInstance.GetCustomerSetting(cat.CustomerId);
        // With no customer setting the method returns before hiding anything, so equipment from
        // the previous customer stays visible.
        if(null == CatParam)
        {
            return;
        }
        if( null != ShopEquip)
        {
            for(int i = 0; i < ShopEquip.Length; ++i)
            {
                ShopEquip[i].gameObject.SetActive(false);
            }
        }
        // Texture name i maps to ShopEquip[i]. An empty name, a missing renderer or a name not
        // found in the atlas leaves that slot hidden; with no atlas assigned, the sprite is kept
        // but still placed and shown.
        for(int i = 0; i < CatParam.ShopEquipTextureName.Length; i++)
        {
			if(string.IsNullOrEmpty(CatParam.ShopEquipTextureName[i]))
            {
                continue;
            }
            Renderer r = ShopEquip[i].GetComponent<Renderer>();
            if(null == r)
            {
                continue;
            }
            if( null != ShopCustomerEquipItemAtlas)
            {

                int atlasIndex = ShopCustomerEquipItemAtlas.GetIndexByName(CatParam.ShopEquipTextureName[i]);
                if(-1 == atlasIndex)
                {
                    ShopEquip[i].gameObject.SetActive(false);
                    continue;
                }
                else
                {
                    ShopEquip[i].SetSprite(ShopCustomerEquipItemAtlas, atlasIndex);
                }
            }

            // Position comes from the same index in ShopEquipTexturePosition.
            ShopEquip[i].transform.localPosition = CatParam.ShopEquipTexturePosition[i];
            ShopEquip[i].gameObject.SetActive(true);
        }
    }
    private void ResetVisitorLooks()
    {
        m_VisitorCat.gameObject.SetActive(false);
    }
    private void UIAnimation(string type, Transform parent, bool parentanimation = false)
    {
        // The clip name is "<object name>_<type>Animation". The parent's own clip plays only when
        // parentanimation is true, and only if that clip exists and the object is active.
        if (parentanimation && parent.GetComponent<Animation>() != null)
        {
            string clipName = parent.name + "_" + type + "Animation";
            if (parent.GetComponent<Animation>()[clipName] != null && parent.gameObject.activeSelf)
            {
                parent.GetComponent<Animation>().Play(clipName);
            }
        }

        foreach (Transform child in parent)
        {
            if (child.GetComponent<Animation>() != null)
            {
                string clipName = child.name + "_" + type + "Animation";
                if (child.GetComponent<Animation>()[clipName] != null && child.gameObject.activeSelf)
                {
                    child.GetComponent<Animation>().Play(clipName);
                }
                else if(type == "stop")
                {
                    child.GetComponent<Animation>().Stop();
                    if(child.GetComponent<Animation>()[child.name + "_clearAnimation"] != null)
                    {
                        child.GetComponent<Animation>()[child.name + "_clearAnimation"].time = 0;
                    }
                    else if(child.GetComponent<Animation>()[child.name + "_clearCampaignAnimation"] != null)
                    {
                        child.GetComponent<Animation>()[child.name + "_clearCampaignAnimation"].time = 0;
                    }
                }
            }

            // Recurses with parentanimation false, because each child's own clip was already
            // handled in this loop.
            UIAnimation(type, child);
        }
    }
    //注文アイテムを決めるメソッド
    bool SetOrderItemSprite( int orderNum ,ItemList item,int needCount)
    {
        // The need count is stored even for an empty slot, and both progress markers are hidden
        // before the slot is redrawn.
        m_NeedItemCount[orderNum] = needCount;
        m_OrderAddCounter[orderNum].gameObject.SetActive(false);
        m_ItemCheckMark[orderNum].gameObject.SetActive(false);
        // Returns true when the slot shows an item: the order memo, shop item, sold-out sprite and
        // item counter are all set from the same item and count.
        if (item != ItemList.NONE)
        {
            m_OrderSpriteBase[orderNum].gameObject.SetActive(true);
            m_OrderSpriteBase[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            m_OrderCountFont[orderNum].SetText(needCount.ToString());
            m_OrderAddCounter[orderNum].gameObject.SetActive(false);
            m_ShopItemCount[orderNum].SetItemParam(item, needCount, orderNum);
            m_ShopItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(true);
            m_SoldOutItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            return true;
        }
        else
        {
            // An empty slot hides its memo icon and its shop item parent.
            m_OrderSpriteBase[orderNum].gameObject.SetActive(false);
            m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(false);
            return false;
        }
    }

    public void SetClearAnimation(float delay=4.0f, int orderId=1)
    {
        // The happy face is shown before either clip starts.
        if (m_VisitorCat.gameObject.activeSelf)
            SetVisitorCatFace(true);
        // A coin campaign plays the campaign clip even without a visible visitor; otherwise the
        // normal clip needs an active visitor, or only an error is logged.
        if (OrderCoinExpController.I.IsCoinEventEnable(orderId, 2))
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else
        {
            if (m_VisitorCat.gameObject.activeSelf)
            {
                ClearAnimation(delay, orderId);
            }
            else
            {
                Debug.LogError("Invalid visitor.");
            }
        }
        // The clear delay starts in every branch, so Opened still closes the dialog when the delay
        // runs out.
        m_ClearDelayFlag = true;
    }

    // 通常の納品演出
    void ClearAnimation(float delay, int orderId)
    {
        m_catHeartSprite.enabled = true;
        m_catHeartAnime.Play();
        // The heart is shown and played, then the clear clips run across the whole dialog tree.
        UIAnimation(AnimationType.clear.ToString(), transform);

        m_ClearDelayTime = delay;
    }

    // キャンペーン時の納品演出
    void ClearCampaignAnimation(float delay, int orderId)
    {
        UIAnimation(AnimationType.clearCampaign.ToString(), transform);

        // With more than one special item the delay is used as given; otherwise 1.5 seconds are
        // added, so 4 becomes 5.5.
        if (m_LastSetOrderCat.SpecialItems.Count > 1)
        {
            m_ClearDelayTime = delay;
        }
        else
        {
            m_ClearDelayTime = delay + 1.5f;
        }
    }

    public void StopClearAnimation()
    {
        UIAnimation(AnimationType.stop.ToString(), transform);
    }
    public void SetVisitorCatFace(bool clear)
    {
        // Without an order set, the face is left unchanged.
        if (m_LastSetOrderCat == null)
        {
            return;
        }
        CustomerCatSetting.InnerClass CatParam = CustomerManager.sInstance.GetCustomerSetting(m_LastSetOrderCat.CustomerId);
        if (CatParam != null)
        {
            int index = -1;
            // clear chooses the happy face and Male chooses the variant, giving four possible
            // sprite names.
            if (clear)
            {
                if (CatParam.Male)
                {
                    index = m_CatEye.atlas.GetIndexByName("order_catFaceHappy");
                }
                else
                {
                    index = m_CatEye.atlas.GetIndexByName("order_catFaceHappyCatE");
                }
            }
            else
            {
                if (CatParam.Male)
                {
                    index = m_CatEye.atlas.GetIndexByName("order_catFaceNormal");
                }
                else
                {
                    index = m_CatEye.atlas.GetIndexByName("order_catFaceNormalCatE");
                }
            }
            m_CatEye.SetSprite(m_CatEye.atlas, index);
        }
    }
    public void AddItemCount(int orderNum, int count)
    {
        // Counts are ignored once a clear is pending, so the markers stay frozen during the
        // delivery clip.
        if (!m_ClearDelayFlag)
        {
            // A need of 0 means the slot is empty, so both markers are hidden.
            if (m_NeedItemCount[orderNum] != 0)
            {
                // Example: with a need of 3, a count of 2 shows "2" on the counter, and a count of
                // 3 or more shows the check mark instead.
                if (m_NeedItemCount[orderNum] > count)
                {
                    m_ItemCheckMark[orderNum].gameObject.SetActive(false);
                    m_OrderAddCounter[orderNum].gameObject.SetActive(true);
                    m_OrderAddCounter[orderNum].FindChild("Count").GetComponent<TextMeshHelper>().SetText(count.ToString());

               }
               else
               {
                   m_ItemCheckMark[orderNum].gameObject.SetActive(true);
                   m_OrderAddCounter[orderNum].gameObject.SetActive(false);
              }
            }
            else
            {
                // アイテムなしに、対応する場合
                m_ItemCheckMark[orderNum].gameObject.SetActive(false);
                m_OrderAddCounter[orderNum].gameObject.SetActive(false);
            }
        }
    }
    public void UsualAnimationCheck()
    {
        // Each cat's usual clip restarts only after its current clip ends, so tap and clear clips
        // are not cut off.
        if (!m_VisitorCat.GetComponent<Animation>().isPlaying)
            UIAnimation(AnimationType.usual.ToString(), m_VisitorCat, true);
        if (!m_ClerkCat.GetComponent<Animation>().isPlaying)
            UIAnimation(AnimationType.usual.ToString(), m_ClerkCat, true);
    }

    public void OrderListIconCheck()
    {
        // While any bag object exists, the order-list button is drawn at half alpha and its
        // collider is off, so it cannot be tapped.
        if (m_BagPrefab.childCount > 0)
        {
            m_OrderListButton.GetComponent<exSprite>().color = new Color(1, 1, 1, 0.5f);
            m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = new Color(1, 1, 1, 0.5f);
            m_OrderListButton.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            m_OrderListButton.GetComponent<exSprite>().color = Color.white;
            m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = Color.white;
            m_OrderListButton.GetComponent<BoxCollider>().enabled = true;
        }
    }

    public void TouchShopOrderButton()
    {
        // Finishes a pending clear the same way CloseDialog does, but leaves the dialog open.
        if (m_ClearDelayFlag)
        {
            NormalOrderAddMoney.AddNyanCoinCounter();
            CustomerManager.sInstance.ClearOrderFieldAction();
            m_ClearDelayFlag = false;
        }
    }
    
    private void Speech(string messageKey)
    {
        // The speech bubble is created as a child of this dialog at local z -10 and unit scale,
        // and gets the dialog's UI camera.
        ShopCustomerSpeechManager prefab = Instantiate(m_ShopCustomerSpeechPrefab);
        prefab.transform.parent = this.transform;
        prefab.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
        prefab.transform.localScale = Vector3.one;
        prefab.SetParam(messageKey, this.m_UICamera);
    }

    public override bool IsMoneyEnable()
    {
        // Always returns false for this dialog.
        return false;
    }
 
    /// <summary>
    /// Groups the coin text fields so they show up as one block in the Inspector.
    /// </summary>
    [System.Serializable]
    public class NyanCoinUI
    {
        public TextMeshHelper CountText;
        public TextMeshHelper AnimationCountText;
        public GameObject m_MoneyUpArrow;
    };

    [System.Serializable]
    public class ExpUI
    {
        public TextMeshHelper m_ExpCount;
    };
}
