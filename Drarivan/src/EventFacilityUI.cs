/*
 * Runs the popup for one event production facility: a paged menu of items the player can make, a
 * detail panel for the chosen item and its materials, and a row of reservation slots for queued
 * items with a progress gauge and ruby-priced actions. The popup is built on first use from a
 * prefab under the scene's "UI" object and reached through sInstance. OpenUI binds it to an
 * EventFacilityManager, whose item menu, wait list and reservable count feed every later redraw.
 * Button callbacks lead to item selection, production, slot extension, time skips, paging and
 * ticket dialogs. Update refreshes the countdown each frame, and FixedUpdate reveals sprites once
 * their textures finish loading. OpenUI retains the shared materials and CloseUI releases them,
 * with a counter keeping each retain matched by one release.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Component on the popup prefab; the public fields are scene references wired in the inspector,
/// and the private fields hold the state of the current facility and selection.
/// </summary>
public class EventFacilityUI : MonoBehaviour
{
    /// <summary>
    /// Backing field for sInstance. isActive reads it directly, so it never creates the popup.
    /// </summary>
    private static EventFacilityUI _sInstance;

    /// <summary>
    /// Set through SetUIState. SetUIState itself reacts only to TURNBOARD, which hides the front
    /// page, and to CLOSE, which resets the shutter sort frame. ReturnButton acts only while the
    /// state is OPEN.
    /// </summary>
    public enum UIState
    {
        NONE = -1,
        STARTOPEN,          //開き中
        OPEN,               //開き終了
        OPENED,             //開き終了の瞬間に判定が吸われるのを防止
        TURNBOARD,          //ボード変化中
        TURNEND,            //ボード変化終了
        CLOSE,              //閉じるボタン

    }

    public enum EventFacilityUIBoardState
    {
        NONE = -1,
        FRONT = 0,
        BACK,
    }

    /// <summary>
    /// Serializable so that the inspector can fill m_Info. SetTargetItem writes the name, time and
    /// material slots, and SetReserveSpace writes the cook button text and icon.
    /// </summary>
    [System.Serializable]
    public class Informations
    {
        public GameObject m_GoodsInfromation;           //商品画像
        public ItemIconSprite[] m_Material;             //素材の画像
        public FlowerColorPalette[] m_ColorPalettes;
        public TextMeshHelper m_TargetName;             //素材の名前
        public TextMeshHelper m_TargetTime;             //完成までの時間
        public TextMeshHelper m_CookButtonText;         //追加ボタンのテキスト
        public exSprite m_CookButtonSprite;             //追加ボタンのアイコン
    }

    /// <summary>
    /// Holds one entry per material slot. SetTargetItem replaces the whole array on each selection
    /// and fills it with the required count, or 0 for an empty slot.
    /// </summary>
    private int[] m_NeedItemCount = new int[4];	// 必要な素材の数
	/// <summary>
	/// Bounds the material loops in SetTargetItem and StartMakeItem, which read the four fields
	/// Material_0 to Material_3 and MaterialCount_0 to MaterialCount_3.
	/// </summary>
	private static readonly int MAX_MATERIAL_NUMBER = 4;	// 必要な素材の種類の数

    /// <summary>
    /// Returns true only when the popup already exists and either its GameObject is active or force
    /// is set. With no instance it returns false even when force is true, because unlike sInstance
    /// it never builds the popup.
    /// </summary>
    public static bool isActive(bool force = false)
    {
        if (_sInstance != null)
        {
            if (_sInstance.gameObject.activeSelf || force)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Creates the popup lazily on first access. If the "UI" object, the prefab resource or the
    /// instantiated GameObject is missing, it returns null and leaves _sInstance empty, so the next
    /// access tries again.
    /// </summary>
    public static EventFacilityUI sInstance
    {
        get
        {
            if (_sInstance == null)
            {
                GameObject ui = GameObject.Find("UI");
                if (ui == null)
                {
                    return null;
                }

                // The prefab path is relative to the resource root that ResUtils.LoadResource
                // uses.
                Object resource = ResUtils.LoadResource("Dialog/EventFacilityPopUp");
                if (resource == null)
                {
                    return null;
                }

                GameObject popup = Instantiate(resource) as GameObject;
                if (popup == null)
                {
                    return null;
                }

                // The local position is saved before reparenting and written back afterwards.
                // Assigning transform.parent keeps the world position, which would change the
                // offset the prefab was authored with relative to "UI".
                Vector3 pos = popup.transform.localPosition;
                popup.transform.parent = ui.transform;
                popup.transform.localPosition = pos;
                popup.name = "EventFacilityPopUp";
                // If the prefab has no EventFacilityUI component, _sInstance stays null and every
                // later access instantiates another copy.
                _sInstance = popup.GetComponent<EventFacilityUI>();
            }
            return _sInstance;
        }
    }

    public EventFacilityReserveAnimation m_ReserveAnimation;        //素材予約画面のアニメーション

    public exSpriteBorder	m_BgWaku;			//枠の背景
	public exSpriteBorder	m_BgBase;			//白の背景
	public exSprite			m_BgTile;			//タイル状の背景＋キャラクター
    public exSprite         m_ArrowSprite;      //矢印スプライト
    public TextMesh         m_AccountText;      //残機表示テキスト
    public TextMeshHelper   m_FeverLimitText;   //フィーバーリミットの数値テキスト
    public GameObject		m_CookButton;		//作るボタン

    public GameObject		m_FrontPage;		//表面ページ

	/// <summary>
	/// The length of this array is the page size used in all paging arithmetic. Each entry must
	/// have children named "Button_&lt;index&gt;" and "Point", which are looked up by name.
	/// </summary>
	public GameObject[]		m_MenuItemButton;	//アイテムメニュー（メニューの数によっては非アクティブにして使わない）
    /// <summary>
    /// Holds the "Button_&lt;index&gt;" child of the selected menu entry. SetTargetItem compares
    /// against it so that a second tap on the same entry deselects it.
    /// </summary>
    private GameObject      m_SelectButton;     //選択中のボタン

    // ページング
    public GameObject       m_AddPageButton;    //次のページへ
    public GameObject       m_DegPageButton;    //前のページへ

    [SerializeField]
    public Informations     m_Info;             //商品情報の画面構成物

    // 個数増殖
    public GameObject       m_UseItemUISprite;          //個数増殖中に表示するスプライトのヒナ形
	private List<GameObject> m_UseItemObjList = new List<GameObject>(); // 表示されているスプライトのリスト

    /// <summary>
    /// SetReserveSpace derives the split between the two rows from this array's length, and
    /// m_ReserveItemList is indexed in step with it.
    /// </summary>
    public exSpriteBorder[]  m_ReserveFrameList;        //素材の予約枠(予約枠＋１の形で１６個)
	public exSprite[]       m_ReserveItemList;          //予約された素材(予約枠の数１５個分)

    public exSpriteBorder	m_ReserveGrowMeter;			//素材生成ゲージ
	public TextMeshHelper	m_ReserveGrowTimerFont;		//素材生成タイマー

    public GameObject		m_ReserveShortTimeBtn;		//時短ボタン
    public TextMeshHelper	m_ReserveShortTimeRubyFont;	//時短ルビー数

    public GameObject		m_ReserveEffect;			//χ生成
    public GameObject       m_ReserveAddSpace;          //枠の拡張ボタン
    public TextMeshHelper   m_ReserveAddSpaceRubyFont;  //拡張ようのルビーの数値

    public GameObject       m_ReserveTopLine;           //一番上ライン
    public GameObject       m_ReserveBottomLine;        //二番目のライン

    // ボタンの位置設定用定数
    private static Vector3 RESERVE_ITEM_MAIN_POS = new Vector3(0f, 70f, -2f);	// メインの素材分の位置
    /// <summary>
    /// RefreshReserveFrame places the sprite of slot 0 at the main height and every other slot at
    /// the sub height.
    /// </summary>
    private static Vector3 RESERVE_ITEM_SUB_POS = new Vector3(0f, 35f, -2f);	// サブの素材分の位置

    private static Color DEFAULT_RESERVE_FRAME_COLOR = Color.white;     // 素材予約枠の初期色
    private static Color BOOST_RESERVE_FRAME_COLOR = Color.red;         // 素材予約枠の時短中の色

    [SerializeField]
    private Material[]      m_UsedMaterials;

    /// <summary>
    /// Indexed by button position in SetUpMenuItemButton, so it needs an entry for each menu button
    /// that can be shown. There are eight entries, and the last three repeat the first three.
    /// </summary>
    private static Color[] m_MenuItemBGColors = new Color[] {
        new Color( 1f , 0.57f , 0.55f , 1f )  , new Color( 1f , 0.78f , 0.24f , 1f )  , new Color( 0.38f , 0.8f , 1f , 1f ) , new Color( 0.86f , 1f , 0.38f , 1f ) , new Color( 0.93f , 0.72f , 1f , 1f ),
        new Color( 1f , 0.57f , 0.55f , 1f )  , new Color( 1f , 0.78f , 0.24f , 1f )  , new Color( 0.38f , 0.8f , 1f , 1f )
    }; // メニュータブの初期色

    /// <summary>
    /// Stays at 0 or 1. OpenUI increments it only from 0 or below, and CloseUI decrements it only
    /// above 0, so repeated OpenUI calls without a CloseUI retain the materials only once.
    /// </summary>
    private int m_UIOpenCount = 0; //OpenUI呼出の連続した回数  

    [HideInInspector]   // ダイアログの生成も破棄もスクリプト内で行われるので、必ずシリアライズされている必要はない
	public EventFacilityManager m_EventFacilityManager;

    /// <summary>
    /// Written only through SetUIState and read through GetUIState and the ReturnButton check.
    /// </summary>
    private UIState m_UIState;
    private EventFacilityUIBoardState m_UIBoardState;

    // ダイアログ切り替え時間
    private float m_TurnDeltaTime = 0.0f;
    private bool m_TurnAnimFlag = false;

    // ダイアログ強制終了時間
    private float m_CloseDelayDeltaTime = 0.0f;
    /// <summary>
    /// The threshold for the CloseUIDelay overload with no parameter. Each call adds 0.1, so about
    /// fifty calls are needed to reach 5.0.
    /// </summary>
    private float m_CloseDelayEndTime = 5.0f;

    // ルビー部分の作業机
    private int m_ReserveAddSpaceRubyCount;		// 枠追加で必要なルビー数
    /// <summary>
    /// Both costs are cached so that ButtonReleased passes the same number the popup shows.
    /// SetReserveSpace sets the extend cost, and SetTimer sets the skip cost every frame while an
    /// item is queued.
    /// </summary>
    private int m_ReserveShortTimeRubyCount;		// 時短で必要なルビー数

    // ページング
    private int m_Page;

    [HideInInspector]
    public ItemList m_TargetItem;

    [SerializeField]
    private OneShot m_EnhanceParticle;

    /// <summary>
    /// Each sprite added here has its renderer turned off after a dynamic load starts, and
    /// FixedUpdate turns it back on once the load completes. The list is cleared on open and
    /// paging, and CloseUI cancels the pending loads before clearing it.
    /// </summary>
    List<exSprite> m_UpdateSprites = new List<exSprite>();  //( ^ω^ ) 更新の必要な(テクスチャの読み取りが終わってない)スプライト達

    /// <summary>
    /// Finds which menu button was pressed by name and selects the item at that button index plus
    /// the page offset. For example, with 4 buttons on page 1, the third button (i = 2) selects
    /// itemMenuList[6].
    /// </summary>
    public void ButtonPressed(ButtonManager iButton)
	{
        for (int i = 0; i < m_MenuItemButton.Length; i++)
        {
            if (iButton.name == m_MenuItemButton[i].name)
            {
                // On page 0 both branches give the same index, because the offset is zero.
                if (m_Page > 0)
                {
                    SetTargetItem(m_EventFacilityManager.itemMenuList[i + (m_Page * m_MenuItemButton.Length)], i, m_EventFacilityManager.eventFacilityId);
                }
                else
                {
                    SetTargetItem(m_EventFacilityManager.itemMenuList[i], i, m_EventFacilityManager.eventFacilityId);
                }
                TutorialController.OnTapPopupItem(iButton.name);
                break;
            }
        }

        // A press stops the cook button animation, and a release or a drag restarts it.
        switch (iButton.name)
        {
            case "CookButton":
                CookButtonAnimationManager.sInstance.StopAnimate();
                break;
            default:
                break;
        }
	}

    /// <summary>
    /// Restarts the cook button animation that ButtonPressed stopped.
    /// </summary>
    public void ButtonMoved(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CookButton":
                CookButtonAnimationManager.sInstance.StartAnimate();
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Release handler. It dispatches on the button's GameObject name, so renaming a button in the
    /// prefab silently disconnects its action here.
    /// </summary>
    public void ButtonReleased(ButtonManager iButton)
	{
        switch (iButton.name)
        {
            case "CloseButton":
                OnEscape();
                break;

            // Both ruby dialogs get the cost cached from the last SetReserveSpace or SetTimer
            // call, plus this popup's GameObject.
            case "AddSpace":
                // 枠追加確認画面をポップアップ
                UIController.OpenUseRubyDialog(m_ReserveAddSpaceRubyCount, gameObject, CautionDetailType.EXTEND);
                break;

            case "ShortTimeBtn":
                // 時間短縮確認画面をポップアップ
                UIController.OpenUseRubyDialog(m_ReserveShortTimeRubyCount, gameObject, CautionDetailType.SKIPTIME);
                break;
                
            case "ReturnButton":
                // Clears the material shutter only while the popup is fully open. In any other
                // state the return button does nothing.
                if (m_UIState == UIState.OPEN)
                {
                    ShutterParentManager.ResetSortFrame();
                    ShutterNormalManager.sInstance.SetInnerShutter(null, null);
                }
                break;
            // Production is attempted first, then the button animation resumes, whether or not
            // StartMakeItem queued anything.
            case "CookButton":
                StartMakeItem();
                CookButtonAnimationManager.sInstance.StartAnimate();
                break;
            // The paging buttons only change m_Page and rebuild through SetPagingUI.
            case "AddPage":
                AddPage();
                break;
            case "DegPage":
                DegPage();
                break;
            // ダイアログのチケットボタン
            case "Ticket":
                Ticket();
                break;
            default: 
                break;
        }
	}

	/// <summary>
	/// Runs on the fixed timestep, so newly loaded sprites appear at that rate rather than on every
	/// rendered frame.
	/// </summary>
	void FixedUpdate()
	{
        SpriteUtility.RendererEnabledIfLoadCompleted2(m_UpdateSprites); //( ^ω^ ) リソースのローディングが終わったものから表示。
    }

	/// <summary>
	/// Makes three independent checks each frame: the countdown while items are queued, the cook
	/// button while the facility's event is inactive, and the Escape key.
	/// </summary>
	void Update()
	{
		// timerがあれば
		if(m_EventFacilityManager != null && m_EventFacilityManager.waitTimeList.Count > 0)
		{
			// Runs only while the wait list is not empty, so the gauge and the skip cost are
			// recomputed only while something is queued.
			SetTimer(); // 稼働時間
		}

        // レシピチェック
        if (m_CookButton != null
            && m_EventFacilityManager != null && !EventController.IsActiveEventFacility(m_EventFacilityManager.eventFacilityId)
          )
        {
            // This check repeats every frame, so the cook button disappears if the facility's
            // event ends while the popup is open. Nothing in this method turns it back on.
            if (m_CookButton.activeInHierarchy)
            {
                m_CookButton.SetActive(false);
            }
        }

        // Escape goes through OnEscape, which closes the popup only when no dialog panel is in
        // front of it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnEscape();
        }
    }

	// ポップアップの起動
	public void OpenUI(EventFacilityManager facility)
	{
        // フリッカー対策
        if (m_UIOpenCount <= 0)
        {
            // Retains the shared materials once per open and close cycle, matched by the release
            // in CloseUI.
            m_UIOpenCount++;
            TextureManager.Retains(m_UsedMaterials);
        }

        // Clears any sprites registered by a previous open before the menu and slots register
        // their own.
        m_UpdateSprites.Clear();

		m_EventFacilityManager = facility;

        if (m_AccountText != null)
        {
            m_AccountText.gameObject.SetActive(false);
        }

        // Both paging buttons start hidden. Only the next-page button can come back below, because
        // the popup always opens on page 0.
        m_AddPageButton.SetActive(false);
        m_DegPageButton.SetActive(false);

        // Paging is considered only when the menu has at least as many items as there are buttons.
        if (m_EventFacilityManager.itemMenuList.Count >= m_MenuItemButton.Length)
        {
            // Counts unlocked items with the same rule that SetUIData uses. Ordinary items unlock
            // by the level flag, and items of the bait factory unlock through
            // FishingController.IsUnlockBait.
            int unlockedCount = 0;
            GetEventFacilityInfoInEventFacilityId factory = new GetEventFacilityInfoInEventFacilityId(m_EventFacilityManager.eventFacilityId);

            // ページングするかチェック
            for (int i = 0; i < m_EventFacilityManager.itemMenuList.Count; i++)
            {
                ItemListParam itemList = GameController.sInstance.m_ItemList;
                ItemList iItem = m_EventFacilityManager.itemMenuList[i];

                if ((factory.GetItemList() != ItemList.FISHBAITFACTORY && itemList.Param[(int)iItem].IsUnlockedLevel)
                    || (factory.GetItemList() == ItemList.FISHBAITFACTORY && FishingController.IsUnlockBait(iItem))
                )
                {
                    unlockedCount++;
                }
            }

            // Worked cases with max = 4. With 6 unlocked, the next-page button appears. With 4
            // unlocked out of 7, 4 % 4 == 0 and 7 != 4, so it appears, and the next page can show
            // a locked entry. With 3 unlocked out of 5, or 4 unlocked out of 4, it stays hidden.
            int max = m_MenuItemButton.Length;
            if (unlockedCount > max || (unlockedCount % max == 0 && m_EventFacilityManager.itemMenuList.Count != unlockedCount))
            {
                m_AddPageButton.SetActive(true);
            }
        }

        // Repeats the check from Update so that the cook button is hidden from the first frame of
        // opening, not one frame later.
        if (m_CookButton != null
            && m_EventFacilityManager != null && !EventController.IsActiveEventFacility(m_EventFacilityManager.eventFacilityId)
          )
        {
            m_CookButton.SetActive(false);
        }

        // Resets the page before SetUIData, because SetUIData picks items by m_Page as well as by
        // the offset it is given.
        m_Page = 0;
        int page = 0;
        SetUIData(page);
		// Passing true reloads the sprite of every queued slot, not just the newest one.
		SetReserveSpace(m_EventFacilityManager.GetWaitItemList(), true);

        // The opening animation starts and the object is activated only after all content is
        // filled in.
        m_ReserveAnimation.StartOpen();
        gameObject.SetActive(true);
	}

    /// <summary>
    /// Rebuilds the popup for the current m_Page, as OpenUI does, but without retaining materials
    /// again or recounting unlocked items.
    /// </summary>
    private void SetPagingUI()
    {
        m_UpdateSprites.Clear();
        if (m_AccountText != null)
        {
            m_AccountText.gameObject.SetActive(false);
        }

        // The back button shows on any page after the first, and the next-page button shows only
        // on page 0.
        m_DegPageButton.SetActive(m_Page > 0);
        m_AddPageButton.SetActive(m_Page == 0);

        // Converts the page number into an item offset. Page 1 with 4 buttons gives an offset of
        // 4.
        int page = m_Page * m_MenuItemButton.Length;
        SetUIData(page);
        SetReserveSpace(m_EventFacilityManager.GetWaitItemList(), true);

        m_ReserveAnimation.StartOpen();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// For each button slot: an unlocked item is shown normally, the first locked item is shown
    /// grey with its unlock requirement, and any later locked items are hidden. The layout then
    /// depends on how many buttons were shown.
    /// </summary>
    private void SetUIData(int indexOffset)
    {
        ItemListParam param = GameController.sInstance.m_ItemList;

        // Resets the background scales on every call, so the sizes do not depend on what the popup
        // showed before.
        m_BgWaku.scale = Vector2.one;
        m_BgBase.scale = new Vector2(2f, 2f);
        m_BgTile.scale = new Vector2(9f, 6f);

        // isLockItem makes sure at most one locked entry is shown per call.
        bool isLockItem = false;
        int shownCount = 0;
        m_UpdateSprites.Clear();

        for (int i = 0; i < m_MenuItemButton.Length; i++)
        {
            // A slot is filled only when both i and i + offset fall inside the menu. With 10
            // items, 4 buttons and offset 8, slots 0 and 1 are filled and slots 2 and 3 are
            // hidden.
            if (i < m_EventFacilityManager.itemMenuList.Count && i + indexOffset < m_EventFacilityManager.itemMenuList.Count)
            {
                // アクティベート
                ItemList item;
                // On page 0 the offset is zero, so both branches read the same index.
                if (m_Page <= 0)
                {
                    item = m_EventFacilityManager.itemMenuList[i];
                }
                else
                {
                    item = m_EventFacilityManager.itemMenuList[i + indexOffset];
                }
                GetEventFacilityInfoInEventFacilityId Factory = new GetEventFacilityInfoInEventFacilityId(m_EventFacilityManager.eventFacilityId);
                
                if ((Factory.GetItemList() != ItemList.FISHBAITFACTORY && param.Param[(int)item].IsUnlockedLevel)
                    || (Factory.GetItemList() == ItemList.FISHBAITFACTORY && FishingController.IsUnlockBait(item))
                )
                {
                    // Unlocked entry: the button's collider is on and its tint is white, so it can
                    // be tapped.
                    m_MenuItemButton[i].SetActive(true);

                    // The container child is found by the name "Button_" plus the slot index, so
                    // the prefab's children must follow that naming.
                    Transform beforeHideMenu = m_MenuItemButton[i].transform.FindChild("Button_" + i);
                    if (beforeHideMenu != null)
                    {
                        beforeHideMenu.GetComponent<BoxCollider>().enabled = true;
                        beforeHideMenu.GetComponent<exSpriteBorder>().color = Color.white;

                        Transform point = m_MenuItemButton[i].transform.FindChild("Point");
                        if (point != null)
                        {
                            point.GetComponent<exSpriteBorder>().color = Color.white;

                            Transform iTrans = point.FindChild("Count");
                            if (iTrans != null)
                            {
                                // The point label shows the item's EventFacilityPoint as plain
                                // text.
                                iTrans.GetComponent<TextMeshHelper>().SetText(string.Empty + param.Param[(int)item].EventFacilityPoint);
                            }
                        }
                    }

                    // Walks the container's children and sets up each one according to its name.
                    foreach (Transform iTrans in beforeHideMenu)
                    {
                        switch (iTrans.name)
                        {
                            case "Item":
                                exSprite itemSprite = iTrans.GetComponent<exSprite>();
                                itemSprite.CancelLoad();
                                // Any earlier load on this sprite is cancelled before the new item
                                // is set, so a slow earlier load cannot overwrite it.
                                SpriteUtility.SetItemDynamicSprite(itemSprite, item, DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
                                itemSprite.LoadDynamicSprite();
                                // The sprite stays hidden until FixedUpdate sees that its texture
                                // has loaded.
                                itemSprite.GetComponent<Renderer>().enabled = false;
                                m_UpdateSprites.Add(itemSprite);
                                itemSprite.color = Color.white;
                                break;
                            case "Key":
                                iTrans.gameObject.SetActive(false);
                                break;
                            case "ItemCount":
                                int itemCount = param.Param[(int)item].EventFacilityItemCount;
                                // The count label appears only when one production yields more
                                // than one item, and its text is formatted from the SHOP_HOLD_TEXT
                                // string.
                                if (itemCount > 1)
                                {
                                    iTrans.gameObject.SetActive(true);
                                    iTrans.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT"), itemCount.ToString()));
                                }
                                else
                                {
                                    iTrans.gameObject.SetActive(false);
                                }
                                break;
                        }
                    }

                    // 鍵マークは非表示
                    beforeHideMenu.FindChild("Key").gameObject.SetActive(false);
                    
                    // Counts shown entries for the layout choice in SetUpMenuItemButton.
                    shownCount++;
                }
                else if (!isLockItem)
                {
                    // First locked entry: the collider is disabled so that it cannot be tapped,
                    // and the button, point and item sprite are tinted grey.
                    isLockItem = true;
                    m_MenuItemButton[i].SetActive(true);

                    Transform afterHideMenu = m_MenuItemButton[i].transform.FindChild("Button_" + i);
                    if (afterHideMenu != null)
                    {
                        afterHideMenu.GetComponent<BoxCollider>().enabled = false;
                        afterHideMenu.GetComponent<exSpriteBorder>().color = Color.gray;

                        Transform point = m_MenuItemButton[i].transform.FindChild("Point");
                        if (point != null)
                        {
                            point.GetComponent<exSpriteBorder>().color = Color.gray;

                            Transform iTrans = point.FindChild("Count");
                            if (iTrans != null)
                            {
                                iTrans.GetComponent<TextMeshHelper>().SetText(string.Empty + param.Param[(int)item].EventFacilityPoint);
                            }
                        }
                    }

                    // Sets up the children of the locked entry: the item sprite in grey, the
                    // requirement in the Key child, and the count label hidden.
                    foreach (Transform iTrans in afterHideMenu)
                    {
                        switch (iTrans.name)
                        {
                            case "Item":
                                exSprite itemSprite = iTrans.GetComponent<exSprite>();
                                itemSprite.CancelLoad();
                                SpriteUtility.SetItemDynamicSprite(itemSprite, item, DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
                                itemSprite.LoadDynamicSprite();
                                itemSprite.GetComponent<Renderer>().enabled = false;
                                m_UpdateSprites.Add(itemSprite);
                                itemSprite.color = Color.gray;
                                break;
                            case "Key":
                                iTrans.gameObject.SetActive(true);
                                // Non-bait items that need a fishing level show both the player
                                // level (Star) and the fishing level (Fish). Other non-bait items
                                // show only Star. Items of the bait factory show only Fish, with
                                // the bait's UnlockLevel.
                                if (param.Param[(int)item].UnLockFishingLevel > 0 && Factory.GetItemList() != ItemList.FISHBAITFACTORY)
                                {
                                    iTrans.FindChild("Star").gameObject.SetActive(true);
                                    iTrans.FindChild("Star/Level").GetComponent<TextMeshHelper>().SetText(param.Param[(int)item].UnLockLevel.ToString());
                                    iTrans.FindChild("Fish").gameObject.SetActive(true);
                                    iTrans.FindChild("Fish/Level").GetComponent<TextMeshHelper>().SetText(param.Param[(int)item].UnLockFishingLevel.ToString());
                                }
                                else if(Factory.GetItemList() != ItemList.FISHBAITFACTORY)
                                {
                                    iTrans.FindChild("Star").gameObject.SetActive(true);
                                    iTrans.FindChild("Star/Level").GetComponent<TextMeshHelper>().SetText(param.Param[(int)item].UnLockLevel.ToString());
                                    iTrans.FindChild("Fish").gameObject.SetActive(false);
                                }
                                else
                                {
                                    iTrans.FindChild("Fish").gameObject.SetActive(true);
                                    iTrans.FindChild("Fish/Level").GetComponent<TextMeshHelper>().SetText(FishingController.GetFishingBaitParam(item).UnlockLevel.ToString());
                                    iTrans.FindChild("Star").gameObject.SetActive(false);
                                }
                                break;
                            case "ItemCount":
                                iTrans.gameObject.SetActive(false);
                                break;
                        }
                    }

                    shownCount++;
                }
                else
                {
                    // Locked entries after the first one are hidden, and their colliders are also
                    // disabled.
                    m_MenuItemButton[i].SetActive(false);

                    Transform hideMenu = m_MenuItemButton[i].transform.FindChild("Button_" + i);
                    if (hideMenu != null)
                    {
                        hideMenu.GetComponent<BoxCollider>().enabled = false;
                    }
                }
            }
            else
            {
                // Slots past the end of the menu for this page are hidden, with their colliders
                // disabled.
                m_MenuItemButton[i].SetActive(false);

                Transform hideMenu = m_MenuItemButton[i].transform.FindChild("Button_" + i);
                if (hideMenu != null)
                {
                    hideMenu.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
        // shownCount counts the shown buttons, unlocked plus at most one locked entry, and chooses the
        // layout; when isLockItem is set the locked one is last, since the loop puts it after all
        // unlocked entries.
        SetUpMenuItemButton(shownCount, param, isLockItem);
    }

    /// <summary>
    /// Chooses a layout from the shown count. For 2 and 3 buttons, the buttons are scaled to 2 in
    /// one row at y 215, and the item, star, fish and point positions move to match the larger
    /// size. For 4 buttons, one row at y 215 at scale 1.5. Any other count keeps the two-row grid
    /// at y 300 and 140 at scale 1.5. For example, 3 buttons sit at x -175, 0 and 175.
    /// </summary>
    private void SetUpMenuItemButton(int menuCount, ItemListParam param, bool isLockItem)
    {
        // Default values for the grid layout; the switch below overrides them for counts of 2, 3
        // and 4.
        Vector2 default_scale = new Vector2(1.5f, 1.5f);
        Vector3 def_itemLoc = new Vector3(-25f, 52f, -2f);			// コンテナ内の中のアイテムの原案
        Vector3 def_starLoc = new Vector3(57f, -95f, -1f);				// コンテナ内の中のスターの原案
        Vector3 def_fishLoc = new Vector3(-5f, -95f, -1f);				// コンテナ内の中のフィッシュ原案
        Vector3 def_pointLoc = new Vector3(0f, -95f, 0.1f);			// コンテナ内の中のポイントの原案
        Vector3 def_pointSca = Vector3.one;							// コンテナ内の中のポイトの倍率
        Vector3[] menuLocArray = new Vector3[] {
            new Vector3(-200f , 300f , 0) ,
            new Vector3(-70f , 300f , 0) ,
            new Vector3(60f , 300f , 0) ,
            new Vector3(190f , 300f , 0),

            new Vector3(-200f , 140f , 0) ,
            new Vector3(-70f , 140f , 0) ,
            new Vector3(60f , 140f , 0) ,
            new Vector3(190f , 140f , 0)
        };

        // Only menuLocArray entries below the shown count are overridden; the rest keep their grid
        // values and are not used.
        switch (menuCount)
        {
            case 2:
                def_itemLoc = new Vector3(-40f, 80f, -2f);
                def_starLoc = new Vector3(80f, -140f, -1f);
                def_fishLoc = new Vector3(5.4f, -140f, -1f);
                def_pointSca = new Vector3(1.35f, 1.35f, 1f);
                def_pointLoc = new Vector3(0, -125f, 0.10f);
                default_scale = new Vector2(2f, 2f);
                menuLocArray[0] = new Vector3(-125, 215, 0);
                menuLocArray[1] = new Vector3(125, 215, 0);
                break;
            case 3:
                def_itemLoc = new Vector3(-40f, 80f, -2f);
                def_starLoc = new Vector3(80f, -140f, -1f);
                def_fishLoc = new Vector3(5.4f, -140f, -1f);
                def_pointSca = new Vector3(1.35f, 1.35f, 1f);
                def_pointLoc = new Vector3(0, -125f, 0.10f);
                default_scale = new Vector2(2f, 2f);
                menuLocArray[0] = new Vector3(-175, 215, 0);
                menuLocArray[1] = new Vector3(0, 215, 0);
                menuLocArray[2] = new Vector3(175, 215, 0);
                break;
            case 4:
                default_scale = new Vector2(1.5f, 1.5f);
                menuLocArray[0] = new Vector3(-200, 215, 0);
                menuLocArray[1] = new Vector3(-70, 215, 0);
                menuLocArray[2] = new Vector3(60, 215, 0);
                menuLocArray[3] = new Vector3(190, 215, 0);
                break;
            default:
                break;
        }

        // Positions the first menuCount buttons. This relies on the shown buttons occupying
        // indices 0 to menuCount - 1.
        for (int i = 0; i < menuCount; i++) 
		{
			m_MenuItemButton[i].transform.localPosition = menuLocArray[i];

			Transform containerTrans = m_MenuItemButton[i].transform.FindChild("Button_" + i);
			if (containerTrans != null) 
			{
				// The container's transform is cleared before the new background scale is applied,
				// so that no earlier position, scale or rotation remains.
				containerTrans.localPosition = Vector3.zero;
				containerTrans.localScale = Vector3.one;
				containerTrans.localEulerAngles = Vector3.zero;

                containerTrans.GetComponent<exSpriteBorder>().scale = default_scale;//bg
                
                // Lets the button record its new resting position after the reset.
                containerTrans.GetComponent<EventFacilityButton>().SetDefaultPos();
			}

			Transform pointTrans = m_MenuItemButton[i].transform.FindChild("Point");
			if(pointTrans != null)
			{
                pointTrans.localPosition = def_pointLoc;
                pointTrans.localScale = def_pointSca;
			}

            ItemList item = m_EventFacilityManager.itemMenuList[i];
            ItemListParam.InnerClass iParam = GameController.sInstance.m_ItemList.Param[(int)item];
            foreach (Transform iTrans in containerTrans)
            {
                switch (iTrans.name)
                {
                    case "Bg":
                        exSpriteBorder border = iTrans.GetComponent<exSpriteBorder>();
                        border.scale = default_scale;

                        // When a locked entry was shown, the last laid-out button gets a half-grey
                        // background instead of its palette colour.
                        if (i == (menuCount - 1) && isLockItem)
                        {
                            border.color = new Color(0.5f, 0.5f, 0.5f);
                        }
                        else
                        {
                            border.color = m_MenuItemBGColors[i];
                        }
                        break;
                    case "Item":
                        exSprite sprite = iTrans.GetComponent<exSprite>();
                        sprite.scale = default_scale;
                        break;
                    case "Key":
                        iTrans.localPosition = def_itemLoc;
                        iTrans.FindChild("Star").localPosition = def_starLoc;

                        Transform fish = iTrans.FindChild("Fish");
                        // With a fishing requirement, the fish icon goes to its own spot beside
                        // the star. Otherwise it takes the star's spot; in the bait case the star
                        // is hidden, so the fish appears where the star would be.
                        if (param.Param[(int)item].UnLockFishingLevel > 0)
                        {
                            fish.localPosition = def_fishLoc;
                        }
                        else
                        {
                            fish.localPosition = def_starLoc;
                        }
                        break;
                    case "ItemCount":
                        iTrans.localPosition = def_pointLoc;
                        iTrans.localScale = def_pointSca;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private string GetButtonIconName(EVENT_FACILITY_ID facilityId)
    {
        //ここではScoopを返すのみ
        return "kakou_btnIcon_scoop";
    }

    /// <summary>
    /// Lays out the reservation slots: one frame for each reservable slot, one extra frame holding
    /// the extend button, and the fever markers and item sprites. The cook button reads COOK when
    /// the queue is empty and RESERVE otherwise. When isAllSpriteRefreshed is false, only the
    /// newest queued entry reloads its sprite.
    /// </summary>
    public void SetReserveSpace(List<EventFacilityWaitItem> reservedItems, bool isAllSpriteRefreshed)
	{
		// 作るボタンその１
		m_Info.m_CookButtonText.SetTextByKeyString(reservedItems.Count <= 0 ? "FACILITY_BUTTON_COOK" : "FACILITY_BUTTON_RESERVE");

        // The cook button icon is taken from its own atlas by name, so the atlas must contain the
        // name that GetButtonIconName returns.
        string buttonIconName = GetButtonIconName(m_EventFacilityManager.eventFacilityId);
        m_Info.m_CookButtonSprite.SetSprite(m_Info.m_CookButtonSprite.atlas,
                                            m_Info.m_CookButtonSprite.atlas.GetIndexByName(buttonIconName));

        if (m_EventFacilityManager == null){
			return;
		}

		// Both counts come from the manager each time, so this method can be called again after
		// any change to the queue or to the slot count.
		int facilityReservableCount = m_EventFacilityManager.GetEventFacilityReservableCount();
        int initReservableCount = 3;
        // With 16 frames, lineCheckCount is 16 / 2 + 1 = 9. Fewer than 9 reservable slots use one
        // row, with the top line moved down to y 5. Nine or more show both rows.
        int lineCheckCount = (m_ReserveFrameList.Length / 2) + 1;
        if (facilityReservableCount < lineCheckCount)
        {
            m_ReserveBottomLine.SetActive(false);
            m_ReserveTopLine.transform.localPosition = new Vector3(55f, 5f, 0f);
        }
        else
        {
            m_ReserveBottomLine.SetActive(true);
            m_ReserveTopLine.transform.localPosition = new Vector3(55f, 81f, 0f);
        }

        // The extend button is hidden only when exactly 3 slots are reservable. For any other
        // count it is shown and placed in a frame by the loop below.
        if (facilityReservableCount == initReservableCount)
        {
            m_ReserveAddSpace.SetActive(false);
        }
        else
        {
            m_ReserveAddSpace.SetActive(true);
        }

        // 素材の予約枠を表示する分だけ表示する
        for (int i = 0; i < m_ReserveFrameList.Length; i++)
		{
			// Each open frame's fever marker follows isFeverItem of the queued item at the same
			// index, and frames with nothing queued hide it.
			if (i < facilityReservableCount) // 返却数より小さかったら
			{
				m_ReserveFrameList[i].gameObject.SetActive(true);
                Transform feverTrans = m_ReserveFrameList[i].transform.FindChild("Fever");
                if (feverTrans != null)
                {
                    if (i < reservedItems.Count)
                    {
                        if (reservedItems[i].isFeverItem)
                        {
                            feverTrans.gameObject.SetActive(true);
                        }
                        else
                        {
                            feverTrans.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        feverTrans.gameObject.SetActive(false);
                    }
                }
			}
            else if (i == facilityReservableCount && facilityReservableCount != initReservableCount)
            {
                // オープンしている施設の数より枠の数が少ない場合
                // 初期枠をに拡張ボタンをセットする
                m_ReserveAddSpace.transform.parent = m_ReserveFrameList[i].transform;
                m_ReserveAddSpace.transform.localPosition = new Vector3(0f, 35f, -3f);
				// The extend button sits in the first frame after the reservable ones, for example
				// frame 5 when 5 slots are open. Its cost is looked up from the current count.
				m_ReserveAddSpaceRubyCount = GetAddSpaceRubyCount(facilityReservableCount);
                m_ReserveAddSpaceRubyFont.SetText(m_ReserveAddSpaceRubyCount.ToString());

                // Widens the cost label's background by digit count: below 10 gives 80, 10 to 99
                // gives 90, and 100 or more gives 105. For example, a count of 6 costs 100, so the
                // width is 105.
                int length = 80;
                if (m_ReserveAddSpaceRubyCount >= 10)
                {
                    if (m_ReserveAddSpaceRubyCount >= 100)
                    {
                        length = 105;
                    }
                    else
                    {
                        length = 90;
                    }
                }
                // The label's parent must carry an exSpriteBorder, whose width is set here.
                m_ReserveAddSpaceRubyFont.transform.parent.GetComponent<exSpriteBorder>().width = length;

                m_ReserveFrameList[i].gameObject.SetActive(true);

                Transform feverTrans = m_ReserveFrameList[i].transform.FindChild("Fever");
                if (feverTrans != null)
                {
                    if (i < reservedItems.Count && reservedItems[i].isFeverItem)
                    {
                        feverTrans.gameObject.SetActive(true);
                    }
                    else
                    {
                        feverTrans.gameObject.SetActive(false);
                    }
                }
			}
			else
			{
				// Frames beyond the reservable slots and the extend frame are hidden.
				m_ReserveFrameList[i].gameObject.SetActive(false);
			}
		}

        // 補助枠のボタンは返却個数０（素材作成を予約しているスペースがなければ非表示にする
        if (reservedItems.Count == 0)
        {
            // The skip button and the gauge's parent appear only while something is queued.
            m_ReserveShortTimeBtn.SetActive(false);
            m_ReserveGrowMeter.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            m_ReserveShortTimeBtn.SetActive(true);
            m_ReserveGrowMeter.transform.parent.gameObject.SetActive(true);
        }


		// UI全体にピンセットする
		for (int i = 0; i < m_ReserveFrameList.Length; i++)
		{
            // The newest queued entry (index Count - 1) is always redrawn: its fever marker is
            // cleared, any leftover StarParticle is destroyed, and RefreshReserveFrame sets the
            // marker again from the item. When Count is 0 this index is -1, so no frame matches.
            if (i == (reservedItems.Count - 1))
            {
                Transform feverTrans = m_ReserveFrameList[i].transform.FindChild("Fever");
                if (feverTrans != null)
                {
                    feverTrans.gameObject.SetActive(false);
                }

                Transform starParticle = m_ReserveFrameList[i].transform.FindChild("StarParticle");
                if (starParticle != null)
                {
                    GameObject.Destroy(starParticle.gameObject);
                }

                // This runs whatever isAllSpriteRefreshed is, so a newly queued item always gets
                // its sprite.
                RefreshReserveFrame(i, reservedItems);
            }
			else if (i < reservedItems.Count && reservedItems[i].item != ItemList.NONE)	// 予約中のリストより小さかったら
			{	
                //再クッキング中は画像設定が出来ない
                if(isAllSpriteRefreshed)
                RefreshReserveFrame(i, reservedItems);
            }
			else
			{
				// Empty slots, and slots whose item is NONE, hide the item sprite and return the
				// frame to white.
				m_ReserveItemList[i].gameObject.SetActive(false);
                m_ReserveFrameList[i].color = DEFAULT_RESERVE_FRAME_COLOR;
            }
		}
	}

    /// <summary>
    /// Reloads the item sprite of slot i, registers it for the reveal in FixedUpdate, and sets the
    /// frame colour and fever marker from reservedItems[i]. The list must have an entry at i.
    /// </summary>
    private void RefreshReserveFrame(int i, List<EventFacilityWaitItem> reservedItems)
    {
        // Slot 0 shows its sprite at the main height and the other slots at the sub height.
        m_ReserveItemList[i].transform.localPosition = i == 0 ? RESERVE_ITEM_MAIN_POS : RESERVE_ITEM_SUB_POS;
        m_ReserveItemList[i].CancelLoad();
        SpriteUtility.SetItemDynamicSprite(m_ReserveItemList[i], reservedItems[i].item, DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
        m_ReserveItemList[i].LoadDynamicSprite();
        m_ReserveItemList[i].GetComponent<Renderer>().enabled = false;
        // Hidden until its texture loads, like the menu sprites.
        m_UpdateSprites.Add(m_ReserveItemList[i]);
        m_ReserveFrameList[i].color = DEFAULT_RESERVE_FRAME_COLOR;

        Transform feverTrans = m_ReserveFrameList[i].transform.FindChild("Fever");
        if (feverTrans != null)
        {
            if (reservedItems[i].isFeverItem)
            {
                feverTrans.gameObject.SetActive(true);
            }
            else
            {
                feverTrans.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Selects a menu item: it fills the name, wait time and required materials, passes the
	/// material dictionaries to the shutter and opens the goods panel. Selecting the item that is
	/// already selected closes everything instead.
	/// </summary>
	public void SetTargetItem(ItemList item, int num, EVENT_FACILITY_ID eventFacilityId)
	{
		m_TargetItem = item;
		ItemListParam param = GameController.sInstance.m_ItemList;

		// Cleared before the material loop refills it, so slots left empty by the new item read 0.
		m_NeedItemCount = new int[4];

        // The previous selection is always deselected first, including when it is the button being
        // tapped again.
        if (m_SelectButton != null)
        {
            m_SelectButton.GetComponent<EventFacilityButton>().ButtonUnSelect();
        }

        // A second tap on the same button closes the goods panel, clears the shutter and the
        // selection, and returns early without filling anything in.
        if (m_SelectButton != null && m_SelectButton == m_MenuItemButton[num].transform.FindChild("Button_" + num).gameObject)
        {
            Transform trans = m_MenuItemButton[num].transform.FindChild("Button_" + num);
            if (trans != null)
            {
                trans.GetComponent<EventFacilityButton>().ButtonUnSelect();
            }
            
            m_Info.m_GoodsInfromation.GetComponent<Animation>().Play("CloseDialog");
            ShutterParentManager.ResetSortFrame();
            ShutterNormalManager.sInstance.SetInnerShutter(null, null);
            m_SelectButton = null;
            return;
        }
        else
        {
            Transform trans = m_MenuItemButton[num].transform.FindChild("Button_" + num);
            if (trans != null)
            {
                trans.GetComponent<EventFacilityButton>().ButtonSelect();
            }
        }

        // Remembers the container child, so that the next tap can be compared with it.
        m_SelectButton = m_MenuItemButton[num].transform.FindChild("Button_" + num).gameObject;

        // Adds a count suffix to the name when one production yields more than one item.
        int itemCount = param.Param[(int)m_TargetItem].EventFacilityItemCount;
        m_Info.m_TargetName.SetTextByKeyString(m_TargetItem.ToString(), true,
            itemCount <= 1 ? string.Empty : " " + string.Format(GameString.GetString("SHOP_HOLD_TEXT"), itemCount.ToString()));
		// The wait time is written only when the item belongs to this facility; otherwise the
		// previous text stays.
		if (param.Param[(int)m_TargetItem].EventFacilityId == eventFacilityId)
		{
			m_Info.m_TargetTime.SetText(UIUtility.ConvertTime((int)param.Param[(int)m_TargetItem].WaitTime, true));
		}

        // 必要素材・消費素材を使う (IsAnyThingがTrueではない場合
        Dictionary<ItemList, int> itemDict = new Dictionary<ItemList, int>();       // 必要な素材
        // itemDict maps each required material to its count. useItemDict maps eligible menu items
        // to how many of each the player holds.
        Dictionary<ItemList, int> useItemDict = new Dictionary<ItemList, int>();    // 消費させる素材
        ShopType shopType = param.Param[(int)m_TargetItem].ShopType;
        // Materials are read only when AnyThingShopType is NONE. For other items itemDict stays
        // empty, and the material icons keep their previous state.
        if (param.Param[(int)m_TargetItem].AnyThingShopType == ShopType.NONE)
        {

            // 素材を判定する
            for (int i = 0; i < MAX_MATERIAL_NUMBER; i++)
            {
                // Picks field i of the four material and count field pairs, for example Material_2
                // and MaterialCount_2 when i = 2.
                ItemList material = i == 0 ? param.Param[(int)m_TargetItem].Material_0 :
                    (i == 1 ? param.Param[(int)m_TargetItem].Material_1 :
                    (i == 2 ? param.Param[(int)m_TargetItem].Material_2 : param.Param[(int)m_TargetItem].Material_3));
                int materialCount = i == 0 ? param.Param[(int)m_TargetItem].MaterialCount_0 :
                    (i == 1 ? param.Param[(int)m_TargetItem].MaterialCount_1 :
                    (i == 2 ? param.Param[(int)m_TargetItem].MaterialCount_2 : param.Param[(int)m_TargetItem].MaterialCount_3));

                // 存在しているなら
                if (material != ItemList.NONE)
                {
                    foreach (Transform trans in m_Info.m_Material[i].transform)
                    {
                        switch (trans.name)
                        {
                            case "Number":
                                trans.GetComponent<TextMeshHelper>().SetText(materialCount.ToString());
                                break;
                        }
                    }
                    // Dictionary.Add throws ArgumentException if two slots name the same material.
                    itemDict.Add(material, materialCount);
                    m_NeedItemCount[i] = materialCount;
                    m_Info.m_Material[i].SetSprite(material);
                    m_Info.m_Material[i].gameObject.SetActive(true);
                    m_Info.m_Material[i].GetComponent<Renderer>().enabled = false;
                }
                else
                {
                    m_NeedItemCount[i] = 0;
                    m_Info.m_Material[i].gameObject.SetActive(false);
                }
            }
        }

        // 実験中素材抽出(実験中素材もuseItemDictに入れて、いこう)
        for (int i = 0; i < m_EventFacilityManager.itemMenuList.Count; i++)
        {
            // Only menu items that are unlocked by level, are not themselves event facility items,
            // and pass IsUnlockBait are listed.
            if (param.Param[(int)m_EventFacilityManager.itemMenuList[i]].IsUnlockedLevel
                && param.Param[(int)m_EventFacilityManager.itemMenuList[i]].ShopType != ShopType.EVENT_FACILITY_ITEM
                && FishingController.IsUnlockBait(m_EventFacilityManager.itemMenuList[i])
            )
            {
                useItemDict.Add(m_EventFacilityManager.itemMenuList[i], PlayerController.GetItemCount(m_EventFacilityManager.itemMenuList[i]));
            }
        }

        //ページング対応
        ShutterParentManager.sInstance.SetStepSort(true, itemDict, useItemDict);
        // Both dictionaries go to the shutter, first for the step sorting and then for the
        // automatic opening.
        ShutterParentManager.sInstance.AutoOpen(false, ShutterParentManager.ShutterType.NORMAL, itemDict, useItemDict);
        OpenGoodsInformation();
	}

    // 商品画像部クリック　( ^ω^ ) 
    void OpenGoodsInformation()
    {
        // Plays the opening animation only when the panel is not already at full scale. CloseUI
        // shrinks it to zero, so the next selection plays the animation again.
        if (Vector3.Distance(m_Info.m_GoodsInfromation.transform.localScale, Vector3.one) > 0)
        {
            m_Info.m_GoodsInfromation.GetComponent<Animation>().Play("OpenDialog");
        }
    }

	// レシピの追加
	public void StartMakeItem()
	{
		// Tries to queue the selected item. A free slot is required, then a free cat or a cat
		// already working at this facility, then enough materials; each failure opens its own
		// dialog. On success the cat is sent out and the new slot plays its effect and animation.
		ItemListParam param = GameController.sInstance.m_ItemList;

        //不足アイテム
        Dictionary<ItemList, int> errorDict = new Dictionary<ItemList, int>();
        // errorDict collects how short each material is. For example, needing 5 while holding 2
        // records 3.
        for (int i = 0; i < MAX_MATERIAL_NUMBER; i++)
        {
            ItemList material = i == 0 ? param.Param[(int)m_TargetItem].Material_0 :
                (i == 1 ? param.Param[(int)m_TargetItem].Material_1 :
                (i == 2 ? param.Param[(int)m_TargetItem].Material_2 : param.Param[(int)m_TargetItem].Material_3));
            int materialCount = i == 0 ? param.Param[(int)m_TargetItem].MaterialCount_0 :
                (i == 1 ? param.Param[(int)m_TargetItem].MaterialCount_1 :
                (i == 2 ? param.Param[(int)m_TargetItem].MaterialCount_2 : param.Param[(int)m_TargetItem].MaterialCount_3));
            // 存在しているなら
            if (material != ItemList.NONE && (PlayerController.GetItemCount(material) < materialCount))
            {
                errorDict.Add(material, materialCount - PlayerController.GetItemCount(material));
            }
        }

		// 流動残機があるかチェック
		int facilityReservableCount = m_EventFacilityManager.GetEventFacilityReservableCount();
        
		
		// 予約枠に空きがあるかチェック
		if(facilityReservableCount > m_EventFacilityManager.waitTimeList.Count)
		{
            // ねこがあるかチェック
            bool isWorking = CatController.IsAlreadyWorking(m_EventFacilityManager.gameObject);
            // A cat already working at this facility is enough, even when no free cat is left.
            if (PlayerController.GetFreeCatCount() > 0 || isWorking)
            {
                if (errorDict.Count == 0)
                {
				    bool isEvent = false;
                    // SetItem reports success through its return value and whether the item is a
                    // fever item through isEvent.
                    if (m_EventFacilityManager.SetItem((int)m_TargetItem, ref isEvent))
                    {
                        // The cat is sent only when SetItem succeeded.
                        TouchController.sInstance.GoCat(m_EventFacilityManager.name);
                        // 素材を集めて、素材をスプライトに変換
                        List<ItemList> itemList = new List<ItemList>();
                        // After SetItem the wait list includes the new entry, so the last index,
                        // Count - 1, is the slot that receives the effect.
                        for(int i=0;i<m_EventFacilityManager.GetWaitItemList().Count;i++)
                        {
                            itemList.Add(m_EventFacilityManager.GetWaitItemList()[i].item);
                        }

                        GameObject effect = GameObject.Instantiate(m_ReserveEffect);
                        effect.transform.parent = m_ReserveFrameList[itemList.Count - 1].transform;
                        effect.transform.localPosition = new Vector3(0f, 35f, -5f);

                        // The first slot plays the main animation and later slots the child
                        // animation, matching their different sprite heights.
                        string animationName = itemList.Count == 1 ? "ReserveCropAnimation" : "ReserveCropChildAnimation" ;
                        m_ReserveItemList[itemList.Count - 1].GetComponent<Animation>().Play(animationName);

                        // The fever marker of the new slot follows isEvent from SetItem.
                        Transform feverTrans = m_ReserveFrameList[itemList.Count - 1].transform.FindChild("Fever");
                        if (feverTrans != null)
                        {
                            if (isEvent)
                            {
                                feverTrans.gameObject.SetActive(true);
                            }
                            else
                            {
                                feverTrans.gameObject.SetActive(false);
                            }
                        }        
                    }
                    // The tutorial is notified whenever no material was short, including when
                    // SetItem returns false.
                    TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_COOK);
                }
                else
                {
                    // Flattens the shortfalls into paired keys for the caution dialog: "Item_0"
                    // and "ShortageCountItem_0", then "Item_1" and so on, in the dictionary's
                    // enumeration order.
                    int i = 0;
                    Dictionary<string, int> notEnoughItemNum = new Dictionary<string, int>();
                    foreach (ItemList material in errorDict.Keys)
                    {
                        notEnoughItemNum.Add("Item_" + i, (int)material);
                        notEnoughItemNum.Add("ShortageCountItem_" + i, errorDict[material]);
                        i++;
                    }
                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_FACILITY_ITEM, notEnoughItemNum);
                }
            }
            else if (PlayerController.GetFreeCatCount() < 1 && !isWorking)
            {
                // Reached only when there is no free cat and none is working at this facility.
                UIController.OpenCatEmptyDialog();
            }
		}
		else		// 返却数以上ならエラー
		{
            // The queue is full: the state becomes CLOSE, which resets the shutter, and the
            // caution dialog receives the facility id.
            SetUIState(UIState.CLOSE);
            Dictionary<string, int> param2 = new Dictionary<string, int>();
            param2.Add("EventFacilityId", (int)m_EventFacilityManager.eventFacilityId);
            UIController.OpenCautionDialog(CautionDialog.CautionType.FULL_EVENT_FACILITY, param2);
		}
	}

	/// <summary>
	/// Turns the manager's remaining time into the timer text, the gauge fill and the skip cost.
	/// For example, with waitTime 600 and deltaTime 150, the remaining time is 450, the gauge is
	/// filled to 0.25, and the cost is computed for 450 seconds.
	/// </summary>
	private void SetTimer()
	{
		// The remaining time is taken from waitTime and deltaTime on the manager itself, not from
		// a specific entry of the wait list.
		float time = m_EventFacilityManager.waitTime - m_EventFacilityManager.deltaTime;

		// 所得時間に応じて各種処理 
		m_ReserveGrowTimerFont.SetText(UIUtility.ConvertTime((int)time,false));
		// Only the x scale changes, so the gauge grows horizontally as time passes.
		m_ReserveGrowMeter.scale = new Vector2(1 - (time / m_EventFacilityManager.waitTime), 1);

		// The skip cost is recomputed every frame as the remaining time falls, and cached for the
		// dialog opened by ShortTimeBtn.
		m_ReserveShortTimeRubyCount = GameController.getShortageRubyCount((long)time);
		m_ReserveShortTimeRubyFont.SetText(m_ReserveShortTimeRubyCount.ToString());
	}

	// ポップアップの終了
	public void CloseUI()
	{
        // Pending sprite loads are cancelled and their renderers hidden, so that no load completes
        // against a closed popup.
        for (int i = 0; i < m_UpdateSprites.Count; i++)
        {
            m_UpdateSprites[i].CancelLoad();
            Renderer renderer = m_UpdateSprites[i].GetComponent<Renderer>();
            m_UpdateSprites[i].GetComponent<Renderer>().enabled = false;
        }
        m_UpdateSprites.Clear();

        // The shutter reset is skipped when no shutter manager exists.
        if (ShutterParentManager.sInstance != null)
        {
            ShutterParentManager.ResetSortFrame();
        }

        // Destroys every spawned object in m_UseItemObjList and empties the list.
        foreach (GameObject obj in m_UseItemObjList)
        {
            Destroy(obj);
        }
		m_UseItemObjList.Clear();
        m_CloseDelayDeltaTime = 0f;
        m_SelectButton = null;
        m_ReserveAnimation.Close();
        // The goods panel is shrunk to zero so that OpenGoodsInformation plays its opening
        // animation again next time.
        m_Info.m_GoodsInfromation.transform.localScale = new Vector3(0, 0, 1);
		gameObject.SetActive(false);
        UIController.CloseShutter();

        // チケットボタンのダイアログを閉じる
        BuyEventFacilityTicketDialog buyDialog = UIController.GetDialog<BuyEventFacilityTicketDialog>("DialogBuyEventFacilityTicket");
        // The ticket dialogs are closed only if they exist and are currently shown.
        if (buyDialog != null && buyDialog.gameObject.activeSelf)
        {
            UIController.CloseDialog("DialogBuyEventFacilityTicket");
        }

        UseEventFacilityTicketDialog useDialog = UIController.GetDialog<UseEventFacilityTicketDialog>("DialogUseEventFacilityTicket");
        if (useDialog != null && useDialog.gameObject.activeSelf)
        {
            UIController.CloseDialog("DialogUseEventFacilityTicket");
        }

        // The matching release for the retain in OpenUI. The counter guard means a second CloseUI
        // releases nothing.
        if (m_UIOpenCount > 0)
        {
            m_UIOpenCount--;
            TextureManager.Releases(m_UsedMaterials);
        }
    }

    // ポップアップの終了
    public void CloseUIDelay()
    {
        // Advances by a fixed 0.1 per call rather than by elapsed time, and only sets the CLOSE
        // state; it does not call CloseUI. CloseUI resets the accumulator.
        m_CloseDelayDeltaTime += 0.1f;
        if (m_CloseDelayDeltaTime >= m_CloseDelayEndTime)
        {
            SetUIState(UIState.CLOSE);
        }
    }

    /// <summary>
    /// Shares the accumulator with the overload above but compares it with the caller's threshold.
    /// </summary>
    public void CloseUIDelay(float delay)
    {
        m_CloseDelayDeltaTime += 0.1f;
        if (m_CloseDelayDeltaTime >= delay)
        {
            SetUIState(UIState.CLOSE);
        }
    }

    /// <summary>
    /// Stores the state and applies its side effects first: TURNBOARD hides the front page, and
    /// CLOSE resets the shutter sort frame.
    /// </summary>
    public void SetUIState(UIState state)
	{
		if (state == UIState.TURNBOARD)
		{
            m_FrontPage.SetActive(false);
		}
        else if (state == UIState.CLOSE)
        {
            ShutterParentManager.ResetSortFrame();
        }

       m_UIState = state;
	}

	public UIState GetUIState()
	{
		return m_UIState;
	}

	public EventFacilityUIBoardState GetUIBoardState()
	{
		return m_UIBoardState;
	}

    /// <summary>
    /// After the manager adds a slot, SetReserveSpace redraws, which moves the extend button to the
    /// next frame and looks up the next cost.
    /// </summary>
    public void AddSpace()
    {
        // 所持できる施設時間を追加するために使い、ルビーを減らして表示更新
        m_EventFacilityManager.AddEventFacilityCount();
        SetReserveSpace(m_EventFacilityManager.GetWaitItemList(), true);
    }

    /// <summary>
    /// Only sets a flag on the manager; applying the shortened time is left to the manager.
    /// </summary>
    public void SkipTime()
    {
        // 予約している生産工場のタイマーを１秒に設定
        m_EventFacilityManager.SetShortTimeFlag();
    }

    /// <summary>
    /// Same as SkipTime, but sets the manager's flag for the whole queue.
    /// </summary>
    public void SkipTimeAll()
    {
        m_EventFacilityManager.SetShortTimeAllFlag();
    }

    /// <summary>
    /// Forwarded only when a facility is bound.
    /// </summary>
    public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType)
    {
        if (m_EventFacilityManager != null)
        {
            m_EventFacilityManager.SendSkipTimeActionLog(isSkipAll, useRuby, useRubyType);
        }
    }


    // 時間を00:00:00に整形する
    private string ConvertTimer(int time, bool languageFlag = false)
    {
        int h = time / 3600;
        int min = (time - h * 3600) / 60;
        int sec = time - (h * 3600) - (min * 60);

        string str = string.Empty;
        if (languageFlag)
        {

            if (h > 0)
                str += h.ToString() + GameString.GetString("HOUR");

            if (min > 0)
                str += min.ToString() + GetMinutesType(min);

            if (sec > 0)
                str += sec.ToString() + GameString.GetString("SECOND");
        }
        else
        {
            if (h > 0)
                str += ZeroCheck(h) + ":";

            str += ZeroCheck(min) + ":";

            str += ZeroCheck(sec);
        }
        return str;
    }

	private string ZeroCheck(int num)
	{
		if (num < 10)
		{
			return "0" + num.ToString();
		}
		else
		{
			return num.ToString();
		}
	}

	private string GetMinutesType(int m)
	{
		// 最後の数字を取得
		int lastDigit = m - ((m / 10) * 10);

		switch(lastDigit)
		{
			case 2:
			case 5:
			case 7:
			case 9:
            return GameString.GetString("MINUTES1");
			default:
            return GameString.GetString("MINUTES2");
		}
	}

	// 追加枠に必要なルビーを設定
	private static int[] ADD_SPACE_RUBY_COUNT = {
		5,5,5,5,20,50,100,150,200,200,200
	};

	/// <summary>
	/// Looks up the cost of the next extension by the current reservable count. For example, 3
	/// gives 5, 4 gives 20, 6 gives 100 and 10 gives 200, and any count of 11 or more gives 999.
	/// </summary>
	public static int GetAddSpaceRubyCount(int count)
	{
		if (count < ADD_SPACE_RUBY_COUNT.Length)
		{
			return ADD_SPACE_RUBY_COUNT[count];
		}
		else
		{
			return 999;
		}
	}

    /// <summary>
    /// ForefrontPanel is null when no dialog panel is on top, so Escape and the close button do
    /// nothing while another dialog is in front.
    /// </summary>
    public void OnEscape()
    {
        if (Singleton<DialogManager>.I.ForefrontPanel == null)
        {
            CloseUI();
        }
    }

    /// <summary>
    /// Advances one page, or returns to page 0 when the current page already reaches the end of the
    /// menu. With 10 items and 4 buttons, pages run 0, 1, 2 and then back to 0.
    /// </summary>
    private void AddPage()
    {
        if (m_EventFacilityManager.itemMenuList.Count < m_MenuItemButton.Length * (m_Page + 1))
        {
            m_Page = 0;
        }
        else
        {
            m_Page++;
        }
        SetPagingUI();
    }

    /// <summary>
    /// Steps back one page and rebuilds through SetPagingUI; the back button is visible only when
    /// m_Page is above 0.
    /// </summary>
    private void DegPage()
    {
        if ((m_Page - 1) < 0)
        {
            m_Page = (m_EventFacilityManager.itemMenuList.Count % m_MenuItemButton.Length) -1;
        }
        else
        {
            m_Page--;
        }
        SetPagingUI();
    }
    
    /// <summary>
    /// Handles the ticket button. With a blank slot and production running, it opens the use-ticket
    /// dialog. With a blank slot and nothing running, it shows a caution. With no blank slot, it
    /// closes and shows either the full-ticket caution or the same caution. It does nothing without
    /// save data.
    /// </summary>
    private void Ticket()
    {
        SaveDataModel_2 model = SaveDataManager.GetSaveData();
        if (model != null)
        {
            EventFacilityWaitItem waitItem = m_EventFacilityManager.GetBlankWaitItem();

            if (waitItem != null)
            {
                // 創作中かチェック
                if (m_EventFacilityManager.IsCreating())
                {
                    // The tutorial is notified before the ticket dialog opens.
                    TutorialController.OnTapEventFacilityTicketButton(this.gameObject);
                    UIController.OpenUseEventFacilityTicketDialog(this, m_EventFacilityManager.gameObject, m_EventFacilityManager.ticketItem);
                }
                else
                {
                    // 作成してないならこっちを出す
                    SetUIState(UIState.CLOSE);
                    Dictionary<string, int> useDialogParam = new Dictionary<string, int>();
                    useDialogParam.Add("EventFacilityId", (int)m_EventFacilityManager.eventFacilityId);
                    UIController.OpenCautionDialog(CautionDialog.CautionType.NON_EVENT_FACILITY, useDialogParam);
                }
                
            }
            else
            {
                // With no blank slot, the state becomes CLOSE before any caution dialog opens.
                SetUIState(UIState.CLOSE);
                if (m_EventFacilityManager.IsCreating())
                {
                    // The full-ticket caution also receives the ticket item, so the dialog can
                    // name it.
                    if (m_EventFacilityManager.IsCreatingFull())
                    {
                        Dictionary<string, int> useDialogParam = new Dictionary<string, int>();
                        useDialogParam.Add("EventFacilityId", (int)m_EventFacilityManager.eventFacilityId);
                        useDialogParam.Add("EventFacilityTicket", (int)m_EventFacilityManager.ticketItem);
                        UIController.OpenCautionDialog(CautionDialog.CautionType.FULL_TICKET_EVENT_FACILITY, useDialogParam);
                    }
                    else
                    {
                        Dictionary<string, int> useDialogParam = new Dictionary<string, int>();
                        useDialogParam.Add("EventFacilityId", (int)m_EventFacilityManager.eventFacilityId);
                        UIController.OpenCautionDialog(CautionDialog.CautionType.NON_EVENT_FACILITY, useDialogParam);
                    }
                }
                else
                {
                    Dictionary<string, int> useDialogParam = new Dictionary<string, int>();
                    useDialogParam.Add("EventFacilityId", (int)m_EventFacilityManager.eventFacilityId);
                    UIController.OpenCautionDialog(CautionDialog.CautionType.NON_EVENT_FACILITY, useDialogParam);
                }
            }
        }
    }

    //( ^ω^ ) フィーバーアイコンの表示更新
    public void UpdateReserveFrame(){

            // Updates only the fever markers of the reservable frames. A marker that turns on
            // plays the fever effect first, and frames past the reservable count are not touched.
            List<EventFacilityWaitItem> reservedItems = m_EventFacilityManager.GetWaitItemList();
            
            int facilityReservableCount = m_EventFacilityManager.GetEventFacilityReservableCount();

        for (int i = 0; i < m_ReserveFrameList.Length; i++)
        {
            if (i < facilityReservableCount) // 返却数より小さかったら
            {
                m_ReserveFrameList[i].gameObject.SetActive(true);
                Transform feverTrans = m_ReserveFrameList[i].transform.FindChild("Fever");
                if (feverTrans != null)
                {
                    if (i < reservedItems.Count)
                    {
                        if (reservedItems[i].isFeverItem)
                        {
                            // The effect plays only when the marker changes from hidden to shown,
                            // not on every call while it stays shown.
                            if (!feverTrans.gameObject.activeInHierarchy)
                            {
                                PlayFeverEffect(feverTrans, i);
                                feverTrans.gameObject.SetActive(true);
                            }
                            //パーティクル削除
                            Transform starParticle = feverTrans.FindChild("StarParticle");
                            if (starParticle != null)
                            {
                                GameObject.Destroy(starParticle.gameObject);
                            }
                        }
                        else
                        {
                            feverTrans.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        feverTrans.gameObject.SetActive(false);
                    }

                }

            }
        }
    }

    //フィーバーエフェクト
    private void PlayFeverEffect(Transform parent,int i)
    {
        // Spawns the fever effects under the given marker: a star particle, and a copy of the
        // reservation effect.
        var sEfect = GameObject.Instantiate(m_EnhanceParticle);
        sEfect.transform.parent = parent;
        // Named so that SetReserveSpace and UpdateReserveFrame can find it by name later.
        sEfect.transform.name = "StarParticle";
        // Slot 0 gets a full-size particle placed higher, and the other slots a half-size one
        // placed lower, matching the sprite heights.
        sEfect.transform.localPosition = (i == 0) ?  new Vector3(0, 60f, -20f) : new Vector3(0, 30f, -20f);
        sEfect.transform.localScale = (i == 0) ? new Vector3(1f, 1f, 1f) : new Vector3(0.5f, 0.5f, 0.5f);

        // Uses the same reservation effect and offset as a new reservation in StartMakeItem.
        GameObject effect = GameObject.Instantiate(m_ReserveEffect);
        effect.transform.parent = parent;
        effect.transform.localPosition = new Vector3(0f, 35f, -5f);
    }
}
