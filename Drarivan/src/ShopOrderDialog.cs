/*
 * Shows one visitor's order as a memo and a basket, plays the visitor's reactions, and tears
 * everything down again when the dialog closes. SetOrder takes the visitor's order row from
 * m_OrderList and fills up to three memo rows, the matching basket slots, the special-present
 * icons and the reward labels. It then shows exactly one visitor model and starts the start
 * animation. While the dialog is open, Opened runs the start and clear delays on the shared
 * m_DelayTimer, loops idle animations and dims the order-list button. SetClearAnimation arms
 * m_ClearDelayFlag, which lets Opened close the dialog later, or lets CloseDialog and
 * TouchShopOrderButton finish the clear at once. FinishClose destroys spawned objects, credits
 * pending special-item money and resets faces, flags and slots.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ShopOrderDialog : DialogBase
{
    /// <summary>
    /// Assigned in StartOpen, so it stays null until the dialog has opened once.
    /// </summary>
    public static ShopOrderDialog sInstance;

    /// <summary>
    /// SetOrder tints every sprite here with the visitor's m_CatLooks.m_Color, whichever visitor
    /// model ends up shown.
    /// </summary>
    public exSprite[] m_CatBodySprite;
    /// <summary>
    /// SetVisitorCatFace swaps this sprite between the normal and happy faces, and m_CuteEyeFlag
    /// picks the alternate variant of each.
    /// </summary>
    public exSprite m_CatEye;

    //New
    public exSprite m_GachapinLeftEye;
    /// <summary>
    /// SetGachapinFace looks up both eye frames in m_GachapinLeftEye's atlas, so this sprite must
    /// use the same atlas.
    /// </summary>
    public exSprite m_GachapinRightEye;
    public exSprite m_MukkuLeftEye;
    /// <summary>
    /// SetMukkuFace resolves both eyes through m_MukkuLeftEye's atlas, so this sprite must share
    /// it.
    /// </summary>
    public exSprite m_MukkuRightEye;

    public exSprite m_OrderItemSprite;
    /// <summary>
    /// Memo rows indexed by order slot 0 to 3. SetOrderItemSprite touches index 3 on every order,
    /// so this array needs at least four entries.
    /// </summary>
    public Transform[] m_OrderSpriteBase;
    public TextMeshHelper[] m_OrderCountFont;
    /// <summary>
    /// Per-slot partial counter. AddItemCount shows it with the delivered count while that count is
    /// still below the need.
    /// </summary>
    public Transform[] m_OrderAddCounter;

    /// <summary>
    /// SetOrder activates exactly one of the four visitor transforms. Close, clear and face code
    /// then test activeSelf in the order cat, Gachapin, Mukku to decide which face to change.
    /// </summary>
    public Transform m_VisitorCat;
    /// <summary>
    /// Never switched off here; UsualAnimationCheck restarts its idle clip whenever it stops.
    /// </summary>
    public Transform m_ClerkCat;

    public Transform m_VisitorFunassyi;
    public Transform m_VisitorGachapin;
    public Transform m_VisitorMukku;

    /// <summary>
    /// SetOrder sets its height from the number of filled rows and presents.
    /// </summary>
    public exSpriteBorder m_OrderMemoBorder;
    public Transform m_UnderLine;

    /// <summary>
    /// Each value is turned into a clip name as "&lt;object name&gt;_&lt;type&gt;Animation" by
    /// UIAnimation, so clips must follow that pattern. "stop" is handled separately: it stops and
    /// rewinds instead of playing.
    /// </summary>
    public enum AnimationType
    { start, clear, tap, usual, clearCampaign, stop }

    /// <summary>
    /// The blue tint goes on the first special-present icon and the red tint on every later one.
    /// The event tint replaces both for items whose EventId is above zero.
    /// </summary>
    readonly Color DEFAULT_SHOP_LABEL_COLOR_BLUE = new Color(0x4D / 255.0f, 0xC4 / 255.0f, 0xFF / 255.0f, 0xFF / 255.0f);
    readonly Color DEFAULT_SHOP_LABEL_COLOR_RED = new Color(0xFF / 255.0f, 0x62 / 255.0f, 0x92 / 255.0f, 0xFF / 255.0f);
    readonly Color EVENT_SHOP_LABEL_COLOR = new Color(0x4D / 255.0f, 0xC4 / 255.0f, 0xFF / 255.0f, 1.0f);

    /// <summary>
    /// Holds the memo's reward labels. SetMemoIncentiveCount fills them, and the arrow shows only
    /// when the enhancement bonus is non-zero.
    /// </summary>
    [System.Serializable]
    public class MemoUI
    {
        public TextMeshHelper m_MoneyCount;
        public TextMeshHelper m_ExpCount;
        public GameObject m_MoneyUpArrow;
    };
    [SerializeField]
    private MemoUI m_MemoUI;

    /// <summary>
    /// Per-slot check mark. AddItemCount shows it once the delivered count reaches the need.
    /// </summary>
    public GameObject[] m_ItemCheckMark;

    /// <summary>
    /// SetMemoIncentiveCount writes the order money into both clear fonts at character size 16
    /// before either clear animation plays.
    /// </summary>
    public TextMeshHelper m_ClearMoneyAnimationFont;
    public TextMeshHelper m_ClearMoneyCampaignAnimationFont;

    /// <summary>
    /// Set by SetCatLooks from the "CUTEEYE" option. SetVisitorCatFace reuses it so the happy face
    /// matches the eye variant chosen at order time.
    /// </summary>
    private bool m_CuteEyeFlag = false;

    /// <summary>
    /// Seconds Opened waits after a clear before closing. The value 4 only applies until
    /// ClearAnimation or ClearCampaignAnimation overwrites it.
    /// </summary>
    private float m_ClearDelayTime = 4.0f;

    private int[] m_ItemCount = new int[4];
    /// <summary>
    /// Need per order slot, with 0 for empty slots. It is written by SetOrderItemSprite and read by
    /// AddItemCount. Its size of 4 matches the four slots.
    /// </summary>
    private int[] m_NeedItemCount = new int[4];

    //Extends
    public string m_SelectCatName = "";
    public TextMeshHelper m_MemoTitle;

    /// <summary>
    /// Each entry must carry an OrderUserItem, because SetOrder and FinishClose call ResetItemParam
    /// on it. The entry's parent object is shown or hidden per slot.
    /// </summary>
    public exSprite[] m_ShopItemSprite;
    public exSprite[] m_SoldOutItemSprite;
    /// <summary>
    /// SetOrderItemSprite passes each slot's item, its need and its slot index here.
    /// </summary>
    public OrderUserItem[] m_ShopItemCount;

    /// <summary>
    /// FinishClose destroys every object in this list and then clears it. SetOrder only clears it.
    /// </summary>
    public List<GameObject> m_UseItemObjList;

    /// <summary>
    /// Its children are destroyed both in StartOpen and in FinishClose, so each opening starts with
    /// an empty basket.
    /// </summary>
    public Transform m_KagoCollider;
    public Animation m_KagoAnimation;
    /// <summary>
    /// StartDelay drops after 1.5 seconds. ClearDelay closes the dialog after m_ClearDelayTime.
    /// Both add to the same m_DelayTimer, so while both flags are set it advances twice per frame.
    /// </summary>
    public bool m_StartDelayFlag = false;
    public bool m_ClearDelayFlag = false;
    public bool m_ByeByeDelayFlag = false;
    private float m_DelayTimer = 0.0f;
    private readonly int MONEY_TEXT_SIZE = 12;
    private readonly int BONUS_TEXT_SIZE = 11;

    /// <summary>
    /// While this has any child, OrderListIconCheck dims and disables the order-list button.
    /// FinishClose destroys those children.
    /// </summary>
    public Transform m_BagPrefab;

    /// <summary>
    /// Popup shown while SpecialItemCollider is held: ButtonPressed opens it and ButtonReleased
    /// hides it. SetOrderSpecialItemSprite fills its children.
    /// </summary>
    public GameObject m_SpecialItemInfo;

    /// <summary>
    /// Its m_HasMoneyAlreadyAdded is cleared in FinishOpen. While it stays false, Opened keeps the
    /// idle animations running.
    /// </summary>
    public OrderAddMoney m_NormalOrderAddMoney;

    /// <summary>
    /// Indexed in step with m_SpecialItemIcon, so it needs at least as many entries.
    /// </summary>
    public GameObject[] m_GetSpecialItemCounts;
    public GameObject[] m_SpecialItemIcon;
    public Transform m_OrderListButton;
    /// <summary>
    /// Set only by SetOrder. The Cat tap sound, the IsOrderChara checks and ClearCampaignAnimation
    /// all read it, so they need an order to have been set first.
    /// </summary>
    OrderIsland1CharaManager m_LastSetOrderCat;
    public int m_LastSetOrderId;
    /// <summary>
    /// Assigned the visitor's own list object in SetOrder. Its Count, including entries whose
    /// ItemId is -1, decides where Item_0 and Item_1 sit.
    /// </summary>
    List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();
    /// <summary>
    /// FinishClose credits each entry's pending money once and destroys every entry.
    /// </summary>
    public List<GameObject> m_SpecialItems = new List<GameObject>();
    /// <summary>
    /// Sprites whose dynamic load is still pending. Their renderers stay off until FixedUpdate sees
    /// IsLoadComplete.
    /// </summary>
    private List<exSprite> m_LoadSprite = new List<exSprite>();

    [SerializeField]
    private UnityEngine.GameObject m_eventHat;

    /// <summary>
    /// Reads GameController's list on every access. Param is indexed by order id.
    /// </summary>
    private OrderList m_OrderList
    {
        get { return GameController.sInstance.m_OrderList; }
    }

    protected override void StartOpen()
    {
        sInstance = this;

        m_OrderListButton = UIController.sInstance.m_OrderLineButton.transform;
        // Keeps the button's x and y but sets its z to this dialog's z minus 5, so it layers at a
        // fixed depth against the dialog. FinishClose restores its default position.
        m_OrderListButton.localPosition = new Vector3(m_OrderListButton.localPosition.x, m_OrderListButton.localPosition.y, transform.localPosition.z - 5f);

        m_MemoTitle.SetTextByKeyString("NORMAL_MEMO_TITLE");

        // Removes anything a previous order left in the basket before the new order fills it.
        foreach (Transform child in m_KagoCollider)
        {
            Destroy(child.gameObject);
        }

        m_NormalOrderAddMoney.ResetAnimation();
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
        TutorialController.OnOrderShopFinishOpen(m_LastSetOrderCat);
        // Clearing this lets Opened resume the idle animations for the new visit.
        m_NormalOrderAddMoney.m_HasMoneyAlreadyAdded = false;
        GameController.CameraFarOff();
    }

    protected override void Opened()
    {
        // Opened runs every frame while the dialog is open, so touch handling and both delays are
        // polled here.
        CheckTouch();

        // The start delay only times out. After 1.5 seconds the flag drops and the timer returns
        // to 0 for the clear delay to reuse.
        if (m_StartDelayFlag == true)
        {
            m_DelayTimer += Time.deltaTime;

            if (m_DelayTimer >= 1.5f)
            {
                m_DelayTimer = 0.0f;
                m_StartDelayFlag = false;
            }
        }
        // Example: after a cat clear with delay 4, the timer passes 4 seconds and the order field
        // is cleared and the dialog closed. The flag and timer are reset later in FinishClose, not
        // here.
        if (m_ClearDelayFlag == true)
        {
            m_DelayTimer += Time.deltaTime;

            if (m_DelayTimer >= m_ClearDelayTime)
            {
                m_SelectCatName = "";
                ShopLineManager.sInstance.ClearOrderFieldAction();
                UIController.CloseDialog(name);
            }
        }
        else
        {
            // Idle animations run only while no clear is pending and the money has not yet been
            // added.
            if (m_NormalOrderAddMoney.m_HasMoneyAlreadyAdded == false)
            {
                UsualAnimationCheck();
            }
        }

        // Re-evaluated each frame because bag children can appear or vanish at any time.
        OrderListIconCheck();
    }

    protected override void StartClose()
    {
        // Reverses CameraFarOff from FinishOpen. Emptying m_LoadSprite stops FixedUpdate from
        // polling sprites of the closing order.
        GameController.CameraFarOn();
        m_LoadSprite.Clear();
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        // The "stop" pass rewinds the clear and campaign clips to time 0, so the next clear starts
        // from the beginning.
        StopClearAnimation();

        foreach (var v in m_UseItemObjList)
        {
            Destroy(v);
        }

        foreach (Transform child in m_KagoCollider)
        {
            Destroy(child.gameObject);
        }

        // Resets every basket slot, including slots that were hidden for this order.
        foreach (var shopItem in m_ShopItemSprite)
        {
            shopItem.GetComponent<OrderUserItem>().ResetItemParam();
        }
        ShopLineManager.sInstance.ResetItemCount();

        m_UseItemObjList.Clear();
        m_DelayTimer = 0.0f;
        m_StartDelayFlag = false;
        m_ClearDelayFlag = false;
        m_SelectCatName = "";

        // Undoes the z change made in StartOpen.
        m_OrderListButton.position = m_OrderListButton.GetComponent<ScreenPlacement>().m_DefaultPosition;

        // Each remaining special item's money is passed to AddDummyMoney at most once.
        // m_AddDummyMoneyFlag is set first, so an item already credited is skipped. Every non-null
        // entry is then destroyed.
        foreach (GameObject specialItem in m_SpecialItems)
        {
            if (specialItem != null && specialItem.GetComponent<UISpecialItemManager>().m_MoneyCount > 0 && !specialItem.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag)
            {
                specialItem.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag = true;
                PlayerController.AddDummyMoney(specialItem.GetComponent<UISpecialItemManager>().m_MoneyCount, true);
            }
            Destroy(specialItem);
        }
        // Undims the button in case OrderListIconCheck left it dimmed or disabled.
        m_OrderListButton.GetComponent<exSprite>().color = Color.white;
        m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = Color.white;
        m_OrderListButton.GetComponent<BoxCollider>().enabled = true;

        // Puts the visible visitor's face back to normal so the next opening does not start
        // smiling.
        if (m_VisitorCat.gameObject.activeSelf == true)
        {
            SetVisitorCatFace("Normal");
        }
        else if (m_VisitorGachapin.gameObject.activeSelf == true)
        {
            SetGachapinFace("Normal");
        }
        else if (m_VisitorMukku.gameObject.activeSelf == true)
        {
            SetMukkuFace("Normal");
        }

        // The dialog object is deactivated here, after all the cleanup above.
        gameObject.SetActive(false);

        foreach (Transform child in m_BagPrefab)
        {
            GameObject.Destroy(child.gameObject);
        }

        m_NormalOrderAddMoney.ResetAnimation();
        TutorialController.OnCloseShopOrderDialog();
    }

    private void ResetDialog()
    {
    }

    /// <summary>
    /// Press shows the special-present popup with its pop animation; ButtonReleased hides it again.
    /// </summary>
    public void ButtonPressed(ButtonManager iButton)
    {
        switch (iButton.name)
        {
        case "SpecialItemCollider":
            m_SpecialItemInfo.SetActive(true);
            m_SpecialItemInfo.GetComponent<Animation>().Play("PopSpecialPresentInformation");
            break;
        }
    }

    /// <summary>
    /// If a clear is pending, its money and field clear are applied now instead of waiting for
    /// Opened's timer. onFinish is forwarded to UIController.CloseDialog.
    /// </summary>
    public void CloseDialog(System.Action onFinish = null)
    {
        if (m_ClearDelayFlag == true)
        {
            m_NormalOrderAddMoney.AddMoneyCounter();

            ShopLineManager.sInstance.ClearOrderFieldAction();
            m_ClearDelayFlag = false;//For force close
        }
        m_SelectCatName = "";
        UIController.CloseDialog(name, onFinish);
        m_SpecialItemInfo.SetActive(false);
    }

    /// <summary>
    /// Dispatches on the button's object name. Tap cases call UIAnimation with the button's own
    /// transform, so a button named "ClerkCat" plays "ClerkCat_tapAnimation" along with its
    /// children's tap clips.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
        case "SpecialItemCollider":
            m_SpecialItemInfo.SetActive(false);
            break;
        case "CloseButton":
            // The close button does nothing while the order tutorial is playing.
            if (TutorialController.PlayingOrderTutorial() == false)
            {
                CloseDialog();
            }
            break;
        //New
        case "Casher":
            iButton.GetComponent<Animation>().Play("Casher_tapAnimation");
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
            break;
        case "KagoCollider":
            m_KagoAnimation.Play("Kago_tapAnimation");
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BasketTap, -1);
            break;
        case "ClerkCat":
            UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
            break;
        case "Cat":
            UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
            // Plays the voice stored on the visitor set by the last SetOrder.
            EL_Singleton<SoundManager>.GetInstance().Play(m_LastSetOrderCat.m_VoidId, -1);
            break;
        case "Funassyi":
            UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
            EL_Singleton<SoundManager>.GetInstance().Play(FunassyiSettings.I.GetSEOpenOrderDialog(), -1);
            break;
        case "Gachapin":
            UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
            EL_Singleton<SoundManager>.GetInstance().Play(GachapinSettings.I.GetTapSEInOrderDialog(), -1);
            break;
        case "Mukku":
            UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
            EL_Singleton<SoundManager>.GetInstance().Play(MukkuSettings.I.GetTapSEInOrderDialog(), -1);
            break;
        case "HurtButton":
            UIController.OpenDialog("DialogShopLevel");
            break;
		default:
            break;
        }

        return;
    }

    //Extends
    public OrderIsland1CharaManager GetOrderCat()
    {
        return m_LastSetOrderCat;
    }

    /// <summary>
    /// Each IsOrderChara check tests for its manager component on the last set visitor. SetOrder
    /// uses the same components to pick the visitor model.
    /// </summary>
    public bool IsOrderCharaFunassyi()
    {
        return m_LastSetOrderCat.GetComponent<OrderShopFunassyiManager>() != null;
    }

    public bool IsOrderCharaGachapin()
    {
        return m_LastSetOrderCat.GetComponent<OrderShopGachapinManager>() != null;
    }

    public bool IsOrderCharaMukku()
    {
        return m_LastSetOrderCat.GetComponent<OrderShopMukkuManager>() != null;
    }

    protected override void Update()
    {
        base.Update();
        // SetActive is called only when the hat's state differs from the ANNIV3RD unlock, so
        // nothing changes on frames where they already match.
        if (m_eventHat != null)
        {
            if (!FunctionController.I.IsFunctionUnlocked(FunctionType.ANNIV3RD) && m_eventHat.activeSelf)
            {
                m_eventHat.SetActive(false);
            }
            else if (FunctionController.I.IsFunctionUnlocked(FunctionType.ANNIV3RD) && !m_eventHat.activeSelf)
            {
                m_eventHat.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Reveals each sprite once its dynamic load completes. After a removal, i is stepped back so
    /// the entry that shifts into the freed index is checked. Example: with [a, b], removing a at i
    /// = 0 brings i back to 0, which then checks b.
    /// </summary>
    void FixedUpdate()
    {
        for (int i = 0; i < m_LoadSprite.Count; i++)
        {
            if (m_LoadSprite[i].IsLoadComplete())
            {
                DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_LoadSprite[i]);
                m_LoadSprite[i].GetComponent<Renderer>().enabled = true;
                m_LoadSprite.Remove(m_LoadSprite[i]);
                i--;
            }
        }
    }

    public void SetOrder(OrderIsland1CharaManager cat)
    {
        m_LastSetOrderCat = cat;
        m_LastSetOrderId = cat.m_OrderId;
        // The last set visitor and order id are stored first, because later calls and button
        // handlers read them.
        Tutorial_ExtendsOrder.SetOrder(cat);

        m_SelectCatName = cat.transform.name;

        // Clears every basket slot before SetOrderItemSprite fills the ones this order uses.
        foreach (var shopItem in m_ShopItemSprite)
        {
            shopItem.GetComponent<OrderUserItem>().ResetItemParam();
        }
        ShopLineManager.sInstance.ResetItemCount();
        m_UseItemObjList.Clear();

        foreach (exSprite c in m_CatBodySprite)
        {
            c.color = cat.m_CatLooks.m_Color;
        }

        // The visitor model is chosen by component, tested in the order Funassyi, Gachapin, Mukku,
        // with the plain cat as the fallback.
        if (cat.gameObject.GetComponent<OrderShopFunassyiManager>() != null)
        {
            SetFunassyiLooks(cat);
        }
        else if (cat.gameObject.GetComponent<OrderShopGachapinManager>() != null)
        {
            SetGachapinLooks(cat);
        }
        else if (cat.gameObject.GetComponent<OrderShopMukkuManager>() != null)
        {
            SetMukkuLooks(cat);
        }
        else
        {
            SetCatLooks(cat);
        }

        // この猫が手に持っているレアアイテムを保持する
        m_SpecialItemList = cat.m_SpecialItemList;

        // orderNum counts filled slots. Slot 3 is always given ItemList.NONE, so it is hidden and
        // adds 0.
        int orderId = cat.m_OrderId;
        int orderNum = 0;
        orderNum += SetOrderItemSprite(0, m_OrderList.Param[orderId].Order_0, m_OrderList.Param[orderId].OrderCount_0) == true ? 1 : 0;
        orderNum += SetOrderItemSprite(1, m_OrderList.Param[orderId].Order_1, m_OrderList.Param[orderId].OrderCount_1) == true ? 1 : 0;
        orderNum += SetOrderItemSprite(2, m_OrderList.Param[orderId].Order_2, m_OrderList.Param[orderId].OrderCount_2) == true ? 1 : 0;
        orderNum += SetOrderItemSprite(3, ItemList.NONE, 0) == true ? 1 : 0;

        // Only presents with a real ItemId (not -1) count. Two or more add 40 to the memo height.
        int specialItemsCount = 0;
        foreach (OrderShopModel.SpecialPresent present in cat.m_SpecialItemList)
        {
            if (present.ItemId != -1)
            {
                ++specialItemsCount;
            }
        }

        // Rows are placed by index, so they line up only when the filled slots are the leading
        // ones. Example: 3 rows with 2 presents puts rows at y -130, -210 and -290 with a memo
        // height of 390.
        switch (orderNum)
        {
        case 1:
            m_OrderSpriteBase[0].localPosition = new Vector3(-100, -180, -2);
            m_UnderLine.localPosition = new Vector3(0, -300, -0.1f);
            m_OrderMemoBorder.height = (specialItemsCount < 2) ? 300 : 340;
            break;
        case 2:
            m_OrderSpriteBase[0].localPosition = new Vector3(-100, -130, -2);
            m_OrderSpriteBase[1].localPosition = new Vector3(-100, -230, -2);
            m_UnderLine.localPosition = new Vector3(0, -300, -0.1f);
            m_OrderMemoBorder.height = (specialItemsCount < 2) ? 300 : 340;
            break;
        case 3:
            m_OrderSpriteBase[0].localPosition = new Vector3(-100, -130, -2);
            m_OrderSpriteBase[1].localPosition = new Vector3(-100, -210, -2);
            m_OrderSpriteBase[2].localPosition = new Vector3(-100, -290, -2);
            m_UnderLine.localPosition = new Vector3(0, -375, -0.1f);
            m_OrderMemoBorder.height = (specialItemsCount < 2) ? 350 : 390;
            break;
        case 4:
            m_OrderSpriteBase[0].localPosition = new Vector3(-100, -110, -2);
            m_OrderSpriteBase[1].localPosition = new Vector3(-100, -180, -2);
            m_OrderSpriteBase[2].localPosition = new Vector3(-100, -250, -2);
            m_OrderSpriteBase[3].localPosition = new Vector3(-100, -320, -2);
            m_UnderLine.localPosition = new Vector3(0, -375, -0.1f);
            m_OrderMemoBorder.height = (specialItemsCount < 2) ? 350 : 390;
            break;
        }

        for (int i = 0; i < m_ItemCount.Length; i++)
        {
            m_ItemCount[i] = 0;
        }

        SetMemoIncentiveCount(orderId, cat);

        // Pending loads from an earlier order are dropped before this order queues its own.
        m_LoadSprite.Clear();
        SetOrderSpecialItemSprite(cat);

        // Plays the start clips across the whole dialog and begins the 1.5-second start delay.
        UIAnimation(AnimationType.start.ToString(), transform);
        m_StartDelayFlag = true;
    }

    // Extension
    private void SetOrderSpecialItemSprite(OrderIsland1CharaManager cat)
    {
        int index = 0;
        for (int i = 0; i < m_SpecialItemIcon.Length; )
        {
            if (index < cat.m_SpecialItemList.Count && ItemGetCountEventUtil.IsXmas2015Item(cat.m_SpecialItemList[index].ItemId) && !ItemGetCountEventUtil.IsXmas2015EventEnable())
            {
                ++index;
                continue;
            }

            // An icon is hidden when the list is used up, when the static
            // m_CertainlyGetSpecialItem is set, or when the present's ItemId is -1.
            if (index < cat.m_SpecialItemList.Count && !OrderIsland1CharaManager.m_CertainlyGetSpecialItem && cat.m_SpecialItemList[index].ItemId != -1)
            {
                OrderShopModel.SpecialPresent present = cat.m_SpecialItemList[index];
                // The item type comes from the item-list row at the present's ItemId.
                ItemList itemType = GameController.sInstance.m_ItemList.Param[present.ItemId].ObjectName;

                m_SpecialItemIcon[i].gameObject.SetActive(true);

                Transform itemImage = m_SpecialItemIcon[i].transform.Find("Item");
                Transform itemCoin = m_SpecialItemIcon[i].transform.Find("Item_Coin");

                itemCoin.gameObject.SetActive(false);

                ItemIconSprite itemIcon = itemImage.GetComponent<ItemIconSprite>();
                exSprite itemSprite = itemImage.GetComponent<exSprite>();

                // A present with HideIcon shows a red present box instead of its item.
                if (!present.HideIcon)
                {
                    // The exchanged type is also what the param lookup below and the popup icons
                    // use.
                    itemType = OrderUtilCommon.ExchangePieceType(itemType);
                    itemIcon.SetSprite(itemType);
                    itemSprite.CancelLoad();
                    if (itemSprite != null)
                    {
                        SpriteUtility.SetItemSprite3(itemSprite, itemType, ItemMaterialType.Default);
                    }
                }
                else
                {
                    itemIcon.SetImage("PresentBoxRed");
                    itemSprite.CancelLoad();
                    if (itemSprite != null)
                    {
                        SpriteUtility.SetSpriteFromName(itemSprite, "PresentBoxRed", ItemMaterialType.Default);
                    }
                }

                // The renderer stays hidden until FixedUpdate sees the load finish. Contains keeps
                // a sprite from being queued twice.
                if (itemSprite != null)
                {
                    itemSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
                    itemSprite.GetComponent<Renderer>().enabled = false;

                    if (!m_LoadSprite.Contains(itemSprite))
                    {
                        m_LoadSprite.Add(itemSprite);
                    }
                }

                // This lookup indexes the item list by the exchanged type's enum value.
                ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)itemType];
                int eventId = param.EventId;
                // Event items get the event tint, a 57 by 57 icon and an always-visible count.
                // Seeds show their count and leave the tint unchanged. Any other item shows its
                // count only above 1. Example: an ordinary item with count 1 in icon 1 hides the
                // count and gets red.
                if (eventId > 0)
                {
                    m_SpecialItemIcon[i].GetComponent<exSprite>().color = EVENT_SHOP_LABEL_COLOR;
                    itemIcon.SetScale(new Vector2(57, 57));
                    
                    m_GetSpecialItemCounts[i].SetActive(true);
                    m_GetSpecialItemCounts[i].transform.Find("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(present.ItemCount));
                }
                else if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains(itemType))
                {
                    m_GetSpecialItemCounts[i].SetActive(true);
                    m_GetSpecialItemCounts[i].transform.Find("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(present.ItemCount));
                }
                else
                {
                    if (present.ItemCount > 1)
                    {
                        m_GetSpecialItemCounts[i].SetActive(true);
                        m_GetSpecialItemCounts[i].transform.Find("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(present.ItemCount));
                    }
                    else
                    {
                        m_GetSpecialItemCounts[i].SetActive(false);
                    }

                    m_SpecialItemIcon[i].GetComponent<exSprite>().color = (i == 0) ? DEFAULT_SHOP_LABEL_COLOR_BLUE : DEFAULT_SHOP_LABEL_COLOR_RED;
                }

                itemImage.gameObject.SetActive(true);

                // Runs for each filled icon, so Hurt and Title are rewritten on every pass. Item_0
                // and Item_1 only change on their own pass.
                foreach (Transform child in m_SpecialItemInfo.transform)
                {
                    switch (child.name)
                    {
                    case "Hurt":
                        // Shows the shop level plus one.
                        child.Find("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(ShopLevelController.GetShopLevel() + 1));
                        break;

                    // 吹き出し1
                    case "Item_0":
                        if (i != 0)
                        {
                            break;
                        }
                        // With a single present, Item_0 sits at x 60. Otherwise it moves to x -30,
                        // leaving room for Item_1 at x 140.
                        child.localPosition = (m_SpecialItemList.Count == 1) ? new Vector3(60f, 0f, -1f) : new Vector3(-30f, 0f, -1f);
                        child.gameObject.SetActive(true);
                        child.Find("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(itemType);
                        child.Find("ItemCount").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(present.ItemCount));
                        break;

                    // 吹き出し2
                    case "Item_1":
                        // Item_1 is hidden on the first pass and shows the second present, if any.
                        if (m_SpecialItemList.Count >= 2 && i == 1)
                        {
                            child.localPosition = new Vector3(140f, 0f, -1f);
                            child.gameObject.SetActive(true);
                            child.Find("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(itemType);
                            child.Find("ItemCount").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(present.ItemCount));
                        }
                        else if (i == 0)
                        {
                            child.gameObject.SetActive(false);
                        }
                        break;

                    // 「おまけ」テキスト
                    case "Title":
                        child.GetComponent<TextMeshHelper>().SetTextByKeyString("SPECIAL_PRESENT_BONUS");
                        break;
                    }
                }
            }
            else
            {
                // カゴにアイテムを持っていないときは無効にしておく
                m_SpecialItemIcon[i].gameObject.SetActive(false);
            }

            ++index;
            ++i;
        }
    }

    /// <summary>
    /// moneyCount is the current order's money and beforeMoneyCount is the enhancement-only part.
    /// Zero shows a single number in black, or in the increase colour during a coin event.
    /// Otherwise the label blinks between the total and the bonus, shown in parentheses with a plus
    /// sign.
    /// </summary>
    private void SetMemoIncentiveCount(int orderId, OrderIsland1CharaManager cat)
    {
        int moneyCount = ShopLineManager.sInstance.GetOrderMoney();
        int beforeMoneyCount = ShopLineManager.sInstance.GetOrderMoneyEnhanceOnly(orderId);
        int expCount = m_OrderList.Param[orderId].ExperiencePoint;

        m_MemoUI.m_MoneyUpArrow.SetActive(beforeMoneyCount != 0 ? true : false);

        bool isCoinEventEnable = OrderCoinExpController.I.IsCoinEventEnable(cat.m_OrderId, 1);

        if (beforeMoneyCount == 0)
        {
            m_MemoUI.m_MoneyCount.SetColor(isCoinEventEnable == true ? ColorTable.ORDERLINE.INCREASE_MONEY : Color.black);
            m_MemoUI.m_MoneyCount.SetText(Util.Number2StringComma(moneyCount));
            m_MemoUI.m_MoneyCount.SetCharacterSize(MONEY_TEXT_SIZE);
        }
        else
        {
            List<TextMeshHelper.BlinkParam> txtList = new List<TextMeshHelper.BlinkParam>();
            txtList.Add(new TextMeshHelper.BlinkParam(Util.Number2StringComma(moneyCount), isCoinEventEnable == true ? ColorTable.ORDERLINE.INCREASE_MONEY : ColorTable.ORDERLINE.BONUS_MONEY, MONEY_TEXT_SIZE));
            txtList.Add(new TextMeshHelper.BlinkParam("(＋" + Util.Number2StringComma(beforeMoneyCount) + ")",
                                                      ColorTable.ORDERLINE.BONUS_MONEY,
                                                      BONUS_TEXT_SIZE));

            m_MemoUI.m_MoneyCount.StartBlink(txtList);
        }

        m_MemoUI.m_ExpCount.SetText(Util.Number2StringComma(expCount));
        m_MemoUI.m_ExpCount.SetColor((OrderCoinExpController.I.IsExpEventEnable(cat.m_OrderId, 1) == true ? ColorTable.SHOPORDER.INCREASE_EXP : ColorTable.SHOPORDER.NORMAL_EXP));

        // The character size is reset to 16 here because the clear fonts are refilled for each
        // order.
        this.m_ClearMoneyAnimationFont.m_TextMesh.characterSize = 16;
        m_ClearMoneyAnimationFont.SetText(Util.Number2StringComma(moneyCount));
        this.m_ClearMoneyCampaignAnimationFont.m_TextMesh.characterSize = 16;
        m_ClearMoneyCampaignAnimationFont.SetText(Util.Number2StringComma(moneyCount));
    }

    /// <summary>
    /// Option children are switched on only if their names appear in m_OptionList. MABUTA takes the
    /// body colour and FLOWER_BASE takes the flower colour.
    /// </summary>
    private void SetCatLooks(OrderIsland1CharaManager cat)
    {
        ResetVisitorLooks();
        m_VisitorCat.gameObject.SetActive(true);

        foreach (Transform t in m_VisitorCat)
        {
            //Option
            if (t.name == "Options")
            {
                foreach (Transform option in t)
                {
                    if (cat.m_CatLooks.m_OptionList.Contains(option.name) == true)
                    {
                        option.gameObject.SetActive(true);
                        if (option.name == "MABUTA")
                        {
                            option.GetComponent<exSprite>().color = cat.m_CatLooks.m_Color;
                        }
                        else if (option.name == "FLOWER_BASE")
                        {
                            option.GetComponent<exSprite>().color = cat.m_CatLooks.m_FlowerColor;
                        }
                    }
                    else
                    {
                        option.gameObject.SetActive(false);
                    }
                }
            }
            else if (t.name == "Head")
            {
                foreach (Transform each in t)
                {
                    if (each.name == "Eye")
                    {
                        // m_CuteEyeFlag is updated only when a Head/Eye child exists; otherwise it
                        // keeps its previous value.
                        m_CuteEyeFlag = cat.m_CatLooks.m_OptionList.Contains("CUTEEYE");
                        exSprite eye = each.GetComponent<exSprite>();
                        int eyeIndex = (m_CuteEyeFlag == false) ? eye.atlas.GetIndexByName("order_catFaceNormal") : eye.atlas.GetIndexByName("order_catFaceNormalCatE");
                        eye.SetSprite(eye.atlas, eyeIndex, false);
                        break;
                    }
                }
            }
        }
    }

    // Extension
    public void SetFunassyiLooks(OrderIsland1CharaManager funassyi)
    {
        ResetVisitorLooks();

        m_VisitorFunassyi.gameObject.SetActive(true);
    }

    // Extension
    public void SetGachapinLooks(OrderIsland1CharaManager gachapin)
    {
        ResetVisitorLooks();

        m_VisitorGachapin.gameObject.SetActive(true);
    }

    // Extension
    public void SetMukkuLooks(OrderIsland1CharaManager mukku)
    {
        ResetVisitorLooks();

        m_VisitorMukku.gameObject.SetActive(true);
    }
    /// <summary>
    /// Hides all four models so that the caller can then activate exactly one.
    /// </summary>
    private void ResetVisitorLooks()
    {
        m_VisitorCat.gameObject.SetActive(false);
        m_VisitorFunassyi.gameObject.SetActive(false);
        m_VisitorGachapin.gameObject.SetActive(false);
        m_VisitorMukku.gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks the whole hierarchy under parent. The parent's own clip plays only when
    /// parentanimation is true. Recursive calls pass false, so each node is handled once, as a
    /// child. Example: type "clear" on a child named Memo looks up "Memo_clearAnimation". Inactive
    /// children are skipped for playing but still recursed into.
    /// </summary>
    private void UIAnimation(string type, Transform parent, bool parentanimation = false)
    {
        if (parentanimation == true)
        {
            if (parent.GetComponent<Animation>() != null)
            {
                string animName = parent.name + "_" + type + "Animation";
                if (parent.GetComponent<Animation>()[animName] != null && parent.gameObject.activeSelf == true)
                {
                    parent.GetComponent<Animation>().Play(animName);
                }
            }
        }

        foreach (Transform child in parent)
        {
            if (child.GetComponent<Animation>() != null)
            {
                string animName = child.name + "_" + type + "Animation";

                if (child.GetComponent<Animation>()[animName] != null && child.gameObject.activeSelf == true)
                {
                    Debug.Log("@@@ " + animName);
                    child.GetComponent<Animation>().Play(animName);
                }
                else if (type == "stop")
                {
                    child.GetComponent<Animation>().Stop();

                    if (child.GetComponent<Animation>()[child.name + "_clearAnimation"] != null)
                    {
                        child.GetComponent<Animation>()[child.name + "_clearAnimation"].time = 0.0f;
                    }
                    else if (child.GetComponent<Animation>()[child.name + "_clearCampaignAnimation"] != null)
                    {
                        child.GetComponent<Animation>()[child.name + "_clearCampaignAnimation"].time = 0.0f;
                    }
                }
            }
            UIAnimation(type, child);
        }
    }

    /// <summary>
    /// Returns true when the slot holds an item. The need is stored even for NONE, where the
    /// callers pass 0, so AddItemCount hides that slot's marks.
    /// </summary>
    private bool SetOrderItemSprite(int orderNum, ItemList item, int needCount)
    {
        m_NeedItemCount[orderNum] = needCount;
        m_OrderAddCounter[orderNum].gameObject.SetActive(false);
        m_ItemCheckMark[orderNum].gameObject.SetActive(false);

        if (item != ItemList.NONE)
        {
            m_OrderSpriteBase[orderNum].gameObject.SetActive(true);

            m_OrderSpriteBase[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            m_OrderCountFont[orderNum].SetText(needCount.ToString());
            m_OrderAddCounter[orderNum].gameObject.SetActive(false);

            // Fills the basket slot with the same item, need and slot index so it matches the memo
            // row.
            m_ShopItemCount[orderNum].SetItemParam(item, needCount, orderNum);

            m_ShopItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(true);

            m_SoldOutItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);

            return true;
        }
        else
        {
            m_OrderSpriteBase[orderNum].gameObject.SetActive(false);
            m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(false);

            return false;
        }
    }

    /// <summary>
    /// Faces change first. A coin event then forces the campaign clear. Without one, only the plain
    /// cat gets the plain clear, and the other visitors use the campaign clear. The error branch
    /// leaves m_ClearDelayTime unchanged.
    /// </summary>
    public void SetClearAnimation(float delay = 4.0f, int orderId = 1)
    {
        if (m_VisitorCat.gameObject.activeSelf == true)
        {
            SetVisitorCatFace("clear");
        }
        else if (m_VisitorGachapin.gameObject.activeSelf == true)
        {
            SetGachapinFace("clear");
        }
        else if (m_VisitorMukku.gameObject.activeSelf == true)
        {
            SetMukkuFace("clear");
        }

        if (OrderCoinExpController.I.IsCoinEventEnable(orderId, 1) == true)
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else if (m_VisitorCat.gameObject.activeSelf == true)
        {
            ClearAnimation(delay, orderId);
        }
        else if (m_VisitorFunassyi.gameObject.activeSelf == true)
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else if (m_VisitorGachapin.gameObject.activeSelf == true)
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else if (m_VisitorMukku.gameObject.activeSelf == true)
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else
        {
            Debug.LogError("Invalid visitor.");
        }

        // Arming this stops AddItemCount and idle loops and starts Opened's countdown to close.
        m_ClearDelayFlag = true;
    }

    private void ClearAnimation(float delay, int orderId)
    {
        UIAnimation(AnimationType.clear.ToString(), transform);
        m_ClearDelayTime = delay;
    }

    /// <summary>
    /// Example: delay 4 with one entry in the present list gives 5.5 seconds, and with two entries
    /// gives 4. Entries whose ItemId is -1 still count.
    /// </summary>
    private void ClearCampaignAnimation(float delay, int orderId)
    {
        UIAnimation(AnimationType.clearCampaign.ToString(), transform);
        if (m_LastSetOrderCat.m_SpecialItemList.Count > 1)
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

    /// <summary>
    /// Any type other than "clear" gives the normal face. m_CuteEyeFlag picks the alternate variant
    /// either way.
    /// </summary>
    public void SetVisitorCatFace(string type)
    {
        int eyeIndex = 0;
        switch (type)
        {
        case "clear":
            eyeIndex = (m_CuteEyeFlag == false) ? m_CatEye.atlas.GetIndexByName("order_catFaceHappy") : m_CatEye.atlas.GetIndexByName("order_catFaceHappyCatE");
            break;
        default:
            eyeIndex = (m_CuteEyeFlag == false) ? m_CatEye.atlas.GetIndexByName("order_catFaceNormal") : m_CatEye.atlas.GetIndexByName("order_catFaceNormalCatE");
            break;
        }

        m_CatEye.SetSprite(m_CatEye.atlas, eyeIndex, false);
    }

    /// <summary>
    /// Only "clear" and "Normal" are handled, matched case-sensitively. Any other string leaves the
    /// eyes as they are.
    /// </summary>
    public void SetGachapinFace(string type)
    {
        exAtlas gachapinAtlas = m_GachapinLeftEye.atlas;
        switch (type)
        {
        case "clear":
            m_GachapinLeftEye.SetSprite(m_GachapinLeftEye.atlas, gachapinAtlas.GetIndexByName("order_gachapin_eyeleft_smile"), false);
            m_GachapinRightEye.SetSprite(m_GachapinLeftEye.atlas, gachapinAtlas.GetIndexByName("order_gachapin_eyeright_smile"), false);
            break;
        case "Normal":
            m_GachapinLeftEye.SetSprite(m_GachapinLeftEye.atlas, gachapinAtlas.GetIndexByName("order_gachapin_eyeleft"), false);
            m_GachapinRightEye.SetSprite(m_GachapinLeftEye.atlas, gachapinAtlas.GetIndexByName("order_gachapin_eyeright"), false);
            break;
        }
    }

    public void SetMukkuFace(string type)
    {
        exAtlas mukkuAtlas = m_MukkuLeftEye.atlas;
        switch (type)
        {
        case "clear":
            m_MukkuLeftEye.SetSprite(m_MukkuLeftEye.atlas, mukkuAtlas.GetIndexByName("order_mukku_eyeleft_smile"), false);
            m_MukkuRightEye.SetSprite(m_MukkuLeftEye.atlas, mukkuAtlas.GetIndexByName("order_mukku_eyeright_smile"), false);
            break;
        case "Normal":
            m_MukkuLeftEye.SetSprite(m_MukkuLeftEye.atlas, mukkuAtlas.GetIndexByName("order_mukku_eyeleft"), false);
            m_MukkuRightEye.SetSprite(m_MukkuLeftEye.atlas, mukkuAtlas.GetIndexByName("order_mukku_eyeright"), false);
            break;
        }
    }

    /// <summary>
    /// Ignored once a clear is armed. Example: with a need of 3, a count of 2 shows the counter
    /// with 2, and a count of 3 shows the check mark instead. A need of 0 hides both.
    /// </summary>
    public void AddItemCount(int orderNum, int count)
    {
        if (m_ClearDelayFlag == false)
        {
            if (m_NeedItemCount[orderNum] != 0)
            {
                if (m_NeedItemCount[orderNum] > count)
                {
                    m_ItemCheckMark[orderNum].gameObject.SetActive(false);
                    m_OrderAddCounter[orderNum].gameObject.SetActive(true);
                    m_OrderAddCounter[orderNum].Find("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(count));
                }
                else
                {
                    m_ItemCheckMark[orderNum].gameObject.SetActive(true);
                    m_OrderAddCounter[orderNum].gameObject.SetActive(false);
                }
            }
            else
            {
                m_ItemCheckMark[orderNum].gameObject.SetActive(false);
                m_OrderAddCounter[orderNum].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Every visitor root is checked, shown or not, so each needs an Animation component.
    /// Restarting whenever a clip ends is what makes the idle animation loop.
    /// </summary>
    public void UsualAnimationCheck()
    {
        if (m_VisitorCat.GetComponent<Animation>().isPlaying == false)
        {
            UIAnimation(AnimationType.usual.ToString(), m_VisitorCat, true);
        }
        if (m_VisitorFunassyi.GetComponent<Animation>().isPlaying == false)
        {
            UIAnimation(AnimationType.usual.ToString(), m_VisitorFunassyi, true);
        }
        if (m_VisitorGachapin.GetComponent<Animation>().isPlaying == false)
        {
            UIAnimation(AnimationType.usual.ToString(), m_VisitorGachapin, true);
        }
        if (m_VisitorMukku.GetComponent<Animation>().isPlaying == false)
        {
            UIAnimation(AnimationType.usual.ToString(), m_VisitorMukku, true);
        }
        if (m_ClerkCat.GetComponent<Animation>().isPlaying == false)
        {
            UIAnimation(AnimationType.usual.ToString(), m_ClerkCat, true);
        }
    }

    /// <summary>
    /// While the bag holds anything, the button and its icon drop to half alpha and its collider is
    /// disabled. Otherwise both return to white and the collider is enabled again.
    /// </summary>
    public void OrderListIconCheck()
    {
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

    /// <summary>
    /// Applies a pending clear's money and field reset at once, without closing the dialog.
    /// </summary>
    public void TouchShopOrderButton()
    {
        if (m_ClearDelayFlag == true)
        {
            m_NormalOrderAddMoney.AddMoneyCounter();

            ShopLineManager.sInstance.ClearOrderFieldAction();
            m_ClearDelayFlag = false;//For force close
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
