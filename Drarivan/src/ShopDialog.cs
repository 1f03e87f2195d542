using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The open and close hooks, Update, CheckTouch and ButtonReleased override or hide DialogBase
/// members. The purchase handlers close this dialog by passing its own GameObject name to
/// UIController.CloseDialog.
/// </summary>
public class ShopDialog : DialogBase
{
    /// <summary>
    /// The code reads index 0 as the main shelf and index 1 as the detail shelf, so the list needs
    /// at least two entries. StartOpen and _SideScrollShelfs also handle any further entries,
    /// spacing them 1300 apart and sliding them together.
    /// </summary>
    [SerializeField]
    private List<ShopShelfController> m_shopShelfController = null;
    /// <summary>
    /// Points at the controller now on screen. Auto scroll, touch scrolling, inertia and
    /// FindItemTransformByItemId on tapped items all go through it, so a wrong value sends input to
    /// the hidden shelf.
    /// </summary>
    private ShopShelfController m_currentShelfController  = null;

    /// <summary>
    /// Index 0 is the top header whose sign boards are searched by GetTopSignBoard, and index 1 is
    /// the detail header. StartOpen, OpenDetailShelfs and CloseDetailShelfs keep exactly one of the
    /// two active.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_shopHeader = null;

    /// <summary>
    /// Label of the NEW tab. StartOpen first sets it from the SHOP_LABEL_NEW key and then replaces
    /// it with the first NEW badge name that ShopData supplies, if there is one.
    /// </summary>
    [SerializeField]
    private TextMeshHelper m_TabNewText;

    [SerializeField]
    private ShopBackground m_shopBackground = null;

    [SerializeField]
    public ShopAkindoDialog m_ShopAkindoDialog = null;

    /// <summary>
    /// Prefab for the fly-in icon. A silo purchase instantiates it three times under
    /// UIController.sInstance.m_ShutterIcon.
    /// </summary>
    [SerializeField]
    private GameObject m_getItem;

    /// <summary>
    /// Confirmation panel for the cat shop, turned on when a cat-shop item is tapped and off by the
    /// CatShopPurchase and CatShopCancel buttons.
    /// </summary>
    [SerializeField]
    private Transform m_catShop2PurchaseDialog;

    /// <summary>
    /// Confirmation panel for the cruise ship. The CruiseShipCancel button turns it off, and
    /// SetCruiseShipSpeechDialog fills in its texts.
    /// </summary>
    [SerializeField]
    private Transform m_cruiseShipPurchaseDialog;

    /// <summary>
    /// Added to each shelf controller's position in StartOpen, which moves every controller one
    /// unit along −z.
    /// </summary>
    private readonly Vector3    SHELF_POSITION_OFFSET  = new Vector3(0f, 0f, -1f);
    /// <summary>
    /// Horizontal gap between neighbouring controllers, and also the distance one side slide moves
    /// them, so a slide lines the next controller up exactly on the slot of the previous one.
    /// </summary>
    private readonly float      DISTANCE_SHELF_CONTROLLER = 1300f;
    /// <summary>
    /// Length of the side slide in seconds of Time.deltaTime.
    /// </summary>
    private readonly float      SIDE_SCROLL_TIME = 0.7f;

    /// <summary>
    /// Created anew in StartOpen and set to null in FinishClose. OpenDetailShelfs reads it, so
    /// opening a category works only while the shop is open.
    /// </summary>
    private ShopData m_shopData = null;

    /// <summary>
    /// Acts as the busy marker for the side slide. It is non-null from the moment a slide starts
    /// until _SideScrollShelfs finishes, and while it is set both OpenDetailShelfs and
    /// CloseDetailShelfs return at once.
    /// </summary>
    private System.Collections.IEnumerator m_SideScrollAction = null;

    /// <summary>
    /// Filled in StartOpen from the children of header 0; GetTopSignBoard searches it by name.
    /// </summary>
    private ShopDialogSignBoard[] m_topSignBoardList = null;

    /// <summary>
    /// Filled in StartOpen from the children of header 1.
    /// </summary>
    private ShopDialogSignBoard[] m_detailSignBoardList = null;

    /// <summary>
    /// Items to mark as NEW. The same set is passed to every shelf Create call. It is emptied at
    /// each open, and a confirmed item pack adds its contents. Being a HashSet, it ignores repeated
    /// adds.
    /// </summary>
    private HashSet<ItemList> m_newItemList = new HashSet<ItemList>();

    /// <summary>
    /// True from StartOpen until FinishClose; IsShowShop reports it.
    /// </summary>
    private bool m_isShowing = false;

    /// <summary>
    /// Set to true after an extend-shop, cruise-ship or cat-shop purchase, and reset to false in
    /// StartOpen and ResetStaticValues.
    /// </summary>
    public static bool m_BuyExtendShop = false;

    /// <summary>
    /// Assigned in Awake.
    /// </summary>
    public static ShopDialog sInstance;

    /// <summary>
    /// Cap on facilities. At 30 or more, buying a new processing facility or placing a facility
    /// from the warehouse opens the OVER_FACILITY_COUNT_IN_ISLAND caution.
    /// </summary>
    private readonly int MAX_FACILITY_COUNT_IN_ISLAND = 30;

    [SerializeField]
    private GameObject m_NyasuRightPrefab = null;

    /// <summary>
    /// Scene instance of m_NyasuRightPrefab. It is created once in Awake, and Update sets its depth
    /// every frame.
    /// </summary>
    private GameObject m_NyasuRight;

    /// <summary>
    /// Cleared on every Open. SuccessionInfo hands out this same dictionary object, so anything
    /// that holds the property can read or change its entries.
    /// </summary>
    private Dictionary<int, Vector2Int> m_SuccessionInfo = new Dictionary<int, Vector2Int>();
    public Dictionary<int, Vector2Int> SuccessionInfo => m_SuccessionInfo;

    /// <summary>
    /// Reset to false on every Open; other code reads and sets it through
    /// HashSuccessionDialogShown.
    /// </summary>
    private bool m_HasSuccessionDialogShown = false;
    public bool HashSuccessionDialogShown
    {
        get { return m_HasSuccessionDialogShown; }
        set { m_HasSuccessionDialogShown = value; }
    }

    /// <summary>
    /// Reports m_isShowing, which is true between StartOpen and FinishClose.
    /// </summary>
    public bool IsShowShop()
    {
        return m_isShowing;
    }

    /// <summary>
    /// Saved shelf state keyed by controller index (0 main, 1 detail): the index of the top shelf.
    /// StartClose writes it, the next StartOpen applies and clears it, and SetNextOpenFirstShelf
    /// can trim it to key 0.
    /// </summary>
    private Dictionary<int, int> m_shelfIndex = new Dictionary<int, int>();
    /// <summary>
    /// Category of the saved detail shelf under key 1. Key 0 holds the placeholder "none".
    /// </summary>
    private Dictionary<int, string> m_shelfCategory = new Dictionary<int, string>();
    /// <summary>
    /// Local position of each controller's top shelf at close. StartOpen compares it with the new
    /// top shelf position to scroll back to the same place.
    /// </summary>
    private Dictionary<int, Vector3> m_shelfPosition = new Dictionary<int, Vector3>();

    /// <summary>
    /// True only while a coin purchase of a rod or boat is being processed. It is checked at the
    /// top of the FishingBuyButton and FisheryBoatBuyButton cases.
    /// </summary>
    private bool m_BuyButtonTouchFlag = false;

    /// <summary>
    /// The shelf item behind the rod, boat or cat-shop panel. It is set by the Set...SpeechDialog
    /// methods and read by the buy, equip and ruby-result handlers. It is null when the tapped
    /// item's transform was not found on the current shelf.
    /// </summary>
    private ShopItem m_SelectedItem;

    /// <summary>
    /// Hides DialogBase.Awake with new, so base.Awake is called first to keep the base set-up.
    /// </summary>
    private new void Awake()
    {
        // The base set-up runs before sInstance is assigned and the character is created.
        base.Awake();
        // The static instance points at whichever ShopDialog ran Awake last.
        sInstance = this;

        // The null check keeps a second Awake on the same object from creating another copy.
        if (m_NyasuRight == null)
        {
            // The character is created once, parented to this dialog, and starts at z −10; Update
            // adjusts its depth from then on.
            m_NyasuRight = GameObject.Instantiate(m_NyasuRightPrefab);
            // Setting parent keeps the prefab's world position, so the local position read next is
            // relative to this dialog.
            m_NyasuRight.transform.parent = this.transform;
            Vector3 v = m_NyasuRight.transform.localPosition;
            m_NyasuRight.transform.localPosition = new Vector3(v.x, v.y, -10);
        }
    }

    /// <summary>
    /// Hides DialogBase.Update with new and calls base.Update first.
    /// </summary>
    new void Update()
    {
        base.Update();
        // The check covers the case where the character has not been created, such as a missing
        // prefab.
        if (m_NyasuRight != null)
        {
            Vector3 v = m_NyasuRight.transform.localPosition;
            // Bring the character forward (z −50) while one of the listed merchant or item-pack
            // dialogs is frontmost, and send it back to −10 otherwise. This runs every frame, so
            // the depth follows whichever dialog is on top.
            if ((Singleton<DialogManager>.I.ForefrontPanel != null) && m_NyasuMoveDialog.Contains(Singleton<DialogManager>.I.ForefrontPanel.name))
            {
                m_NyasuRight.transform.localPosition = new Vector3(v.x, v.y, -50);
            }
            else
            {
                m_NyasuRight.transform.localPosition = new Vector3(v.x, v.y, -10);
            }            
        }
    }

    /// <summary>
    /// The names must match the GameObject names of the dialogs exactly; the Update check compares
    /// against ForefrontPanel.name.
    /// </summary>
    static private HashSet<string> m_NyasuMoveDialog = new HashSet<string>(){
        "DialogSHOPAkindo",
        "DialogSHOPAkindoCDP",
        "DialogSHOPAkindoFisheryBoat",
        "DialogShopItemPack",
        "DialogShopItemPackCoin"
    };

    /// <summary>
    /// Static fields survive reloads and dialog instances, so this flag must be reset by hand. It
    /// is set after shop, cruise ship and cat shop purchases.
    /// </summary>
    public static void ResetStaticValues()
    {
        m_BuyExtendShop = false;
    }


    public override bool IsMoneyEnable()
    {
        return true;
    }

    /// <summary>
    /// Resets the shop to a known state each time it opens. The order is: abort fishing, clear NEW,
    /// lay out controllers, build ShopData and the main shelf, optionally restore the detail shelf,
    /// collect sign boards, drop the saved state, set the NEW tab text, and update the badges.
    /// </summary>
    protected override void StartOpen()
    {
        m_isShowing = true;

        // Fishing is aborted before any shelf is built, so no fishing process continues under the
        // shop.
        FishingController.AbortFishing();
        
        // タッチ放置抑止フラグ解除 
        TouchController.SetRubyRubyPurchaseFlag(false);

        // NEWの状態をリセット 
        m_newItemList.Clear();

        // 位置をリセット 
        for (var i = 0; i < m_shopShelfController.Count;i++)
        {
            // Only the x slot and the offset are set; any earlier slide offset is discarded, so
            // the layout does not depend on where the last visit left the controllers.
            var sc = m_shopShelfController[i];
            // Lay the controllers out side by side, DISTANCE_SHELF_CONTROLLER apart, and one unit
            // toward the camera: controller 0 at x = 0 and controller 1 at x = 1300, both at z =
            // -1. The side scroll moves between these slots.
            sc.transform.localPosition = new Vector3(DISTANCE_SHELF_CONTROLLER * i, 0f, 0f) + SHELF_POSITION_OFFSET;
        }

        // シェルフ情報を作る 
        m_currentShelfController = m_shopShelfController[0];
        
        // A new ShopData is built on every open, so item and category lists reflect the current
        // game state.
        m_shopData = new ShopData();

        // シェルフ情報を作る 
        if (m_shelfIndex.Count > 0)
        {
            // Restores the main shelf: it is built from the saved top-shelf index, then moved by
            // the saved position minus the new top-shelf position. For example, saved y = 500 and
            // new y = 200 give an offset of (0, 300, 0).
            m_currentShelfController.Create(m_shopData.GetShopItemData(), m_newItemList, OnTappedShopItem, OnTappedCategoryButton, m_shelfIndex[0]);
            // Reads m_shelfPosition[0], which StartClose writes together with m_shelfIndex[0].
            m_currentShelfController.MoveShelfs(m_shelfPosition[0] - m_currentShelfController.TopShelf.transform.localPosition);
        }
        else
        {
            // With nothing saved (first open, or nothing recorded), the main shelf starts at index
            // 0 with no extra move.
            m_currentShelfController.Create(m_shopData.GetShopItemData(), m_newItemList, OnTappedShopItem, OnTappedCategoryButton, 0);
        }

        // Reopen the detail shelf only if it was saved and its category still has items, because a
        // category can empty out between visits. Otherwise the main header is shown.
        if (m_shelfIndex.Count > 1 && m_shopData.GetShopCategoryData(m_shelfCategory[1]).Count > 0)
        {
            // The list is fetched a second time; the null or empty test inside repeats the guard
            // above and falls back to the main header.
            List<ShopShelf.Data> data = m_shopData.GetShopCategoryData(m_shelfCategory[1]);
            if (data == null || data.Count == 0)
            {
                m_shopHeader[0].SetActive(true);
                m_shopHeader[1].SetActive(false);
            }
            else
            {
                // The detail shelf gets null for the category callback, so tapping inside it opens
                // no further level.
                m_shopShelfController[1].Create(data, m_newItemList, OnTappedShopItem, null, m_shelfIndex[1]);

                //　左にずれる 
                foreach (var controller in m_shopShelfController)
                {
                    var localPosition = controller.transform.localPosition;
                    // Shift every controller left by 1300, so the detail controller (1) lands at x
                    // = 0 and the main shelf at −1300. This is the same end state a finished
                    // OpenDetailShelfs slide leaves.
                    localPosition = new Vector3(localPosition.x - DISTANCE_SHELF_CONTROLLER, localPosition.y, localPosition.z);
                    controller.transform.localPosition = localPosition;
                }
                m_shopHeader[0].SetActive(false);
                m_shopHeader[1].SetActive(true);
                // From here on, scrolling and item lookups use the detail controller.
                m_currentShelfController = m_shopShelfController[1];
                // Same offset rule as the main shelf, using the saved detail entries under key 1.
                m_currentShelfController.MoveShelfs(m_shelfPosition[1] - m_currentShelfController.TopShelf.transform.localPosition);
            }
        }
        else
        {
            m_shopHeader[0].SetActive(true);
            m_shopHeader[1].SetActive(false);
        }
        // Called without arguments, GetComponentsInChildren returns only boards on active objects,
        // so the list for whichever header is hidden at this point comes back empty.
        m_topSignBoardList = m_shopHeader[0].transform.GetComponentsInChildren<ShopDialogSignBoard>();
        foreach (ShopDialogSignBoard board in m_topSignBoardList)
        {
            // Each board decides for itself whether it is enabled; this runs on every open.
            board.checkEnable();
        }

        m_detailSignBoardList = m_shopHeader[1].transform.GetComponentsInChildren<ShopDialogSignBoard>();
        foreach (ShopDialogSignBoard board in m_detailSignBoardList)
        {
            board.checkEnable();
        }

        // Clear the saved state once it has been applied. A later open restores it only if
        // StartClose records it again.
        m_shelfIndex.Clear();
        m_shelfCategory.Clear();
        m_shelfPosition.Clear();

        // Default text for the tab; the loop below may replace it.
        m_TabNewText.SetTextByKeyString("SHOP_LABEL_NEW");
        foreach (ShopShelf.Data data in m_shopData.GetShopItemData())
        {
            // Only the first item whose badge type is "NEW" and whose badge name is not empty
            // counts; later ones are ignored.
            if (data.m_badgeType == "NEW" && !string.IsNullOrEmpty(data.m_badgeName))
            {
                m_TabNewText.SetText(data.m_badgeName);
                break;
            }
        }

        // Hides the fishing-rod speech panel, which could still be on from a previous visit.
        AkindoSpeechOff();
        
        // Cleared here as well as in ResetStaticValues, so the flag describes only purchases made
        // during this visit.
        m_BuyExtendShop = false;

        //ショップ開く時点でNEWバッジを消す
        UIController.ShopBadgeOff(UIController.BadgeType.NORMAL);
        
        // The badge version is advanced only for players at level 10 or higher. Lower-level
        // players keep the NEW state even though the shop badge was just turned off.
        if (ServerParamManager.I != null
            && ServerParamManager.I.IsNewBadge()
            && PlayerController.GetLevel() >= 10
            )
        {
            // Runs only if ServerParamManager.I exists, IsNewBadge is true and the player is level
            // 10 or higher. All three must hold.
            ServerParamManager.I.UpdateBadgeVersion();
        }
    }

    /// <summary>
    /// Resets the succession data on each open.
    /// </summary>
    protected override void Open()
    {
        m_SuccessionInfo.Clear();
        m_HasSuccessionDialogShown = false;
    }

    /// <summary>
    /// Moves the camera back, notifies the tutorial, and then picks at most one item for the Akindo
    /// dialog: the unowned silo item with the lowest unlock level that passes every filter below.
    /// </summary>
    protected override void FinishOpen()
    {
        // Paired with CameraFarOn in StartClose.
        GameController.CameraFarOff();

        TutorialController.OnOpenShopDialog();

        //　未所持で解放レベルが最も低い品物を探し、商人のダイアログを開く 
        var itemId = ItemList.NONE;
        // Sentinel set above any reachable unlock level. The strict "<" below keeps the first item
        // found at the lowest level, so items that tie do not replace it.
        var minUnlockLevel = 10000;
        // Param is scanned by index, and that index i is also the value compared with the other
        // map's crop list below.
        var items = GameController.sInstance.m_ItemList;
        for (int i = 0; i < items.Param.Length; i++)
        {
            // An item qualifies only if none are on the field or in the player's stock, it is a
            // NONSEASON silo item, its unlock level is at or below
            // PlayerController.GetDummyLevel(), and that level beats the best found so far.
            if (GameController.GetFieldItemCount(items.Param[i].ObjectName) == 0 &&
                PlayerController.GetItemCount(items.Param[i].ObjectName) == 0 &&
                items.Param[i].ShopType == ShopType.NONSEASON &&
                items.Param[i].IsSiloItem &&
                items.Param[i].UnLockLevel <= PlayerController.GetDummyLevel() &&
                items.Param[i].UnLockLevel < minUnlockLevel)
            {
                // 機能として未解放だったら対象外
                if(FunctionController.I.IsFunctionUnlocked(items.Param[i].FunctionType) == false)
                {
                    // Skipped if the item's function is still locked.
                    continue;
                }

                // 収穫できないものは対象外
                if (HarvestUtil.IsHarvestEnable(items.Param[i].ObjectName) == false)
                {
                    // Skipped if the item cannot be harvested.
                    continue;
                }

                // Items already in the crop list of the other map are skipped, whichever map is
                // active.
                var cropList = PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP ? SaveDataManager.GetCropList(MAP_TYPE.SECOND_MAP) : SaveDataManager.GetCropList(MAP_TYPE.FIRST_MAP);
                // The crop list holds item indexes, so it is compared with the loop index i, not
                // with ObjectName.
                if (cropList.Contains(i))
                {
                    continue;
                }

                // Records the candidate. Its unlock level becomes the new bar, so later items must
                // have a strictly lower level to replace it.
                itemId = items.Param[i].ObjectName;
                minUnlockLevel = items.Param[i].UnLockLevel;
            }
        }
        // With no candidate, no Akindo dialog opens on entry.
        if (itemId != ItemList.NONE)
        {
            
            // These two items open the merchant in AkindoPurchase mode; every other candidate
            // opens in plain Purchase mode.
            AkindoShopType type = ((itemId == ItemList.CHICKEN || itemId == ItemList.ASTRAGALUS)
                ? AkindoShopType.AkindoPurchase
                : AkindoShopType.Purchase);
            // Buying from this dialog runs OnTappedPurchaseButton, and declining runs
            // OnTappedNonPurchaseButton.
            UIController.OpenShopAkindoDialog(itemId, type, OnTappedPurchaseButton, OnTappedNonPurchaseButton);
            
        }

    }

    /// <summary>
    /// Runs one CheckTouch pass, then consumes any auto-scroll target that UIController registered
    /// before the shop opened.
    /// </summary>
    protected override void Opened()
    {
        this.CheckTouch();

        var targetItem = UIController.sInstance.GetShopDialogAutoScrollTarget();
        if (targetItem.Key != ItemList.NONE)
        {
            // The target's key is cast to an int item id and handed to the current shelf
            // controller.
            AutoScrollToItem((int)targetItem.Key);
            if (targetItem.Value != null)
            {
                // The optional callback runs right after the auto scroll is requested, not when
                // the scroll ends.
                targetItem.Value();
            }
            // The target is reset so it is not applied again at the next open.
            UIController.sInstance.ResetShopDialogAutoScrollTarget();
        }
    }

    /// <summary>
    /// Records the on-screen shelf state so the next StartOpen can restore it, then releases
    /// resources and tells the tutorial.
    /// </summary>
    protected override void StartClose()
    {
        // シェルフ情報を保存する 
        m_shelfIndex.Clear();
        m_shelfCategory.Clear();
        m_shelfPosition.Clear();

        int count = 0;
        foreach (var controller in m_shopShelfController)
        {
            // Auto scroll is stopped before positions are read, so the saved positions are where
            // the shelves actually stand.
            controller.StopAutoScroll();

            // A controller with no TopShelf (for example, a detail shelf that was never built) is
            // skipped, so the keys saved can be fewer than the controller count.
            if (controller.TopShelf != null)
            {
                // Keys follow the controller index: 0 is the main shelf and 1 is the detail shelf.
                m_shelfIndex.Add(count, controller.TopShelf.m_shopShelfData.m_index);
                m_shelfPosition.Add(count, controller.TopShelf.transform.localPosition);
                if (count == 0)
                {
                    // The main shelf is built from the full item list, not from a category, so its
                    // entry only marks the slot. The StartOpen branch for key 0 never reads it.
                    m_shelfCategory.Add(count, "none");
                }
                else
                {
                    m_shelfCategory.Add(count, controller.TopShelf.m_shopShelfData.m_category);
                }
            }
            // The counter advances even for skipped controllers, so the keys stay equal to
            // controller indexes.
            ++count;
        }

        // 画面を閉じる 
        GameController.CameraFarOn();

        // Release the shelf assets when the shop closes. This runs before FinishClose destroys the
        // shelves, which themselves are freed by a later unload.
        Resources.UnloadUnusedAssets();
        // Runs a full managed collection right after the unused-asset unload.
        System.GC.Collect();

        TutorialController.OnCloseShopDialog();
    }

    protected override void Close()
    {
    }

    /// <summary>
    /// Marks the dialog as not showing, closes every controller and drops ShopData. Closing only
    /// the current controller would leave the other one built.
    /// </summary>
    protected override void FinishClose()
    {
        m_isShowing = false;

        // シェルフを閉じる 
        foreach (var controller in m_shopShelfController)
        {
            // Every controller is closed, whether or not it was built during this visit.
            controller.Close();
        }

        // After this, m_shopData is null until the next StartOpen, so OpenDetailShelfs must not
        // run in between.
        m_shopData = null;
    }

    /// <summary>
    /// Builds controller 1 from the category's items, starting at startIndex, and slides all
    /// controllers left by 1300. Controller 1 then sits at x = 0 and the main shelf at −1300.
    /// </summary>
    protected void OpenDetailShelfs(string category, int startIndex)
    {
        foreach (var controller in m_shopShelfController)
        {
            // Auto scroll is stopped on every controller before the slide moves them.
            controller.StopAutoScroll();
        }

        // シェルフ情報を作る 
        List<ShopShelf.Data> data = m_shopData.GetShopCategoryData(category);
        // An unknown or empty category does nothing, so the main shelf and header stay as they
        // are.
        if (data == null || data.Count == 0)
        {
            return;
        }

        // A slide already running blocks a new one; the tap is dropped, not queued.
        if (m_SideScrollAction != null)
        {
            return;
        }

        // Uses the same NEW set and item callback as the main shelf, and null for the category
        // callback.
        m_shopShelfController[1].Create(data, m_newItemList, OnTappedShopItem, null, startIndex);

        // Setting the field first makes the started coroutine see it as non-null, so its loop
        // runs, and later calls are blocked until it finishes.
        m_SideScrollAction = _SideScrollShelfs(-DISTANCE_SHELF_CONTROLLER);
        StartCoroutine(_SideScrollShelfs(-DISTANCE_SHELF_CONTROLLER));

        // The current controller switches at once, before the slide ends, so input during the
        // slide already goes to the detail shelf.
        m_currentShelfController = m_shopShelfController[1];

        // Headers switch at the start of the slide, not at its end.
        m_shopHeader[0].SetActive(false);
        m_shopHeader[1].SetActive(true);
    }

    /// <summary>
    /// Slides every controller right by 1300, which puts the main shelf back at x = 0, and closes
    /// the detail controller when the slide ends.
    /// </summary>
    public void CloseDetailShelfs()
    {
        if (m_SideScrollAction != null)
        {
            return;
        }

        m_SideScrollAction = _SideScrollShelfs(-DISTANCE_SHELF_CONTROLLER);
        // The Close method group is bound to the detail controller before the reassignment below,
        // so the callback closes that controller even though m_currentShelfController changes
        // right after.
        StartCoroutine(_SideScrollShelfs(DISTANCE_SHELF_CONTROLLER, m_currentShelfController.Close));

        // The main shelf receives input during the slide back.
        m_currentShelfController = m_shopShelfController[0];

        m_shopHeader[0].SetActive(true);
        m_shopHeader[1].SetActive(false);
    }

    #region Coroutine

    /// <summary>
    /// Moves every controller by distance along x over SIDE_SCROLL_TIME. It reads the start
    /// positions when it begins, so the move is relative to wherever the controllers are.
    /// </summary>
    private IEnumerator _SideScrollShelfs(float distance, System.Action callback = null)
    {
        var fromPositions = new List<Vector3>();
        var targetPositions = new List<Vector3>();
        foreach (var controller in m_shopShelfController)
        {
            fromPositions.Add(controller.transform.localPosition);
            // Each target is the start plus distance, so the same call works for −1300 (open
            // detail) and +1300 (close detail).
            targetPositions.Add(controller.transform.localPosition + new Vector3(distance, 0f, 0f));
        }

        float time = 0f;
        // The loop also stops as soon as m_SideScrollAction becomes null, so clearing that field
        // cuts the slide short and jumps straight to the final positions.
        while (time < SIDE_SCROLL_TIME && m_SideScrollAction != null)
        {
            // Normalised progress from 0 to 1; the first frame uses time 0 and so leaves positions
            // at the start.
            float t = time / SIDE_SCROLL_TIME;
            // Smoothstep easing, 3t² − 2t³: starts and ends at zero speed. For example t = 0.25
            // gives 0.15625, t = 0.5 gives 0.5 and t = 0.75 gives 0.84375.
            float value = t * t * (3f - 2f * t);
            for (var i = 0; i < m_shopShelfController.Count; i++)
            {
                var controller = m_shopShelfController[i];
                // Every controller moves by the same eased fraction, so their 1300 spacing is kept
                // throughout.
                controller.transform.localPosition = Vector3.Lerp(fromPositions[i], targetPositions[i], value);
            }
            // Time advances after positioning and before yielding, so each frame shows the
            // progress reached at the start of that frame.
            time += Time.deltaTime;
            yield return null;
        }
        // Snap every controller to its exact target, because the timed loop stops one frame short
        // of t = 1 or leaves early when m_SideScrollAction is cleared. Repeated slides of ±1300
        // therefore never build up rounding drift.
        for (var i = 0; i < m_shopShelfController.Count; i++)
        {
            var controller = m_shopShelfController[i];
            controller.transform.localPosition = targetPositions[i];
        }

        // The callback runs after the final snap, so the detail controller is closed only once it
        // is off screen.
        if (callback != null)
        {
            callback();
        }

        // Clearing the field last releases the guard in OpenDetailShelfs and CloseDetailShelfs.
        m_SideScrollAction = null;
    }

    #endregion

    // 次回のショップを開く際に、大棚の位置を元に戻して開く設定 
    public void SetNextOpenFirstShelf()
    {
        // Acts only when both entries were saved; with zero or one entry the saved state is left
        // unchanged.
        if (m_shelfIndex != null && m_shelfIndex.Count >= 2)
        {
            var idx = m_shelfIndex[0];
            var position = m_shelfPosition[0];
            m_shelfIndex.Clear();
            m_shelfPosition.Clear();
            m_shelfCategory.Clear();
            // The entry is rebuilt under key 0 with the same placeholder category that StartClose
            // uses.
            m_shelfIndex.Add(0, idx);
            m_shelfPosition.Add(0, position);
            m_shelfCategory.Add(0, "none");
        }
    }

    // アキンドの吹き出し部分を非表示にする 
    private void AkindoSpeechOff()
    {
        // Transform.Find looks for a direct child with this exact name.
        this.transform.Find("FishingShopSpeech").gameObject.SetActive(false);
    }


    //---

    public void OnTappedPurchaseButton(ItemList selectItem)
    {
        ItemListParam _itemList = GameController.sInstance.m_ItemList;
        // Declared but not read in this method.
        var item            = ItemList.NONE;

        // Fetched once per call and may be null. Its m_IsPushOkButton flag marks a ruby
        // confirmation that is still pending.
        var useRubyDialog = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");

        //　info 表示の後ろにある、 buy、notbuy ボタンを押下された時の処理　 
        switch (selectItem.ToString())
        {
            //===================================
            // ニャンコ購入処理
            //===================================
            case "NYANKO":
                // The cat limit is checked before any money is taken.
                if(!GameController.sInstance.CheckPurchaseNyanko())
                {
                    UIController.OpenCautionDialog(CautionDialog.CautionType.CAT_LIMIT);
                }
                else if (PlayerController.AddMoney(-GameController.GetCoinPrice(ItemList.NYANKO) , false, "NYANKO"))
                {
                    // AddMoney both charges and reports success. Only when it returns true is the
                    // same amount taken from the dummy balance and the purchase carried out.
                    PlayerController.AddDummyMoney(-GameController.GetCoinPrice(ItemList.NYANKO));
                    // A zero price sends no money-use log.
                    if (GameController.GetCoinPrice(ItemList.NYANKO) != 0)
                    {
                        WebRequest.sInstance.sendUseMoneyActionLog(GameController.GetCoinPrice(ItemList.NYANKO), selectItem.ToString());
                    }

                    // The purchase is carried out before both dialogs close.
                    GameController.sInstance.NyankoPurchase();
                    
                    UIController.CloseShopAkindoDialog();
                    UIController.CloseDialog(name);
                }else
                {
                    // The value passed is the shortfall, and it is negative. For example, 300
                    // coins against a price of 500 gives −200.
                    UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - GameController.GetCoinPrice(ItemList.NYANKO));
                }

                // This runs whatever the outcome, including the cat-limit and shortage paths.
                PlayerController.RemoveNewShopItemList(ItemList.NYANKO);
                break;
            // ショップ大開放購入処理
            case "EXTENDSHOP":
                // Charged through AddMoney, like the cat purchase.
                if (PlayerController.AddMoney(-GameController.GetCoinPrice(ItemList.EXTENDSHOP) , false, "ShopDialog::EXTENDSHOP"))
                {
                    PlayerController.AddDummyMoney(-GameController.GetCoinPrice(ItemList.EXTENDSHOP));
                    if (GameController.GetCoinPrice(ItemList.EXTENDSHOP) != 0)
                    {
                        WebRequest.sInstance.sendUseMoneyActionLog(GameController.GetCoinPrice(ItemList.EXTENDSHOP), selectItem.ToString());
                    }

                    // Raises the shop level before GameController handles the extension.
                    ShopLevelController.AddShopLevel();
                    GameController.sInstance.ShopExtendPurchase() ;

                    UIController.CloseShopAkindoDialog();
                    UIController.CloseDialog(name);

                    // Tells code outside this class that an extension was bought during this
                    // visit.
                    m_BuyExtendShop = true;
                }else
                {
                    // The value passed is the current money minus the price, so it is negative
                    // when short.
                    UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - GameController.GetCoinPrice(ItemList.EXTENDSHOP));
                }
                break;

            //===================================
            // 船購入処理
            //===================================
            case "CRUISESHIP_01":
            case "CRUISESHIP_02":
            case "CRUISESHIP_03":
            case "CRUISESHIP_04":
            case "CRUISESHIP_05":
            case "CRUISESHIP_EXTEND":
                // Every cruise-ship case takes its price from the cruise-ship level of map 1, not
                // from the selected item, so all six buttons charge the same amount.
                var param = GameController.GetCruiseShipData(MapController.GetCruiseShipLevel(1));
                // Both currencies are checked before either one is charged. This keeps a failed
                // cat-coin check from leaving the coins already spent.
                if (PlayerController.CheckCoin(-param.BuyMoney) && PlayerController.CheckCatCoin(-param.CatCoin))
                {
                    // The tag combines the class name and the cached enum name of the item.
                    var itemNameString = "ShopDialog::" + ItemNameCache.ToStringCache(selectItem);
                    PlayerController.AddMoney(-param.BuyMoney, false, itemNameString);
                    // The cat-coin spend is tagged with the numeric id of the cruise ship's
                    // ObjectName.
                    PlayerController.SubCatCoin(param.CatCoin, ((int)param.ObjectName).ToString());
                    PlayerController.AddDummyMoney(-param.BuyMoney);
                    // The displayed cat-coin amount is reduced separately from the balance charged
                    // above.
                    PlayerController.AddDisplayCatCoin(-param.CatCoin, true);
                    // The cruise level rises before GameController handles the purchase.
                    CruiseShipManager.sInstance.AddCruiseLevel();

                    GameController.sInstance.CruiseShipExtendPurchase();

                    UIController.CloseShopAkindoDialog();
                    UIController.CloseDialog(name);

                    m_BuyExtendShop = true;
                }else
                {
                    // Both cautions can open one after the other when both currencies fall short.
                    if (!PlayerController.CheckCatCoin(-param.CatCoin))
                    {
                        // The value passed is the cat coins held minus the cost, so it is negative
                        // when short.
                        UIController.OpenShotageCatCoinCaution(PlayerController.GetCatCoin() - param.CatCoin);
                    }
                    if (!PlayerController.CheckCoin(-param.BuyMoney))
                    {
                        UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - param.BuyMoney);
                    }
                }
                break;

            //===================================
            // 動物購入処理
            //===================================
            //===================================
            // ニワトリ購入処理
            //===================================
            case "CHICKEN":
                // While a ruby confirmation is pending (m_IsPushOkButton is set), a repeated tap
                // is ignored. Otherwise a second confirmation would start for the same purchase.
                if (useRubyDialog != null && useRubyDialog.m_IsPushOkButton)
                {
                    // The early return also skips the RemoveNewShopItemList call at the end, so
                    // the NEW label stays.
                    return;
                }

                // PurchaseAnimal does the house check and charges coins, or starts the ruby check.
                PurchaseAnimal(selectItem.ToString());

                break;

            //===================================
            // ミツバチ購入処理
            //===================================
            case "BEE":
                if (useRubyDialog != null && useRubyDialog.m_IsPushOkButton)
                {
                    return;
                }

                // Same rule as the chicken case.
                PurchaseAnimal(selectItem.ToString());

                break;
            //===================================
            // 乳牛購入処理
            //===================================
            case "COW":
                if (useRubyDialog != null && useRubyDialog.m_IsPushOkButton)
                {
                    return;
                }

                // Same rule as the chicken case.
                PurchaseAnimal(selectItem.ToString());

                break;
            //===================================
            // ブタ購入処理
            //===================================
            case "PIG":
                if (useRubyDialog != null && useRubyDialog.m_IsPushOkButton)
                {
                    return;
                }

                // Same rule as the chicken case.
                PurchaseAnimal(selectItem.ToString());

                break;
            //===================================
            // 道具購入処理
            //===================================
            //　斧購入処理 
            case "AX":
            case "PICKAX":
            case "AX10":
            case "PICKAX10":
                //　確認中は処理しない 
                if (useRubyDialog != null && useRubyDialog.m_IsPushOkButton)
                {
                    // The return leaves the NEW label in place, as in the animal cases.
                    return;
                }
                // With no ruby dialog, the tap does nothing apart from removing the NEW label
                // below.
                if( useRubyDialog != null)
                {
                    // 確認中の多重呼びボタンを禁止 
                    useRubyDialog.m_IsPushOkButton                     = true;
                    useRubyDialog.m_TargetItemList.Clear();
                    // AX and AX10 map to WOODENAX; PICKAX and PICKAX10 map to WOODENPICKAXE.
                    useRubyDialog.m_TargetItemList.Add(selectItem == ItemList.AX || selectItem == ItemList.AX10 ? ItemList.WOODENAX : ItemList.WOODENPICKAXE);
                    // The *10 items buy ten tools, and the plain items buy one. The tool type (axe
                    // or pickaxe) comes from the line above.
                    useRubyDialog.m_ToolCount                          = (selectItem == ItemList.AX10 || selectItem == ItemList.PICKAX10) ? 10 : 1;
                    // Tells the ruby dialog what kind of shortage the payment covers.
                    useRubyDialog.m_UseRubyType                        = UseRubyType.shortage_tools;
                    // The ruby price is looked up for the tapped entry (for example AX10), not for
                    // the single tool.
                    var rubyPrice       = GameController.GetRubyPrice(selectItem);

                    // ルビー消費の確認を行う 
                    WebRequest.sInstance.CheckRuby(UseRubyType.shortage_tools.ToString(), rubyPrice.ToString(), selectItem);
          
                }

                // The purchase itself finishes when the ruby check returns, not here.
                break;

            // Both prices and both balance checks are computed once here and shared by all
            // sub-branches.
            default:
                int coinPrice = GameController.GetCoinPrice(selectItem);
                int catCoinPirce = GameController.GetCatCoinPrice(selectItem);
                // Cat-coin balance is compared the same way on the next line.
                var isEnoughMoney = PlayerController.GetMoney() >= coinPrice;
                var isEnoughCatCoin = PlayerController.GetCatCoin() >= catCoinPirce;
                // Silo items are tested first, so a silo item never reaches the facility, ride or
                // warehouse branches.
                if (_itemList.Param[(int)selectItem].IsSiloItem)
                {
                    string itemNameString = "ShopDialog::default::" + ItemNameCache.ToStringCache(selectItem);
                    // Silo items only charge coins; their cat-coin price is not used here.
                    if (PlayerController.AddMoney(-coinPrice, false, itemNameString))
                    {
                        PlayerController.AddDummyMoney(-coinPrice);
                        if (coinPrice != 0)
                        {
                            WebRequest.sInstance.sendUseMoneyActionLog(coinPrice, selectItem.ToString());
                        }

                        // Silo items come in lots of 3 for one coin price. One fly-in icon is
                        // spawned per unit, each offset by up to ±100 in x and y, with z set to
                        // its index so the three icons stack in a fixed order.
                        PlayerController.AddItemCount(selectItem, 3);

                        // Three icons, matching the three units added.
                        for (int i = 0; i < 3; i++)
                        {
                            var obj = Instantiate(m_getItem);
                            obj.transform.parent = UIController.sInstance.m_ShutterIcon;
                            // Each icon starts at the UI camera's world position, then gets a
                            // random local offset.
                            obj.transform.position = TouchController.sInstance.m_UICamera.transform.position;
                            var rX = UnityEngine.Random.Range(-100.0f, 100.0f);
                            var rY = UnityEngine.Random.Range(-100.0f, 100.0f);
                            obj.transform.localPosition = new Vector3(obj.transform.localPosition.x + rX, obj.transform.localPosition.y + rY, 1f * i);

                            obj.GetComponent<UIGetItemAnimation>().SetItemSprite(selectItem, UIGetItemAnimation.TARGET_TYPE.SHUTTER);
                        }
                        // The cash-register sound plays only after a successful purchase.
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
                        UIController.CloseShopAkindoDialog();
                        UIController.CloseDialog(name);
                    }else
                    {
                        // The shortfall is negative, as in the other cautions.
                        UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - coinPrice);
                    }
                }
                //　新規購入 
                else if (IsNewProcessingFacilityBought(selectItem, _itemList))
                {
                    // A facility that is not held in the box counts as a new purchase; a held one
                    // goes to the warehouse branch below.
                    BuyNewProcessingFacility(selectItem, isEnoughMoney, isEnoughCatCoin, coinPrice, catCoinPirce);
                }
                else if (IsNewAmuseBought(selectItem, _itemList))
                {
                    // 新AMUSE（遊具）装置を買う処理 
                    BuyNewAmuse(selectItem, isEnoughMoney, isEnoughCatCoin, coinPrice, catCoinPirce);
                }
                //　倉庫からの配置 
                else if (IsItemReposit(selectItem, _itemList))
                {
                    // Places the held item from the warehouse; no money is charged in this branch.
                    ItemReposit(selectItem, _itemList);
                }
                else if (_itemList.Param[(int)selectItem].ShopType == ShopType.SEASON || _itemList.Param[(int)selectItem].ShopType == ShopType.NONSEASON)
                {
                    // イベント限定品はイベント通貨で購入する
                    int eventId = -1;
                    // Event items are paid in event currency. Event 1 uses the event's own
                    // currency, while events 2 and 3 count a held item as the currency. An
                    // unlisted event id buys nothing and shows no caution.
                    if (_itemList.Param[(int)selectItem].EventId > 0)
                    {
                        // The event id comes from GameController, not from the EventId column
                        // tested just above.
                        eventId = GameController.GetEventId(selectItem);
                        // coinPrice is overwritten with the event-currency price, so the cautions
                        // below show the shortfall in event currency.
                        coinPrice = GameController.GetEventCurrencyPrice(selectItem);
                        switch (eventId)
                        {
                            case 1:
                                // The same variable is reused in cases 2 and 3 for item counts.
                                var coin = EventController.GetEventCurrency(eventId);
                                if (coin >= coinPrice)
                                {
                                    GameController.sInstance.ItemPurchase(selectItem);
                                    UIController.CloseShopAkindoDialog();
                                    UIController.CloseDialog(name);
                                }
                                else
                                {
                                    // The event-currency shortfall is negative when short, for
                                    // example 40 held against 100 gives −60.
                                    UIController.OpenShotageEventCurrencyCaution(coin - coinPrice);
                                }
                                break;
                            case 2:
                                coin = PlayerController.GetItemCount(ItemList.PEARFUNASSYI);
                                if (coin >= coinPrice)
                                {
                                    GameController.sInstance.ItemPurchase(selectItem);
                                    UIController.CloseShopAkindoDialog();
                                    UIController.CloseDialog(name);
                                }
                                else
                                {
                                    UIController.OpenShotageEventCurrencyCaution(coin - coinPrice);
                                }
                                break;
                            case 3:
                                coin = PlayerController.GetItemCount(ItemList.PKIDSCOIN);
                                if (coin >= coinPrice)
                                {
                                    GameController.sInstance.ItemPurchase(selectItem);
                                    UIController.CloseShopAkindoDialog();
                                    UIController.CloseDialog(name);
                                }
                                else
                                {
                                    UIController.OpenShotageEventCurrencyCaution(coin - coinPrice);
                                }
                                break;
                            // Any other event id leaves the tap without a purchase or a caution.
                            default: break;
                        }
                    }

                    // Because EventId > 0 was handled above, event items never reach the coin or
                    // ruby path, even when their event currency check fails.
                    if (_itemList.Param[(int)selectItem].EventId <= 0)
                    {
                        // イベント限定品ではない経由で売価-1が来たらルビー購入 
                        if (coinPrice == -1)
                        {
                            // true asks ItemPurchase for the ruby path; no coin check runs first.
                            GameController.sInstance.ItemPurchase(selectItem, true);
                            UIController.CloseShopAkindoDialog();
                            UIController.CloseDialog(name);
                        }
                        else
                        if (isEnoughMoney && isEnoughCatCoin)
                        {
                            // Both balances were checked before the branches, so ItemPurchase runs
                            // only with enough coins and cat coins.
                            GameController.sInstance.ItemPurchase(selectItem);
                            UIController.CloseShopAkindoDialog();
                            UIController.CloseDialog(name);
                        }
                        else if (!isEnoughMoney)
                        {
                            // Money is checked before cat coins, so only one caution appears even
                            // if both are short.
                            UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - coinPrice);
                        }
                        else if (!isEnoughCatCoin)
                        {
                            UIController.OpenShotageCatCoinCaution(PlayerController.GetCatCoin() - catCoinPirce);
                        }
                    }
                }
                else
                {
                    // Items of any other shop type use the same ruby, coin and cat-coin rule as
                    // non-event season items.
                    if (coinPrice == -1)
                    {
                        GameController.sInstance.ItemPurchase(selectItem, true);
                        UIController.CloseShopAkindoDialog();
                        UIController.CloseDialog(name);
                    }else
                    if (isEnoughMoney && isEnoughCatCoin)
                    {
                        GameController.sInstance.ItemPurchase(selectItem);
                        UIController.CloseShopAkindoDialog();
                        UIController.CloseDialog(name);
                    }
                    else if (!isEnoughMoney)
                    {
                        UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - coinPrice);
                    }
                    else if (!isEnoughCatCoin)
                    {
                        UIController.OpenShotageCatCoinCaution(PlayerController.GetCatCoin() - catCoinPirce);
                    }
                }
                break;
        }

        // 購入されたアイテムはNEWラベルをはがす 
        PlayerController.RemoveNewShopItemList(selectItem);
    }

    // 新規の処理施設か判定
    private bool IsNewProcessingFacilityBought(ItemList item, ItemListParam param)
    {
        // The facility check goes by the item's enum name.
        bool isProcessFacility = TouchController.IsFacility(item.ToString());
        return isProcessFacility && (!PlayerController.InBox(item));
    }

    /// <summary>
    /// Checks run in a fixed order: facility cap, coins, cat coins, a free cat, then purchase. The
    /// first failure opens its caution and stops. For example, with 30 facilities the cap caution
    /// shows even when money is enough.
    /// </summary>
    private void BuyNewProcessingFacility(ItemList item, bool isEnoughCoin, bool isEnoughCatCoin, int price, int catCoinPrice)
    {
        // 設備所持数が上限に達している場合ダイアログを開く 
        if (MAX_FACILITY_COUNT_IN_ISLAND <= GameController.GetFacilityCount())
        {
            var type = CautionDialog.CautionType.OVER_FACILITY_COUNT_IN_ISLAND;
            var itemDict = new Dictionary<string, int>();
            // The caution receives the item id under the key "FacilityId".
            itemDict.Add("FacilityId", (int)item);
            UIController.OpenCautionDialog(type, itemDict);
        }
        else if (!isEnoughCoin)
        {
            UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - price);
        }
        else if (!isEnoughCatCoin)
        {
            UIController.OpenShotageCatCoinCaution(PlayerController.GetCatCoin() - catCoinPrice);
        }
        else if (PlayerController.GetFreeCatCount() < 1)
        {
            // At least one free cat is needed to buy a new facility.
            UIController.OpenCatEmptyDialog();
        }
        else
        {
            GameController.sInstance.ItemPurchase(item);
            UIController.CloseShopAkindoDialog();
            UIController.CloseDialog(name);
        }
    }

    // 新AMUSEか判定 
    private bool IsNewAmuseBought(ItemList item, ItemListParam param)
    {
        // Same rule as new facilities: a ride counts as new only when none is held in the box.
        bool isAmuse = TouchController.IsAmuse(item.ToString());
        return isAmuse && (!PlayerController.InBox(item));
    }

    /// <summary>
    /// Same chain as new facilities, without the facility cap.
    /// </summary>
    private void BuyNewAmuse(ItemList item, bool isEnoughCoin, bool isEnoughCatCoin, int price, int catCoinPrice)
    {
        if (!isEnoughCoin)
        {
            UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - price);
        }
        else if (!isEnoughCatCoin)
        {
            UIController.OpenShotageCatCoinCaution(PlayerController.GetCatCoin() - catCoinPrice);
        }
        else if (PlayerController.GetFreeCatCount() < 1)
        {
            UIController.OpenCatEmptyDialog();
        }
        else
        {
            GameController.sInstance.ItemPurchase(item);
            UIController.CloseShopAkindoDialog();
            UIController.CloseDialog(name);
        }
    }

    /// <summary>
    /// Decides whether a tap places a held item from the warehouse instead of buying a new one.
    /// </summary>
    private bool IsItemReposit(ItemList item, ItemListParam param)
    {
        // These four items are placed from the warehouse whenever one is held, whatever their shop
        // type.
        if(item == ItemList.FIELD || item == ItemList.FACILITYENHANCER
            || item == ItemList.FLOWERBED || item == ItemList.FLORISTFLOWERBOOK
        )
        {
            return PlayerController.InBox(item);
        }

        // For the listed shop types, holding the item in the box is enough.
        var shopType = param.Param[(int)item].ShopType;
        if (shopType == ShopType.DECORATION || shopType == ShopType.SEASON || shopType == ShopType.NONSEASON
            || shopType == ShopType.EVENTBREED || shopType == ShopType.UPGRADEEVENT || shopType == ShopType.EASEL
            || shopType == ShopType.CDP_MAIN
            )
        {
            return PlayerController.InBox(item);
        }
        // The cached name is used for the four TouchController checks below.
        var itemString = ItemNameCache.ToStringCache(item);

        // For other shop types, only things placed inside the island (facilities, event
        // facilities, facility decorations and rides) count as warehouse placements.
        bool isInsideIsland = TouchController.IsFacility(itemString) || TouchController.IsEventFacility(itemString) || TouchController.IsFacilityDeco(itemString) || TouchController.IsAmuse(itemString);
        return isInsideIsland && PlayerController.InBox(item);
    }

    /// <summary>
    /// Places a held item. The facility cap applies only to facilities; other items are always
    /// placed.
    /// </summary>
    private void ItemReposit(ItemList item, ItemListParam param)
    {
        // 施設の最大数以上に設置しようとしたらエラーダイアログを開く
        if (TouchController.IsFacility(item.ToString()) && MAX_FACILITY_COUNT_IN_ISLAND <= GameController.GetFacilityCount())
        {
            var type = CautionDialog.CautionType.OVER_FACILITY_COUNT_IN_ISLAND;
            var itemDict = new Dictionary<string, int>();
            itemDict.Add("FacilityId", (int)item);
            UIController.OpenCautionDialog(type, itemDict);
        }
        else
        {
            // イーゼルの場合はセーブデータから選択中のものを配置する。
            if (param.Param[(int)item].ShopType == ShopType.EASEL)
            {
                // Easels use the selection saved in puzzleData, so the placed easel can differ
                // from the tapped one.
                SaveDataModel_2 data = SaveDataManager.GetSaveData();
                // selectedEasel −1 means no easel is selected. The saved id is used only if it
                // also points at an EASEL entry; otherwise the tapped easel is placed.
                if (data != null  &&  data.m_commonData != null  &&  data.m_commonData.puzzleData != null  &&  data.m_commonData.puzzleData.selectedEasel != -1)
				{
				    // selectedEasel is used directly as an index into Param, so it must be a valid
				    // item index.
				    if (param.Param[data.m_commonData.puzzleData.selectedEasel].ShopType == ShopType.EASEL)
				    {
				        item = (ItemList)data.m_commonData.puzzleData.selectedEasel;
				    }
				}
            }

            // Places the chosen item, then closes both dialogs.
            GameController.sInstance.ItemReposit(item);
            UIController.CloseShopAkindoDialog();
            UIController.CloseDialog(name);
        }
    }

    /// <summary>
    /// Decline callback for the Akindo dialog; it only hides the rod speech panel.
    /// </summary>
    public void OnTappedNonPurchaseButton()
    {
        AkindoSpeechOff();
    }

    /// <summary>
    /// The selected item is not used; the call only hides the rod speech panel.
    /// </summary>
    public void OnTappedFacilityDecoButton(ItemList selectItem)
    {
        AkindoSpeechOff();
    }

    /// <summary>
    /// Maps the animal name to its item, its house item and the GameController container of its
    /// houses. It then charges coins, or starts a ruby check, only if some house has room.
    /// </summary>
    private void PurchaseAnimal(string itemString)
    {
        ItemList animalItem = ItemList.NONE;
        ItemList animalBoxItem = ItemList.NONE;
        Transform animalHouseTransform = null;
        // An unmatched name leaves both items as NONE and the transform null, which leads to the
        // empty-house caution below.
        switch (itemString)
        {
            case "CHICKEN":
                animalItem = ItemList.CHICKEN;
                animalBoxItem = ItemList.CHICKENCOOP;
                animalHouseTransform = GameController.sInstance.m_ChickenCoopBox.transform;
                break;

            case "BEE":
                animalItem = ItemList.BEE;
                animalBoxItem = ItemList.APIARY;
                animalHouseTransform = GameController.sInstance.m_ApiaryBox.transform;
                break;

            case "COW":
                animalItem = ItemList.COW;
                animalBoxItem = ItemList.COWPASTURE;
                animalHouseTransform = GameController.sInstance.m_CowPastureBox.transform;
                break;

            case "PIG":
                animalItem = ItemList.PIG;
                animalBoxItem = ItemList.PIGPEN;
                animalHouseTransform = GameController.sInstance.m_PigPenBox.transform;
                break;
        }

        // 空きのある小屋を探す 
        bool isEmpty = false;
        // With no houses in the container, there is no room, so the caution opens.
        if (animalHouseTransform != null && animalHouseTransform.childCount != 0)
        {
            foreach (Transform trans in animalHouseTransform)
            {
                var dam = trans.GetComponent<DomesticAnimalManager>();
                // One house with room is enough; the loop stops at the first one.
                if (dam != null && !dam.IsActiveAnimalFull())
                {
                    isEmpty = true;
                    break;
                }
            }
        }

        if (isEmpty)
        {
            int coinPrice = GameController.GetCoinPrice(animalItem);
            int rubyPrice = GameController.GetRubyPrice(animalItem);
            // A coin price of −1 marks a ruby-only animal. The ruby check is started here, and
            // UseRubyResult later activates the animal.
            if (coinPrice == -1)
            {
                WebRequest.sInstance.CheckRuby(UseRubyType.buy_animal.ToString(), rubyPrice.ToString(), animalItem);
            }
            else
            {
                string itemNameString = "Animal" + ItemNameCache.ToStringCache(animalItem);
                // The money tag is "Animal" followed directly by the cached item name, with no
                // separator.
                if (PlayerController.AddMoney(-1 * coinPrice, false, itemNameString))
                {
                    PlayerController.AddDummyMoney(-1 * coinPrice);
                    if (coinPrice != 0)
                    {
                        WebRequest.sInstance.sendUseMoneyActionLog(coinPrice, animalItem.ToString());
                    }

                    // ActivateAnimal is called only after the charge succeeds.
                    GameController.sInstance.ActivateAnimal(animalItem);
                    UIController.CloseShopAkindoDialog();
                    UIController.CloseDialog(name);
                }
                else
                {
                    UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - coinPrice);
                }
            }
        }
        else
        {
            // 小屋に空きがない時はここにくる 
            var itemDict = new Dictionary<string, int>();
            // The caution receives both the animal id and the house id.
            itemDict.Add("AnimalId", (int)animalItem);
            itemDict.Add("HouseId", (int)animalBoxItem);
            UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_ANIMAL_HOUSE, itemDict);
        }
        // Runs on every path, including the no-room caution and a failed charge.
        PlayerController.RemoveNewShopItemList(animalItem);
    }

    /// <summary>
    /// Opens the category's detail shelf at its first entry.
    /// </summary>
    public void OnTappedCategoryButton(string category)
    {
        OpenDetailShelfs(category, 0);
    }

    /// <summary>
    /// Opens the category's detail shelf at the given entry.
    /// </summary>
    public void OnTappedCategoryButton(string category, int startIndex)
    {
        OpenDetailShelfs(category, startIndex);
    }

    /// <summary>
    /// All auto-scroll helpers act on the controller now on screen, so the same call scrolls the
    /// main or the detail shelf depending on the current state.
    /// </summary>
    public void AutoScrollToShelf(int targetIndex)
    {
        m_currentShelfController.AutoScrollToTargetShelf(targetIndex);
    }
    
    public void AutoScrollToCategory(string category)
    {
        m_currentShelfController.AutoScrollToTargetCategory(category);
    }

    public void AutoScrollToFilename(string name)
    {
        m_currentShelfController.AutoScrollToTargetFilename(name);
    }

    public void AutoScrollToItem(int targetItem)
    {
        m_currentShelfController.AutoScrollToTargetItem(targetItem);
    }

    public void AutoScrollToBadge(ShopShelfLayout.BadgeType badgeType)
    {
        m_currentShelfController.AutoScrollToTargetBadge(badgeType);
    }

    /// <summary>
    /// ボタンから手を離した
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                // The dialog close is requested before the rod speech panel is hidden.
                UIController.CloseDialog(name);
                AkindoSpeechOff();
                break;
            //===================================
            // 魚釣り竿購入処理
            //===================================
            case "FishingBuyButton":
                // m_BuyButtonTouchFlag blocks a second purchase while one is in progress. Every
                // exit path below either clears it or returns before setting it.
                if (m_SelectedItem == null || m_BuyButtonTouchFlag)
                {
                    break;
                }
                // The rod id comes from the item stored by SetSpeechDialog.
                var param = (ItemList)m_SelectedItem.ItemId;

                // A rod already owned is only marked sold out; no money changes hands.
                if (FishingController.GetRodBuyStatus(param.ToString()))
                {
                    if (m_SelectedItem != null)
                    {
                        m_SelectedItem.SoldOut();
                        m_SelectedItem = null;
                    }

                    // The return skips the scale reset at the end of the method.
                    transform.Find("FishingShopSpeech").gameObject.SetActive(false);
                    return;
                }

                m_BuyButtonTouchFlag = true;
                // The price record gives the amount in count and, through isRuby, whether that
                // amount is in rubies.
                var itemData = GameController.sInstance.m_ItemList.GetPrice(param);

                if (itemData.isRuby == true)
                {
                    // Ruby rods go through the server confirmation, and UseRubyResult finishes the
                    // purchase, so the flag is released here right away.
                    WebRequest.sInstance.CheckRuby("buy_fishingrod", itemData.count.ToString(), param);
                    m_BuyButtonTouchFlag = false;

                    transform.Find("FishingShopSpeech").gameObject.SetActive(false);
                    break;
                }

                // Coin path: AddMoney must succeed before the rod is granted and the dummy balance
                // is reduced.
                if (PlayerController.AddMoney(-itemData.count, false, "FishingBuy"))
                {
                    PlayerController.AddDummyMoney(-itemData.count);
                    FishingController.BuyRod(param.ToString());
                    if (m_SelectedItem != null)
                    {
                        // Here m_SelectedItem is kept, so the equip panel (SetEquipSpeechDialog)
                        // can still read the rod.
                        m_SelectedItem.SoldOut();
                    }

                    WebRequest.sInstance.sendUseMoneyActionLog(itemData.count, param.ToString());
                    // Records a page view named "/USECOIN/" followed by the rod name.
                    Native.TrackPageView("/USECOIN/" + param.ToString());
                    m_BuyButtonTouchFlag = false;

                    transform.Find("FishingShopSpeech").gameObject.SetActive(false);
                    // The rod-received dialog opens last.
                    UIController.OpenGetFishingRodDialog(param);
                }else
                {
                    // Money minus price, negative when short.
                    int money = (int)PlayerController.GetMoney() - itemData.count;
                    var itemDict = new Dictionary<string, int>();
                    // The caution expects a positive amount, so the negative shortfall is made
                    // absolute. For example, 300 against 500 gives 200.
                    itemDict.Add("LostMoney", Mathf.Abs(money));
                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, itemDict);
                }
                // Releases the guard on both the success and the shortage path.
                m_BuyButtonTouchFlag = false;
                break;

            case "FishingBackButton":
                transform.Find("FishingShopSpeech").gameObject.SetActive(false);
                m_BuyButtonTouchFlag = false;
                // Dropping the selection makes later buy taps end at the null check.
                m_SelectedItem = null;
                break;

            //===================================
            // 魚釣り竿装備処理
            //===================================
            case "FishingEquipButton":
                if (m_SelectedItem != null)
                {
                    // Equips the rod kept from the buy step and then drops the selection.
                    FishingController.EquipRod((ItemList)m_SelectedItem.ItemId);
                    m_SelectedItem = null;
                }
                transform.Find("FishingEquipSpeech").gameObject.SetActive(false);
                UIController.CloseDialog(name);
                break;

            case "FishingNonEquipButton":
                transform.Find("FishingEquipSpeech").gameObject.SetActive(false);
                UIController.CloseDialog(name);
                break;
            //===================================
            // 漁船購入処理
            //===================================
            case "FisheryBoatBuyButton":
                if (m_SelectedItem == null || m_BuyButtonTouchFlag)
                {
                    break;
                }
                // The boat id comes from the item stored by SetBoatSpeechDialog.
                var boat = (ItemList)m_SelectedItem.ItemId; 
                if (FisheryController.GetBoatBuyStatus(boat.ToString()))
                {
                    if (m_SelectedItem != null)
                    {
                        m_SelectedItem.SoldOut();
                        m_SelectedItem = null;
                    }
                    // An owned boat only closes the boat dialog, without its animation.
                    UIController.CloseDialogNonAnimation("DialogSHOPAkindoFisheryBoat");
                    return;
                }
                m_BuyButtonTouchFlag = true;
                // No boat can be bought while a boat is out at sea. The caution names the boat
                // currently in use.
                if(FisheryManager.sInstance.m_FisheryState != FisheryManager.FisheryState.NONE)
                {
                    var itemDict = new Dictionary<string, int>();
                    // The caution receives the id of the boat now in use under "ItemId".
                    itemDict.Add("ItemId", (int)FisheryController.sInstance.m_UsingBoat);
                    UIController.OpenCautionDialog(CautionDialog.CautionType.BOAT_IS_SAILING, itemDict);
                    m_BuyButtonTouchFlag = false;
                    return;
                }
                var itemData2 = GameController.sInstance.m_ItemList.GetPrice(boat);

                // Ruby-priced boats are not sold through this button; the tap does nothing.
                if (itemData2.isRuby)
                {
                    m_BuyButtonTouchFlag = false;
                    break;
                }
       
                // Coin path: AddMoney must succeed before the boat is granted.
                if(PlayerController.AddMoney(-itemData2.count, false, "FisheryBoat"))
                {
                    PlayerController.AddDummyMoney(-itemData2.count);
                    FisheryController.BuyBoat(boat.ToString());
                    if (m_SelectedItem != null)
                    {
                        m_SelectedItem.SoldOut();
                        m_SelectedItem = null;
                    }

                    WebRequest.sInstance.sendUseMoneyActionLog(itemData2.count, boat.ToString());
                    Native.TrackPageView("/USECOIN/" + boat.ToString());
                    m_BuyButtonTouchFlag = false;
                    UIController.CloseDialogNonAnimation("DialogSHOPAkindoFisheryBoat");
                    // The camera jumps to the boat now in use.
                    GameCamera.InstantMove(FisheryController.GetUsingBoatObject().transform.position, 10f);
                    // The Akindo dialog is closed only if it is showing, so a missing one is not
                    // closed twice.
                    if (Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack("DialogSHOPAkindo"))
                    {
                        UIController.CloseShopAkindoDialog();
                    }
                    UIController.CloseDialog(name);
                    // Called after all dialogs close.
                    FisheryController.sInstance.ChangeUsingBoat(false);
                }
                else
                {
                    // Same absolute shortfall rule as the rod case.
                    int money = (int)PlayerController.GetMoney() - itemData2.count;
                    var itemDict = new Dictionary<string, int>();
                    itemDict.Add("LostMoney", Mathf.Abs(money));
                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, itemDict);
                }
                
                m_BuyButtonTouchFlag = false;
                break;
            //===================================
            // 漁船非購入処理
            //===================================
            case "NonPurchaseBoatButton":
                // Closes the boat dialog without its animation and leaves m_SelectedItem as it is.
                UIController.CloseDialogNonAnimation("DialogSHOPAkindoFisheryBoat");
                break;
            //===================================
            // キャットショップ購入処理
            //===================================
            case "CatShopPurchase":
                // The price comes from the item stored by SetCatShopSpeechDialog.
                int coinPrice = GameController.GetCoinPrice((ItemList)m_SelectedItem.ItemId);
                if (PlayerController.AddMoney(coinPrice * -1, false, "CatShopPurchase"))
                {
                    PlayerController.AddDummyMoney(coinPrice * -1);
                    // Flags the purchase for code that reads m_BuyExtendShop.
                    m_BuyExtendShop = true;
                    WebRequest.sInstance.sendUseMoneyActionLog(coinPrice, ((ItemList)m_SelectedItem.ItemId).ToString());
                    // The purchase is passed to GameController with the selected item id.
                    GameController.sInstance.Island2CatShopColorChangePurchase((ItemList)m_SelectedItem.ItemId);

                    // The panel is hidden before the dialogs close.
                    m_catShop2PurchaseDialog.gameObject.SetActive(false);
                    if (Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack("DialogSHOPAkindo"))
                    {
                        UIController.CloseShopAkindoDialog();
                    }
                    UIController.CloseDialog(name);
                }
                else
                {
                    // The price is looked up again for the shortfall; it is the same value as
                    // coinPrice above.
                    int money = (int)PlayerController.GetMoney() - GameController.GetCoinPrice((ItemList)m_SelectedItem.ItemId);
                    var itemDict = new Dictionary<string, int>();
                    itemDict.Add("LostMoney", Mathf.Abs(money));
                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, itemDict);
                }
                break;
            //===================================
            // ニャイ広告キャンセル処理
            //===================================
            case "CatShopCancel":
                // Only the panel is hidden; the shop stays open.
                m_catShop2PurchaseDialog.gameObject.SetActive(false);
                break;
            //===================================
            // 船広告キャンセル処理
            //===================================
            case "CruiseShipCancel":
                m_cruiseShipPurchaseDialog.gameObject.SetActive(false);
                break;
        }
        // Restore the scale that the button's press animation may have changed, whichever button
        // was released.
        iButton.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Default used as the item-tap callback on the shelves; it always opens in Purchase mode.
    /// </summary>
    public void OnTappedShopItem(int itemId)
    {
        OnTappedShopItem(itemId, AkindoShopType.Purchase);
    }

    /// <summary>
    /// Routes a tapped shelf item by its ShopType, checked in this order: rod, boat, second-island
    /// cat shop, item pack, coin item pack, main product, CDP main, and anything else. The shopType
    /// argument is not read.
    /// </summary>
    public void OnTappedShopItem(int itemId, AkindoShopType shopType)
    {
        ItemList param = (ItemList)itemId;
        ItemListParam.InnerClass _itemParam;
        // The id is turned into an enum name and looked up by name; an id with no matching item
        // does nothing.
        if (GameController.TryGetItemByName(param.ToString(), out _itemParam))
        {

            ShopItem shopItem = null;
            // The item is searched on the current shelf only, so shopItem is null if it is shown
            // only on the other controller.
            Transform item = m_currentShelfController.FindItemTransformByItemId(itemId);
            if (item != null)
            {
                shopItem = item.GetComponent<ShopItem>();
            }

            if (_itemParam.ShopType == ShopType.FISHINGROD)
            {
                SetSpeechDialog(_itemParam, shopItem);

                // The rod panel is switched on after SetSpeechDialog fills it.
                var speech = transform.Find("FishingShopSpeech").gameObject;
                speech.SetActive(true);
            }
            else if (_itemParam.ShopType == ShopType.FISHERYBOAT)
            {
                SetBoatSpeechDialog(_itemParam, shopItem);
            }
            else if (ItemUtility.IsSecondIslandCatShop(_itemParam.ItemList) && GameController.sInstance.m_CatShopBox.transform.childCount > 0)
            {
                // ニャイ広告をタッチした時はそれ専用のダイアログを開く 
                SetCatShopSpeechDialog(_itemParam, shopItem);
                // The cat-shop branch applies only when m_CatShopBox has at least one child;
                // otherwise the item falls through to the later branches.
                m_catShop2PurchaseDialog.gameObject.SetActive(true);
            }
            else if (_itemParam.ShopType == ShopType.ITEMPACK) 
            {
                // The list is built once and captured by the ok callback.
                var items = GetPackItemList((ItemList)itemId);
                // Confirming a pack marks all its contents as NEW, refreshes the tapped item, and
                // jumps to the BOXITEM category so the player sees what was received.
                UIController.sInstance.OpenDialogShopItemPack((ItemList)itemId, items,
                    ()=> {
                        // ok
                        UIController.sInstance.CloseDialogShopItemPack();
                        foreach (var one in items)
                        {
                            // Adding to the shared NEW set marks each pack item for the shelf that
                            // OnTappedCategoryButton builds right after.
                            m_newItemList.Add(one.itemList);
                        }
                        // Refreshes the tapped item captured from the lookup above.
                        shopItem.UpdateInfomationView();
                        OnTappedCategoryButton("BOXITEM");
                    },
                    ()=> {
                        // cancel
                        UIController.sInstance.CloseDialogShopItemPack();
                    }
                );
            }
            else if (_itemParam.ShopType == ShopType.ITEMPACK_COIN)
            {
                // Same flow as the item pack, using the coin dialog and its item type.
                var items = GetPackCoinItemList((ItemList)itemId);
                UIController.sInstance.OpenDialogShopItemPackCoin((ItemList)itemId, items,
                    () => {
                        // ok
                        UIController.sInstance.CloseDialogShopItemPackCoin();
                        foreach (var one in items)
                        {
                            m_newItemList.Add(one.itemList);
                        }
                        shopItem.UpdateInfomationView();
                        OnTappedCategoryButton("BOXITEM");
                    },
                    () => {
                        // cancel
                        UIController.sInstance.CloseDialogShopItemPackCoin();
                    }
                );
            }
            else if (_itemParam.ShopType == ShopType.PRODUCT_MAIN)
            {
                // A main product item that is already owned opens in sold-out mode, with no
                // purchase callback.
                if (GameController.GetFacilityDecoMainCount2(param))
                {
                    // Passing null as the purchase callback leaves only the decline action.
                    UIController.OpenShopAkindoDialog(param, AkindoShopType.FacilitySoldOut, null, OnTappedNonPurchaseButton);
                }else
                {
                    UIController.OpenShopAkindoDialog(param, AkindoShopType.Purchase, OnTappedPurchaseButton, OnTappedNonPurchaseButton);
                }
            }
            else if (_itemParam.ShopType == ShopType.CDP_MAIN)
            {
                // The CDP dialog is opened with no decline callback.
                UIController.OpenShopAkindoCDPDialog(param, null);
            }
            else
            {
                UIController.OpenShopAkindoDialog(param, AkindoShopType.Purchase, OnTappedPurchaseButton, OnTappedNonPurchaseButton);
            }
        }
    }

    /// <summary>
    /// Stores the tapped rod and fills the rod speech panel with its tips, icon, maximum count,
    /// name, price and status.
    /// </summary>
    private void SetSpeechDialog(ItemListParam.InnerClass param, ShopItem shopItem)
    {
        m_SelectedItem = shopItem;
        var item = param.ObjectName;
        var fishingRod = FishingController.GetRodParam(param.ObjectName);

        var speech = transform.FindChild("FishingShopSpeech/Info");

        speech.FindChild("TipsText").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName + "_TIPS");
        speech.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite((item));
        // GameString's FISHINGROD_COUNTER text is formatted with the rod's MaxCount wrapped in a
        // red color tag.
        speech.FindChild("CounterText").GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("FISHINGROD_COUNTER"), "<color='#ff0000'>" + fishingRod.MaxCount + "</color>"));
        speech.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString());

        var itemData = GameController.sInstance.m_ItemList.GetPrice(param.ObjectName);
        // The price icon shows coins or rubies from the same price record that FishingBuyButton
        // later uses.
        speech.FindChild("PriceIcon").GetComponent<ItemIconSprite>().SetSprite((!itemData.isRuby) ? ItemList.COIN : ItemList.RUBY);
        speech.FindChild("PriceIcon/PriceText").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(itemData.count));

        // Button labels are reset on every tap.
        speech.FindChild("FishingBuyButton/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_BUY");
        speech.FindChild("FishingBackButton/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_NOTBUY");

        // RodStatus is set up from the rod's parameters.
        speech.FindChild("Status").GetComponent<RodStatus>().Init(fishingRod);
    }

    /// <summary>
    /// Only stores the tapped boat; the boat dialog opens separately and receives this GameObject
    /// with the purchase and decline callbacks.
    /// </summary>
    private void SetBoatSpeechDialog(ItemListParam.InnerClass param, ShopItem shopItem)
    {
        m_SelectedItem = shopItem;

        UIController.OpenSHOPAkindoFisheryBoatDialog(param, gameObject, OnTappedPurchaseButton, OnTappedNonPurchaseButton);
    }

    /// <summary>
    /// Stores the tapped cat-shop item and fills the cat-shop panel with its icon, name and price;
    /// the panel itself is switched on by the caller.
    /// </summary>
    private void SetCatShopSpeechDialog(ItemListParam.InnerClass param, ShopItem shopItem)
    {
        m_SelectedItem = shopItem;
        var item = param.ObjectName;
        var catShop = m_catShop2PurchaseDialog.FindChild("Info");
        catShop.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite((item));
        catShop.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString());

        var itemData = GameController.sInstance.m_ItemList.GetPrice(param.ObjectName);
        // The price icon follows isRuby, although CatShopPurchase charges the coin price.
        catShop.FindChild("PriceIcon").GetComponent<ItemIconSprite>().SetSprite((!itemData.isRuby) ? ItemList.COIN : ItemList.RUBY);
        catShop.FindChild("PriceIcon/PriceText").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(itemData.count));

        catShop.FindChild("CatShopPurchase/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_EXTEND");
        catShop.FindChild("CatShopCancel/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_NOTEXTEND");
    }

    /// <summary>
    /// Stores the item and fills the cruise-ship panel's icon, name and button labels; unlike the
    /// cat-shop panel, no price is set.
    /// </summary>
    private void SetCruiseShipSpeechDialog(ItemListParam.InnerClass param, ShopItem shopItem)
    {
        m_SelectedItem = shopItem;
        var item = param.ObjectName;
        var cruiseShip = m_cruiseShipPurchaseDialog.FindChild("Info");
        cruiseShip.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite((item));
        cruiseShip.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString());

        cruiseShip.FindChild("CruiseShipPurchase/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_EXTEND");
        cruiseShip.FindChild("CruiseShipCancel/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_NOTEXTEND");
    }

    //------------------------

    public Transform GetItemTransform(string itemName)
    {
        // These lookups search only the main shelf, never the detail shelf.
        if (m_shopShelfController[0] == null)
        {
            // Returns null when the main controller slot is empty.
            return(null);
        }

        // The name is converted to an item id through GetItemNameByName, then searched on the main
        // shelf.
        return m_shopShelfController[0].FindItemTransformByItemId((int)GameController.GetItemNameByName(itemName));
    }

    public Transform GetShopItemTrans(string itemName)
    {
        if (m_shopShelfController[0] == null)
        {
            // Same guard as GetItemTransform.
            return (null);
        }

        return m_shopShelfController[0].FindShopItem((int)GameController.GetItemNameByName(itemName));
    }

    // 現在表示しているシェルフから商品のトランスフォームを返す
    public Transform GetItemFromCurrentShelf(string itemName)
    {
        // Returns null before the first open has set a current controller.
        if (m_currentShelfController == null)
        {
            return (null);
        }

        // Searches whichever shelf is on screen, so the result depends on whether the detail shelf
        // is open.
        return m_currentShelfController.FindItemTransformByItemId((int)GameController.GetItemNameByName(itemName));
    }

    public Transform GetItemBoxSignboard()
    {
        // Looks up the top sign board named "TabBoxItem".
        return GetTopSignBoard("TabBoxItem");
    }

    public Transform GetStandardSignboard()
    {
        // Looks up the top sign board named "TabDecopart".
        return GetTopSignBoard("TabDecopart");
    }

    private Transform GetTopSignBoard(string objName)
    {
        // m_topSignBoardList is filled in StartOpen, so this search works only after the shop has
        // opened. It returns null when no board has that name.
        foreach (ShopDialogSignBoard board in m_topSignBoardList)
        {
            // The match is on the GameObject name, exact and case-sensitive.
            if (board.name == objName)
            {
                return board.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Finishes purchases that went through a ruby check, for animals, rods and boats. The three
    /// checks run in turn and are independent, so an item passes through every one that matches.
    /// </summary>
    public void UseRubyResult(ItemList itemList)
    {   
        // A ruby purchase of an animal finishes here; the coin path calls ActivateAnimal in
        // PurchaseAnimal instead.
        if (itemList == ItemList.CHICKEN || itemList == ItemList.BEE || itemList == ItemList.COW || itemList == ItemList.PIG)
        {
            // Activates the animal with no coin charge.
            GameController.sInstance.ActivateAnimal(itemList);

            UIController.CloseShopAkindoDialog();
            UIController.CloseDialog(name);
        }

        //　釣り竿 
        ItemListParam.InnerClass _itemParam;
        if (GameController.TryGetItemByName(itemList.ToString(), out _itemParam))
        {
            if (_itemParam.ShopType == ShopType.FISHINGROD)
            {
                // Grants the rod, releases the buy guard and marks the selected item sold out,
                // then shows the rod-received dialog.
                FishingController.BuyRod(itemList.ToString());
                m_BuyButtonTouchFlag = false;
                m_SelectedItem.SoldOut();

                UIController.OpenGetFishingRodDialog(itemList);
            }
        }
        //　漁船 
        ItemListParam.InnerClass _itemParam2;
        // The same item is looked up again for the boat check.
        if (GameController.TryGetItemByName(itemList.ToString(), out _itemParam2))
        {
            if (_itemParam2.ShopType == ShopType.FISHERYBOAT)
            {
                FisheryController.BuyBoat(itemList.ToString());
                m_BuyButtonTouchFlag = false;
                m_SelectedItem.SoldOut();
                // Unlike the rod case, the selection is dropped because no equip step follows for
                // boats.
                m_SelectedItem = null;
            }
        }
    }

    /// <summary>
    /// Starts the delayed display of the equip panel.
    /// </summary>
    public void OpenEquipSpeechDialog()
    {
        StartCoroutine(_OpenEquipSpeechDialog());
    }

    private IEnumerator _OpenEquipSpeechDialog()
    {
        // Wait half a second so the equip prompt appears after the rod-received dialog has opened.
        yield return new WaitForSeconds(0.5f);
        // Fills the panel before switching it on.
        SetEquipSpeechDialog();
        transform.Find("FishingEquipSpeech").gameObject.SetActive(true);
    }

    private void SetEquipSpeechDialog()
    {
        // Reads the rod kept in m_SelectedItem since the buy step.
        ItemList item = (ItemList)m_SelectedItem.ItemId;
        ItemListParam.InnerClass param = GameController.GetItemParam(item);

        var speech = transform.FindChild("FishingEquipSpeech/Info");

        speech.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite((param.ObjectName));
        // The name key is the ObjectName, the same key the rod purchase panel uses.
        speech.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString());
    }

    //----------------------

    protected override void CheckTouch()
    {
        // No touch is handled while auto scroll runs; the ESC check at the end is skipped too.
        if (m_IsAutoScrolling)
        {
            return;
        }

        // Raycast from the mouse position. On devices, Unity reports the first touch there as
        // well, so one ray serves both input types.
        Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition);
        // Only the first object hit is used; if the ray hits nothing, only the ESC check below
        // runs.
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            // Canceled is the default, so a frame with no recognised mouse state matches none of
            // the phase branches.
            TouchPhase phase = TouchPhase.Canceled;
            Vector3 touchPos = Vector3.zero;

            // Touch input takes priority over the mouse when both are present.
            if (Input.touchCount > 0)
            {
                //　スマホ 
                Touch touch = Input.GetTouch(0);
                phase = touch.phase;
                Touch touch1 = Input.GetTouch(0);
                // Only touch 0 is read; other fingers are ignored.
                touchPos = (Vector3)touch1.position;
            }
            else
            {
                //　PC用
                if (Input.GetMouseButtonDown(0))
                {
                    // For the mouse, the start point goes into m_PrevInputPosition, and touchPos
                    // stays zero on this frame.
                    phase = TouchPhase.Began;
                    m_PrevInputPosition = Input.mousePosition;
                }
                else if (m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
                {
                    // A held button with the pointer at the start position counts as Stationary, a
                    // moved pointer as Moved.
                    phase = TouchPhase.Stationary;
                    touchPos = Input.mousePosition;
                }
                else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
                {
                    phase = TouchPhase.Moved;
                    touchPos = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // The Ended branch does not read touchPos, so it stays zero.
                    phase = TouchPhase.Ended;
                }
            }

            // Touch start: remembers the hit object and the start point, sends the began event to
            // buttons or lifts a UI object, and resets all counters for the new gesture.
            if (phase == TouchPhase.Began)
            {
                //	touchしている瞬間の処理

                //	タッチしたオブジェクトを記憶しておく（強制解除用）
                ButtonManager buttonManager = hit.transform.GetComponent<ButtonManager>();
                // Stored whatever the hit object is; the later phases compare against it.
                m_LastTouchObj = hit.transform.gameObject;

                // For touch, the start point comes from touchPos; for the mouse it was set above.
                if (Input.touchCount > 0)
                {
                    //　スマートフォン操作なら 
                    m_PrevInputPosition = touchPos;
                }

                //　タッチ開始地点をワールド座標に 
                m_ScrollTouchBeganPos = m_UICamera.ScreenToWorldPoint(m_PrevInputPosition);

                //　スクロール状態ならば　ボタンの開始位置を記憶 
                if (m_ScrollState != ScrollState.NONE && m_ScrollObj != null)
                {
                    // Stores the scroll object's position at touch start, only when a scroll state
                    // and object are set.
                    m_TouchObjBeganPos = m_ScrollObj.transform.localPosition;
                }

                // The tag of the hit object decides how the began event is delivered.
                switch (hit.transform.tag)
                {
                    case "Button":
                    case "ScrollerButton":
                        if (buttonManager != null)
                        {
                            // The third argument is false for animated buttons and true for
                            // NonAnimButton.
                            ButtonCheck(buttonManager, "Began", false);
                        }
                        break;
                    case "NonAnimButton":
                        if (buttonManager != null)
                        {
                            ButtonCheck(buttonManager, "Began", true);
                        }
                        break;
                    case "TransparentButton":
                        if (buttonManager != null)
                        {
                            // TransparentButton gets its callback directly, not through
                            // ButtonCheck.
                            buttonManager.OnTouchBeganCallBack();
                        }
                        break;
                    case "UIObject":
                        //　注文チュートリアル中は持ち上げない 
                        if (!TutorialController.PlayingOrderTutorial())
                        {
                            // Marks a drag of a UI object; the Moved and Ended phases check this
                            // flag first.
                            m_MoveUIFlag = true;
                            m_MoveUIBeganPos = m_LastTouchObj.transform.localPosition;

                            //　持ち上げた事を示す演出を作る 
                            m_LastTouchObj.GetComponent<Animation>().Play("SelectObjectAnimation");

                            OrderUserItem orderItem = hit.transform.GetComponent<OrderUserItem>();
                            if (orderItem != null)
                            {
                                orderItem.SetVisiblity(true);
                            }
                        }
                        break;
                    default:
                        break;
                }

                // Counters used for inertia start from zero for each touch.
                m_TouchMoveCount = 0;
                m_TouchStayCount = 0;

                m_Reverb_X = 0f;
                m_Reverb_Y = 0f;

                // Cleared so a short tap is not treated as a scroll.
                m_ScrollFlag = false;

                //　UIを持っている時間を記録 
                m_LongTouchUIObjectTimer = 0f;
                m_LastAddUIObjectTime = 0.1f;

                // ResetFlick is called at every touch start.
                ResetFlick();
            }
            else if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
            {
                //　UIオブジェクトを動かしている場合 
                if (m_MoveUIFlag)
                {
                    // If the remembered object is no longer tagged UIObject, the drag stops.
                    if (m_LastTouchObj.tag != "UIObject")
                    {
                        m_MoveUIFlag = false;
                    }
                    else
                    {
                        //　UIを移動させる 
                        m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(touchPos);
                        // Offset of the finger since touch start, in world units, applied to the
                        // object's start position.
                        Vector3 touchDiff = m_MoveUITouchNowPos - m_ScrollTouchBeganPos;
                        float posX = touchDiff.x + m_MoveUIBeganPos.x;
                        // Lift the held object 30 units above the finger so it stays visible under
                        // the touch.
                        float posY = touchDiff.y + m_MoveUIBeganPos.y + 30f;

                        if (m_LastTouchObj != null)
                        {
                            //　持っているアイテムをタッチ位置に移動させる 
                            m_LongTouchUIObjectTimer += Time.deltaTime;
                            // The object keeps its original z while it follows the finger.
                            m_LastTouchObj.transform.localPosition = new Vector3(posX, posY, m_MoveUIBeganPos.z);
                            //　移動させた距離が半径100以内で、一定時間経つと連続処理開始 

                            var dist1 = Vector3.Distance(m_MoveUITouchNowPos, m_ScrollTouchBeganPos);
                            // While the finger stays within 100 units of where it went down, one
                            // item is added per 0.1 s. The first add comes after 0.2 s, because
                            // the timer starts at 0 and m_LastAddUIObjectTime at 0.1.
                            if (dist1 < 100f && m_LongTouchUIObjectTimer > m_LastAddUIObjectTime + 0.1f)
                            {
                                OrderUserItem item = m_LastTouchObj.GetComponent<OrderUserItem>();
                                if (item != null)
                                {
                                    item.AddItemSingle();
                                }
                                // Moving the last-add time forward spaces the next add 0.1 s
                                // later.
                                m_LastAddUIObjectTime = m_LongTouchUIObjectTimer;
                            }
                        }
                    }
                }
                else
                {
                    //　シェルフのスクロール・カテゴリボタンを含むオブジェクトにタッチした 
                    ButtonManager buttonManager = hit.transform.GetComponent<ButtonManager>();
                    // The current world point, compared below with the previous frame's point and
                    // with the start point.
                    m_ScrollTouchNowPos = m_UICamera.ScreenToWorldPoint(touchPos);
                    // Only Scroller and ScrollerButton objects scroll the shelf.
                    if (hit.transform.tag == "Scroller" || hit.transform.tag == "ScrollerButton")
                    {
                        if (buttonManager != null)
                        {
                            // Sliding onto another scroller button plays Release on the old one
                            // and moves the focus.
                            if (m_LastTouchObj != hit.transform.gameObject)
                            {
                                //　他のボタンに触れたらフォーカスを移動させる 
                                if (m_LastTouchObj != null)
                                {
                                    ButtonManager oldButton = m_LastTouchObj.GetComponent<ButtonManager>();
                                    if (oldButton != null)
                                    {
                                        oldButton.StartAnimation("Release");
                                    }
                                }
                                m_LastTouchObj = hit.transform.gameObject;
                            }
                            // The move callback goes to the button under the finger.
                            buttonManager.OnTouchMoveCallBack();
                        }

                        //　親をスクロールさせる 
                        if ((m_ScrollState & ScrollState.HEIGHT) != ScrollState.NONE)
                        {
                            // Any manual drag cancels a running auto scroll.
                            m_currentShelfController.StopAutoScroll();

                            // Delta between this frame's world point and the previous input point,
                            // so the shelf follows the finger frame by frame.
                            var delta = m_ScrollTouchNowPos - m_UICamera.ScreenToWorldPoint(this.m_PrevInputPosition);
                            float posY = delta.y;

                            // Only the y part is used, because shelves scroll vertically.
                            m_currentShelfController.ScrollShelfs(new Vector3(0f, posY, 0f));
                            m_currentShelfController.StopReverb();
                        }
                        // Updated only while over a scroller, so the next delta starts from this
                        // point.
                        m_PrevInputPosition = touchPos;
                    }
                    else if (m_LastTouchObj != hit.transform.gameObject && m_LastTouchObj != null)
                    {
                        // Leaving the touched button clears the focus; it counts as a release only
                        // if FocusOutIsReleaseFlag is set.
                        ButtonManager actionButton = m_LastTouchObj.GetComponent<ButtonManager>();
                        if (actionButton != null)
                        {
                            m_LastTouchObj = null;
                            //　フォーカスが外れたら離した扱いにする 
                            if (actionButton.FocusOutIsReleaseFlag)
                            {
                                ButtonCheck(actionButton, "Moved", actionButton.tag == "NonAnimButton");
                            }
                        }
                    }
                    // One is added for every Moved or Stationary frame; the release inertia
                    // divides by this count.
                    m_TouchMoveCount++;
                    if (Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) < 0.3f)
                    {
                        // A frame with almost no movement adds 1000 to the move count. A held
                        // pause therefore makes the later inertia velocity, which is divided by
                        // this count, close to zero.
                        m_TouchMoveCount += 1000;
                        m_TouchStayCount++;
                    }

                    if (Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) > 1.0f &&
                        m_TouchMoveCount > 1000)
                    {
                        // Once the finger moves fast again (more than 1.0 per frame), the
                        // 1000-per-frame penalty is dropped and the count restarts from the number
                        // of frames spent still.
                        m_TouchMoveCount = m_TouchStayCount;
                    }


                    // After the touch has travelled more than 100 world units from its start, the
                    // gesture counts as a scroll.
                    if (Vector2.Distance(m_ScrollTouchBeganPos, m_ScrollTouchNowPos) > 100f)
                    {
                        m_ScrollFlag = true;
                    }
                    // Stores this frame's point for the speed checks on the next frame.
                    m_ScrollTouchOldNowPos = m_ScrollTouchNowPos;
                }
            }
            else if (phase == TouchPhase.Ended)
            {
                // Ending a drag puts the item back.
                if (m_MoveUIFlag)
                {
                    //　持っていたアイテムを元に戻す 
                    if (m_LastTouchObj != null)
                    {
                        OrderUserItem orderItem = m_LastTouchObj.GetComponent<OrderUserItem>();
                        if (orderItem != null)
                        {
                            // The release adds one more item and then resets the item's position.
                            orderItem.AddItemSingle();
                            orderItem.ResetPosition();
                            m_LastTouchObj.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                        }
                    }
                    m_MoveUIFlag = false;
                }
                else
                {
                    ButtonManager buttonManager = hit.transform.GetComponent<ButtonManager>();

                    // Without a scroll, ScrollerButton and TransparentButton also fire; after a
                    // scroll, only Button, NonAnimButton and UIObject are handled.
                    if (!m_ScrollFlag)
                    {
                        switch (hit.transform.tag)
                        {
                            case "Button":
                                {
                                    // A button fires only if the finger is released over the same
                                    // object where it went down.
                                    if ((buttonManager != null) &&
                                        (m_LastTouchObj != null) &&
                                        (m_LastTouchObj == hit.transform.gameObject))
                                    {
                                        m_LastTouchObj = null;
                                        ButtonCheck(buttonManager, "Ended", false);
                                    }
                                }
                                break;
                            case "NonAnimButton":
                                {
                                    if ((buttonManager != null) &&
                                        (m_LastTouchObj != null) &&
                                        (m_LastTouchObj == hit.transform.gameObject))
                                    {
                                        m_LastTouchObj = null;
                                        ButtonCheck(buttonManager, "Ended", true);
                                    }
                                }
                                break;
                            case "ScrollerButton":
                                {
                                    if (buttonManager != null)
                                    {
                                        // ScrollerButton fires on release without the same-object
                                        // check.
                                        m_LastTouchObj = null;
                                        ButtonCheck(buttonManager, "Ended", false);
                                    }
                                }
                                break;
                            case "TransparentButton":
                                {
                                    if (buttonManager != null)
                                    {
                                        buttonManager.OnTouchEndCallBack();
                                    }
                                }
                                break;
                            case "UIObject":
                                {
                                    if (m_LastTouchObj != null)
                                    {
                                        OrderUserItem orderItem = m_LastTouchObj.GetComponent<OrderUserItem>();
                                        if (orderItem != null)
                                        {
                                            orderItem.ResetPosition();
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        switch (hit.transform.tag)
                        {
                            case "Button":
                                {
                                    if ((buttonManager != null) &&
                                        (m_LastTouchObj != null) &&
                                        (m_LastTouchObj == hit.transform.gameObject))
                                    {
                                        m_LastTouchObj = null;
                                        ButtonCheck(buttonManager, "Ended", false);
                                    }
                                }
                                break;
                            case "NonAnimButton":
                                {
                                    if ((buttonManager != null) &&
                                        (m_LastTouchObj != null) &&
                                        (m_LastTouchObj == hit.transform.gameObject))
                                    {
                                        m_LastTouchObj = null;
                                        ButtonCheck(buttonManager, "Ended", true);
                                    }
                                }
                                break;
                            case "UIObject":
                                if (m_LastTouchObj != null)
                                {
                                    OrderUserItem orderItem = m_LastTouchObj.GetComponent<OrderUserItem>();
                                    if (orderItem != null)
                                    {
                                        orderItem.ResetPosition();
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // Any object still remembered gets its scale restored and the reference
                    // cleared.
                    if (m_LastTouchObj != null)
                    {
                        m_LastTouchObj.transform.localScale = Vector3.one;
                        m_LastTouchObj = null;
                    }

                    // A count of zero means no Moved or Stationary frame, so a plain tap gets no
                    // flick or inertia.
                    if (m_TouchMoveCount != 0)
                    {
                        // Flick paging and inertia are alternatives: with flick on, the release
                        // snaps to a page; otherwise the shelf keeps sliding.
                        if (m_Flick.m_IsFlickEnable)
                        {
                            //	フリック機能が有効な場合

                            //　フリック継続中かどうか 
                            if (m_TouchMoveCount < m_Flick.m_EnableFlickCount)
                            {
                                //　指を離した場所までを算出
                                float nowPos = m_ScrollObj.transform.localPosition.x - (float)(m_Flick.m_PageIndex * m_Flick.m_PageSize);

                                //　フリックの動きを記録 
                                if (nowPos < 0.0f && Mathf.Abs(nowPos) > m_Flick.m_EnableFlickTravel)
                                {
                                    // Pages advance only when the travel passes
                                    // m_EnableFlickTravel and the gesture was short enough (move
                                    // count under m_EnableFlickCount).
                                    m_Flick.m_PageIndex++;
                                }
                                else if (nowPos > 0.0f && Mathf.Abs(nowPos) > m_Flick.m_EnableFlickTravel)
                                {
                                    m_Flick.m_PageIndex--;
                                }

                                // ページ数が０未満になったら０に戻す 
                                if (m_Flick.m_PageIndex < 0)
                                {
                                    // Clamps the page index below at 0.
                                    m_Flick.m_PageIndex = 0;
                                }

                                // ページ数が最大以上になったら上限値に戻す 
                                if (m_Flick.m_MaxPageNum <= m_Flick.m_PageIndex)
                                {
                                    // Clamps the page index above at the last page, m_MaxPageNum −
                                    // 1.
                                    m_Flick.m_PageIndex = m_Flick.m_MaxPageNum - 1;
                                }
                            }

                            // The target is the page index times the page size.
                            m_Flick.m_TargetPos     = (m_Flick.m_PageIndex * m_Flick.m_PageSize);
                            m_Flick.m_StoreTime     = 0f;
                        }
                        else
                        {
                            //	フリック機能がない場合
                            //　慣性を有効にする 
                            if (!m_currentShelfController.IsAutoScroll)
                            {
                                // Inertia is started on the shelf only if no auto scroll is
                                // running; the velocity below is set either way.
                                m_currentShelfController.StartReverb();
                            }                            
                            // Inertia velocity is the total drag divided by the move count. For
                            // example, a drag of 300 over 10 frames gives 30 per frame.
                            m_Reverb_X = (m_ScrollTouchNowPos.x - m_ScrollTouchBeganPos.x) / m_TouchMoveCount;
                            m_Reverb_Y = (m_ScrollTouchNowPos.y - m_ScrollTouchBeganPos.y) / m_TouchMoveCount;
                        }
                    }
                }
            }
        }

        //	ESCキー
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // ESC is checked every call, whether or not the ray hit anything.
            this.OnEscape();
        }
    }

    /// <summary>
    /// Passes the offset to the shop background's texture scroll.
    /// </summary>
    public void ScrollBackground(Vector2 moveValue)
    {
        m_shopBackground.AddTextureOffset(moveValue);
    }

    /// <summary>
    /// Pairs the five Material_n fields with the five MaterialCount_n fields by position and keeps
    /// the pairs with an item and a positive count, in slot order.
    /// </summary>
    private List<ShopItemPackDialog.ItemData> GetPackItemList(ItemList _item)
    {

        ItemListParam.InnerClass param = GameController.GetItemParam(_item);
        // Slot order in this array matches the count array below, so index i pairs one material
        // with its count.
        ItemList[] itemNum = new ItemList[] { param.Material_0, param.Material_1, param.Material_2, param.Material_3, param.Material_4 };
        int[] countNum = new int[] { param.MaterialCount_0, param.MaterialCount_1, param.MaterialCount_2, param.MaterialCount_3, param.MaterialCount_4 };
        List<ShopItemPackDialog.ItemData> items = new List<ShopItemPackDialog.ItemData>();
        for (int i = 0; i < itemNum.Length; i++)
        {
            // Each pack has up to five material slots. A slot is shown only if it names an item
            // and has a count above zero, so the list can be empty.
            if (itemNum[i] != ItemList.NONE && countNum[i] > 0)
            {
                ShopItemPackDialog.ItemData itemdata = new ShopItemPackDialog.ItemData();
                itemdata.itemList = itemNum[i];
                itemdata.num = countNum[i];
                items.Add(itemdata);
            }
          }
        return items;
    }

    /// <summary>
    /// Same pairing rule as GetPackItemList, producing items for the coin pack dialog.
    /// </summary>
    private List<ShopItemPackCoinDialog.ItemData> GetPackCoinItemList(ItemList _item)
    {

        ItemListParam.InnerClass param = GameController.GetItemParam(_item);
        ItemList[] itemNum = new ItemList[] { param.Material_0, param.Material_1, param.Material_2, param.Material_3, param.Material_4 };
        int[] countNum = new int[] { param.MaterialCount_0, param.MaterialCount_1, param.MaterialCount_2, param.MaterialCount_3, param.MaterialCount_4 };
        List<ShopItemPackCoinDialog.ItemData> items = new List<ShopItemPackCoinDialog.ItemData>();
        for (int i = 0; i < itemNum.Length; i++)
        {
            // Empty slots (NONE or a count of zero or less) are left out, as in GetPackItemList.
            if (itemNum[i] != ItemList.NONE && countNum[i] > 0)
            {
                ShopItemPackCoinDialog.ItemData itemdata = new ShopItemPackCoinDialog.ItemData();
                itemdata.itemList = itemNum[i];
                itemdata.num = countNum[i];
                items.Add(itemdata);
            }
        }
        return items;
    }
}
