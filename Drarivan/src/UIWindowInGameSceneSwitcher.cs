/*
 * Switches the in-game HUD between window modes. SetWindowType turns groups on and off in a fixed
 * way for each mode: the default home buttons, the fishing fight UI, the put-away UI, the share
 * icon, the shutter and the present icon. Home buttons are the children of m_DefaultUIBox, looked
 * up by object name. Each button's visibility comes from a UIButtonModel stored under the same
 * prefab name. InitUIButtonSettings resets those models to the built-in defaults, and
 * SetUIButtonSettings applies overrides on top of them. Both child dictionaries are built lazily
 * on first use and reused afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan.Models;
/// <summary>
/// インゲーム画面でウィンドウモードを管理するクラスです
/// </summary>
public class UIWindowInGameSceneSwitcher : MonoBehaviour
{
    /// <summary>
    /// インゲームの通常のUIを格納するGameObj
    /// </summary>
    [SerializeField]
    public Transform m_DefaultUIBox;

    /// <summary>
    /// しまっておくモードのUIを格納するGameObj
    /// </summary>
    [SerializeField]
    public Transform m_PutAwayModeUIBox;

    /// <summary>
    /// Child name to object, built once from m_DefaultUIBox; children added later are never picked
    /// up.
    /// </summary>
    private Dictionary<string, GameObject> m_DefaultUI;
    /// <summary>
    /// Visibility models keyed by prefab name, which must match the child object names in
    /// m_DefaultUIBox to take effect.
    /// </summary>
    private Dictionary<string, UIButtonModel> m_DefaultUISettings;

    private Dictionary<string, GameObject> m_PutAwayModeUI;

    /// <summary>
    /// Assigned in Awake and exposed through I.
    /// </summary>
    private static UIWindowInGameSceneSwitcher m_Instance;

    /// <summary>
    /// Starts as DEFAULT but nothing is shown or hidden until SetWindowType is called.
    /// </summary>
    WindowType m_Type = WindowType.DEFAULT;

    //コンストラクタ
    UIWindowInGameSceneSwitcher() { }

    public static UIWindowInGameSceneSwitcher I
    {
        get
        {
            return m_Instance;
        }
    }

    void Awake()
    {
        m_Instance = this;
    }

    /// <summary>
    /// 現在と同じウィンドウモードの場合、設定し直す。
    /// </summary>
    public void UpdateWindowType(WindowType type)
    {
        // Reapplies the current mode, for example after button settings change, and ignores
        // requests for any other mode.
        if (m_Type == type)
        {
            SetWindowType(type);
        }
    }

    public WindowType GetWindowType()
    {
        return m_Type;
    }

    /// <summary>
    /// ウィンドウモードを設定する。
    /// </summary>
    public void SetWindowType(WindowType type)
    {
        m_Type = type;

        // NONE records the mode but leaves all UI as it is.
        if (type == WindowType.NONE)
        {
            return;
        }

        //非表示
        else if (type == WindowType.HIDE)
        {
            // HIDE turns off every group, including the share icon, shutter and present icon.
            SetDefaultUI(false);
            SetFishingFightUI(false);
            SetPutAwayModeUI(false);
            UIController.sInstance.SetShareIcon(false);
            UIController.sInstance.m_ShutterParent.gameObject.SetActive(false);
            // 釣りバナープレゼントボタン非表示
            UIController.sInstance.SetPresentIcon(false);

        }

        //通常
        else if (type == WindowType.DEFAULT)
        {
            SetDefaultUI(true);
            SetFishingFightUI(false);
            SetPutAwayModeUI(false);
            UIController.sInstance.SetShareIcon(true);
            UIController.sInstance.m_ShutterParent.gameObject.SetActive(true);
            // DEFAULT is the only mode where the present icon follows whether the player has a
            // present.
            UIController.sInstance.SetPresentIcon(PlayerController.I.HasPresent);
        }

        //釣り有効
        else if (type == WindowType.FISHING)
        {
            SetDefaultUI(false);
            SetFishingFightUI(true);
            SetPutAwayModeUI(false);
            UIController.sInstance.SetShareIcon(true);
            UIController.sInstance.m_ShutterParent.gameObject.SetActive(false);
            // 釣りバナープレゼントボタン非表示
            UIController.sInstance.SetPresentIcon(false);
        }
        //釣りでシャッター出すUI
        else if (type == WindowType.FISHING_SHUTTER)
        {
            // Same as FISHING except that the shutter stays visible.
            SetDefaultUI(false);
            SetFishingFightUI(true);
            SetPutAwayModeUI(false);
            UIController.sInstance.SetShareIcon(true);
            UIController.sInstance.m_ShutterParent.gameObject.SetActive(true);
            // 釣りバナープレゼントボタン非表示
            UIController.sInstance.SetPresentIcon(false);
        }
        //しまっておく挙動
        else if (type == WindowType.PUTAWAY)
        {
            // PUTAWAY shows only the put-away children and hides the share icon and shutter.
            SetDefaultUI(false);
            SetFishingFightUI(false);
            SetPutAwayModeUI(true);
            UIController.sInstance.SetShareIcon(false);
            UIController.sInstance.m_ShutterParent.gameObject.SetActive(false);
            // 釣りバナープレゼントボタン非表示
            UIController.sInstance.SetPresentIcon(false);

        }
    }

    /// <summary>
    /// イベント通貨表示などのホーム画面のUI設定
    /// </summary>
    public void SetUpDefaultUIPosition()
    {
        var eventCurrency = UIController.sInstance.m_EventCurrency;
        var eventCurrencyIcon = UIController.sInstance.m_EventCurrencyIcon;

        // イベント中はイベント関連を表示
        if (EventController.IsFlowerPointEventEnable() || EventController.IsExplorerPointEventEnable() || EventController.IsFunassyiPearTradeEnable() || EventController.IsPKidsCoinTradeEnable())
		{	
		
			eventCurrency.gameObject.SetActive( true );
			eventCurrency.color = Color.white;
			if (EventController.IsFlowerPointEventEnable())
			{
				eventCurrencyIcon.scale = new Vector2 (1f, 1f);
				eventCurrencyIcon.SetSprite( eventCurrencyIcon.atlas, eventCurrencyIcon.atlas.GetIndexByName("flower_event_ui_picon") );
				if(EventCurrencyCounterManager.sInstance != null){
					// The counter text is set only when the counter manager exists; the icon
					// changes regardless.
					EventCurrencyCounterManager.sInstance.SetEventCurrencyText(FlowerPointEventController.I.m_SaveData.point.ToString());
				}
			}
			else if (EventController.IsExplorerPointEventEnable())
			{
				eventCurrencyIcon.scale = new Vector2 (1f, 1f);
				eventCurrencyIcon.SetSprite( eventCurrencyIcon.atlas, eventCurrencyIcon.atlas.GetIndexByName("tansaku_event_ui_picon") );
				if(EventCurrencyCounterManager.sInstance != null){
					EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point.ToString());
				}
			}
			else if (EventController.IsFunassyiPearTradeEnable())
			{
				eventCurrencyIcon.scale = new Vector2 (1f, 1f);
				SpriteUtility.SetSpriteFromName( eventCurrencyIcon, "IconUIAtlasFunashi", ItemMaterialType.Default);
				if(EventCurrencyCounterManager.sInstance != null){
					EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
				}
			}
			else if (EventController.IsPKidsCoinTradeEnable())
			{
				// The coin icon is drawn at 0.6 scale, while the other event icons use 1.
				eventCurrencyIcon.scale = new Vector2 (0.6f, 0.6f);
				SpriteUtility.SetSpriteFromName( eventCurrencyIcon, "IconUIAtlasPKidsCoin", ItemMaterialType.Default);
				if(EventCurrencyCounterManager.sInstance != null){
					EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PKIDSCOIN).ToString());
				}
			}
		}
		else
		{
			// With no event active, the currency display is hidden.
			eventCurrency.gameObject.SetActive( false );
			eventCurrency.color = Color.white;
		}
    }

	/// <summary>
	/// インゲームホーム画面のUIの表示設定を変更する。
	/// </summary>
	/// <param name="settings">UI設定</param>
	public void SetUIButtonSettings(List<UIButtonModel> settings = null)
	{
		//reset all
		InitUIButtonSettings();
		
		//apply setings
		if (settings == null)
		{ 
			// With null settings, the defaults alone stay in force.
			return; 
		}
		
		foreach(UIButtonModel b in settings)
		{
			// Replaces the default entry with the same prefab name; if two entries share a name,
			// the later one wins.
			m_DefaultUISettings[ b.GetPrefabName() ] = b;
		}
	}

    public void InitUIButtonSettings()
    {
        // Builds a new dictionary, so any overrides applied before are discarded.
        m_DefaultUISettings = new Dictionary<string, UIButtonModel>();

        List<UIButtonModel> defaultList = new List<UIButtonModel>(){
            new SpecialPointUIButtonModel(),
            new CatcoinUIButtonModel(),
            new PresentUIButtonModel(),
            new PointUIButtonModel(),
            new ExchangeUIButtonModel(),
            new ExperienceUIButtonModel(),
            new CatCountUIButtonModel(),
            new ShopUIButtonModel(),
			new OrderUIButtonModel()
        };

        foreach (UIButtonModel b in defaultList)
        {
			m_DefaultUISettings[ b.GetPrefabName()] = b;
        }
    }

    private Dictionary<string, GameObject> GetUIButtons()
    {
        if (m_DefaultUI == null)
        {
            m_DefaultUI = new Dictionary<string, GameObject>();
            foreach (Transform t in m_DefaultUIBox)
            {
                // Dictionary.Add throws if two children share a name, so child names under the box
                // must be unique.
                m_DefaultUI.Add(t.name, t.gameObject);
            }
        }
        return m_DefaultUI;
    }

    private Dictionary<string, UIButtonModel> GetUIButtonSettings()
    {
        if (m_DefaultUISettings == null)
        {
            // Lazily applies the defaults when no settings have been set yet.
            InitUIButtonSettings();
        }
        return m_DefaultUISettings;
    }

    private void SetDefaultUI(bool isEnable)
    {
        if (isEnable)
        {
            Dictionary<string, GameObject> buttons = GetUIButtons();
            Dictionary<string, UIButtonModel> uiSettings = GetUIButtonSettings();

            foreach (string pName in buttons.Keys)
            {
                // Buttons with no matching model are shown.
                bool isActive = true;

                //apply settings per prefab
                if (uiSettings.ContainsKey(pName))
                {
                    isActive = uiSettings[pName].Enabled();
                    //set settings per prefab
                    var exButton = buttons[pName].GetComponent<ExchangeButtonManager>();
                    if (exButton != null)
                    {
                        if (uiSettings[pName] is ExchangeUIButtonModel)
                        {
			    Drarivan.Models.ExchangeUIButtonModel settings = (Drarivan.Models.ExchangeUIButtonModel) uiSettings[pName];
                            exButton.SetUIButtonModel(settings);
                        }
                    }

                    // A PresentBox that is already active stays visible even if its model says
                    // otherwise.
                    if (pName == "PresentBox"
                        && buttons[pName].activeSelf)
                    {
                        isActive = true;
                    }
                }

                //有効でなければ非表示
								buttons[ pName ].SetActive( isActive );
            }
        }
        //設定関係なくすべて非表示
        else
        {
            Dictionary<string, GameObject> buttons = GetUIButtons();
            foreach (string pName in buttons.Keys)
            {
                // Hides every home button, whatever the settings say.
                buttons[pName].SetActive(false);
            }
        }
    }

    private void SetFishingFightUI(bool isEnable)
    {
        if (isEnable)
        {
            // The fishing UI is driven through its own singleton, which must exist whenever a mode
            // is set.
            FishingFightUI.sInstance.OpenUI();
        }
        else
        {
            FishingFightUI.sInstance.CloseUI();
        }
    }

    private Dictionary<string, GameObject> GetPutAwayModeUIs()
    {
        if (m_PutAwayModeUI == null)
        {
            m_PutAwayModeUI = new Dictionary<string, GameObject>();
            foreach (Transform t in m_PutAwayModeUIBox)
            {
                m_PutAwayModeUI.Add(t.name, t.gameObject);
            }

        }

        return m_PutAwayModeUI;
    }

    /// <summary>
    /// PutAway モードの子パーツを表示
    /// </summary>
    /// <param name="isEnable">If set to <c>true</c> is enable.</param>
    public void SetPutAwayModeUI(bool isEnable)
    {
        // Shows or hides every put-away child together; there are no per-child settings.
        Dictionary<string, GameObject> PutAwayModeUIs = GetPutAwayModeUIs();
        foreach (GameObject putAwayModeUI in PutAwayModeUIs.Values)
        {
            putAwayModeUI.SetActive(isEnable);
        }
    }
}
