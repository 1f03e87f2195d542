/*
 * Shows a popup that lists fishing routes as paged buttons, lets the player select one, and opens
 * an info panel to start fishing on it. When the boat in use is broken, it shows a single boat
 * button with a repair panel and material costs instead. SetDialog builds the page from
 * FisheryController's sorted route list. Button callbacks send taps to _TapRouteButton, which
 * tracks the selection and refreshes the panel through SetInfoDialog. Start and Repair pass the
 * request to FisheryManager and close the popup after a delay. Materials in m_usedMaterial are
 * retained on opening and released in CloseUI, so every open needs a matching close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FisheryBoatDialog : MonoBehaviour
{
	static private float UPDATE_TIME_INTERVAL = 1f;

	static private FisheryBoatDialog _sInstance;
	/// <summary>
	/// Looks up the component under "UI/FisheryPopup" on first read and caches it. GameObject.Find
	/// only sees active objects, so "UI" must be active the first time this is read.
	/// </summary>
	static public FisheryBoatDialog sInstance
	{
		get
		{
			if (_sInstance == null)
			{
				_sInstance = GameObject.Find("UI").transform.Find("FisheryPopup").GetComponent<FisheryBoatDialog>();
			}

			return _sInstance;
		}
	}

	// Have to release material by ourself.
	public Material[]			m_usedMaterial;

	/// <summary>
	/// The currently highlighted slot, or null when nothing is selected. SetDialog clears it on a
	/// full reset, and _TapStartButton and GetSelectedRoute read it without a null check.
	/// </summary>
	private FacilityButtonExtend	m_SelectingButton;
	/// <summary>
	/// Only set in the normal (not broken) mode, from m_RouteList keyed by the item's string name.
	/// </summary>
	private FisheryModel.RouteInfo	m_SelectingRoute;
	public Vector3                 m_countPopupOffset = new Vector3(0f, 5f, 0f);

	private exSpriteBorder			m_TimerMeter;
	private TextMeshHelper			m_TimeCounter;
	// Next finish time in unix time.
	private long					m_FinishTime;
	//一時停止中のとき、実施に修復完了するまでの時間
	private long					m_RodRepairFullTime;
	private int						m_ShortageRubyCount;
	private TextMeshHelper			m_ShortageRubyCountText;

	/// <summary>
	/// Zero-based page index; the first route shown on a page is at m_Page * m_AllButtonCount in
	/// the sorted list.
	/// </summary>
	private int						m_Page;
	/// <summary>
	/// Number of slots per page, taken from the child count of Menu/FrontPage, so it follows the
	/// prefab.
	/// </summary>
	private int						m_AllButtonCount;

	private float					m_IntervalCounter;		/// Time counter to reduce to update route button's time.

	/// <summary>
	/// Caches child components by path; a renamed or missing child makes GetComponent run on null
	/// and throw here.
	/// </summary>
	void Awake()
	{
		m_TimerMeter			= transform.FindChild("Info/TimeMeter/MeterBtm/MeterMid").GetComponent<exSpriteBorder>();
		m_TimeCounter			= transform.FindChild("Info/TimeMeter/MeterBtm/Count").GetComponent<TextMeshHelper>();
		m_ShortageRubyCountText	= transform.FindChild("Info/TimeMeter/ShortTimeBtn/RubyBase/Number").GetComponent<TextMeshHelper>();
		m_AllButtonCount		= transform.FindChild("Menu/FrontPage").childCount;
	}

	#region Callbacks
	/// <summary>
	/// Only slots carrying FacilityButtonExtend react on press; every other control is handled on
	/// release by its GameObject name.
	/// </summary>
	public void ButtonPressed(ButtonManager iButton)
	{
		FacilityButtonExtend button = iButton.GetComponent<FacilityButtonExtend>();
		if (button != null)
		{
			_TapRouteButton(button);
		}
	}

	/// <summary>
	/// Dispatches on the released button's name, so renaming a button in the prefab silently
	/// disconnects it.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			CloseUI();
			break;
		case "StartButton":
			_TapStartButton();
            if (!TutorialController.IsTutorialEnd("LetsFishery"))
            {
                Tutorial_LetsFishery.OnTapStartFishery();
            }
			break;
		case "RepairButton":
			_TapRepairButton();
			break;
		case "ShortTimeBtn":
			break;
		case "AddPage":
			AddPage();
			break;
		case "DegPage":
			DegPage();
			break;
		default:
			break;
		}
	}
	#endregion

	/// <summary>
	/// Waits half a second before closing; started after a fishing start or a repair request.
	/// </summary>
	private IEnumerator WaitCloseUI()
	{
		yield return new WaitForSeconds(0.5f);
		// Close FishingRodDialog.
		CloseUI();
	}

	#region UI Appear/Disappear
	/// <summary>
	/// Textures are released only while active, which pairs with the retain in SetDialog on first
	/// opening; the early return then keeps a second close from resetting buttons, windows or music
	/// again.
	/// </summary>
	public void CloseUI()
	{
		if(gameObject.activeSelf)
		{
			_UnloadTexture();
		}

		if (!gameObject.activeSelf) { return; }

		// Reset each button style.
		foreach (Transform routeButton in sInstance.transform.FindChild("Menu/FrontPage"))
		{
			routeButton.GetComponent<FacilityButtonExtend>().ResetButtonStyle();
		}

		gameObject.SetActive(false);
		transform.FindChild("Count").GetComponent<FisheryBoatCountPopUp>().Close();

		UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
		SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
		// Fades the current music out over one second, then fades the main theme back in.
		sound.FadeoutBGM(1f, delegate() { EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, SoundManager.GetMainBGM()); });
	}

	/// <summary>
	/// Moves to the next page and wraps to page 0 once the current page already reaches past the
	/// end. With 10 routes and 4 slots: page 0 → 1 (10 &lt; 4 is false), 1 → 2 (10 &lt; 8 is
	/// false), 2 → 0 (10 &lt; 12 is true).
	/// </summary>
	private void AddPage()
	{
		if( FisheryController.sInstance.m_RouteList.Count < m_AllButtonCount * (m_Page + 1) )
		{
			m_Page = 0;
		}
		else
		{
			m_Page++;
		}

		SetDialog();
	}

	/// <summary>
	/// Moves back one page; from page 0 it jumps to (route count % slots) − 1, e.g. 10 routes and 4
	/// slots give 10 % 4 − 1 = 1.
	/// </summary>
	private void DegPage()
	{
		if (m_Page -1 < 0)
		{
			m_Page = ( FisheryController.sInstance.m_RouteList.Count % m_AllButtonCount ) - 1;
		}
		else
		{
			m_Page--;
		}
		
		SetDialog();
	}

	/// <summary>
	/// Builds or refreshes the popup. With resetUIStyle true it reopens fully: it collapses the
	/// panels, clears the selection, reopens the boat count popup, reassigns slot items and
	/// repositions and animates the buttons. With false it only rewrites icons and labels and keeps
	/// the current selection.
	/// </summary>
	public void SetDialog(bool resetUIStyle = true)
	{
        // Flies the camera to a point above and beside the bollard.
        GameCamera.MoveHighSpeed(FisheryController.sInstance.m_Bollard.transform.position + new Vector3(-2, 6.5f, 0), 8f, null);
		UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.FISHING);

		// Initialize dialog.
		if (!FisheryManager.IsBrokenUsingBoat())
		{
			SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
			sound.FadeoutBGM(0.5f, delegate() { EL_Singleton<SoundManager>.GetInstance().StopAllSE(); EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_Fishing_DL); });
		}

		// Active state is captured before activation so textures are retained only when the popup
		// was closed, matching the single release in CloseUI.
		bool wasActive = gameObject.activeSelf;
		gameObject.SetActive(true);

		// Initialize counters.
		if (!wasActive) _LoadTexture();

		Transform info		= sInstance.transform.FindChild("Info");
		Transform boatCount	= sInstance.transform.FindChild("Count");
		if(resetUIStyle )
		{
			// Scale zero hides the panels; SetInfoDialog treats a scale near (0,0,1) as closed and
			// then plays OpenDialog.
			info.localScale	= new Vector3(0, 0, 1);
			m_SelectingButton	= null;
			m_SelectingRoute	= null;
			boatCount.localScale = new Vector3(0, 0, 1);

			GameObject boatObject = FisheryController.GetUsingBoatObject();
			if (boatObject != null)
			{
				FisheryBoat boat = boatObject.GetComponent<FisheryBoat>();
				transform.FindChild("Count").GetComponent<FisheryBoatCountPopUp>().Open(boatObject.transform.position + boat.m_PopupOffset);
			}
		}

		// Set each button.
		Transform menu	= sInstance.transform.FindChild("Menu");
		// The back arrow shows beyond page 0; the forward arrow stays hidden unless the loop below
		// finds more routes than fit.
		menu.FindChild("DegPage").gameObject.SetActive(m_Page > 0);
		menu.FindChild("AddPage").gameObject.SetActive(false);
		int	buttonCount	= 0;						// It is used when displaying pages.
		// Number of sorted entries to skip before filling; page 1 with 4 slots skips the first 4.
		int	offset		= m_Page * m_AllButtonCount;	// If you are not on the first page, you should not display this page.

		if (! FisheryManager.IsBrokenUsingBoat())
		{
            foreach (var pair in FisheryController.sInstance.m_RouteListIndexSorted)
            {
				// If you are not on the first page, you should not display this page.
				if(offset > 0){offset--;continue;}

				// Meeting one more route after all slots are filled shows the forward arrow, so it
				// appears only when at least one route follows.
				if(buttonCount >= m_AllButtonCount)
				{
					menu.FindChild("AddPage").gameObject.SetActive(true);
					break;
				}

                ItemList routeItem = GameController.GetItemNameByName(pair.Key);

                // Slots are filled in order as Button_0, Button_1 and so on, indexed by
                // buttonCount.
                Transform button = menu.FindChild("FrontPage/Button_" + buttonCount);
                ItemIconSprite icon = button.FindChild("Item").GetComponent<ItemIconSprite>();
                icon.SetSprite(routeItem, null);
                icon.SetColor( new Color32(255, 255, 255, 255));
                Transform batsu = button.Find("Batsu");
                if(batsu != null)
                {
                    batsu.gameObject.SetActive(false);
                }

				// make this button new.

				Transform bg = button.FindChild("Bg");
				bg.gameObject.SetActive(false);

				// The New marker stays hidden once the route has been tapped or when it is the
				// route already in use.
				if(pair.Value.hasTapped || routeItem == FisheryController.sInstance.m_UsingRoute)
				{
					button.FindChild("New").gameObject.SetActive(false);
				}
				else
				{
					button.FindChild("New").gameObject.SetActive(true);
				}

				// Set using boat infomation.
				string usingBoatName = FisheryController.sInstance.m_UsingBoat.ToString();
				TextMeshHelper boatNameLabel = info.Find("Name").GetComponent<TextMeshHelper>();
				boatNameLabel.SetTextByKeyString(usingBoatName);

				TextMeshHelper boatCounter = boatCount.Find("CounterFont").GetComponent<TextMeshHelper>();
				string usingCount = FisheryController.GetUsingBoatCount().ToString();
				// Inserts the boat count, wrapped in a red color tag, into the localized counter
				// format.
				string countString = string.Format(GameString.GetString("FISHINGROD_DIALOG_COUNTER", false, true), "<color='#ff0000'>" + usingCount + "</color>");
				boatCounter.SetText(countString);

				ItemIconSprite boatIcon = boatCount.Find("Item").GetComponent<ItemIconSprite>();
				boatIcon.SetSprite(FisheryController.sInstance.m_UsingBoat, null);

                if(resetUIStyle)
                {
                    // Set button infomation.
                    button.GetComponent<FacilityButtonExtend>().SetItem(routeItem);
                }

                buttonCount++;
            }
		}
		else
		{
			// Broken mode uses only slot 0, showing the boat's "_BROKEN" image with Bg and Batsu
			// on. On a full reset it also auto-selects that slot so the repair panel opens at
			// once.
			buttonCount = 1;

			// If the boat is broken, display boat button.
			ItemList usingBoat = FisheryController.sInstance.m_UsingBoat;

			Transform button = menu.FindChild("FrontPage/Button_0");
			ItemIconSprite icon = button.FindChild("Item").GetComponent<ItemIconSprite>();
			icon.SetImage(usingBoat.ToString()+"_BROKEN", null);
			Transform bg = button.FindChild("Bg");
			bg.gameObject.SetActive(true);
			button.FindChild("New").gameObject.SetActive(false);
			
			TextMeshHelper counter = boatCount.Find("CounterFont").GetComponent<TextMeshHelper>();
			string currentCount = FisheryController.GetUsingBoatCount().ToString();
			string newString = string.Format(GameString.GetString("FISHINGROD_DIALOG_COUNTER", false, true), "<color='#ff0000'>" + currentCount + "</color>");
			counter.SetText(newString);

			ItemIconSprite item = boatCount.Find("Item").GetComponent<ItemIconSprite>();
			item.SetSprite(FisheryController.sInstance.m_UsingBoat, null);

            GameObject batsu = button.Find("Batsu").gameObject;
            if (batsu != null)
            {
                batsu.SetActive(true);
            }

			if(resetUIStyle )
			{
				button.GetComponent<FacilityButtonExtend>().SetItem(usingBoat);

				// Determine the data of the button to select button to be selected automatically.
				_TapRouteButton(button.GetComponent<FacilityButtonExtend>());
			}

		}

		// Set default position of route buttons to use animation.
		if(resetUIStyle )
		{
			// Every slot is repositioned from the number of visible buttons; slots at or past
			// buttonCount are hidden. Broken mode passes an extra 0.8f to SetDefaultPos.
			for (var i = 0; i < m_AllButtonCount; i++)
			{
				Transform button = menu.FindChild("FrontPage/Button_" + i);
                if (button != null)
                {
                    if (!FisheryManager.IsBrokenUsingBoat())
                    {
                        button.GetComponent<FacilityButtonExtend>().SetDefaultPos(buttonCount, i);
                    }
                    else
                    {
                        button.GetComponent<FacilityButtonExtend>().SetDefaultPos(buttonCount, i, 0.8f);
                    }
                    this.SetButtonOptionPosition(button, buttonCount);
                    button.gameObject.SetActive(i < buttonCount);
                }
			}
		}

		// Display dialog.
		if(resetUIStyle && transform.localScale != new Vector3(1, 1, 1))
		{
			transform.FindChild("Menu").GetComponent<Animation>()["OpenDialog"].time = 0.0f;
			transform.FindChild("Menu").GetComponent<Animation>().Play("OpenDialog");
		}

		if (! FisheryManager.IsBrokenUsingBoat())
		{
			if (!TutorialController.IsTutorialEnd("LetsFishery"))
			{
				Tutorial_LetsFishery.OnTapFisheryBoat();
			}
		}
		else
		{
			if (!TutorialController.IsTutorialEnd("RepairFishery"))
			{
				Tutorial_RepairFishery.OnTapBrokenBoat();
			}
		}
	}

    /// <summary>
    /// Places the New and Batsu markers by the number of visible buttons: 0–1, 2–3 and 4 or more
    /// each get their own offset; e.g. 3 buttons put New at (50, −60, −2).
    /// </summary>
    private void SetButtonOptionPosition(Transform button, int count)
    {
        button.FindChild("New").localPosition = (count >= 2)? ((count >= 4)? new Vector3(30f, -40f, -2f) : new Vector3(50f, -60f, -2f)) : new Vector3(60f, -70f, -2f);
        button.FindChild("Batsu").localPosition = (count >= 2) ? ((count >= 4) ? new Vector3(-40f, 60f, -2f) : new Vector3(-50f, 80f, -2f)) : new Vector3(-60f, 90f, -2f);
    }
	#endregion

	/// <summary>
	/// In normal mode it marks the route as tapped, hides its New marker and toggles: tapping the
	/// selected slot again deselects it, and tapping another moves the highlight. In broken mode a
	/// repeated tap keeps the slot selected. Either way the info panel is refreshed afterwards.
	/// </summary>
	private void _TapRouteButton(FacilityButtonExtend button)
	{
		if (!FisheryManager.IsBrokenUsingBoat())
		{
            FisheryController.sInstance.m_RouteList[button.GetItem().ToString()].hasTapped = true;
			button.transform.FindChild("New").gameObject.SetActive(false);


            // Change style of selected button.
            if (m_SelectingButton == null)
			{
				button.ButtonSelect();
				m_SelectingButton = button;
                m_SelectingRoute = FisheryController.sInstance.m_RouteList[button.GetItem().ToString()];
			}
			else if (m_SelectingButton == button)
			{
				button.ButtonUnSelect();
				m_SelectingButton = null;
				m_SelectingRoute = null;
			}
			else
			{
				button.ButtonSelect();
				m_SelectingButton.ButtonUnSelect();
				m_SelectingButton = button;
                m_SelectingRoute = FisheryController.sInstance.m_RouteList[button.GetItem().ToString()];
			}
		}
		else
		{
			if (m_SelectingButton == null)
			{
				button.ButtonSelect();
				m_SelectingButton = button;
			}
			else if (m_SelectingButton == button)
			{
				button.ButtonSelect();
				m_SelectingButton = button;
			}
			else
			{
				button.ButtonSelect();
				m_SelectingButton.ButtonUnSelect();
				m_SelectingButton = button;
			}
		}

		// Change info dialog by selected button.
		SetInfoDialog();
	}

	/// <summary>
	/// Starts fishing on the selected route only if its NeedPeople is no more than the free cat
	/// count; otherwise the no-free-cat dialog opens and the popup stays.
	/// </summary>
	private void _TapStartButton()
	{
        if (FisheryController.sInstance.GetRouteParamByRouteName(m_SelectingButton.GetItem()).NeedPeople <= PlayerController.GetFreeCatCount())
        {
            FisheryManager.sInstance.StartFishing(m_SelectingButton.GetItem());
            StartCoroutine(WaitCloseUI());
        }
        else 
        { 
            // 猫人の空きがありません、みたいなダイアログ
            UIController.OpenCatEmptyDialog();
        }
	}

	/// <summary>
	/// Requests the repair, closes the popup after the delay and advances the repair tutorial.
	/// </summary>
	private void _TapRepairButton()
	{
		FisheryManager.StartRepairBoat();
		StartCoroutine(WaitCloseUI());

		if (!TutorialController.IsTutorialEnd("RepairFishery"))
		{
			Tutorial_RepairFishery.OnTapBrokenBoat();
		}
	}

	// Switch info dialog between a button and two buttons.
	private void SetInfoDialog()
	{
		Transform info = sInstance.transform.FindChild("Info");
		bool alreadyClosed = Vector3.Distance(info.localScale, new Vector3(0.0f, 0.0f, 1.0f)) < 0.1f;

		if (! FisheryManager.IsBrokenUsingBoat())
		{
			if (m_SelectingButton != null)
			{
				// Same item as selectRoute; the tips text is looked up under this name plus
				// "_TIPS".
				string routeName = this.GetSelectedRoute().ToString();
				ItemList selectRoute = m_SelectingButton.GetItem();
				FisheryRouteParam.Param routeParam = FisheryController.sInstance.GetRouteParamByRouteName(selectRoute);

				TextMeshHelper nameLabel	= info.Find("Name").GetComponent<TextMeshHelper>();
				nameLabel.SetTextByKeyString(selectRoute.ToString());

				Transform boatCount = info.FindChild("AccountText");
				boatCount.gameObject.SetActive(true);

				TextMeshHelper boatCounter = info.Find("AccountText").GetComponent<TextMeshHelper>();
				boatCounter.SetTextByKeyString(routeName + "_TIPS");

				Transform people = info.FindChild("People");
				people.gameObject.SetActive(true);
				
				TextMeshHelper counter = info.Find("People/CounterFont").GetComponent<TextMeshHelper>();
				counter.gameObject.SetActive(true);
				// The required crew is shown after an ellipsis, e.g. "…3".
				counter.SetText("…" + routeParam.NeedPeople.ToString());

				SetTimer(m_SelectingButton.GetItem());

				Transform material = info.FindChild("Materials");
				// Materials are only listed for repair, so they are hidden for a route.
				material.gameObject.SetActive(false);

				if (alreadyClosed && !info.GetComponent<Animation>().IsPlaying("OpenDialog"))
				{
					info.GetComponent<Animation>().Play("OpenDialog");
				}
			}
			else
			{
				// Close info dialog.
				if (!alreadyClosed && !info.GetComponent<Animation>().IsPlaying("CloseDialog"))
				{
					info.GetComponent<Animation>().Play("CloseDialog");
				}
			}

			// Set button
			Transform startButton = info.FindChild("StartButton");
			// In normal mode Start is shown and Repair hidden even when nothing is selected.
			startButton.gameObject.SetActive(true);
			Transform repairButton = info.FindChild("RepairButton");
			repairButton.gameObject.SetActive(false);

			if (! TutorialController.IsTutorialEnd("LetsFishery"))
			{
				Tutorial_LetsFishery.OnTapFisheryRoute();
			}
		}
		else
		{
            if (m_SelectingButton != null)
            {
                string routeName = m_SelectingButton.GetItem().ToString();
				ItemList select = m_SelectingButton.GetItem();

				TextMeshHelper nameLabel	= info.Find("Name").GetComponent<TextMeshHelper>();
				nameLabel.SetTextByKeyString(routeName);

				Transform catType = info.Find("AccountText");
				// Tips and crew rows do not apply to a repair, so they are hidden.
				catType.gameObject.SetActive(false);
				Transform people = info.Find("People");
				people.gameObject.SetActive(false);

				FisheryBoatParam.Param boatParam	= FisheryController.sInstance.GetUsingBoatParamByName();

				string repairTime = UIUtility.ConvertTime(boatParam.RepairTime, true);
				TextMeshHelper counter = info.FindChild("Time/CounterFont").GetComponent<TextMeshHelper>();
				counter.SetText(repairTime);

				ItemList material = ItemList.NONE;
				Transform materials = info.FindChild("Materials");
                materials.gameObject.SetActive(true);

				// Each of the three material slots is shown only when its material is not NONE,
				// with its icon and required count taken from the boat's item parameters.
				material = GameController.GetItemParam(boatParam.Name).Material_0;

				if(material != ItemList.NONE)
				{
					materials.FindChild("Material_0").gameObject.SetActive(true);
					ItemIconSprite icon			= materials.FindChild("Material_0/Item").GetComponent<ItemIconSprite>();
					icon.SetSprite(material, null);
					icon.SetColor(new Color32(255, 255, 255, 255));
					TextMeshHelper counter2		= materials.FindChild("Material_0/Count").GetComponent<TextMeshHelper>();
					counter2.SetText(GameController.GetItemParam(boatParam.Name).MaterialCount_0.ToString());
				}
				else
				{
					materials.FindChild("Material_0").gameObject.SetActive(false);
				}

				material = GameController.GetItemParam(boatParam.Name).Material_1;
				if(material != ItemList.NONE)
				{
					materials.FindChild("Material_1").gameObject.SetActive(true);
					ItemIconSprite icon			= materials.FindChild("Material_1/Item").GetComponent<ItemIconSprite>();
					icon.SetSprite(material, null);
					icon.SetColor(new Color32(255, 255, 255, 255));
					TextMeshHelper counter2		= materials.FindChild("Material_1/Count").GetComponent<TextMeshHelper>();
					counter2.SetText(GameController.GetItemParam(boatParam.Name).MaterialCount_1.ToString());
				}
				else
				{
					materials.FindChild("Material_1").gameObject.SetActive(false);
				}

				material = GameController.GetItemParam(boatParam.Name).Material_2;
				if(material != ItemList.NONE)
				{
					materials.FindChild("Material_2").gameObject.SetActive(true);
					ItemIconSprite icon			= materials.FindChild("Material_2/Item").GetComponent<ItemIconSprite>();
					icon.SetSprite(material, null);
					icon.SetColor(new Color32(255, 255, 255, 255));
					TextMeshHelper counter2		= materials.FindChild("Material_2/Count").GetComponent<TextMeshHelper>();
					counter2.SetText(GameController.GetItemParam(boatParam.Name).MaterialCount_2.ToString());
				}
				else
				{
					materials.FindChild("Material_2").gameObject.SetActive(false);
				}

				// Set button
				Transform startButton = info.FindChild("StartButton");
				startButton.gameObject.SetActive(false);
				Transform repairButton = info.FindChild("RepairButton");
				repairButton.gameObject.SetActive(true);

				if (alreadyClosed && !info.GetComponent<Animation>().IsPlaying("OpenDialog"))
				{
					info.GetComponent<Animation>().Play("OpenDialog");
				}
			}
			else
			{
				// Close info dialog.
				if (!alreadyClosed && !info.GetComponent<Animation>().IsPlaying("CloseDialog"))
				{
					info.GetComponent<Animation>().Play("CloseDialog");
				}
			}
		}
	}

	/// <summary>
	/// Writes the route's FisheryTime, formatted by UIUtility.ConvertTime, into the panel's time
	/// counter.
	/// </summary>
	private void SetTimer(ItemList item)
	{
		Transform info = sInstance.transform.FindChild("Info");

		FisheryRouteParam.Param routeParam = FisheryController.sInstance.GetRouteParamByRouteName(item);

		string timeString = UIUtility.ConvertTime(routeParam.FisheryTime, true);
		TextMeshHelper counter2		= info.FindChild("Time/CounterFont").GetComponent<TextMeshHelper>();
		counter2.SetText(timeString);
	}

	/// <summary>
	/// Dereferences the current selection, so it is only usable while a slot is selected.
	/// </summary>
	public ItemList GetSelectedRoute()
	{
		return m_SelectingButton.GetItem();
	}

	// Load and unload
	protected void _LoadTexture()
	{
		// Each retain here must be balanced by one release in _UnloadTexture.
		foreach (var material in m_usedMaterial)
		{
			TextureManager.Retain(material);
		}
	}

	protected void _UnloadTexture()
	{
		foreach (var material in m_usedMaterial)
		{
			TextureManager.Release(material);
		}
	}
}
