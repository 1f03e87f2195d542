/*
 * Runs one reusable popup for processing facilities. The static sInstance creates it on first use
 * from a dialog resource under the "UI" object. OpenUI binds a ProcessingFacilityManager and
 * builds three areas from its data: one page of menu buttons, the reservation queue frames and the
 * enhance stars. ButtonManager callbacks then route taps by button name: selecting an item fills
 * the material panel and opens the stock shutter, the cook button queues production, and other
 * buttons page, buy slots or skip time. Sprites loaded on the fly are collected in m_UpdateSprites
 * and revealed by FixedUpdate, while Update drives the countdown. CloseUI cancels the loads, hides
 * everything and releases the textures that OpenUI retained.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 加工施設専用のUI
/// 
/// 同じUIを使い回す方式
/// </summary>
public class ProcessingFacilityUI : MonoBehaviour
{
	/// <summary>
	/// The one shared popup. sInstance creates it and every facility reuses it, so state left from
	/// one facility stays until OpenUI overwrites it.
	/// </summary>
	private static ProcessingFacilityUI _sInstance;
	/// <summary>
	/// Guards the TextureManager retain in OpenUI and the release in CloseUI on m_UsedMaterials.
	/// </summary>
	private int m_UIOpenCount = 0;

	/// <summary>
	/// OpenUI and SetPagingUI call StartOpen on this animation, and CloseUI calls Close.
	/// </summary>
	public FacilityReserveAnimation m_ReserveAnimation;

	/// <summary>
	/// SetUIData resets these background scales each time. TurnUI interpolates them during a board
	/// turn.
	/// </summary>
	public exSpriteBorder m_BgWaku;
	public exSpriteBorder m_BgBase;
	public exSprite m_BgTile;
	public exSprite m_ArrowSprite;

	/// <summary>
	/// Shown only for the bait factory when the popup opens. SetTargetItem later fills it with an
	/// item's _TIPS text there, or with an explorer tool's _DETAIL text.
	/// </summary>
	public TextMesh m_AccountText;

	public GameObject m_FrontPage;

	/// <summary>
	/// One button per slot on a page, so the array length is also the number of items per page.
	/// ButtonPressed matches buttons by GameObject name. SetUIData and SetUpMenuItemButton expect
	/// child objects named Item, Key, ItemCount and Bg.
	/// </summary>
	public GameObject[] m_MenuItemButton;

	/// <summary>
	/// The menu button currently marked selected, or null when none is. SetTargetItem sets and
	/// clears it, and CloseUI clears it.
	/// </summary>
	private GameObject m_SelectButton;

	/// <summary>
	/// Required count for each of the four material slots, filled by SetTargetItem. Empty slots
	/// hold 0.
	/// </summary>
	private int[] m_NeedItemCount = new int[4];

	/// <summary>
	/// Returns true only if the popup has been created and is either active or force is set.
	/// Passing force therefore asks only whether the instance exists.
	/// </summary>
	public static bool isActive( bool force = false)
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

	public static ProcessingFacilityUI sInstance
	{
		get
		{
			// Lazy creation. If the "UI" root, the resource or the instantiated object is missing,
			// null is returned and _sInstance stays null, so the next access tries again.
			if (_sInstance == null)
			{
				GameObject ui = GameObject.Find("UI");
				if (ui == null)
				{
					return null;
				}

				UnityEngine.Object resource = ResUtils.LoadResource("Dialog/FacilityPopUpEnhance");
				if (resource == null)
				{
					return null;
				}

				GameObject dialogGameObject = GameObject.Instantiate(resource) as GameObject;
				if (dialogGameObject == null)
				{
					return null;
				}

				// Setting transform.parent keeps the world position, so the prefab's local
				// position is saved here and restored after reparenting.
				Vector3 originPos = dialogGameObject.transform.localPosition;

				dialogGameObject.transform.parent = ui.transform;
				dialogGameObject.transform.localPosition = originPos;
				dialogGameObject.name = "FacilityPopUp";

				_sInstance = dialogGameObject.GetComponent<ProcessingFacilityUI>();
			}

			return _sInstance;
		}
	}


	//--
	private static Vector3 RESERVE_ITEM_MAIN_POS = new Vector3(0f, 70f, -2f);
	/// <summary>
	/// RefreshReserveFrame uses these positions: MAIN for slot 0, SUB for every later slot.
	/// </summary>
	private static Vector3 RESERVE_ITEM_SUB_POS = new Vector3(0f, 35f, -2f);
	
	/// <summary>
	/// Reservation frames are reset to this color by RefreshReserveFrame and by the empty-slot
	/// branch of SetReserveSpace.
	/// </summary>
	private static Color DEFAULT_RESERVE_FRAME_COLOR = Color.white;
	private static Color BOOST_RESERVE_FRAME_COLOR = Color.red;

	/// <summary>
	/// Number of material slots an item can have (Material_0 to Material_3). m_NeedItemCount and
	/// m_Info.m_Material are indexed up to this.
	/// </summary>
	private static readonly int MAX_MATERIAL_NUMBER = 4;

	public enum FacilityUIBoardState
	{
		NONE = -1,
		FRONT = 0,
		BACK,
	}

	public GameObject m_UseItemUISprite;
	
	/// <summary>
	/// One frame per reservation slot, with index 0 as the current job. m_ReserveItemList and
	/// m_ReserveEnhanceFrameList are indexed in parallel with this array, so they need at least as
	/// many entries.
	/// </summary>
	public exSpriteBorder[] m_ReserveFrameList;
	public exSprite[] m_ReserveItemList;

	public exSpriteBorder[] m_ReserveEnhanceFrameList;

	/// <summary>
	/// SetTimer updates this meter and the timer text every frame while a job is queued.
	/// </summary>
	public exSpriteBorder m_ReserveGrowMeter;
	public TextMeshHelper m_ReserveGrowTimerFont;

	/// <summary>
	/// Shown only when the queue is not empty. It opens the ruby dialog with the cost cached in
	/// m_ReserveShortTimeRubyCount.
	/// </summary>
	public GameObject m_ReserveShortTimeBtn;
	public TextMeshHelper m_ReserveShortTimeRubyFont;

	/// <summary>
	/// Instantiated over the newest queued frame after StartMakeItem queues an item.
	/// </summary>
	public GameObject m_ReserveEffect;

	/// <summary>
	/// The slot purchase button. SetReserveSpace reparents it under the first frame past the open
	/// slots and hides it at the slot cap.
	/// </summary>
	public GameObject m_ReserveAddSpace;
	public TextMeshHelper m_ReserveAddSpaceRubyFont;

	/// <summary>
	/// SetReserveSpace moves the top line and toggles the bottom line depending on whether the open
	/// slots fill one row or two.
	/// </summary>
	public GameObject m_ReserveTopLine;
	public GameObject m_ReserveBottomLine;

	//ページめくりボタン
	public GameObject m_AddPageButton;
	/// <summary>
	/// Paging buttons, hidden in OpenUI and toggled by page in SetPagingUI.
	/// </summary>
	public GameObject m_DegPageButton;

	/// <summary>
	/// Ruby costs cached for the AddSpace and ShortTimeBtn dialogs. SetReserveSpace sets the first,
	/// and SetTimer refreshes the second every frame.
	/// </summary>
	private int m_ReserveAddSpaceRubyCount;
	private int m_ReserveShortTimeRubyCount;

	//ページ数
	private int m_Page = 0;

	/// <summary>
	/// Inspector-filled references for the item information panel shown by SetTargetItem.
	/// m_Material needs one entry per material slot.
	/// </summary>
	[System.Serializable]
	public class Informations
	{
		public GameObject m_GoodsInfromation;
		public ItemIconSprite[] m_Material;
		public FlowerColorPalette[] m_ColorPalettes;
		public TextMeshHelper m_TargetName;
		public TextMeshHelper m_TargetTime;

		public TextMeshHelper m_CookButtonText;
		public exSprite m_CookButtonSprite;
	}

	

	/// <summary>
	/// メニューボタンの BG Color
	/// </summary>
	static Color[] m_MenuItemBGColors = 
	{
		new Color(1f, 0.57f, 0.55f, 1f),
		new Color(1f, 0.78f, 0.24f, 1f),
		new Color(0.38f, 0.8f, 1f, 1f),
		new Color(0.86f, 1f, 0.38f, 1f),
		new Color(0.93f, 0.72f, 1f, 1f),
		
		new Color(1f, 0.57f, 0.55f, 1f),
		new Color(1f, 0.78f, 0.24f, 1f),
		new Color(0.38f, 0.8f, 1f, 1f),
	};

	//--

	public void ButtonPressed(ButtonManager iButton)
	{
		// Maps a tapped menu button to its item. The index is the button's position plus the page
		// offset, so with 8 buttons on page 1, button 2 selects menu entry 10. On page 0 both
		// branches give the same index.
		int i = 0;
		for (i = 0; i < this.m_MenuItemButton.Length; i++)
		{
			if (iButton.name == this.m_MenuItemButton[i].name)
			{
				if( m_Page > 0 )
					SetTargetItem(this.m_FacilityManager.m_ItemMenuList[i + m_Page * m_MenuItemButton.Length], i, m_FacilityManager.m_ProcessingFacilityId);
				else
					SetTargetItem(this.m_FacilityManager.m_ItemMenuList[i], i, m_FacilityManager.m_ProcessingFacilityId);

				// The tutorial is told the name of the tapped button.
				TutorialController.OnTapPopupItem(iButton.name);
				break;
			}
		}
		// This runs for every press, so a menu tap and a "CookButton" press are told apart only by
		// the button name.
		switch (iButton.name)
		{
			case "CookButton":
				CookButtonAnimationManager.sInstance.StopAnimate();
				break;
		}
	}

	/// <summary>
	/// Only the cook button reacts to a move. Its animation starts here and is stopped again in
	/// ButtonPressed.
	/// </summary>
	public void ButtonMoved(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CookButton":
				// 調理ボタンを押しっぱなし = ダブルクリック判定が行われている時
				CookButtonAnimationManager.sInstance.StartAnimate();
				break;
		}
	}

	/// <summary>
	/// Release is where most buttons act. Each case is chosen by the button's GameObject name.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				this.OnEscape();
				break;

			case "AddSpace":

				// Passes the slot price that SetReserveSpace cached for the current slot count.
				UIController.OpenUseRubyDialog(
						this.m_ReserveAddSpaceRubyCount,
						this.gameObject,
						CautionDetailType.EXTEND);
				break;

			case "ShortTimeBtn":

				// Passes the skip price that SetTimer recalculates every frame from the remaining
				// time.
				UIController.OpenUseRubyDialog(
						this.m_ReserveShortTimeRubyCount,
						this.gameObject,
						CautionDetailType.SKIPTIME);
				break;

			case "ReturnButton":
				// The shutter is reset only while the UI state is OPEN. In any other state the
				// release only notifies the tutorial.
				if (m_UIState == UIState.OPEN)
				{
					ShutterParentManager.ResetSortFrame();
					ShutterNormalManager.sInstance.SetInnerShutter(null, null, false);
				}

				TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_RETURN);
				break;

			case "CookButton":
				// Queues the selected item and then restarts the cook button animation.
				StartMakeItem();
				CookButtonAnimationManager.sInstance.StartAnimate();
				break;

			case "AddPage":
				AddPage();
				break;

			case "DegPage":
				DegPage();
				break;
			case "EnhanceButton":
				// The popup closes before the enhance detail dialog opens, so OnEscape's
				// front-dialog check is done first.
				OnEscape();
				UIController.OpenFacilityEnhanceDetailDialog(new FacilityEnhanceDataModel((FACILITY_ID)m_FacilityManager.m_ProcessingFacilityId), null);
				break;
		}
	}
	
	//--

	[SerializeField]
	public Informations m_Info;

	/// <summary>
	/// Every object in this list is destroyed and the list cleared in CloseUI.
	/// </summary>
	private List<GameObject> m_UseItemObjList = new List<GameObject>();

	// 加工施設の総管理（データ保持）
	[HideInInspector]
	public ProcessingFacilityManager m_FacilityManager;

	/// <summary>
	/// Changed only through SetUIState. ReturnButton reads it to decide whether to reset the
	/// shutter.
	/// </summary>
	private UIState m_UIState = UIState.NONE;
	private FacilityUIBoardState m_UIBoardState = FacilityUIBoardState.NONE;

	public enum UIState
	{
		NONE = -1,

		STARTOPEN = 0,
		OPEN = 1,
		OPENED = 2,
		TURNBOARD = 3,
		TURNEND = 4,

		CLOSE = 5
	};

	//--ターンアニメ用
	private float m_TurnDeltaTime = 0f;
	/// <summary>
	/// Direction of the board turn in TurnUI: false while the progress rises toward 1, true while
	/// it falls back to 0.
	/// </summary>
	private bool m_TurnAnimFlag = false;
	//--

	private float m_CloseDelayDeltaTime = 0f;
	/// <summary>
	/// Threshold used by the parameterless CloseUIDelay. The counter it compares against is reset
	/// in CloseUI.
	/// </summary>
	private float m_CloseDelayEndTime = 5f;

	/// <summary>
	/// UIを開く
	/// </summary>
	/// <param name="facility"></param>
	public void OpenUI(ProcessingFacilityManager facility)
	{
		// The counter stays at 0 or 1, so textures are retained once however often OpenUI is
		// called, and released once in CloseUI.
		if (this.m_UIOpenCount <= 0)
		{
			++this.m_UIOpenCount;
			TextureManager.Retains(this.m_UsedMaterials);
		}

		// Sprites queued by an earlier opening are dropped here, so FixedUpdate only enables
		// renderers for this opening's sprites.
		this.m_UpdateSprites.Clear();

		// Every later step reads this manager, so OpenUI must run before paging, selection or
		// cooking.
		this.m_FacilityManager = facility;

		// The account text is hidden for every facility first and then shown again only for the
		// bait factory, so a previous facility's state does not carry over.
		if (this.m_AccountText != null)
		{
			this.m_AccountText.gameObject.SetActive(false);
		}
		
		if (this.m_FacilityManager.IsBaitFactory())
		{
			if (m_AccountText != null)
			{
				m_AccountText.gameObject.SetActive(true);
			}
	
			// Bait factory only. CloseUI switches the window type back to DEFAULT under its own
			// conditions.
			UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.FISHING_SHUTTER);
		}

		//ページめくるボタンリセット
		m_AddPageButton.SetActive(false);
		// Both paging buttons start hidden. The add button is shown again only when the check
		// below finds more content than one page holds.
		m_DegPageButton.SetActive(false);

		//メニューボタン数以上あったら開放チェック
		if (this.m_FacilityManager.m_ItemMenuList.Count >= m_MenuItemButton.Length) 
		{
			// Counts unlocked menu items. The bait factory uses the fishing bait unlock, and every
			// other facility uses the item's level unlock.
			int OpenItemCount = 0;
			GetFacilityInfoInFacilityId facility_id = new GetFacilityInfoInFacilityId(this.m_FacilityManager.m_ProcessingFacilityId);
			//現在開放しているアイテム確認
			for (int i = 0; i < this.m_FacilityManager.m_ItemMenuList.Count; i++)
			{
				ItemListParam itemListParam = GameController.sInstance.m_ItemList;
				ItemList itemId = this.m_FacilityManager.m_ItemMenuList[i];
				//さかな工場 / ほかの工場で開放条件が違う
				if ((facility_id.GetItemList() != ItemList.FISHBAITFACTORY && itemListParam.Param[(int)itemId].IsUnlockedLevel) || (facility_id.GetItemList() == ItemList.FISHBAITFACTORY && FishingController.IsUnlockBait(itemId)))
				{
					OpenItemCount++;
				}
			}
			// Examples with 8 buttons: 12 unlocked items show the button. 8 unlocked of 10 also
			// show it, because the first locked item falls on the next page. 5 unlocked of 10 keep
			// it hidden, because the locked item still fits on page 0.
			int itemCountPerPage = this.m_MenuItemButton.Length;
			//開放していないアイテムいる場合は追加ボタンを表示させる。
			if(OpenItemCount > itemCountPerPage || (OpenItemCount % itemCountPerPage == 0 && this.m_FacilityManager.m_ItemMenuList.Count != OpenItemCount)){
				//ページ追加ボタン
				this.m_AddPageButton.SetActive(true);
			}
		}
		//ページめくるボタンリセット
		m_Page = 0; 

		// The page has already been reset to 0, so SetUIData and ButtonPressed index from the
		// start of the list.
		int itemMenuIndexOffset = 0;
		SetUIData( itemMenuIndexOffset );
		// True makes every queued entry reload its sprite, not only the newest one.
		SetReserveSpace(this.m_FacilityManager.GetWaitItemList(), true);
		m_ReserveAnimation.StartOpen();
		// The enhance button shows only when the facility can be enhanced and the FacilityEnhance
		// tutorial has ended. If the tutorial has not ended, the button's current active state is
		// left as it is.
		if(m_FacilityManager.canEnhance)
		{
			SetEnhanceLevel();

			if (SaveDataManager.IsTutorialEnd("FacilityEnhance"))
			{
				this.m_EnhanceUI.m_BaseButton.SetActive(true);
			}
		}
		else
		{
			this.m_EnhanceUI.m_BaseButton.SetActive(false);
		}
		// The popup is activated only after all its content is set up.
		this.gameObject.SetActive(true);

		//おしゃれチュートリアルでフローリスト工場を開く。
		if (!TutorialController.IsTutorialEnd("Florist") && m_FacilityManager.m_ProcessingFacilityId == 23)
		{
			// Sets a Florist tutorial flag when facility id 23 is opened before that tutorial
			// ends.
			Tutorial_Florist.HasOpenFloristMenu = true; 
		}
	}

	/// <summary>
	/// ページ切り替え時にUIを開き直す
	/// </summary>
	private void SetPagingUI()
	{
		// Rebuilds the menu and reservation area for the current m_Page. Unlike OpenUI it does not
		// retain textures, reset the page or set up the enhance stars.
		this.m_UpdateSprites.Clear();

		if (this.m_AccountText != null)
		{
			this.m_AccountText.gameObject.SetActive(false);
		}
		
		if (this.m_FacilityManager.IsBaitFactory())
		{
			if (m_AccountText != null)
			{
				m_AccountText.gameObject.SetActive(true);
			}
	
			UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.FISHING_SHUTTER);
		}
		//ページめくるボタン 表示禁止
		m_DegPageButton.SetActive( m_Page > 0 ); 
		// The back button shows on any page after 0, but the forward button only on page 0.
		m_AddPageButton.SetActive(m_Page == 0);

		// With 8 buttons, page 1 starts at menu entry 8.
		int itemMenuIndexOffset = m_Page *m_MenuItemButton.Length;
		// A page with fewer items than buttons leaves the remaining buttons hidden in SetUIData.
		SetUIData( itemMenuIndexOffset );
		// Uses a full refresh because SetUIData has just cleared m_UpdateSprites, so the
		// reservation sprites must be queued again.
		SetReserveSpace(this.m_FacilityManager.GetWaitItemList(), true);
		m_ReserveAnimation.StartOpen();

		this.gameObject.SetActive(true);
	}
	
	
	/// <summary>
	/// 作業場に表示する情報を初期設定する
	/// </summary>
	/// <param name="indexOffset"></param>
	private void SetUIData(int indexOffset)
	{
		// Only the first locked item on a page is shown, greyed and with its unlock levels. Later
		// locked items are hidden.
		bool isFindFirstLockButton = false;
		// numMenuItem counts the buttons made visible on this page and decides the layout in
		// SetUpMenuItemButton.
		int numMenuItem = 0;
		ItemListParam itemListParam = GameController.sInstance.m_ItemList;

		// Resets the background scales in case TurnUI left them part way through a turn.
		m_BgWaku.scale = Vector2.one;
		m_BgBase.scale = new Vector2(2f, 2f);
		m_BgTile.scale  = new Vector2(12f, 8f);

		// Clears the queue of sprites waiting to load, so only this page's sprites are revealed.
		this.m_UpdateSprites.Clear();

		for (int i = 0; i < this.m_MenuItemButton.Length; i++)
		{
			// The first test is weaker than the second whenever indexOffset is 0 or more, so the
			// second test decides whether the slot has an item.
			if (i < this.m_FacilityManager.m_ItemMenuList.Count && i + indexOffset < this.m_FacilityManager.m_ItemMenuList.Count)
			{
				// On page 0 the offset is 0, so both branches pick the same entry.
				ItemList itemId = m_Page > 0 ? this.m_FacilityManager.m_ItemMenuList[i + indexOffset] : this.m_FacilityManager.m_ItemMenuList[i];
				
				// The facility's item list decides which unlock rule applies: fishing bait unlock
				// for the bait factory, level unlock otherwise.
				GetFacilityInfoInFacilityId facility_id = new GetFacilityInfoInFacilityId(this.m_FacilityManager.m_ProcessingFacilityId);

				if ((facility_id.GetItemList() != ItemList.FISHBAITFACTORY && itemListParam.Param[(int)itemId].IsUnlockedLevel) || (facility_id.GetItemList() == ItemList.FISHBAITFACTORY && FishingController.IsUnlockBait(itemId)))
				{
					//開放されてるやつ
					this.m_MenuItemButton[i].SetActive(true);
					this.m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = true;

					this.m_MenuItemButton[i].GetComponent<exSpriteBorder>().color = Color.white;

					foreach (Transform child in this.m_MenuItemButton[i].transform)
					{
						switch (child.name)
						{
							case "Item":
								exSprite itemSprite = child.GetComponent<exSprite>();
								// Buttons are reused across pages and facilities, so any pending
								// load is cancelled before the sprite is pointed at itemId and
								// loaded again.
								itemSprite.CancelLoad();
								SpriteUtility.SetItemDynamicSprite(itemSprite, itemId);
								itemSprite.LoadDynamicSprite();
								// The renderer stays off until the dynamic load finishes.
								// FixedUpdate enables it through m_UpdateSprites, which hides
								// half-loaded icons.
								itemSprite.GetComponent<Renderer>().enabled = false;
								this.m_UpdateSprites.Add(itemSprite);

								itemSprite.color = Color.white;
								break;

							case "Key":
								child.gameObject.SetActive(false);
								break;

							case "ItemCount":

								// FacilityItemCount is the number of units one production yields.
								int itemCount = itemListParam.Param[(int)itemId].FacilityItemCount;

								// The held-count label only appears for items that produce more
								// than one unit.
								if (itemCount > 1)
								{
									child.gameObject.SetActive(true);
									child.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT"), itemCount.ToString()));
								}
								else
								{
									child.gameObject.SetActive(false);
								}

								break;
						}
					}
					this.m_MenuItemButton[i].transform.FindChild("Key").gameObject.SetActive(false);

					// Unlocked buttons count toward numMenuItem.
					numMenuItem++;
				}
				else if (!isFindFirstLockButton)
				{
					
					// Only the first locked item reaches here. The flag sends every later locked
					// item to the hidden branch.
					isFindFirstLockButton = true;

					//制限付きの部分
					this.m_MenuItemButton[i].SetActive(true);
					// The locked button is visible but its collider is off, so it cannot be
					// tapped.
					this.m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = false;

					// Greyed background and icon mark the button as locked. The Bg child's color
					// is set again in SetUpMenuItemButton.
					this.m_MenuItemButton[i].GetComponent<exSpriteBorder>().color = Color.gray;

					foreach (Transform child in this.m_MenuItemButton[i].transform)
					{
						switch (child.name)
						{
							case "Item":
								exSprite itemSprite = child.GetComponent<exSprite>();
								
								itemSprite.CancelLoad();
								SpriteUtility.SetItemDynamicSprite(itemSprite, itemId);
								itemSprite.LoadDynamicSprite();
								// The same reveal rule as the unlocked branch: FixedUpdate enables
								// the renderer once the load finishes.
								child.GetComponent<Renderer>().enabled = false;
								this.m_UpdateSprites.Add(itemSprite);

								itemSprite.color = Color.gray;
								break;

							case "Key":
								child.gameObject.SetActive(true);
								// A positive fishing level on a non-bait item shows both the star
								// level and the fishing level. The bait factory shows only the
								// bait's fishing unlock level.
								if (itemListParam.Param[(int)itemId].UnLockFishingLevel > 0 && facility_id.GetItemList() != ItemList.FISHBAITFACTORY)
								{
									child.FindChild("Star").gameObject.SetActive(true);
									child.FindChild("Star/Level").GetComponent<TextMeshHelper>().SetText(itemListParam.Param[(int)itemId].UnLockLevel.ToString());
									child.FindChild("Fish").gameObject.SetActive(true);
									child.FindChild("Fish/Level").GetComponent<TextMeshHelper>().SetText(itemListParam.Param[(int)itemId].UnLockFishingLevel.ToString());
								}
								//魚餌工場の時は釣り解放のみ
								else if (facility_id.GetItemList() != ItemList.FISHBAITFACTORY) 
								{
									child.FindChild("Star").gameObject.SetActive(true);
									child.FindChild("Star/Level").GetComponent<TextMeshHelper>().SetText(itemListParam.Param[(int)itemId].UnLockLevel.ToString());
									child.FindChild("Fish").gameObject.SetActive(false);
								}
								else
								{
									child.FindChild("Fish").gameObject.SetActive(true);
									child.FindChild("Fish/Level").GetComponent<TextMeshHelper>().SetText(FishingController.GetFishingBaitParam(itemId).UnlockLevel.ToString());
									child.FindChild("Star").gameObject.SetActive(false);
								}
								break;

							case "ItemCount":
								child.gameObject.SetActive(false);
								break;
						}
					}

					numMenuItem++;
				}
				else
				{
					//空いてないやつ
					this.m_MenuItemButton[i].SetActive(false);
					// Hidden buttons also lose their collider, so they cannot take taps even if
					// something reactivates them.
					this.m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = false;
				}
			}
			else
			{
				//空いてないやつ
				this.m_MenuItemButton[i].SetActive(false);
				this.m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = false;
			}
		}

		// numMenuItem counts unlocked buttons plus at most one locked button, and it picks the
		// layout.
		SetUpMenuItemButton(numMenuItem, itemListParam, isFindFirstLockButton);
	}

	/// <summary>
	/// Layouts exist for 2, 3 and 4 buttons. Any other count uses the default two-row grid of up to
	/// 8 positions at 1.5 scale.
	/// </summary>
	private void SetUpMenuItemButton(int menuCount, ItemListParam param, bool isLockItem)
	{
		// Defaults used for 1 and for 5 to 8 visible buttons. Each case below replaces some of
		// them: 2 and 3 buttons get a 2x scale with moved key, star and count labels, and 4
		// buttons keep the default labels but sit in a single row at y 215.
		Vector2 scale = new Vector2(1.5f, 1.5f);
		Vector3 keyPosition			= new Vector3(-25f, 52f, -2f);		//鍵の位置
		Vector3 starPosition		= new Vector3(57f, -95f, -1f);		//解禁レベルの場所
		Vector3 fishingStarPosition = new Vector3(-5f, -95f, -1f);		//解禁釣りレベルの場所
		Vector3 countPosition		= new Vector3(40f, -50f, -3f);		//個数の場所
		Vector3 countScale			= Vector3.one;						//個数のScale

		Vector3[] buttonPosition = {
								new Vector3(-200f, 300f, 0f),	// 一列目1
								new Vector3(-70f, 300f, 0f),	// 一列目2
								new Vector3(60f, 300f, 0f),	// 一列目3
								new Vector3(190f, 300f, 0f),	// 一列目4
								new Vector3(-200f, 140f, 0f),	// 二列目1
								new Vector3(-70f, 140f, 0f),	// 二列目2
								new Vector3(60f, 140f, 0f),	// 二列目3
								new Vector3(190f, 140f, 0f),	// 二列目4
							  };

		switch (menuCount)
		{
			case 2:
				keyPosition			= new Vector3(-40f, 80f, -2f);
				starPosition		= new Vector3(80f, -140f, -1f);
				fishingStarPosition = new Vector3(5.4f, -140f, -1f);
				countScale			= new Vector3(1.5f, 1.5f, 1f);
				countPosition		= new Vector3(55f, -60f, -3f);
				// カスタマイズ(メニュー2つ用)
				scale = new Vector2(2f, 2f);
				buttonPosition[0] = new Vector3(-125f, 215f, 0f);
				buttonPosition[1] = new Vector3( 125f, 215f, 0f);
				break;
			case 3:
				keyPosition			= new Vector3(-40f, 80f, -2f);
				starPosition		= new Vector3(80f, -140f, -1f);
				fishingStarPosition = new Vector3(5.4f, -140f, -1f);
				countScale			= new Vector3(1.5f, 1.5f, 1f);
				countPosition		= new Vector3(55f, -60f, -3f);
				// カスタマイズ 3つ用
				scale            = new Vector2(2f, 2f);
				buttonPosition[0] = new Vector3(-175f, 215f, 0f);
				buttonPosition[1] = new Vector3(0f, 215f, 0f);
				buttonPosition[2] = new Vector3(175f, 215f, 0f);
				break;
			case 4:
				// カスタマイズ 4つ用
				scale = new Vector2(1.5f, 1.5f);
				buttonPosition[0] = new Vector3(-200f, 215f, 0f);
				buttonPosition[1] = new Vector3(-70f, 215f, 0f);
				buttonPosition[2] = new Vector3( 60f, 215f, 0f);
				buttonPosition[3] = new Vector3( 190f, 215f, 0f);
				break;
		}

		// Only the first menuCount buttons are repositioned. This assumes the visible buttons are
		// packed at the front, which holds because locked items after the first are hidden.
		for (int i = 0; i < menuCount; i++)
		{
			// Scale and rotation are reset so that earlier animations on the reused buttons leave
			// no trace.
			this.m_MenuItemButton[i].transform.localPosition = buttonPosition[i];
			this.m_MenuItemButton[i].transform.localScale = Vector3.one;
			this.m_MenuItemButton[i].transform.localEulerAngles = Vector3.zero;
			this.m_MenuItemButton[i].GetComponent<exSpriteBorder>().scale = scale;
			this.m_MenuItemButton[i].GetComponent<FacilityButton>().SetDefaultPos();

			//キーかどうか
			ItemList key = this.m_FacilityManager.m_ItemMenuList[i];

			ItemListParam.InnerClass keyParam = GameController.sInstance.m_ItemList.Param[(int)key];

			foreach (Transform child in this.m_MenuItemButton[i].transform)
			{

				switch (child.name)
				{
					case "Bg":

						exSpriteBorder border = child.GetComponent<exSpriteBorder>();

						// The border scale matches the button scale chosen for this layout.
						border.scale = scale;
						// When a locked button exists, it is the last counted one, so the last
						// slot is greyed instead of taking its palette color.
						if (i == menuCount - 1 && isLockItem != false)
						{
							border.color = new Color(0.5f, 0.5f, 0.5f, 1f);
						}
						else
						{
							// The color table has 8 entries, one per grid slot, so menuCount must
							// not exceed 8.
							border.color = m_MenuItemBGColors[i];
						}
						break;
					
					case "Item":

						exSprite itemSprite = child.GetComponent<exSprite>();
						itemSprite.scale = scale;
						break;

					case "Key":
						child.localPosition = keyPosition;
						child.FindChild("Star").localPosition = starPosition;
						Transform fishing = child.FindChild("Fish");
						// A fish label for an item with a fishing unlock level gets its own spot
						// next to the star. Otherwise it takes the star's position, so a lone fish
						// label sits where the star would be.
						if (param.Param[(int)key].UnLockFishingLevel > 0)
						{
							fishing.localPosition = fishingStarPosition;
						}
						else
						{
							fishing.localPosition = starPosition;
						}
						break;

					case "ItemCount":

						// Count labels are moved and scaled for the layout, for example 1.5x scale
						// at (55, -60) when there are 2 or 3 buttons.
						child.localPosition = countPosition;
						child.localScale = countScale;
						break;
				}
			}
		}
	}

	/// <summary>
	/// The cost is indexed by the current slot count, so going from 4 to 5 slots costs 20.
	/// </summary>
	private static int[] ADD_SPACE_RUBY_COUNT =
	{
		5, 5, 5, 5, 20, 50, 100, 150, 200, 200, 200
	};

	public static int GetAddSpaceRubyCount(int count)
	{
		// Counts past the table, 11 or more, return 999. SetReserveSpace never asks at 11, because
		// the add button is hidden at that cap.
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
	/// Picks the cook button icon sprite by facility id. Ids 33 and 24 share the scoop icon, and
	/// any unlisted id gets the plain "kakou_btnIcon".
	/// </summary>
	private string GetButtonIconName( int facilityId )
	{
		if( facilityId == 33 ){
			return "kakou_btnIcon_scoop";
		}else if( facilityId == 23 ){
			return "kakou_btnIcon_flower";
		}else if( facilityId == 25 ){
			return "kakou_btnIcon_jewelry";
		}else if( facilityId == 24 ){
			return "kakou_btnIcon_scoop";
		}
		return "kakou_btnIcon";
	}

	/// <summary>
	/// Redraws the cook button and the reservation area from the facility's slot count and its
	/// queue. With isAllSpriteRefreshed false only the newest entry reloads its icon and may get
	/// the star particle, and entries already shown keep their sprites.
	/// </summary>
	public void SetReserveSpace(List<FacilityWaitItem> reservedItems, bool isAllSpriteRefreshed)
	{
		// The cook button label changes to the reserve text as soon as anything is queued.
		this.m_Info.m_CookButtonText.SetTextByKeyString(reservedItems.Count > 0 ? "FACILITY_BUTTON_RESERVE" : "FACILITY_BUTTON_COOK");

		// 作業台専用なので暫定対応
		string spriteName = GetButtonIconName( m_FacilityManager.m_ProcessingFacilityId );

		// The sprite index is looked up by name in the cook button's own atlas.
		m_Info.m_CookButtonSprite.SetSprite(
			m_Info.m_CookButtonSprite.atlas,
			m_Info.m_CookButtonSprite.atlas.GetIndexByName(spriteName),
			false
			);

		// This check comes after the button sprite lookup above has already used
		// m_FacilityManager, so it does not guard that lookup.
		if (this.m_FacilityManager == null)
		{
			return;
		}

		// facilityCount is the number of slots the facility owns. Two rows are used once it
		// reaches half the frame count plus one: with 12 frames, 6 slots use only the top line and
		// 7 or more show both lines.
		int facilityCount = m_FacilityManager.GetFacilityReservableCount();

		// 11 is the slot cap. It must match the table length in ADD_SPACE_RUBY_COUNT and the 11
		// tested in StartMakeItem.
		int frameMaxEasy = 11;

		//表示するフレームの数
		int frameNum = this.m_ReserveFrameList.Length;

		//フレームの半分
		int frameAopHalf = frameNum / 2 + 1;

		//一段作戦上に出現 / 
		if (facilityCount < frameAopHalf)
		{
			//上側だけ出現
			this.m_ReserveBottomLine.SetActive(false);
			// A single row sits lower, at y 5. With two rows the top line moves up to y 81.
			this.m_ReserveTopLine.transform.localPosition = new Vector3(55, 5, 0);
		}
		else
		{
			//上下数vs
			this.m_ReserveBottomLine.SetActive(true);
			this.m_ReserveTopLine.transform.localPosition = new Vector3(55, 81, 0);
		}

		//容量限界の時はスペース追加ボタンきりー
		if (facilityCount == frameMaxEasy)
		{
			this.m_ReserveAddSpace.SetActive(false);

		}
		else
		{
			this.m_ReserveAddSpace.SetActive(true);
		}

		// Open slots show their frames, and the frame just after them holds the add button.
		// Example: with 5 slots, frames 0 to 4 show, frame 5 holds the button priced at
		// ADD_SPACE_RUBY_COUNT[5], which is 50, and later frames hide.
		for (int i = 0; i < frameNum; i++)
		{
			if (i < facilityCount)
			{
				//空き場所のフレームを表示 / 

				this.m_ReserveFrameList[i].gameObject.SetActive(true);

			}
			else if (i == facilityCount && facilityCount < frameMaxEasy)
			{
				//スペース追加ボタン出現
				this.m_ReserveAddSpace.transform.parent = this.m_ReserveFrameList[i].transform;
				// Set after the reparenting, so the offset is measured from the new frame.
				this.m_ReserveAddSpace.transform.localPosition = new Vector3(0f, 35f, -3f);

				this.m_ReserveAddSpaceRubyCount = GetAddSpaceRubyCount(facilityCount);

				this.m_ReserveAddSpaceRubyFont.SetText(this.m_ReserveAddSpaceRubyCount.ToString());
				// The badge widens with the digit count: 5 gives 80, 20 gives 90, and 150 gives
				// 105.
				this.m_ReserveAddSpaceRubyFont.transform.parent.GetComponent<exSpriteBorder>().width = (this.m_ReserveAddSpaceRubyCount >= 10 ? (this.m_ReserveAddSpaceRubyCount >= 100 ? 105 : 90) : 80);

				this.m_ReserveFrameList[i].gameObject.SetActive(true);
			}
			else
			{
				//フレームを非表示
				this.m_ReserveFrameList[i].gameObject.SetActive(false);
			}
		}

		//時間＆時短ボタンを難表示にする
		//いまのところ１つしか時間調理できない前提
		if (reservedItems.Count == 0)
		{
			// The skip button and the meter exist only while something is queued. SetTimer fills
			// them from the current job.
			this.m_ReserveShortTimeBtn.SetActive(false);
			this.m_ReserveGrowMeter.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			this.m_ReserveShortTimeBtn.SetActive(true);
			this.m_ReserveGrowMeter.transform.parent.gameObject.SetActive(true);
		}

		// The newest entry (Count minus 1) is always redrawn, and older entries only on a full
		// refresh. Example: 3 queued with false reloads only frame 2. An empty list makes Count
		// minus 1 equal -1, so every frame goes to the clearing branch.
		for (int i = 0; i < this.m_ReserveFrameList.Length; i++)
		{
			// 追加予定のリストと一番下に並んだリストが一致するタイミング
			// となるリストの配置にのみ星アニメーションを実施
			if( i == (reservedItems.Count-1) )
			{
				Transform child = this.m_ReserveFrameList[i].transform.FindChild("StarParticle");
				if( child != null )
				{
					// Removes the star effect left by an earlier call before deciding whether to
					// add a new one.
					Destroy(child.gameObject);
				}


				RefreshReserveFrame( i, reservedItems );

				// When called with false, earlier entries keep their sprites and only the newest
				// frame is reloaded.
				if( isAllSpriteRefreshed == false ){
					// The star particle appears only on an incremental update, and only for an
					// entry whose timeCoefficient is not 1.0.
					if (reservedItems[i].timeCoefficient != 1.0f)
					{
						OneShot particle = Object.Instantiate(m_EnhanceParticle);
						particle.transform.parent = this.m_ReserveFrameList[i].transform;
						particle.transform.name = "StarParticle";
						// Slot 0 gets a larger particle placed higher, to match its larger item
						// position.
						particle.transform.localPosition = (i!=0) ? new Vector3(0f, 30f, -10f) : new Vector3(0f, 60f, -10f);
						particle.transform.localScale = (i!=0) ? new Vector3(0.5f, 0.5f, 0.5f) : new Vector3(1f, 1f, 1f);
					}
				}
			}
			else if( i < reservedItems.Count && reservedItems[i].item != ItemList.NONE)
			{
				// 更新予約リストの数より、表示 Row のほうが少ない場合は画像読み込みを行う必要なし
				if( isAllSpriteRefreshed == true ){
					// A full refresh reloads every older entry. Entries whose item is NONE fall to
					// the clearing branch.
					RefreshReserveFrame(i, reservedItems);
				}
			}
			else{
				//アイテムアイコンを非表示にする
				this.m_ReserveItemList[i].gameObject.SetActive(false);

				//強化アイコンを非表示にする
				this.m_ReserveEnhanceFrameList[i].gameObject.SetActive(false);

				// Frames past the queue lose their icon and enhance mark and return to the default
				// color.
				this.m_ReserveFrameList[i].color = DEFAULT_RESERVE_FRAME_COLOR;
			}
		}
	}

	/// <summary>
	/// Reloads the icon for reserved entry i and queues it for FixedUpdate to reveal. The enhance
	/// frame shows only when the entry's timeCoefficient is not 1.0.
	/// </summary>
	private void RefreshReserveFrame( int i, List<FacilityWaitItem> reservedItems )
	{
		// Slot 0 is the item in production and sits higher than the queued items.
		this.m_ReserveItemList[i].transform.localPosition = (i!=0) ? RESERVE_ITEM_SUB_POS : RESERVE_ITEM_MAIN_POS;
		// Pending loads are cancelled first, because the frame may still be loading the entry that
		// used to be in this slot.
		m_ReserveItemList[i].CancelLoad();
		SpriteUtility.SetItemDynamicSprite(m_ReserveItemList[i], reservedItems[i].item);
		m_ReserveItemList[i].LoadDynamicSprite();
		m_ReserveItemList[i].GetComponent<Renderer>().enabled = false;
		m_UpdateSprites.Add( m_ReserveItemList[i] );

		this.m_ReserveFrameList[i].color = DEFAULT_RESERVE_FRAME_COLOR;

		this.m_ReserveEnhanceFrameList[i].gameObject.SetActive(reservedItems[i].timeCoefficient == 1.0f ? false : true);
	}

	/// <summary>
	/// Selects an item for the facility. It toggles the selected button, shows the name, time and
	/// materials in the info panel, records the needed counts and opens the stock shutter.
	/// StartMakeItem later works on the m_TargetItem stored here.
	/// </summary>
	public void SetTargetItem(ItemList item, int num, int facilityId)
	{
		m_TargetItem = item;
		ItemListParam itemListParam = GameController.sInstance.m_ItemList;

		// A new zeroed array, so counts from the previous selection never remain.
		m_NeedItemCount = new int[4] { 0, 0, 0, 0 };

		if (this.m_SelectButton != null)
		{
			this.m_SelectButton.GetComponent<FacilityButton>().ButtonUnSelect();
		}

		// The current button was unselected just above. Tapping the selected button again closes
		// the info panel and the shutter, and nothing is selected after that.
		if (m_SelectButton != null && this.m_SelectButton == this.m_MenuItemButton[num])
		{
			this.m_MenuItemButton[num].GetComponent<FacilityButton>().ButtonUnSelect();

			m_Info.m_GoodsInfromation.GetComponent<Animation>().Play("CloseDialog");
			ShutterParentManager.ResetSortFrame();
			ShutterNormalManager.sInstance.SetInnerShutter(null, null, false);
			m_SelectButton = null;
			return;
		}
		else
		{
			this.m_MenuItemButton[num].GetComponent<FacilityButton>().ButtonSelect();
			this.m_SelectButton = this.m_MenuItemButton[num];
		}
		// A yield above 1 adds the hold-count text after the item name.
		int itemCount = itemListParam.Param[(int)m_TargetItem].FacilityItemCount;

		m_Info.m_TargetName.SetTextByKeyString(m_TargetItem.ToString(), true, itemCount > 1 ? " " + string.Format(GameString.GetString("SHOP_HOLD_TEXT"), itemCount.ToString()) : string.Empty);
		// The newer wait time applies only when this facility matches the item's NewFacilityId.
		if (itemListParam.Param[(int)m_TargetItem].NewFacilityId == facilityId)
		{
			m_Info.m_TargetTime.SetText(UIUtility.ConvertTime((int)itemListParam.Param[(int)m_TargetItem].NewWaitTime));
		}
		else
		{
			m_Info.m_TargetTime.SetText(UIUtility.ConvertTime((int)itemListParam.Param[(int)m_TargetItem].WaitTime));
		}
		
		// These tables drive the stock shutter. The first holds the required materials, the second
		// the stock held for each fully unlocked menu item.
		Dictionary<ItemList, int> spriteCountTable = new Dictionary<ItemList, int>();
		// Filled after the material tables below, from the facility's whole menu list.
		Dictionary<ItemList, int> keySpriteCountTable = new Dictionary<ItemList, int>();

		//素材配列でわける
		if (itemListParam.Param[(int)m_TargetItem].AnyThingShopType == ShopType.NONE)
		{
			// All three cases fill the material slots the same way. EXPLORERTOOL also shows unlock
			// text when the item has no materials. Any AnyThingShopType other than NONE or FLOWER
			// skips material setup entirely.
			switch (itemListParam.Param[(int)m_TargetItem].ShopType)
			{
				//複数個素材パターン
				case ShopType.JEWELLERY:
					for (int i = 0; i < MAX_MATERIAL_NUMBER; i++)
					{
						// Picks the Material_n and MaterialCount_n field that matches slot i.
						ItemList material = i == 0 ? itemListParam.Param[(int)m_TargetItem].Material_0 :
											i == 1 ? itemListParam.Param[(int)m_TargetItem].Material_1 :
											i == 2 ? itemListParam.Param[(int)m_TargetItem].Material_2 :
													 itemListParam.Param[(int)m_TargetItem].Material_3;
						int material_count = i == 0 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_0 :
											 i == 1 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_1 :
											 i == 2 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_2 :
													  itemListParam.Param[(int)m_TargetItem].MaterialCount_3;

						if (material != ItemList.NONE)
						{
							foreach (Transform child in m_Info.m_Material[i].transform)
							{
								switch (child.name)
								{
									case "Number":
										child.GetComponent<TextMeshHelper>().SetText(material_count.ToString());
										break;
								}
							}

							// Dictionary.Add throws if one material appears in two slots of the
							// same item.
							spriteCountTable.Add(material, material_count);
							m_NeedItemCount[i] = material_count;

							m_Info.m_Material[i].SetSprite(material);
							m_Info.m_Material[i].gameObject.SetActive(true);
							m_Info.m_Material[i].GetComponent<Renderer>().enabled = false;
						}
						else
						{
							// Empty slots are hidden and need nothing when cooking.
							m_NeedItemCount[i] = 0;
							m_Info.m_Material[i].gameObject.SetActive(false);
						}
					}
					break;
				case ShopType.EXPLORERTOOL:

					for (int i = 0; i < MAX_MATERIAL_NUMBER; i++)
					{
						ItemList material = i == 0 ? itemListParam.Param[(int)m_TargetItem].Material_0 :
											i == 1 ? itemListParam.Param[(int)m_TargetItem].Material_1 :
											i == 2 ? itemListParam.Param[(int)m_TargetItem].Material_2 :
													 itemListParam.Param[(int)m_TargetItem].Material_3;
						int material_count = i == 0 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_0 :
											 i == 1 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_1 :
											 i == 2 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_2 :
													  itemListParam.Param[(int)m_TargetItem].MaterialCount_3;

						if (material != ItemList.NONE)
						{
							foreach (Transform child in m_Info.m_Material[i].transform)
							{
								switch (child.name)
								{
									case "Number":
										child.GetComponent<TextMeshHelper>().SetText(material_count.ToString());
										break;
								}
							}

							spriteCountTable.Add(material, material_count);
							m_NeedItemCount[i] = material_count;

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
					//何もないなら解禁方法を出す
					if (spriteCountTable.Count <= 0)
					{
						m_AccountText.gameObject.SetActive(true);
						// The text key is the item's enum name with "_DETAIL" appended.
						m_AccountText.text = GameString.GetString(m_TargetItem.ToString() + "_DETAIL");
					}
					else
					{
						m_AccountText.gameObject.SetActive(false);
					}
					break;
				case ShopType.MINERAL:
				default:
					//鉱物の判定がややこしい
					for (int i = 0; i < MAX_MATERIAL_NUMBER; i++)
					{
						ItemList material = i == 0 ? itemListParam.Param[(int)m_TargetItem].Material_0 :
											i == 1 ? itemListParam.Param[(int)m_TargetItem].Material_1 :
											i == 2 ? itemListParam.Param[(int)m_TargetItem].Material_2 :
													 itemListParam.Param[(int)m_TargetItem].Material_3;
						int material_count = i == 0 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_0 :
											 i == 1 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_1 :
											 i == 2 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_2 :
													  itemListParam.Param[(int)m_TargetItem].MaterialCount_3;

						if (material != ItemList.NONE)
						{
							foreach (Transform child in m_Info.m_Material[i].transform)
							{
								switch (child.name)
								{
									case "Number":
										child.GetComponent<TextMeshHelper>().SetText(material_count.ToString());
										break;
								}
							}

							spriteCountTable.Add(material, material_count);
							m_NeedItemCount[i] = material_count;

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
					break;
			}
		}
		else if(itemListParam.Param[(int)m_TargetItem].AnyThingShopType == ShopType.FLOWER)
		{
			#region お店の花カテゴリーや品種を生成

			/*初回クリック時はその場に、召喚入りと材料がランダムで作られ、リストにサムだけ格納される
			そのリストの中に無いアイテムの場合は召喚もされず、素材数も表示されない（現ゲーム同じ挙動）
			再度クリックされた場合は「もう一度流通入りしているお花」の素材のみが表示される

			リストの作り方：今現在ある倉庫のおしゃれ素材のみを基に抽選して並べる
			もう一度の作り方：リストの中からランダムで取ってくる*/

			//お買い得素材リストを新しく生成
			Dictionary<ItemList, int> randomLotGoodsDictionary = FlowerBedSettingsUtil.I.LotFloristGoods(m_TargetItem);
			// Every selection draws and saves a new lottery, so StartMakeItem checks against the
			// draw from the most recent selection.
			FlowerBedSettingsUtil.I.SaveLotFloristGoods(m_TargetItem, randomLotGoodsDictionary);

			//素材表示
			List<FlowerBedSettingsBase.GoodsMaterial> goodsMaterialList = FlowerBedSettings.FLORIST_GOODS_MATERIAL[m_TargetItem];

			// The goods material list is indexed 0 to 3, so it must hold at least
			// MAX_MATERIAL_NUMBER entries.
			for(int i = 0; i < MAX_MATERIAL_NUMBER; i++)
			{
				// The shown varieties and counts come from the static goods table, not from the
				// lottery result.
				var materialVariety = goodsMaterialList[i].Variety;
				var materialNum = goodsMaterialList[i].Count;

				//varietyがNONEなら素材無し
				if(materialVariety == FlowerBedSettingsBase.VARIETY.NONE)
				{
					m_NeedItemCount[i] = 0;
					m_Info.m_Material[i].gameObject.SetActive(false);
					// A NONE variety hides the slot, and its required count stays 0.
					continue;
				}

				foreach (Transform child in m_Info.m_Material[i].transform)
				{
					switch (child.name)
					{
						//素材表示
						case "Number":
							child.GetComponent<TextMeshHelper>().SetText(materialNum.ToString());
							break;
					}
				}

				m_NeedItemCount[i] = materialNum;

				// Flower materials use a sprite chosen by variety, not the item icon used in the
				// other branches.
				m_Info.m_Material[i].SetImage(FlowerBedUtil.I.GetFacilitySprite(materialVariety));
				m_Info.m_Material[i].gameObject.SetActive(true);
			}

			//必要素材の数で保存しなおす
			foreach (var flowerDataPair in randomLotGoodsDictionary)
			{
				// The shutter table is built from the lottery result and skips NONE keys.
				if (flowerDataPair.Key != ItemList.NONE)
				{
					spriteCountTable.Add(flowerDataPair.Key, flowerDataPair.Value);
				}
			}
			#endregion
		}

		{
			// 初回は買い物かごに新規登録を行う
			for (int i = 0; i < m_FacilityManager.m_ItemMenuList.Count; i++)
			{
				{
					//全部開放してるなら空の在庫を格納
					if (itemListParam.Param[(int)m_FacilityManager.m_ItemMenuList[i]].IsUnlockedLevel && FishingController.IsUnlockBait(m_FacilityManager.m_ItemMenuList[i]))
						keySpriteCountTable.Add(m_FacilityManager.m_ItemMenuList[i], PlayerController.GetItemCount(m_FacilityManager.m_ItemMenuList[i]));
				}
			}

			// The stock table counts only menu items that pass both the level unlock and the bait
			// unlock checks, for every facility type. The same two tables go to SetStepSort first
			// and then to AutoOpen.
			ShutterParentManager.sInstance.SetStepSort(true, spriteCountTable, keySpriteCountTable);

			ShutterParentManager.sInstance.AutoOpen(false, ShutterParentManager.ShutterType.NORMAL, spriteCountTable, keySpriteCountTable);

			OpenGoodsInformation();

			if (m_FacilityManager.IsBaitFactory())
			{
				if (m_AccountText != null)
				{
					// Bait factory only: replaces the account text with the item's "_TIPS" string.
					m_AccountText.text = GameString.GetString(m_TargetItem.ToString() + "_TIPS");
				}
			}
		}
	}

	private void OpenGoodsInformation()
	{
		//起動中は起動させない(ダブルクリックタイミングでおかしくならないように)
		if (Vector3.Distance(m_Info.m_GoodsInfromation.transform.localScale, Vector3.one) > 0.0f)
		{
			// A full scale means the panel is already open, so a second tap during a double click
			// does not restart the animation.
			m_Info.m_GoodsInfromation.GetComponent<Animation>().Play("OpenDialog");
		}
	}

	//調理ボタン
	public void StartMakeItem()
	{
		// Builds a table of missing materials, then checks three things in order: a free slot, an
		// available cat and no shortage. Only when all three pass does it hand the item to the
		// facility manager.
		ItemListParam		itemListParam	= GameController.sInstance.m_ItemList;
		Dictionary<ItemList, int>	missingItemDict = new Dictionary<ItemList, int>();
		
		//要素材
		//不足チェック

		// お花工場の場合は抽選済みの必要素材数で判定する
		if (itemListParam.Param[(int)m_TargetItem].AnyThingShopType == ShopType.FLOWER)
		{
			// Flower goods use the draw saved by the latest SetTargetItem for this item.
			Dictionary<ItemList, int> materialList = FlowerBedSettingsUtil.I.LoadLotFloristGoods(m_TargetItem);

			foreach (var pair in materialList)
			{
				ItemList material = pair.Key;
				int materialCout = pair.Value;

				if (material == ItemList.NONE) continue; 

				if (PlayerController.GetItemCount(material) < materialCout)
				{
					// Records the shortfall. For example, needing 5 while holding 2 records 3.
					missingItemDict.Add(material, materialCout - PlayerController.GetItemCount(material));
				}
			}
		}
		else
		{
			for (int i = 0; i < MAX_MATERIAL_NUMBER; i++)
			{
				ItemList material = i == 0 ? itemListParam.Param[(int)m_TargetItem].Material_0 :
									i == 1 ? itemListParam.Param[(int)m_TargetItem].Material_1 :
									i == 2 ? itemListParam.Param[(int)m_TargetItem].Material_2 :
												itemListParam.Param[(int)m_TargetItem].Material_3;
				int materialCout = i == 0 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_0 :
									i == 1 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_1 :
									i == 2 ? itemListParam.Param[(int)m_TargetItem].MaterialCount_2 :
												itemListParam.Param[(int)m_TargetItem].MaterialCount_3;

				if (material == ItemList.NONE) continue;

				if (PlayerController.GetItemCount(material) < materialCout)
				{
					missingItemDict.Add(material, materialCout - PlayerController.GetItemCount(material));
				}
			}
		}

		// The number of slots. There is room when it is greater than the number of jobs in
		// m_WaitTimeList.
		int availableCount = this.m_FacilityManager.GetFacilityReservableCount();

		//容量あり
		if (availableCount > this.m_FacilityManager.m_WaitTimeList.Count)
		{
			// Work can go ahead if any cat is free or one is already working at this facility.
			bool isCatBusy = CatController.IsAlreadyWorking(m_FacilityManager.gameObject);
			int FreeCatNum = PlayerController.GetFreeCatCount();
			
			//猫は稼働中でないなら余裕あり
			if ( FreeCatNum > 0 || isCatBusy )
			{
				//不足アイテムなし
				if (missingItemDict.Count == 0)
				{
					//倉庫を減らす
					if (this.m_FacilityManager.SetItem((int)m_TargetItem))
					{
						//強制召喚
						TouchController.sInstance.GoCat(m_FacilityManager.name);
						// The list is rebuilt after SetItem, so its last index is the entry just
						// queued.
						List<ItemList> itemList = new List<ItemList>();
						for (int i = 0; i < m_FacilityManager.GetWaitItemList().Count; i++)
						{
							itemList.Add(m_FacilityManager.GetWaitItemList()[i].item);
						}

						GameObject effect = GameObject.Instantiate(m_ReserveEffect);
						// The effect goes on the frame of the newest queued entry, which is the
						// count minus 1.
						effect.transform.parent = m_ReserveFrameList[itemList.Count - 1].transform;
						// The effect is positioned after reparenting, so the offset is relative to
						// the frame.
						effect.transform.localPosition = new Vector3(0f, 35f, -5f);
						//アイテム位置調整アニメ再生
						string AnimationParentName = itemList.Count == 1 ? "ReserveCropAnimation" : "ReserveCropChildAnimation";
						m_ReserveItemList[itemList.Count - 1].GetComponent<Animation>().Play(AnimationParentName);

					}

					// The tutorial is told of the cook tap even when SetItem returns false.
					TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_COOK);

				}
				else
				{
					//なんか足りない
					int i = 0;
					// Keys are numbered in the order the dictionary enumerates them: Item_0 with
					// ShortageCountItem_0, then Item_1 with ShortageCountItem_1, and so on.
					Dictionary<string, int> textSelectDataModel = new Dictionary<string, int>();
					foreach (ItemList key in missingItemDict.Keys)
					{
						textSelectDataModel.Add("Item_" + i.ToString(), (int)key);
						textSelectDataModel.Add("ShortageCountItem_" + i.ToString(), missingItemDict[key]);
						i++;
					}
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_FACILITY_ITEM, textSelectDataModel);
				}
			}
			else if (!isCatBusy && FreeCatNum < 1)
			{
				//足りない
				UIController.OpenCatEmptyDialog();
			}
			
			
		}
		else
		{
			// No free slot: the state becomes CLOSE, which resets the shutter sort, and the
			// full-facility caution dialog opens.
			this.SetUIState(UIState.CLOSE);
			Dictionary<string,int> textSelectDataModel=new Dictionary<string,int>();
			textSelectDataModel.Add("FacilityId", m_FacilityManager.m_ProcessingFacilityId);
			// The caution dialog gets 1 only when the facility is at the 11-slot cap, so it can
			// tell "expand" from "full".
			textSelectDataModel.Add("isFullExtend",m_FacilityManager.GetFacilityReservableCount() != 11 ? 0:1);
			// The caution dialog receives the facility id and whether the slot count is at the
			// cap.
			UIController.OpenCautionDialog(CautionDialog.CautionType.FULL_FACILITY, textSelectDataModel);
		}
	}

	/// <summary>
	/// フレームに残り時間を表示
	/// </summary>
	void SetTimer()
	{
		// Remaining time is the wait of the current job minus the time elapsed.
		float time = m_FacilityManager.m_WaitTime - m_FacilityManager.m_DeltaTime;
		// The float time is cast to int, so 15.7 s left shows as 15 s.
		m_ReserveGrowTimerFont.SetText(UIUtility.ConvertTime((int)time, false));
		// The meter fills as time runs down. With 60 s of wait and 15 s left, the x scale is 0.75.
		m_ReserveGrowMeter.scale = new Vector2(1 - time / m_FacilityManager.m_WaitTime, 1);

		// The skip cost is recomputed every frame from the remaining seconds, so the dialog opened
		// by ShortTimeBtn uses the latest price.
		m_ReserveShortTimeRubyCount = GameController.getShortageRubyCount((long)time);
		// The price text is written every frame alongside the cost.
		m_ReserveShortTimeRubyFont.SetText(m_ReserveShortTimeRubyCount.ToString());

	}

	private void FixedUpdate()
	{
		// Each physics step enables the renderer of any sprite in the queue whose dynamic load has
		// completed.
		SpriteUtility.RendererEnabledIfLoadCompleted(this.m_UpdateSprites);
	}

	private void Update()
	{
		// SetTimer runs only while something is queued. Because Unity calls Update only on an
		// active object, the Escape check below works only while the popup is shown.
		if (this.m_FacilityManager != null && this.m_FacilityManager.m_WaitTimeList.Count > 0)
		{
			this.SetTimer();
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnEscape();
		}
	}

	/// <summary>
	/// The queue of sprites waiting to be revealed, shared by SetUIData, RefreshReserveFrame,
	/// FixedUpdate and CloseUI.
	/// </summary>
	private List<exSprite> m_UpdateSprites = new List<exSprite>();

	private bool debug_flag = true;

	public void TurnUI()
	{
		//とりあえずターンしなくす。
		if (debug_flag)
		{
			// While debug_flag is true, a call only sets TURNEND, and the interpolation below does
			// not run.
			SetUIState(UIState.TURNEND);
			return;
		}

		// Each call moves the turn animation by 0.2, so one direction takes 5 calls.
		m_TurnDeltaTime += (m_TurnAnimFlag == false) ? 0.2f : -0.2f;

		// Vector2.Lerp clamps t to the range 0 to 1, so overshooting 1 at the turn point does not
		// overscale the sprites.
		m_BgWaku.scale = Vector2.Lerp(Vector2.one, new Vector2(0f, 1f), m_TurnDeltaTime);
		m_BgBase.scale = Vector2.Lerp(new Vector2(2f, 2f), new Vector2(0f, 2f), m_TurnDeltaTime);
		m_BgTile.scale = Vector2.Lerp(new Vector2(15f, 7.5f), new Vector2(0f, 7.5f), m_TurnDeltaTime);
		m_ArrowSprite.scale = Vector2.Lerp(Vector2.one, new Vector2(0f, 1f), m_TurnDeltaTime);

		// The direction flips once progress reaches 1. Returning to 0 resets the progress and
		// finishes the turn with TURNEND.
		if (m_TurnDeltaTime >= 1f && m_TurnAnimFlag == false)
		{
			m_TurnAnimFlag = true;
		}
		else if (m_TurnDeltaTime <= 0f && m_TurnAnimFlag == true)
		{
			m_TurnDeltaTime = 0f;
			m_TurnAnimFlag = false;
			SetUIState(UIState.TURNEND);
		}
	}

	/// <summary>
	/// Undoes OpenUI in order: stops pending sprite loads, resets the shutter, destroys the spawned
	/// objects, clears the selection, hides the popup, closes the shutter, restores the window
	/// type, notifies the tutorial and releases the textures.
	/// </summary>
	public void CloseUI()
	{
		//Spriteがロード中なら描画を止める
		for (int i=0; i<this.m_UpdateSprites.Count; ++i)
		{
			// Cancelling the loads and turning off the renderers keeps icons from appearing after
			// the popup has closed.
			this.m_UpdateSprites[i].CancelLoad();
			
			Renderer m_SpriteRenderer = m_UpdateSprites[i].GetComponent<Renderer>();
			m_UpdateSprites[i].GetComponent<Renderer>().enabled = false;

		}
		this.m_UpdateSprites.Clear();
		
		if (ShutterParentManager.sInstance != null)
		{
			ShutterParentManager.ResetSortFrame();
		}

		foreach (GameObject obj in m_UseItemObjList)
		{
			Destroy(obj);
		}
		m_UseItemObjList.Clear();

		// Restarts the delayed close counter, so the next CloseUIDelay sequence counts from zero.
		m_CloseDelayDeltaTime = 0f;

		this.m_SelectButton = null;

		m_ReserveAnimation.Close();
		// The info panel is left at zero scale, which lets OpenGoodsInformation replay its open
		// animation next time.
		m_Info.m_GoodsInfromation.transform.localScale = new Vector3(0f, 0f, 1f);

		this.gameObject.SetActive(false);

		// Closes the shutter that SetTargetItem opened through ShutterParentManager.
		UIController.CloseShutter(true);

		// The window type is restored only after the bait factory popup, only when FishingPoint is
		// not active and only when the window is not set to PUTAWAY.
		if (m_FacilityManager != null && m_FacilityManager.IsBaitFactory() && !FishingPoint.IsActive)
		{
			if (UIWindowInGameSceneSwitcher.I.GetWindowType() != WindowType.PUTAWAY)
			{
				UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
			}
		}

		TutorialController.OnPopUpClose(Tutorial.PopupType.FACILITY);

		// This pairs with the single retain in OpenUI, so a repeated close does not release twice.
		if (this.m_UIOpenCount > 0)
		{
			--this.m_UIOpenCount;
			TextureManager.Releases(this.m_UsedMaterials);

		}
	}

	public void CloseUIDelay()
	{
		// This adds a fixed 0.1 per call, not elapsed time, so with an end time of 5 it closes
		// after 50 calls.
		this.m_CloseDelayDeltaTime += 0.1f;
		// Reaching the threshold only sets the state to CLOSE. It does not call CloseUI.
		if (m_CloseDelayDeltaTime >= this.m_CloseDelayEndTime)
		{
			SetUIState(UIState.CLOSE);
		}
	}

	/// <summary>
	/// Same as the overload above, but with the threshold given by the caller. It shares the same
	/// counter, so a delay of 1 takes 10 calls.
	/// </summary>
	public void CloseUIDelay(float delay)
	{
		this.m_CloseDelayDeltaTime += 0.1f;
		if (m_CloseDelayDeltaTime >= delay)
		{
			SetUIState(UIState.CLOSE);
		}
	}

	/// <summary>
	/// Stores the state. TURNBOARD also hides the front page, and CLOSE also resets the shutter
	/// sort.
	/// </summary>
	public void SetUIState(UIState state)
	{
		if (state == UIState.TURNBOARD)
		{
			this.m_FrontPage.SetActive(false);
		}
		else if(state == UIState.CLOSE)
		{
			ShutterParentManager.ResetSortFrame();
		}

		this.m_UIState = state;
	}

	public UIState GetUIState()
	{
		return this.m_UIState;
	}

	public FacilityUIBoardState GetUIBoardState()
	{
		return this.m_UIBoardState;
	}

	/// <summary>
	/// Adds a slot through the manager and redraws the reservation area in full, so the add button
	/// moves along and shows the next price.
	/// </summary>
	public void AddSpace()
	{
		this.m_FacilityManager.AddFacilityCount();
		this.SetReserveSpace(this.m_FacilityManager.GetWaitItemList(), true);

	}

	public void SendAddSpaceActionLog( string useRuby )
	{
		this.m_FacilityManager.SendAddFacilityCountActionLog( useRuby );
	}

	/// <summary>
	/// Only sets a flag on the manager, so the time skip itself happens in the manager.
	/// </summary>
	public void SkipTime()
	{
		this.m_FacilityManager.SetShortTimeFlag();
	}

	public void SkipTimeAll()
	{
		this.m_FacilityManager.SetShortTimeAllFlag();
	}

	public void SendSkipTimeActionLog( bool isSkipAll, string useRuby, UseRubyType useRubyType )
	{
		if( this.m_FacilityManager != null )
		{
			this.m_FacilityManager.SendSkipTimeActionLog( isSkipAll, useRuby, useRubyType );
		}
	}

	private string ConvertTimer(int time, bool languageFlag = false)
	{
		// For example, 3725 s gives 1 h, 2 min and 5 s, shown as "01:02:05". The hour part is left
		// out when it is zero.
		int hour = time / (60 * 60);
		int mi = (time - hour * 60 * 60) / 60;
		int se = time - hour * 60 * 60 - mi * 60;

		string timer = string.Empty;

		// The language format leaves out zero parts, so 3600 gives the hour text alone and 0 gives
		// an empty string. The other format always shows minutes and seconds, so 0 gives "00:00".
		if (languageFlag)
		{
			if (hour > 0)
			{
				timer += hour.ToString() + GameString.GetString("HOUR");
			}
			if (mi > 0)
			{
				timer += mi.ToString() + GetMinutesType(mi);

			}
			if (se > 0)
			{
				timer += se.ToString() + GameString.GetString("SECOND");
			}
		}
		else
		{
			if (hour > 0)
			{
				timer += ZeroCheck(hour) + ":";
			}
			timer += ZeroCheck(mi) + ":";
			timer += ZeroCheck(se);
		}
		return timer;

	}

	private string ZeroCheck(int num)
	{
		// Pads to two digits: 9 gives "09", and 12 stays "12".
		if (num < 10)
		{
			return "0" + num.ToString();
		}

		return num.ToString();
	}

	private string GetMinutesType(int m)
	{
		//１分とそれ以外で单语不同（めんど）

		int n = m - ((m / 10) * 10);

		// n is the last digit of the minutes. A last digit of 2, 5, 7 or 9 uses MINUTES1, so 25
		// uses MINUTES1 and 11 uses MINUTES2.
		switch (n)
		{
			case 2:
			case 5:
			case 7:
			case 9:
				return GameString.GetString("MINUTES1");
		}

		return GameString.GetString("MINUTES2");
	}

	public void OnEscape()
	{
		// 前面にダイアログがある場合は処理を行わない
		if (Singleton<DialogManager>.I.ForefrontPanel == null)
		{
			// Tap, escape key and enhance button all close through here, so the close and the
			// tutorial hooks run only when no dialog sits in front.
			TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_CLOSE);
			this.CloseUI();

			// Until the LetsExplorer tutorial ends, closing notifies it and skips it if a jewelry
			// item already exists.
			if (!TutorialController.IsTutorialEnd("LetsExplorer"))
			{
				Tutorial_LetsExplorer.OnColseJewelryStudio();
				if (Tutorial_LetsExplorer.IsExistJewelryItem())
				{
					Tutorial_LetsExplorer.OnTutorialSkip();
				}
			}
		}
	}

	/// <summary>
	/// Set by SetTargetItem and read by StartMakeItem, so cooking always uses the last selected
	/// item.
	/// </summary>
	[HideInInspector]
	public ItemList m_TargetItem;

	[SerializeField]
	private OneShot m_EnhanceParticle;
	/// <summary>
	/// Textures retained in OpenUI and released in CloseUI, guarded by m_UIOpenCount.
	/// </summary>
	[SerializeField]
	private Material[] m_UsedMaterials;

	/// <summary>
	/// ページ追加ボタンを押した時
	/// </summary>
	private void AddPage()
	{
		// Wraps to page 0 when the next page would run past the end of the list. With 8 buttons
		// and 10 items, page 0 goes to 1, then back to 0.
		if ( m_FacilityManager.m_ItemMenuList.Count < m_MenuItemButton.Length * ( m_Page + 1 ) )
		{
			// Wrapping back to page 0 also brings back the add button and hides the back button in
			// SetPagingUI.
			m_Page = 0;
		}
		else
		{
			m_Page++;
		}

		SetPagingUI();
	}

	/// <summary>
	/// ページ戻るボタンを押した時
	/// </summary>
	private void DegPage()
	{
		// Going back from page 0 jumps to a computed last page. With 8 buttons and 10 items that
		// is 10 % 8 - 1, which gives page 1.
		if ( m_Page - 1 < 0 )
		{
			//0番目に戻るが最後のページがレア素材を含む場合があるので計算して戻す。
			m_Page = m_FacilityManager.m_ItemMenuList.Count % m_MenuItemButton.Length - 1;
		}
		else
		{
			m_Page--;
		}

		SetPagingUI();
	}
	
	[System.Serializable]
	public class EnhanceUI
	{
		/// <summary>
		/// Shown or hidden in OpenUI depending on canEnhance and whether the FacilityEnhance
		/// tutorial has ended.
		/// </summary>
		public GameObject m_BaseButton;
		public float m_StarWidth;
		public List<exSprite> m_UnlockStars = new List<exSprite>();
		public List<exSprite> m_LockStars = new List<exSprite>();
	}

	//----------------
	//
	// 工場LVUP
	//
	//----------------
	[SerializeField]
	private EnhanceUI m_EnhanceUI = new EnhanceUI();

	/// <summary>
	/// レベルの表示を行う
	/// </summary>
	void SetEnhanceLevel()
	{
		// StarCount is the total number of abilities and decides how many lock stars show.
		// UnlockStars decides how many unlocked stars show on top of them.
		int StarCount = FacilityEnhanceUtil.GetAllAbilitiesCount(m_FacilityManager.m_ProcessingFacilityItemList) ;
		int UnlockStars = FacilityEnhanceUtil.GetUnlockedStarCount((FACILITY_ID)m_FacilityManager.m_ProcessingFacilityId);
		// Stars are spread evenly across m_StarWidth, centered on zero. With a width of 100 and 5
		// stars they sit 25 apart, from -50 to 50.
		float starSpace = (StarCount > 1) ? m_EnhanceUI.m_StarWidth / (StarCount - 1) : 0f;
		// A single star gets spacing 0 and position 0, so it sits in the center.
		float starPosX = (StarCount > 1) ? m_EnhanceUI.m_StarWidth / 2 * -1 : 0f;

		//星列がない場合は生成
		if (m_EnhanceUI.m_LockStars == null || m_EnhanceUI.m_LockStars.Count == 0)
		{
			m_EnhanceUI.m_LockStars = new List<exSprite>();
			// When the serialized lists are empty they are filled from the hierarchy. The children
			// must be named Star0, Star1 and so on, one for each child index.
			for (int i = 0; i < transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsLock").childCount; i++)
			{
				m_EnhanceUI.m_LockStars.Add(transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsLock/Star"+ i).GetComponent<exSprite>());
			}
		}
		if (m_EnhanceUI.m_UnlockStars == null || m_EnhanceUI.m_UnlockStars.Count == 0)
		{
			m_EnhanceUI.m_UnlockStars = new List<exSprite>();
			for (int i = 0; i < transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsUnlock").childCount; i++)
			{
				m_EnhanceUI.m_UnlockStars.Add(transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsUnlock/Star" + i).GetComponent<exSprite>());
			}
		}


		// Every star is hidden first, so a facility with fewer stars than the previous one leaves
		// none behind.
		foreach (var star in m_EnhanceUI.m_LockStars){
			star.gameObject.SetActive(false);
		}
		foreach (var star in m_EnhanceUI.m_UnlockStars)
		{
			star.gameObject.SetActive(false);
		}

		// StarCount and UnlockStars must not exceed the number of star sprites, or the list index
		// throws.
		for (int i = 0; i < StarCount; i++)
		{

			m_EnhanceUI.m_LockStars[i].gameObject.SetActive(true);
			m_EnhanceUI.m_LockStars[i].transform.localPosition = new Vector3(starPosX + starSpace * i,0f,-1f);
		}
		for (int i = 0; i < UnlockStars ; i++)
		{
			m_EnhanceUI.m_UnlockStars[i].gameObject.SetActive(true);
			// Unlocked stars use the same x positions as lock stars, so the first UnlockStars lock
			// stars are covered by unlocked ones.
			m_EnhanceUI.m_UnlockStars[i].transform.localPosition = new Vector3(starPosX + starSpace * i, 0f, -1f);
		}
	}
}
