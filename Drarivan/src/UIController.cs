/*
 * Drives the island scene's on-screen interface: HUD counters, world popups over tapped objects,
 * the shared grow meter, shop badges, particle effects and a large set of named dialogs that other
 * game systems reach through the static sInstance. Dialogs are found by name through _GetDialog,
 * which searches a static cache, then the children of the "UI" object, then Resources prefabs, and
 * caches what it finds in a list that outlives scene loads. Most openers activate the dialog, play
 * an open clip and pass setup data. OpenDialog applies name-based rules about which dialog may sit
 * in front, and several coroutine openers first wait until DialogManager has no front panel.
 * Update runs the eased camera pan that SetMoveCameraInfo starts, drains the queued flower and
 * explorer notices about once a second and flushes the pending cat count. Awake must run before
 * the static helpers are used, because it sets sInstance and re-homes cached dialogs; Start then
 * picks the home or friend-island layout once.
 */
using DynamicAtlas;
using Drarivan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UIController : MonoBehaviour
{
  /// <summary>
  /// Same text as the name that OpenOkDialog and OpenOkDialogInBoot look up, where they spell it
  /// out as a literal.
  /// </summary>
  public const string DialogOKName = "DialogOk";
  private Dictionary<string, Vector3> m_CropsPositionList = new Dictionary<string, Vector3>();
  /// <summary>
  /// Objects that exist only for friend-island mode. EnableFriendIslandUI calls SetActive on each
  /// entry directly, and DisableFriendIslandUI skips null entries and entries that are already
  /// inactive.
  /// </summary>
  public List<GameObject> m_FriendIslandUIs = new List<GameObject>();
  /// <summary>
  /// Awake assigns this, and the newest scene's controller replaces the previous one. Most static
  /// helpers below dereference it without a null check, so they assume a controller has already
  /// awoken.
  /// </summary>
  public static UIController sInstance;
  /// <summary>
  /// Sprite names for the three looks of the order-line button. The SetUpOrderLineButtonIsland
  /// methods compare them with the sprite's current textureName, so a look that is already applied
  /// is not set again.
  /// </summary>
  private static readonly string ORDERLINE_BUTTON_NAME_NORMAL = "order_btnBaseGreen";
  private static readonly string ORDERLINE_BUTTON_NAME_EVENT = "order_btnBaseGold";
  private static readonly string ORDERLINE_BUTTON_NAME_NEWCUSTOMER = "order_btnBasePink";
  /// <summary>
  /// Camera of the UI layer. Every popup placement converts a screen position through its
  /// ScreenToWorldPoint, so a popup lands over the tapped point in UI space.
  /// </summary>
  public Camera m_UICamera;
  /// <summary>
  /// Its Animation component plays the "AddExperience" clip each time UpdateDisplayExp refreshes
  /// the numbers.
  /// </summary>
  public GameObject m_ExperienceNum;
  /// <summary>
  /// UpdateDisplayExp sets only the x scale of this sprite, so it fills in proportion to the
  /// progress toward the next level.
  /// </summary>
  public exSpriteBorder m_ExperienceMeter;
  /// <summary>
  /// SetCatCount tints this background white while free cats remain and red at zero.
  /// </summary>
  public exSpriteBorder m_CatCountBg;
  /// <summary>
  /// HUD texts written by the static setters: Level by SetLevel, both experience texts by
  /// UpdateDisplayExp, and CatCount by Update once SetCatCount has raised UpdateCatFlag.
  /// </summary>
  public TextMeshHelper Level;
  public TextMeshHelper Experience;
  public TextMeshHelper ExperienceNow;
  public TextMeshHelper CatCount;
  /// <summary>
  /// World popups shown over tapped farm objects. Each is a scene object switched with SetActive,
  /// and the harvest, flower-bed and explorer popups refresh the counters of any child whose name
  /// resolves to an item.
  /// </summary>
  public GameObject m_HarvestPopUp;
  public GameObject m_FlowerBedPopUp;
  public GameObject m_ExplorerPopUp;
  /// <summary>
  /// Expected to carry a FisheryBoatDialog, and m_FisheryResultPopUp a FisheryResultDialog. Their
  /// open helpers return quietly when the component is missing.
  /// </summary>
  public GameObject m_FisheryPopUp;
  public GameObject m_FisheryResultPopUp;
  public GameObject m_AnimalPopUp;
  /// <summary>
  /// Both event popups are configured from the tapped object's manager component before they
  /// appear.
  /// </summary>
  public EventBreedPopUp m_EventBreedPopUp;
  public UpgradeEventPopUpHelper m_UpgradeEventPopUpHelper;
  public GameObject m_TreePopUp;
  /// <summary>
  /// Sign, axe and pickaxe popups share the ToolPopUp component, which is given an item whose count
  /// it shows. The sign popup shows the axe count.
  /// </summary>
  public ToolPopUp m_TreeSignPopup;
  public ToolPopUp m_AXPopUp;
  public ToolPopUp m_PickaxPopUp;
  /// <summary>
  /// The one shared grow meter. Each GrowMeterActiveOn overload clears and rebinds it, so only one
  /// object's progress is shown at a time.
  /// </summary>
  public GrowMeter m_GrowMeter;
  /// <summary>
  /// Created on first access through the NamePlate property; other code reads it only through that
  /// property.
  /// </summary>
  private UINamePlate m_NamePlate;
  public GameObject m_OrderBoardUI;
  public GameObject m_ExperienceGauge;
  /// <summary>
  /// The parents of the coin and ruby icons are the counter groups that friend-island mode hides
  /// and the home layout shows again.
  /// </summary>
  public Animation m_CoinIcon;
  public TextMeshHelper MoneyCount;
  public Animation m_RubyIcon;
  public TextMeshHelper RubyCount;
  public Animation m_CatCoinIcon;
  public Animation m_EventFacilityPointIcon;
  /// <summary>
  /// SetVisible toggles this button; tutorial ButtonFlag1 keeps it hidden when the HUD is shown.
  /// </summary>
  public exSpriteBorder m_ShopButton;
  public Animation m_ShopButtonIcon;
  public Transform m_UIGetItemBox;
  public Animation m_PutAwayModeBoxIcon;
  /// <summary>
  /// Toggled through SetPresentIcon and hidden in friend-island mode.
  /// </summary>
  public GameObject m_PresentIcon;
  public GameObject m_OrderLineButton;
  /// <summary>
  /// Plays the min and min-reset clips when the second-map order-line button enters or leaves the
  /// new-customer look.
  /// </summary>
  [SerializeField]
  private Animation m_OrderLineButtonAnimation;
  /// <summary>
  /// Its textureName decides whether the order-line button needs a new sprite, which keeps the
  /// per-second refresh in Update cheap.
  /// </summary>
  [SerializeField]
  private exSprite m_OrderLineButtonSprite;
  /// <summary>
  /// Event currency counter. DisableEventCurrencyUI hides it unless the coin-trade event is
  /// enabled, and the friend layout hides it when the like and follow buttons are present.
  /// </summary>
  public exSpriteBorder m_EventCurrency;
  public exSprite m_EventCurrencyIcon;
  public exAtlas m_UIAtlas;
  public exAtlas m_MainAtlas;
  /// <summary>
  /// The share icon whose visibility SetShareIcon decides.
  /// </summary>
  [SerializeField]
  private ScreenShotAction m_ScreenShotIcon;
  /// <summary>
  /// Backing store for m_DialogList. Because it is static it survives scene loads, which is why
  /// Awake reparents its entries. Read it through m_DialogList so destroyed dialogs are pruned
  /// first.
  /// </summary>
  public static List<GameObject> m_DialogListInternal = new List<GameObject>();
  /// <summary>
  /// Static state of the eased camera pan. SetMoveCameraInfo fills it, Update calls MoveCamera each
  /// frame while this flag is set, and ResetStaticValues clears it between scenes.
  /// </summary>
  public static bool m_MoveCameraFlag = false;
  /// <summary>
  /// Accumulated Lerp progress, starting at 0; MoveCamera ends the pan once it passes 0.8.
  /// </summary>
  private static float m_CameraDeltaTime = 0;
  /// <summary>
  /// Current per-frame progress step. MoveCamera adds it to the progress and then shrinks it by
  /// 10%.
  /// </summary>
  private static float m_AddTime = 0;
  private static Vector3 m_CameraStartPos = Vector3.zero;
  private static Vector3 m_CameraGoalPos = Vector3.zero;
  /// <summary>
  /// World object whose screen position decides where the popup is placed when the pan ends.
  /// </summary>
  private static GameObject m_SelectedObj = null;
  /// <summary>
  /// Popup that MoveCamera activates, positions and animates once the pan stops.
  /// </summary>
  private static GameObject m_OpenPopup = null;
  /// <summary>
  /// Seconds accumulated since the last one-second tick in Update.
  /// </summary>
  private float m_OneSecTimer = 0.0f;
  /// <summary>
  /// SetVisible toggles this object's parent, while friend-island mode deactivates this object
  /// itself.
  /// </summary>
  public GameObject m_ShutterParent;
  public GameObject m_Shutter;
  public Transform m_ShutterIcon;
  /// <summary>
  /// AnimalPopUpOpen writes this and MoveCamera reads it to decide whether the BASKET child shows.
  /// </summary>
  private bool m_HarvestFlag = false;
  /// <summary>
  /// Component caches that GetShopOrderDialog and GetShopOrderIsland2Dialog fill lazily and refill
  /// after the dialog is destroyed.
  /// </summary>
  private ShopOrderDialog m_ShopOrderDialog = null;
  private ShopOrderIsland2Dialog m_ShopOrderIsland2Dialog = null;
  /// <summary>
  /// Indexed by BadgeType. ShopBadgeOn walks slots 0 through 5, so the array needs at least six
  /// entries.
  /// </summary>
  [SerializeField]
  public UIController.BadgeContainer[] m_ShopBadges;
  /// <summary>
  /// Last free-cat count that SetCatCount acted on. It starts at -1, so the first call with any
  /// other count triggers a refresh.
  /// </summary>
  public int UpdateCatCount = -1;
  /// <summary>
  /// Item and callback that RegistShopDialogAutoScroll stores; ItemList.NONE with a null action
  /// means nothing is registered.
  /// </summary>
  private KeyValuePair<ItemList, Action> m_ShopDialogAutoScrollTarget = new KeyValuePair<ItemList, Action>(ItemList.NONE, (Action) null);
  /// <summary>
  /// Cracker particle group. Its direct children may carry legacy ParticleEmitter components, whose
  /// emit flag the show and hide methods switch.
  /// </summary>
  public Transform m_Crackers;
  public Transform m_FisheryCrackers;
  public GameObject m_ColorfulStarParticle;
  public GameObject m_MoveFriendIslandButton;
  /// <summary>
  /// SetNetworkConnectPanel toggles this while a controller exists; during boot the boot
  /// controller's icon is used instead.
  /// </summary>
  public GameObject m_NetworkConnectPanel;
  /// <summary>
  /// Follow and like buttons. Either may be unassigned, and the code checks each before use.
  /// </summary>
  public GameObject m_FavoriteButton;
  public GameObject m_LikeButton;
  /// <summary>
  /// Its text is the comma-formatted like count that SetFriendIslandLike writes.
  /// </summary>
  public GameObject m_LikeCount;
  /// <summary>
  /// Prefab cloned under the like button each time a like request succeeds.
  /// </summary>
  public GameObject m_LikeEffect;
  /// <summary>
  /// Prefab instantiated afresh for every OpenSailorYesNoDialog call.
  /// </summary>
  public GameObject m_SailorSpeechYesNo;
  /// <summary>
  /// Receives the friend island's address text in SetFriendIslandAddress.
  /// </summary>
  public GameObject m_FriendAddress;
  /// <summary>
  /// Like and follow state are static, so they survive scene reloads while moving between islands.
  /// They are not cleared by ResetStaticValues.
  /// </summary>
  private static bool m_bAlreadyLike = false;
  /// <summary>
  /// Mirrors the follow mark. It is written only through ChangeFriendMark and SetAlreadyFriend, and
  /// like m_bAlreadyLike it survives scene reloads.
  /// </summary>
  private static bool m_bAlreadyFriend = false;
  /// <summary>
  /// While true, Open ignores button taps unless the CDP shop dialog is in front. Open sets it just
  /// before running a custom action.
  /// </summary>
  private bool m_isLockDialog;
  /// <summary>
  /// Raised by SetCatCount and cleared by Update after the text is written.
  /// </summary>
  public bool UpdateCatFlag;
  /// <summary>
  /// New-flower items waiting to be shown. Each request adds its item after a one-second delay, and
  /// CheckNewFlowerQueue removes them one at a time.
  /// </summary>
  private Queue<ItemList> m_NewFlowerQueue = new Queue<ItemList>();
  /// <summary>
  /// Each entry stands for one pending flower point event dialog; the stored value is always 0.
  /// </summary>
  private Queue<int> m_FlowerPointEventQueue = new Queue<int>();
  /// <summary>
  /// Pending explorer point event dialogs, counted the same way as the flower point events.
  /// </summary>
  private Queue<int> m_ExplorerPointEventQueue = new Queue<int>();
  /// <summary>
  /// The two slots a shop badge can take. The low slot sits 85 units below the high one (55 to
  /// -30), at the same x and z.
  /// </summary>
  private Vector3 BADGE_POSITION_HIGH = new Vector3(-220f, 55f, -1f);
  private Vector3 BADGE_POSITION_LOW = new Vector3(-220f, -30f, -1f);
  /// <summary>
  /// Reset positions for the two cracker groups. Their z values, -110 and 5, set the draw depth
  /// whenever no object is passed to the show methods.
  /// </summary>
  private Vector3 ClackerDefaultPosition = new Vector3(0.0f, -40f, -110f);
  private Vector3 FisheryClackerDefaultPosition = new Vector3(0.0f, -40f, 5f);
  /// <summary>
  /// Popups that other components register through RegisterPopup; CloseAllPopups closes them
  /// together at the end of AllPopUpClose.
  /// </summary>
  private List<BeanPopupBase> m_BeanPopupList = new List<BeanPopupBase>();
  private List<Popup> m_PopupList = new List<Popup>();
  /// <summary>
  /// Filled once by the static constructor and only read afterwards, by IsAddMoneyOpenable and
  /// IsAddRubyOpenable.
  /// </summary>
  private static HashSet<string> m_AddMoneyOpenable;
  private static HashSet<string> m_AddRubyOpenable;

  /// <summary>
  /// The name plate is created lazily from Resources on first use, then parented under the game UI
  /// root at the origin with unit scale.
  /// </summary>
  public UINamePlate NamePlate
  {
    get
    {
      // The check uses Unity's overloaded equality, so a plate whose object was destroyed also
      // counts as missing and is recreated.
      if (this.m_NamePlate == null)
      {
        // Resources.Load returns null when no prefab exists at this path, and Instantiate would
        // then throw, so the prefab must be present.
        UnityEngine.Object original = Resources.Load("Prefabs/UINamePlate");
        GameObject namePlateObject = UnityEngine.Object.Instantiate(original) as GameObject;
        this.m_NamePlate = namePlateObject.GetComponent<UINamePlate>();
        // The plate is parented under the game controller's UI object, not under this controller's
        // transform.
        this.m_NamePlate.transform.parent = GameController.sInstance.m_UI.transform;
        this.m_NamePlate.transform.localPosition = Vector3.zero;
        this.m_NamePlate.transform.localScale = Vector3.one;
        this.m_NamePlate.name = "UINamePlate";
      }
      return this.m_NamePlate;
    }
  }

  /// <summary>
  /// Every dialog lookup in this class goes through this property, so each read first runs a
  /// RemoveAll pass over the cache.
  /// </summary>
  public static List<GameObject> m_DialogList
  {
    get
    {
      // Destroyed dialogs compare equal to null under Unity's overloaded ==. They are dropped on
      // every access, so the list holds only live objects; for example, they vanish after a scene
      // reload.
      UIController.m_DialogListInternal.RemoveAll(new Predicate<GameObject>(UIController.MatchNullable));
      return UIController.m_DialogListInternal;
    }
  }

  /// <summary>
  /// These sets are the whitelists used when another dialog is in front. DialogAddMoney opens only
  /// over the first set. DialogChargeProtection and DialogBirth open only over the second. With
  /// nothing in front, both are allowed.
  /// </summary>
  static UIController()
  {
    // Neither whitelist contains its own dialogs, so DialogAddMoney cannot open over another
    // DialogAddMoney, and charge protection or birth cannot open over themselves.
    HashSet<string> stringSet = new HashSet<string>();
    stringSet.Add("DialogSHOP");
    stringSet.Add("DialogCaution");
    stringSet.Add("DialogPreviewIslandDeco");
    stringSet.Add("DialogAccessorySpeech");
    UIController.m_AddMoneyOpenable = stringSet;
    // This set includes DialogAddRuby, so the charge-protection dialog may open over an add-ruby
    // dialog that is already in front.
    stringSet = new HashSet<string>();
    stringSet.Add("DialogCaution");
    stringSet.Add("DialogSHOP");
    stringSet.Add("DialogAddRuby");
    stringSet.Add("DialogPassword");
    stringSet.Add("DialogPreviewIslandDeco");
    stringSet.Add("DialogModelChange");
    stringSet.Add("DialogIslandName");
    stringSet.Add("DialogMoveFriendIsland");
    stringSet.Add("DialogScreenShot");
    stringSet.Add("DialogAccessorySpeech");
    stringSet.Add("DialogSHOPAkindo");
    stringSet.Add("DialogSHOPAkindoCDP");
    stringSet.Add("DialogSHOPAkindoFisheryBoat");
    UIController.m_AddRubyOpenable = stringSet;
  }

  /// <summary>
  /// m_DialogList uses this to drop cached dialogs that Unity has destroyed. Because the parameter
  /// is typed GameObject, Unity's overloaded == reports destroyed objects as null.
  /// </summary>
  private static bool MatchNullable(GameObject s)
  {
    return s == null;
  }

  /// <summary>
  /// This clears the camera-move and popup state kept in statics, so a new scene does not resume a
  /// half-finished move.
  /// </summary>
  public static void ResetStaticValues()
  {
    UIController.m_MoveCameraFlag = false;
    UIController.m_CameraDeltaTime = 0.0f;
    UIController.m_AddTime = 0.0f;
    UIController.m_CameraStartPos = UIController.m_CameraGoalPos = Vector3.zero;
    // The selected object and popup references are dropped as well, so no reference into the
    // previous scene stays in the statics.
    UIController.m_SelectedObj = null;
    UIController.m_OpenPopup = null;
  }

  /// <summary>
  /// This assumes DialogShopOrder can be found: when _GetDialog returns null, the chained
  /// GetComponent throws.
  /// </summary>
  public ShopOrderDialog GetShopOrderDialog()
  {
    // The component is cached once the dialog is found. If the dialog is destroyed, the next call
    // finds it again.
    if (this.m_ShopOrderDialog == null)
      this.m_ShopOrderDialog = UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>();
    return this.m_ShopOrderDialog;
  }

  /// <summary>
  /// Same lazy caching as GetShopOrderDialog, for the second island's order dialog.
  /// </summary>
  public ShopOrderIsland2Dialog GetShopOrderIsland2Dialog()
  {
    if (this.m_ShopOrderIsland2Dialog == null)
      this.m_ShopOrderIsland2Dialog = UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>();
    return this.m_ShopOrderIsland2Dialog;
  }

  public bool IsLockDialog
  {
    get
    {
      return this.m_isLockDialog;
    }
    set
    {
      this.m_isLockDialog = value;
    }
  }

  private void Awake()
  {
    // Statics that other code reads through sInstance always follow the newest scene's controller
    // from here on.
    UIController.sInstance = this;
    // This assumes an object named "UI" exists in the scene. If it does not, the parent comparison
    // below throws once the list is non-empty.
    GameObject uiRoot = GameObject.Find("UI");
    // This reparents every cached, surviving dialog under this scene's "UI" root. Dialogs nested
    // under "DialogInvite" stay where they are. The static list outlives scene loads, so dialogs
    // from an earlier scene are re-homed here.
    using (List<GameObject>.Enumerator enumerator = UIController.m_DialogList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        GameObject dialog = enumerator.Current;
        if (dialog.transform.parent != null && dialog.transform.parent.name == "DialogInvite")
          continue;
        // Only dialogs that are not already under this root are moved, so running this again
        // changes nothing.
        if (dialog.transform.parent != uiRoot.transform)
          dialog.transform.parent = uiRoot.transform;
      }
    }
  }

  private void Start()
  {
    // The layout is chosen once here. Nothing in this class switches between the home and friend
    // layouts later.
    if (FriendIslandController.In())
    {
      this._SetFriendIslandUI();
    }
    else
    {
      // The home layout hides the friend-only UI. Then the default UI positions and the share icon
      // are applied.
      this._SetHomeIslandUI();
      UIWindowInGameSceneSwitcher.I.SetUpDefaultUIPosition();
      // Runs after the layout is set, so the share icon reflects any SNS function unlocked from
      // stored preferences.
      this.UpdateActiveShareIcon();
    }
  }

  private void _SetFriendIslandUI()
  {
    // Friend islands hide the visitor's own controls: the shutter, the shop button and the
    // order-line button.
    this.m_ShutterParent.gameObject.SetActive(false);
    this.m_ShopButton.gameObject.SetActive(false);
    this.m_OrderLineButton.SetActive(false);
    // Every gauge child is hidden first, and the gauge's own renderer is switched off. Then only
    // the experience text and the friend name background are turned back on.
    foreach (Transform transform in this.m_ExperienceGauge.transform)
      transform.gameObject.SetActive(false);
    this.m_ExperienceGauge.GetComponent<Renderer>().enabled = false;
    this.m_ExperienceGauge.transform.Find("Experience").gameObject.SetActive(true);
    this.m_ExperienceGauge.transform.Find("FriendIslandBG").gameObject.SetActive(true);
    // Only the English layout resizes the name background; other languages keep the width set in
    // the prefab.
    if (Property.LanguageIndex == Property.LANGUAGES.EN)
    {
      exSpriteBorder nameBackground = this.m_ExperienceGauge.transform.Find("FriendIslandBG").GetComponent<exSpriteBorder>();
      if (nameBackground != null)
      {
        string islandName = FriendIslandController.GetFriendIslandName();
        // In English, the friend name background grows 44.6 per character past 10. A 14-character
        // name gives 517 + 4 × 44.6 = 695.4.
        nameBackground.width = islandName.Length <= 10 ? 517f : 517f + (float) (islandName.Length - 10) * 44.6f;
      }
    }
    // Name, address and like count are written before EnableFriendIslandUI decides which buttons
    // are visible.
    this.SetFriendIslandName();
    this.SetFriendIslandAddress();
    this.SetFriendIslandLike();
    this.EnableFriendIslandUI();
  }

  private void EnableFriendIslandUI()
  {
    using (List<GameObject>.Enumerator enumerator = this.m_FriendIslandUIs.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(true);
    }
    // If the like button is absent, the rest of the setup is skipped, including hiding the
    // currency counters.
    if (this.m_LikeButton == null)
      return;
    this.m_LikeButton.SetActive(true);
    // ChangeLikeMark writes the same value back to the static flag, so this call only brings the
    // icons in line with the stored state.
    this.ChangeLikeMark(UIController.m_bAlreadyLike);
    // Without a follow button the rest is skipped as well, so the coin, ruby and event counters
    // stay visible.
    if (this.m_FavoriteButton == null)
      return;
    this.m_FavoriteButton.SetActive(true);
    // Official islands cannot be followed, so the follow button is hidden there.
    if (!FriendIslandController.isOfficialIsland)
      this.ChangeFriendMark(UIController.m_bAlreadyFriend);
    else
      this.m_FavoriteButton.SetActive(false);
    this.m_FriendAddress.SetActive(false);
    // The coin and ruby counter groups are hidden while visiting, and so are the event currency,
    // present and share icons below.
    this.m_RubyIcon.transform.parent.gameObject.SetActive(false);
    this.m_CoinIcon.transform.parent.gameObject.SetActive(false);
    this.DisableEventCurrencyUI();
    this.m_EventCurrency.gameObject.SetActive(false);
    // Goes through sInstance, which Awake has set to this same object before Start runs.
    UIController.sInstance.SetPresentIcon(false);
    this.SetShareIcon(false, false);
  }

  private void SetFriendIslandName()
  {
    // The label sits under FriendIslandBG, which _SetFriendIslandUI has just reactivated.
    string islandName = FriendIslandController.GetFriendIslandName();
    this.m_ExperienceGauge.transform.Find("FriendIslandBG/FriendName").GetComponent<TextMeshHelper>().SetText(islandName);
  }

  private void SetFriendIslandAddress()
  {
    string friendIslandAddress = FriendIslandController.GetFriendIslandAddress();
    this.m_FriendAddress.GetComponent<TextMeshHelper>().SetText(friendIslandAddress);
  }

  /// <summary>
  /// Also called after a like succeeds. It rereads FriendIslandDetail, so the count shown is
  /// whatever that model holds at that moment.
  /// </summary>
  private void SetFriendIslandLike()
  {
    // With no friend details loaded, the like count and button width stay as they were.
    FriendListDetailModel friendIslandDetail = FriendIslandController.FriendIslandDetail;
    if (friendIslandDetail == null)
      return;
    string likeCountText = Util.Number2StringComma(friendIslandDetail.likeCount);
    this.m_LikeCount.GetComponent<TextMeshHelper>().SetText(likeCountText);
    // The like background grows 30 per extra character of the formatted count. "1,234" is 5
    // characters, giving 60 + 4 × 30 = 180.
    this.m_LikeButton.transform.Find("Bg").GetComponent<exSpriteBorder>().width = (float) (60 + (likeCountText.Length - 1) * 30);
  }

  private void _SetHomeIslandUI()
  {
    this.DisableFriendIslandUI();
  }

  /// <summary>
  /// Only entries that are non-null and active are turned off.
  /// </summary>
  private void DisableFriendIslandUI()
  {
    using (List<GameObject>.Enumerator enumerator = this.m_FriendIslandUIs.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        GameObject friendIslandUI = enumerator.Current;
        if (friendIslandUI != null && friendIslandUI.activeSelf)
          friendIslandUI.SetActive(false);
      }
    }
    // The like and follow buttons are optional, but the address label and the currency groups are
    // assumed to exist.
    if (this.m_LikeButton != null)
      this.m_LikeButton.SetActive(false);
    if (this.m_FavoriteButton != null)
      this.m_FavoriteButton.SetActive(false);
    this.m_FriendAddress.SetActive(false);
    // Brings back the coin and ruby groups that the friend layout hides.
    this.m_RubyIcon.transform.parent.gameObject.SetActive(true);
    this.m_CoinIcon.transform.parent.gameObject.SetActive(true);
    UIWindowInGameSceneSwitcher.I.SetUpDefaultUIPosition();
  }

  private void Update()
  {
    // Time accumulates across frames. A single frame longer than a second still triggers only one
    // round of checks.
    this.m_OneSecTimer += Time.deltaTime;
    // The camera pan advances every frame while its flag is set, independent of the one-second
    // tick.
    if (UIController.m_MoveCameraFlag)
      this.MoveCamera();
    // The timer resets to zero instead of subtracting one, so leftover time is dropped and the
    // queues are checked about once per second.
    if ((double) this.m_OneSecTimer >= 1.0)
    {
      this.m_OneSecTimer = 0.0f;
      this.CheckNewFlowerQueue();
      this.CheckFlowerPointEventQueue();
      this.CheckExplorerPointEventQueue();
      // The order-line button look is checked again on each tick, so a new customer or an
      // order-present event shows up within about a second.
      this.SetUpOrderLineButtonIsland2(EventController.IsOrderPresentEvent());
    }
    // Pending cat-count text is written only once CatCount is assigned. Until then the flag stays
    // set.
    if (!this.UpdateCatFlag || !(this.CatCount != null))
      return;
    this.CatCount.SetText(this.UpdateCatCount.ToString());
    this.UpdateCatFlag = false;
  }

  /// <summary>
  /// A level-up can cross the share icon's level threshold, so the icon's visibility is worked out
  /// again.
  /// </summary>
  public void OnLevelUp()
  {
    this.UpdateActiveShareIcon();
  }

  /// <summary>
  /// Shows PlayerController's dummy level, the same source UpdateDisplayExp uses for the experience
  /// value.
  /// </summary>
  public static void SetLevel()
  {
    UIController.sInstance.Level.SetText(PlayerController.GetDummyLevel().ToString());
  }

  public static void UpdateDisplayExp()
  {
    // The current value is wrapped in rich-text color tags. The second text shows the next-level
    // target after a slash, both comma-formatted by Util.
    UIController.sInstance.ExperienceNow.SetText("<color='#50ffff'>" + Util.Number2StringComma(PlayerController.GetDummyExperience()) + "</color>");
    UIController.sInstance.Experience.SetText("/" + Util.Number2StringComma(PlayerController.GetNextLevelExperience()));
    UIController.sInstance.m_ExperienceNum.GetComponent<Animation>().Play("AddExperience");
    // The meter's x scale is the fraction of experience toward the next level. For example, 250 of
    // 1000 gives 0.25.
    UIController.sInstance.m_ExperienceMeter.scale = new Vector2((float) PlayerController.GetDummyExperience() / (float) PlayerController.GetNextLevelExperience(), 1f);
  }

  public static void SetCatCount()
  {
    // This skips work when the count is unchanged. The text itself is written in Update through
    // UpdateCatFlag.
    if (UIController.sInstance == null || UIController.sInstance.UpdateCatCount == PlayerController.GetFreeCatCount())
      return;
    UIController.sInstance.UpdateCatCount = PlayerController.GetFreeCatCount();
    UIController.sInstance.UpdateCatFlag = true;
    // With free cats, the counter is white with a gold number. At zero, the background turns red
    // with white text.
    if (PlayerController.GetFreeCatCount() > 0)
    {
      UIController.sInstance.m_CatCountBg.color = Color.white;
      UIController.sInstance.CatCount.Color = new Color(0.7f, 0.51f, 0.0f);
    }
    else
    {
      UIController.sInstance.m_CatCountBg.color = new Color(0.95f, 0.35f, 0.2f);
      UIController.sInstance.CatCount.Color = Color.white;
    }
  }

  public static void SetMoney(bool sound = true)
  {
    // The money counter manager always receives true; the argument here only decides whether the
    // coin sound plays.
    MoneyCounterManager.sInstance.SetMoney(true);
    if (!sound)
      return;
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CoinEnter, -1);
  }

  public static void SetRuby(bool sound = true)
  {
    UIController.sInstance.RubyCount.SetText(Util.Number2StringComma(PlayerController.GetRuby()));
    // A ruby value of -1 shows "---" instead of the number.
    if (PlayerController.GetRuby() == -1)
      UIController.sInstance.RubyCount.SetText("---");
    if (!sound)
      return;
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RubyEnter, -1);
  }

  /// <summary>
  /// Cat coins reuse the coin sound of SetMoney.
  /// </summary>
  public static void SetCatCoin(bool isSoundEnable)
  {
    CatCoinCounterManager.sInstance.SetCount(true);
    if (!isSoundEnable)
      return;
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CoinEnter, -1);
  }

  /// <summary>
  /// Both event-currency setters do nothing while EventCurrencyCounterManager has no instance.
  /// </summary>
  public static void UpdateLastEventCurrency(int id)
  {
    if (!(EventCurrencyCounterManager.sInstance != null))
      return;
    EventCurrencyCounterManager.sInstance.SetLastCurrencyCount(id);
  }

  public static void SetEventCurrency(int id)
  {
    if (!(EventCurrencyCounterManager.sInstance != null))
      return;
    EventCurrencyCounterManager.sInstance.SetEventCurrency(id, true);
  }

  /// <summary>
  /// farmItem picks the harvest popup, where each item has a child named after it. Otherwise the
  /// animal popup's single counter is used, and its frame width is left as it is.
  /// </summary>
  public static void SetItemCount(ItemList itemKind, bool farmItem)
  {
    if (farmItem)
    {
      // The path "<item>/Counter/Count" must exist under the harvest popup; a missing child makes
      // the chained GetComponent throw.
      TextMeshHelper countText = UIController.sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
      int itemCount = PlayerController.GetItemCount(itemKind);
      // GetItemCountText caps the text, so the number shown never exceeds "999+".
      countText.SetText(UIController.GetItemCountText(itemCount));
      exSpriteBorder counterFrame = UIController.sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
      // Counts from 0 to 99 get a 70-wide counter, and larger counts get 90.
      counterFrame.width = (float) (itemCount <= 99 ? (itemCount <= 999 ? 70 : 100) : 90);
    }
    else
    {
      TextMeshHelper countText = UIController.sInstance.m_AnimalPopUp.transform.FindChild("Dialog/Counter/Count").GetComponent<TextMeshHelper>();
      int itemCount = PlayerController.GetItemCount(itemKind);
      countText.SetText(UIController.GetItemCountText(itemCount));
    }
  }

  /// <summary>
  /// Same counter update as the farm branch of SetItemCount. HarvestPopUpOpen and MoveCamera call
  /// it for each item child.
  /// </summary>
  public static void SetHarvestItemCount(ItemList itemKind)
  {
    TextMeshHelper countText = UIController.sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
    int itemCount = PlayerController.GetItemCount(itemKind);
    countText.SetText(UIController.GetItemCountText(itemCount));
    exSpriteBorder counterFrame = UIController.sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
    // Same width rule as SetItemCount. For example, a count of 42 gives a frame 70 wide and a
    // count of 150 gives one 90 wide.
    counterFrame.width = (float) (itemCount <= 99 ? (itemCount <= 999 ? 70 : 100) : 90);
  }

  /// <summary>
  /// Unlike the animal branch of SetItemCount, this also sizes the counter frame.
  /// </summary>
  public static void SetAnimalItemCount(ItemList itemKind)
  {
    TextMeshHelper countText = UIController.sInstance.m_AnimalPopUp.transform.FindChild("Dialog/Counter/Count").GetComponent<TextMeshHelper>();
    int itemCount = PlayerController.GetItemCount(itemKind);
    countText.SetText(UIController.GetItemCountText(itemCount));
    exSpriteBorder counterFrame = UIController.sInstance.m_AnimalPopUp.transform.FindChild("Dialog/Counter").GetComponent<exSpriteBorder>();
    counterFrame.width = (float) (itemCount <= 99 ? (itemCount <= 999 ? 70 : 100) : 90);
  }

  /// <summary>
  /// Same counter and frame update, on the flower-bed popup's item children.
  /// </summary>
  public static void SetFlowerBedItemCount(ItemList itemKind)
  {
    TextMeshHelper countText = UIController.sInstance.m_FlowerBedPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
    int itemCount = PlayerController.GetItemCount(itemKind);
    countText.SetText(UIController.GetItemCountText(itemCount));
    exSpriteBorder counterFrame = UIController.sInstance.m_FlowerBedPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
    counterFrame.width = (float) (itemCount <= 99 ? (itemCount <= 999 ? 70 : 100) : 90);
  }

  /// <summary>
  /// Same counter and frame update, on the explorer popup's tool children.
  /// </summary>
  public static void SetExplorerToolItemCount(ItemList itemKind)
  {
    TextMeshHelper countText = UIController.sInstance.m_ExplorerPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
    int itemCount = PlayerController.GetItemCount(itemKind);
    countText.SetText(UIController.GetItemCountText(itemCount));
    exSpriteBorder counterFrame = UIController.sInstance.m_ExplorerPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
    counterFrame.width = (float) (itemCount <= 99 ? (itemCount <= 999 ? 70 : 100) : 90);
  }

  /// <summary>
  /// This is the entry point for UI buttons. The button's object name X maps to the dialog
  /// "DialogX", or to the button's CustomAction if it has one.
  /// </summary>
  public void Open(ButtonManager iButton)
  {
    // When the CDP shop dialog is in front, opening is allowed even while in moving mode or while
    // dialogs are locked.
    bool isAkindoCDPForefront = (UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel != (UnityEngine.Object) null && ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name == "DialogSHOPAkindoCDP";
    if (!isAkindoCDPForefront && (TouchController.IsMovingMode() || this.IsLockDialog))
      return;
    string name = ((UnityEngine.Object) iButton).name;
    // While start is blocked, the first Open that finds a "UICamera" lifts the block. The SHOP
    // button is still ignored on that same call.
    if (BootController.startGameBlocked)
    {
      if ((UnityEngine.Object) GameObject.Find("UICamera") != (UnityEngine.Object) null)
        BootController.startGameBlocked = false;
      if (name.Equals("SHOP"))
        return;
    }
    else if ((UnityEngine.Object) GameObject.Find("UICamera") == (UnityEngine.Object) null)
      return;
    // Every world popup, meter and facility panel is closed before any dialog opens, so none stays
    // on screen behind it.
    UIController.AllPopUpClose();
    // A custom action runs only when no dialog is in front. It locks dialogs first, so a second
    // tap cannot open another one until the lock is released.
    if ((UnityEngine.Object) iButton.CustomAction != (UnityEngine.Object) null && (UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null)
    {
      // Open never clears this lock itself; the lock stays set after OnTouched returns.
      this.IsLockDialog = true;
      iButton.CustomAction.OnTouched(iButton);
    }
    else
      UIController.OpenDialog("Dialog" + name, (object) null);
  }

  public void Close(ButtonManager iButton)
  {
    // Uses the same naming rule as Open: a button named "X" closes "DialogX". CloseDialog's list
    // of names may make the close instant.
    UIController.CloseDialog("Dialog" + ((UnityEngine.Object) iButton).name, (Action) null);
  }

  private static bool IsAddMoneyOpenable()
  {
    if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel != (UnityEngine.Object) null)
      return UIController.m_AddMoneyOpenable.Contains(((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name);
    return true;
  }

  private static bool IsAddRubyOpenable()
  {
    if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel != (UnityEngine.Object) null)
      return UIController.m_AddRubyOpenable.Contains(((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name);
    return true;
  }

  /// <summary>
  /// The dialog name decides the rules. Most dialogs open only when nothing is in front. Named
  /// cases can stack over particular dialogs or chain through another dialog, and the listed group
  /// at the end opens unconditionally.
  /// </summary>
  public static void OpenDialog(string dialogName, object param = null)
  {
    // _GetDialog may create the dialog from Resources on first use. A name that matches nothing
    // returns null, and the request is dropped.
    GameObject dialog = UIController._GetDialog(dialogName);
    if (!((UnityEngine.Object) dialog != (UnityEngine.Object) null))
      return;
    DialogBase panel = dialog.GetComponent<DialogBase>();
    if (!((UnityEngine.Object) panel != (UnityEngine.Object) null))
      return;
    switch (dialogName)
    {
      // DialogAddMoney ignores param. It opens when nothing is in front or when the front dialog
      // is on the add-money whitelist.
      case "DialogAddMoney":
        if (UIController.IsAddMoneyOpenable())
        {
          dialog.gameObject.SetActive(true);
          panel.PlayOpenAnimation("OpenDialog", panel);
        }
        return;
      // DialogAddRuby is never shown directly. It is stored as the next panel of the
      // charge-protection dialog, and that dialog opens instead.
      case "DialogAddRuby":
        // If the charge-protection dialog cannot be found, the add-ruby request is dropped without
        // any message.
        ChargeProtectionDialog component1 = UIController.GetDialog<ChargeProtectionDialog>("DialogChargeProtection");
        if ((UnityEngine.Object) component1 != (UnityEngine.Object) null)
        {
          // The add-ruby panel is handed over instead of being opened; what happens to it
          // afterwards is up to ChargeProtectionDialog.
          component1.m_NextPanel = panel;
          // The call re-enters OpenDialog through the DialogChargeProtection case, so that case's
          // whitelist check applies, and no param is passed on.
          UIController.OpenDialog("DialogChargeProtection", (object) null);
        }
        return;
      case "DialogChargeProtection":
      case "DialogBirth":
        // This must be checked against the whitelist of dialogs that may sit underneath. When that
        // check fails, nothing opens and the callback is dropped.
        if (UIController.IsAddRubyOpenable())
        {
          dialog.gameObject.SetActive(true);
          panel.PlayOpenAnimation("OpenDialog", panel);
          // DialogBirth also takes this path. It gets the callback only if its object also carries
          // a ChargeProtectionDialog.
          ChargeProtectionDialog chargeProtection = panel.GetComponent<ChargeProtectionDialog>();
          // param is used as an Action only here. Passing any other non-null type would fail the
          // cast.
          if ((UnityEngine.Object) chargeProtection != (UnityEngine.Object) null && param != null && (Action) param != null)
            chargeProtection.RegisterOnSuccess((Action) param);
        }
        return;
      case "DialogOrderLine":
        // On the second map, with the second order line unlocked and a new customer waiting, the
        // order-line button taps the cruise ship instead of opening the list. An open shop-order
        // dialog is closed first, and the tap happens in its close callback.
        if (PlayerController.sInstance.IsSecondMap() && CustomerManager.sInstance.m_IsSecondOrderLineUnlocked && Singleton<WelComeManager>.I.CheckNewCustomer())
        {
          if (Singleton<DialogManager>.I.IsForefront(UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>()))
          {
            ShopOrderDialog shopOrderDialog = UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>();
            shopOrderDialog.CloseDialog((Action) (() => CruiseShipManager.sInstance.OnTap()));
          }
          else if (Singleton<DialogManager>.I.IsForefront(UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>()))
          {
            ShopOrderIsland2Dialog shopOrderIsland2Dialog = UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>();
            shopOrderIsland2Dialog.CloseDialog((Action) (() => CruiseShipManager.sInstance.OnTap()));
          }
          else
            CruiseShipManager.sInstance.OnTap();
        }
        else if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null)
        {
          // With nothing in front, the order list opens normally.
          dialog.gameObject.SetActive(true);
          panel.PlayOpenAnimation("OpenDialog", panel);
        }
        else if (((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name == "DialogShopOrder")
        {
          // Over the first island's order dialog, the list opens and the order dialog's order
          // button is triggered before the open clip starts. The branch below does the same for
          // the second island's dialog.
          dialog.gameObject.SetActive(true);
          Singleton<DialogManager>.I.ForefrontPanel.GetComponent<ShopOrderDialog>().TouchShopOrderButton();
          panel.PlayOpenAnimation("OpenDialog", panel);
        }
        else if (((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name == "DialogShopOrderIsland2")
        {
          dialog.gameObject.SetActive(true);
          Singleton<DialogManager>.I.ForefrontPanel.GetComponent<ShopOrderIsland2Dialog>().TouchShopOrderButton();
          panel.PlayOpenAnimation("OpenDialog", panel);
        }
        return;
      case "DialogAchievementComplete":
        // The achievement-complete dialog may stack over the achievement list only.
        if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null || ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name == "DialogAchievement")
        {
          dialog.gameObject.SetActive(true);
          // The achievement-complete and level-up dialogs both use the level-up open clip instead
          // of the usual one.
          panel.PlayOpenAnimation("OpenLevelUpDialog", panel);
        }
        return;
      case "DialogLevelUp":
        if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null)
        {
          dialog.gameObject.SetActive(true);
          panel.PlayOpenAnimation("OpenLevelUpDialog", panel);
        }
        return;
      case "DialogLoginBonus":
        if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null)
        {
          dialog.gameObject.SetActive(true);
          panel.PlayOpenAnimation("OpenLoginBonusDialog", panel);
        }
        return;
      case "DialogPresentBox":
        // The present box may open over the config dialog. It is shown only after the present list
        // downloads. A failed download opens the network error dialog instead, and the box stays
        // hidden.
        if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null || ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name == "DialogConfig")
        {
          // The panel is captured by the success callback. The dialog is activated only when the
          // present list arrives, so nothing appears while the request is pending.
          WebRequest sInstance = WebRequest.sInstance;
          Action<PresentListModel> onSuccess = (Action<PresentListModel>) (result =>
          {
            panel.gameObject.SetActive(true);
            panel.PlayOpenAnimation("OpenDialog", panel);
          });
          Action onError = (Action) (() => UIController.OpenNetworkErrorDialog((List<string>) null, (Action) null));
          sInstance.GetPresentList(onSuccess, onError);
        }
        return;
      // The shop-level dialog may also stack over the first island's order dialog.
      case "DialogShopLevel":
        if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null || ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name == "DialogShopOrder")
        {
          dialog.gameObject.SetActive(true);
          panel.PlayOpenAnimation("OpenDialog", panel);
        }
        return;
      // This runs the open animation on the panel itself. The visibility of the dialog is left to
      // MoveFriendIslandDialog.OpenDialog. A null or non-bool param means no limit caution.
      case "DialogMoveFriendIsland":
        MoveFriendIslandDialog moveFriendIslandDialog = panel.GetComponent<MoveFriendIslandDialog>();
        panel.PlayOpenAnimation("DummyOpenAnime", panel);
        if ((UnityEngine.Object) moveFriendIslandDialog != (UnityEngine.Object) null)
        {
          bool showLimitCaution = param != null && (bool) param;
          moveFriendIslandDialog.OpenDialog(UIController.sInstance, showLimitCaution);
        }
        return;
      // These dialogs open even when another dialog is in front.
      case "DialogNetworkError":
      case "DialogNetworkNoConnection":
      case "DialogSerialInput":
      case "DialogAdvanced":
      case "DialogMyIslandMenu":
      case "DialogIslandDecoShop":
      case "DialogIslandName":
      case "DialogFriendIslandMenu":
      case "DialogLineMatchingMenu":
      case "DialogConnectMethodSelect":
      case "DialogFishingBaitShop":
      case "DialogAchievement":
      case "DialogSearchMeowing":
        // None of these cases checks ForefrontPanel, so they can open over whatever dialog is
        // currently in front.
        dialog.gameObject.SetActive(true);
        panel.PlayOpenAnimation("OpenDialog", panel);
        return;
    }
    // This is the default rule for any name not listed: the dialog opens only when no dialog is in
    // front.
    if ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel != (UnityEngine.Object) null)
      return;
    dialog.gameObject.SetActive(true);
    panel.PlayOpenAnimation("OpenDialog", panel);
  }

  /// <summary>
  /// Uses the default "CloseDialog" clip.
  /// </summary>
  public static void CloseDialog(string dialogName, Action afterAct = null)
  {
    UIController.CloseDialog(dialogName, "CloseDialog", afterAct);
  }

  public static void CloseDialog(string dialogName, string animName, Action afterAct = null)
  {
    GameObject dialog = UIController._GetDialog(dialogName);
    if (!(dialog != null))
      return;
    // The order, level-up, fishing level-up and login-bonus dialogs close instantly and ignore
    // animName.
    switch (dialogName)
    {
      case "DialogShopOrderIsland2":
      case "DialogShopOrder":
      case "DialogLevelUp":
      case "DialogFishingLevelUp":
      case "DialogLoginBonus":
        dialog.GetComponent<DialogBase>().CloseNonAnimation(afterAct);
        return;
    }
    // afterAct is handed to DialogBase together with the clip name; this method does not call it
    // itself.
    dialog.GetComponent<DialogBase>().PlayCloseAnimation(animName, afterAct);
  }

  /// <summary>
  /// Closes a panel the caller already holds. There is no callback, and the by-name instant-close
  /// exceptions do not apply.
  /// </summary>
  public static void CloseDialog(DialogBase panel, string animationName)
  {
    panel.PlayCloseAnimation(animationName, null);
  }

  /// <summary>
  /// Skips the close clip for any dialog name, unlike CloseDialog, which does so only for its
  /// listed names.
  /// </summary>
  public static void CloseDialogNonAnimation(string dialogName, Action afterAct = null)
  {
    GameObject dialog = UIController._GetDialog(dialogName);
    if (!(dialog != null))
      return;
    dialog.GetComponent<DialogBase>().CloseNonAnimation(afterAct);
  }

  public void CloseShopLineDialogNonAnimation()
  {
    GameObject dialog = UIController._GetDialog("DialogOrderLine");
    if (!(dialog != null))
      return;
    dialog.transform.localScale = Vector3.zero;
    // The order line is hidden at zero scale and its textures are released right away, with no
    // close animation.
    dialog.SetActive(false);
    dialog.GetComponent<OrderLineDialog>().TextureRelease();
  }

  public void CloseShopOrderDialogNonAnimation()
  {
    GameObject dialog = UIController._GetDialog("DialogShopOrder");
    if (!(dialog != null))
      return;
    ShopOrderDialog shopOrderDialog = dialog.GetComponent<ShopOrderDialog>();
    // The selected cat is cleared before closing. The special item info is hidden afterwards.
    shopOrderDialog.m_SelectCatName = string.Empty;
    // Goes through CloseDialog, whose list of names makes DialogShopOrder close without animation,
    // so the special item info is hidden after an instant close.
    UIController.CloseDialog("DialogShopOrder", null);
    shopOrderDialog.m_SpecialItemInfo.SetActive(false);
  }

  public void CloseShopOrderIsland2DialogNonAnimation()
  {
    GameObject dialog = UIController._GetDialog("DialogShopOrderIsland2");
    if (!(dialog != null))
      return;
    ShopOrderIsland2Dialog shopOrderIsland2Dialog = dialog.GetComponent<ShopOrderIsland2Dialog>();
    shopOrderIsland2Dialog.m_SelectCatName = string.Empty;
    // DialogShopOrderIsland2 is also on CloseDialog's instant-close list, so the steps here match
    // the first-island version.
    UIController.CloseDialog("DialogShopOrderIsland2", null);
    shopOrderIsland2Dialog.m_SpecialItemInfo.SetActive(false);
  }

  /// <summary>
  /// Reads only the cache and never loads a dialog, unlike _GetDialog.
  /// </summary>
  public static bool IsDialogOpened(string name)
  {
    // A dialog that was never loaded counts as closed.
    GameObject dialogObject = UIController.m_DialogList.Find((Predicate<GameObject>) (obj => obj.name == name));
    if (dialogObject == null)
      return false;
    // activeSelf ignores parents, so a dialog that is active under an inactive parent still counts
    // as open.
    return dialogObject.activeSelf;
  }

  /// <summary>
  /// Level and text are set before activation, and then the open clip plays on the same component.
  /// </summary>
  public static void OpenMissionLevelUpDialog(int level, string text)
  {
    GameObject dialog = UIController._GetDialog("DialogMissionLevelUp");
    if (!(dialog != null))
      return;
    MissionLevelUpDialog levelUpDialog = dialog.GetComponent<MissionLevelUpDialog>();
    levelUpDialog.SetUI(level, text);
    dialog.gameObject.SetActive(true);
    levelUpDialog.PlayOpenAnimation("OpenDialog", levelUpDialog);
  }

  /// <summary>
  /// afterFunc is passed through to the dialog's SetUp; this method never calls it.
  /// </summary>
  public static void OpenMissionAcceptDialog(MissionAcceptDialog.AcceptType type, MissionModel mission, Action afterFunc = null)
  {
    GameObject dialog = UIController._GetDialog("DialogMissionAccept");
    if (!(dialog != null))
      return;
    MissionAcceptDialog acceptDialog = dialog.GetComponent<MissionAcceptDialog>();
    acceptDialog.SetUp(type, mission, afterFunc);
    dialog.gameObject.SetActive(true);
    acceptDialog.PlayOpenAnimation("OpenDialog", acceptDialog);
  }

  public static void OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType type, Action afterFunc = null)
  {
    GameObject dialog = UIController._GetDialog("DialogFishingAchieveAccept");
    if (!(dialog != null))
      return;
    FishingAchieveAcceptDialog acceptDialog = dialog.GetComponent<FishingAchieveAcceptDialog>();
    acceptDialog.SetUp(type, afterFunc);
    dialog.gameObject.SetActive(true);
    acceptDialog.PlayOpenAnimation("OpenDialog", acceptDialog);
  }

  public static void OpenCustomerBookAchieveAcceptDialog(CustomerBookAchieveAcceptDialog.Type type, Action onFinish = null)
  {
    GameObject dialog = UIController._GetDialog("DialogCustomerBookAchieveAccept");
    if (!(dialog != null))
      return;
    CustomerBookAchieveAcceptDialog acceptDialog = dialog.GetComponent<CustomerBookAchieveAcceptDialog>();
    acceptDialog.SetUp(type, onFinish);
    dialog.gameObject.SetActive(true);
    acceptDialog.PlayOpenAnimation("OpenDialog", acceptDialog);
  }

  /// <summary>
  /// Unlike the mission openers, the item info is set after the open clip has started.
  /// </summary>
  public static void OpenRockStarItemDialog(RockManager rockStar)
  {
    GameObject dialog = UIController._GetDialog("DialogRockStarItem");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenRockStarItemDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<RockStarItemDialog>().SetItemInfo(rockStar);
  }

  public static void OpenNekocanDialog(CatfoodGetItemModel result, exSprite _base, exSprite _lid, System.Action _onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogNekocan");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenNekocanItemDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<NekocanItemDialog>().SetItemInfo(result, _base, _lid, _onComplete);
  }

  public static void OpenFacilityRareItemDialog(ItemList item, int count, Action onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogFacilityRareItem");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenFacilityRareItemDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<FacilityRareItemDialog>().SetItemInfo(item, count, onComplete);
  }

  public static void OpenExtendFieldDialog(ExtendFieldManager extend)
  {
    GameObject dialog = UIController._GetDialog("DialogExtendField");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExtendFieldDialog>().SetManager(extend);
  }

  /// <summary>
  /// _onComplete receives a bool from the dialog; this method only forwards it.
  /// </summary>
  public static void OpenExtendFieldDialog2(int price, int catCoin, Action<bool> _onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogExtendField2");
    if (!((UnityEngine.Object) dialog != (UnityEngine.Object) null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExtendField2Dialog>().Setup(price, catCoin, _onComplete);
  }

  public static void OpenEventOrderDialog_Rascal()
  {
    GameObject dialog = UIController._GetDialog("DialogEventOrder_Rascal");
    if (!(dialog != null))
      return;
    // The board event list is read from common save data when the dialog opens, and no callback is
    // given.
    List<BoardOrderEventSaveData> boardEventList = SaveDataManager.GetSaveData().m_commonData.boardEventList;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<EventOrderDialog>().Setup(boardEventList, null);
  }

  public static void OpenMapChangeDialog(Action<bool> _onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogMapChange");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<MapChangeDialog>().Setup(_onComplete);
  }

  /// <summary>
  /// The fishing, tram, traveler, cave and fishery extension openers share ExtendBuildingDialog.
  /// They differ only in the dialog object, the localized text key and the callback.
  /// </summary>
  public static void OpenFishingExtendDialog(ExtendBuildingObject extend)
  {
    GameObject dialog = UIController._GetDialog("DialogBuildingExtend");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExtendBuildingDialog>().SetObject(GameString.GetString("FISHINGSCRIPTION", false, true), extend, null);
  }

  public static void OpenRepairTramDialog(ExtendBuildingObject extend)
  {
    GameObject dialog = UIController._GetDialog("DialogRepairTram");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExtendBuildingDialog>().SetObject(GameString.GetString("REPAIR_TRAM_CONFIRM", false, true), extend, null);
  }

  /// <summary>
  /// The facility repair dialog has its own component, which takes a ProcessingFacilityManager
  /// instead of an extension object.
  /// </summary>
  public static void OpenRepairFacilityDialog(ProcessingFacilityManager extend)
  {
    GameObject dialog = UIController._GetDialog("DialogRepairFacility");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<RepairFacilityDialog>().SetObject(GameString.GetString("REPAIR_FACILITY_CONFIRM", false, true), extend);
  }

  /// <summary>
  /// _onExtend is only passed through here; the other ExtendBuildingDialog openers pass null.
  /// </summary>
  public static void OpenRepairTravelerDialog(ExtendBuildingObject extend, Action _onExtend)
  {
    GameObject dialog = UIController._GetDialog("DialogRepairTraveler");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExtendBuildingDialog>().SetObject(GameString.GetString("EXTEND_TRAVELER_AREA", false, true), extend, _onExtend);
  }

  public static void OpenTravelerDictionary()
  {
    GameObject dialog = UIController._GetDialog("DialogTravelerDictionary");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenPuzzleDictionary(EaselController easel)
  {
    GameObject dialog = UIController._GetDialog("DialogPuzzleDictionary");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<PuzzleDictionaryDialog>().Init(easel);
  }

  public static void OpenExchange(ExchangeDataModel _data, Action<ExchangeDialog.CloseStatus> _onClose, bool _isPlayBgm = true, float _offsetZ = 0.0f)
  {
    GameObject dialog = UIController._GetDialog("DialogExchange");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExchangeDialog>().Initialize(_data, _onClose, _isPlayBgm, _offsetZ);
  }

  public static void OpenUnlockColor(Color _color, string _text, Action _onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogUnlockColor");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<GetColorDialog>().Initialize(_color, _text, _onComplete);
  }

  public static void OpenGetTreasure(ItemList _item, string _text, Action _onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogGetTreasure");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<GetTreasureDialog>().Initialize(_item, _text, _onComplete);
  }

  public static void OpenShopOrderDialog(OrderIsland1CharaManager cat)
  {
    GameObject dialog = UIController._GetDialog("DialogShopOrder");
    if (!(dialog != null))
      return;
    // Island-1 cats redraw their special present before the order opens. The selected cat is
    // recorded after the open call.
    OrderIsland1CatManager catManager = cat.GetComponent<OrderIsland1CatManager>();
    if (catManager != null)
      catManager.SetSpecialPresentItemReLot();
    ShopLineManager.sInstance.SelectOrder(cat.m_OrderId);
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<ShopOrderDialog>().SetOrder(cat);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    ShopLineManager.sInstance.m_SelectCat = cat;
  }

  public static void OpenShopOrderDialog(OrderShopModel.CustomerData cat)
  {
    GameObject dialog = UIController._GetDialog("DialogShopOrderIsland2");
    // A null customer returns before any lookup or dialog change.
    if (!(dialog != null) || cat == null)
      return;
    // A customer id unknown to CustomerManager gives null, and in that case the order dialog still
    // opens.
    Customer customerId = CustomerManager.sInstance.GetCustomerID(cat.CustomerId);
    // A customer who is present but not waiting gets no order dialog.
    if (customerId != null && !customerId.IsWaiting())
      return;
    OrderUtilIsland2.sInstance.SetSpecialPresentItemReLot(cat);
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<ShopOrderIsland2Dialog>().SetOrder(cat);
    // The header text is set directly to the customer's name after SetOrder has run.
    dialog.GetComponent<ShopOrderIsland2Dialog>().m_MessageText.text = cat.Name;
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenFishingLevelUpDialog(System.Action callback)
  {
    GameObject dialog = UIController._GetDialog("DialogFishingLevelUp");
    // The fishing level-up dialog opens only with nothing in front. The jingle plays only when it
    // opens.
    if (!(dialog != null) || !(Singleton<DialogManager>.I.ForefrontPanel == null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenFishingLevelUpDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<LvUpFishingDialog>().SetUp(callback);
    EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
  }

  public static void OpenFishingBrokenDialog(ItemList rodItem, Action callback)
  {
    GameObject dialog = UIController._GetDialog("DialogFishingBroken");
    // Without a rod item, no broken-rod dialog opens.
    if (!(dialog != null) || rodItem == ItemList.NONE)
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<FishingBrokenDialog>().SetUp(rodItem, callback);
    // The sound effect is requested from the dialog after SetUp, so it is chosen only once the rod
    // is known.
    SoundManager.SE se = dialog.GetComponent<FishingBrokenDialog>().GetSE();
    EL_Singleton<SoundManager>.GetInstance().Play(se, -1);
  }

  /// <summary>
  /// The coroutine runs on this controller, so the wait ends without opening if this GameObject is
  /// deactivated or destroyed.
  /// </summary>
  public void OpenFisheryBoatBrokenDialog()
  {
    this.StartCoroutine(this._OpenFisheryBoatBrokenDialog());
  }

  /// <summary>
  /// This waits until no dialog is showing, so the broken-boat notice never stacks on another
  /// dialog.
  /// </summary>
  private IEnumerator _OpenFisheryBoatBrokenDialog()
  {
    while (Singleton<DialogManager>.I.IsShowingDialog())
      yield return null;
    GameObject panel = UIController._GetDialog("DialogFisheryBoatBroken");
    if (panel != null)
    {
      panel.gameObject.SetActive(true);
      panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
      panel.GetComponent<DialogFisheryBoatBroken>().SetUp();
      SoundManager.SE se = panel.GetComponent<DialogFisheryBoatBroken>().GetSE();
      EL_Singleton<SoundManager>.GetInstance().Play(se, -1);
    }
    // The final yield only delays the end of the coroutine by one frame.
    yield return null;
  }

  public static void OpenCautionDialog(CautionDialog.CautionType type, Dictionary<string, int> data = null, Action callback = null, Func<GameObject> _func = null)
  {
    GameObject dialog = UIController._GetDialog("DialogCaution");
    // NONE never opens a caution. Every caution plays the not-enough sound.
    if (!((UnityEngine.Object) dialog != (UnityEngine.Object) null) || type == CautionDialog.CautionType.NONE)
      return;
    // The type, data and callback are set before activation. The use-ruby function is set
    // separately and may be null.
    dialog.GetComponent<CautionDialog>().SetDialogType(type, data, callback);
    dialog.GetComponent<CautionDialog>().SetUseRubyFunction(_func);
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  public static void OpenShotageCatCoinCaution(int shotageCatCoin)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    // Shortage amounts may arrive negative and are shown as positive values.
    data.Add("LostCatCoin", Mathf.Abs(shotageCatCoin));
    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_CATCOIN, data, (Action) null, (Func<GameObject>) null);
  }

  public static void OpenShotageMoneyCaution(int shotageMoney)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    data.Add("LostMoney", Mathf.Abs(shotageMoney));
    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, data, (Action) null, (Func<GameObject>) null);
  }

  public static void OpenShotageEventCurrencyCaution(int shotageEventCurrency)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    // The event currency shortage reuses the "LostMoney" key that the money shortage uses.
    data.Add("LostMoney", Mathf.Abs(shotageEventCurrency));
    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, data, (Action) null, (Func<GameObject>) null);
  }

  /// <summary>
  /// The empty-item cautions store the item's enum value under "ItemId", and the caution type
  /// decides the wording.
  /// </summary>
  public static void OpenCautionDialogOfEmptyCrops(ItemList item)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    data.Add("ItemId", (int) item);
    UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_CROPS, data, null, null);
  }

  public static void OpenCautionDialogOfEmptyFlowerSeed(ItemList item)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    data.Add("ItemId", (int) item);
    UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_FLOWER_SEED, data, null, null);
  }

  public static void OpenCautionDialogOfEmptyExplorerScoop(ItemList item)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    data.Add("ItemId", (int) item);
    UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_EXPLORER_SCOOP, data, null, null);
  }

  public static void OpenCautionDialogOfEmptyBait(ItemList item)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    data.Add("ItemId", (int) item);
    UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_BAIT, data, null, null);
  }

  /// <summary>
  /// A missing rod is shown with the BROKEN_ROD caution type.
  /// </summary>
  public static void OpenCautionDialogOfEmptyRod(ItemList item)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    data.Add("ItemId", (int) item);
    UIController.OpenCautionDialog(CautionDialog.CautionType.BROKEN_ROD, data, null, null);
  }

  /// <summary>
  /// The needed item and the item under repair go into the map under separate keys.
  /// </summary>
  public static void OpenCautionDialogOfExistRepair(ItemList item, ItemList repairingItem)
  {
    Dictionary<string, int> data = new Dictionary<string, int>();
    data.Add("ItemId", (int) item);
    data.Add("RepairingItemId", (int) repairingItem);
    UIController.OpenCautionDialog(CautionDialog.CautionType.EXIST_REPAIR_ROD, data, null, null);
  }

  public static void OpenCatEmptyDialog()
  {
    // If more cats can be bought than the player owns, the caution points to the shop. Otherwise
    // it asks the player to wait.
    int buyableCount = new ShopData().GetBuyableNyankoCount();
    if (buyableCount > PlayerController.GetTotalCatCount())
      UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_CATS_BUY, (Dictionary<string, int>) null, (Action) null, (Func<GameObject>) null);
    else
      UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_CATS_WAIT, (Dictionary<string, int>) null, (Action) null, (Func<GameObject>) null);
  }

  /// <summary>
  /// Holds a single target, so a second registration replaces the first.
  /// </summary>
  public void RegistShopDialogAutoScroll(ItemList target, Action onCalled)
  {
    this.m_ShopDialogAutoScrollTarget = new KeyValuePair<ItemList, Action>(target, onCalled);
  }

  /// <summary>
  /// Returns the stored pair; callers get NONE and a null action when nothing is registered.
  /// </summary>
  public KeyValuePair<ItemList, Action> GetShopDialogAutoScrollTarget()
  {
    return this.m_ShopDialogAutoScrollTarget;
  }

  /// <summary>
  /// Restores the empty pair that the field starts with.
  /// </summary>
  public void ResetShopDialogAutoScrollTarget()
  {
    this.m_ShopDialogAutoScrollTarget = new KeyValuePair<ItemList, Action>(ItemList.NONE, null);
  }

  public void OpenMissionDialog(MissionModel mission = null)
  {
    this.StartCoroutine(this._OpenMissionDialog(mission));
  }

  private IEnumerator _OpenMissionDialog(MissionModel mission = null)
  {
    // This waits until no dialog is in front. Then it pans the camera to the mission board and
    // opens the board dialog when the pan ends. Without a board, it shows a caution instead.
    while (Singleton<DialogManager>.I.ForefrontPanel != null)
      yield return null;
    if (GameController.GetMissionBoardTransform(ItemList.MISSIONBOARD.ToString()) != null)
    {
      // Goes through sInstance. SearchMissionBoard closes every popup, pans the camera and then
      // opens the board dialog through the callback.
      UIController.sInstance.SearchMissionBoard(new Action(() => UIController.OpenDialog("DialogMissionBoard", null)));
    }
    else
    {
      UIController.OpenCautionDialog(CautionDialog.CautionType.NOT_FOUND_MISSIONBOARD, null, null, null);
      yield break;
    }
  }

  public static void OpenChargeProtectionWithCallback(Action callback)
  {
    // A null callback opens nothing.
    if (callback == null)
      return;
    // Passing the callback as param sends it to RegisterOnSuccess in OpenDialog's
    // charge-protection case.
    UIController.OpenDialog("DialogChargeProtection", (object) callback);
  }

  /// <summary>
  /// Waits until nothing is in front before opening; OpenChargeProtectionForce skips that wait.
  /// </summary>
  public void OpenChargeProtection(Action callback = null)
  {
    this.StartCoroutine(this._OpenChargeProtection(callback, false));
  }

  public void OpenChargeProtectionForce(Action callback)
  {
    this.StartCoroutine(this._OpenChargeProtection(callback, true));
  }

  /// <summary>
  /// A forced open skips the wait for other dialogs. The next panel is cleared, so only the
  /// callback runs after success.
  /// </summary>
  private IEnumerator _OpenChargeProtection(Action callback, bool isForce = false)
  {
    if (!isForce)
    {
      while ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel != (UnityEngine.Object) null)
        yield return (object) null;
    }
    string name = "DialogChargeProtection";
    GameObject panel = UIController._GetDialog(name);
    if ((UnityEngine.Object) panel != (UnityEngine.Object) null)
    {
      ChargeProtectionDialog obj = panel.GetComponent<ChargeProtectionDialog>();
      if ((UnityEngine.Object) obj != (UnityEngine.Object) null)
      {
        // Clearing m_NextPanel removes any add-ruby chaining left over from an earlier
        // DialogAddRuby request.
        obj.m_NextPanel = (DialogBase) null;
        // OpenDialog still applies its whitelist, so a forced open while a dialog that is not
        // listed sits in front shows nothing and drops the callback.
        UIController.OpenDialog(name, (object) callback);
      }
    }
  }

  /// <summary>
  /// An empty category means the shop scrolls to the first NEW badge when auto-scroll applies.
  /// </summary>
  public void OpenShopDialogAfterClose(string closeDialogName, bool isAutoScroll = false, string category = "")
  {
    this.StartCoroutine(this._OpenShopDialogAfterClose(closeDialogName, isAutoScroll, category));
  }

  /// <summary>
  /// This closes the given dialog and waits for the front to empty. It reopens the shop only if the
  /// on-screen SHOP button is active, so it does nothing on screens where that button is hidden.
  /// </summary>
  private IEnumerator _OpenShopDialogAfterClose(string closeDialogName, bool isAutoScroll, string category)
  {
    string dialogName = "DialogSHOP";
    // The close request starts first; the loop then waits until that dialog and any others have
    // left the front.
    UIController.CloseDialog(closeDialogName, null);
    while (Singleton<DialogManager>.I.ForefrontPanel != null)
      yield return null;
    // GameObject.Find with a full path, so the shop button must sit at UI/DefaultUI/SHOP and be
    // active to be found.
    GameObject shopObj = GameObject.Find("UI/DefaultUI/SHOP");
    if (!(shopObj == null) && shopObj.activeSelf)
    {
      GameObject dialogObj = UIController._GetDialog(dialogName);
      ShopDialog shopDialog = dialogObj == null ? null : dialogObj.GetComponent<ShopDialog>();
      // A non-empty category sets the shelf for the next open. Both settings must be made before
      // OpenDialog below.
      if (!string.IsNullOrEmpty(category) && shopDialog != null)
        shopDialog.SetNextOpenFirstShelf();
      UIController.OpenDialog(dialogName, null);
      // One frame passes after the open request before the shop's state is polled.
      yield return null;
      // Auto-scroll applies only from player level 10. It waits for the shop to finish opening and
      // gives up if the shop starts closing first.
      if (isAutoScroll && 10 <= PlayerController.GetLevel())
      {
        // The shop is looked up again after the frame instead of reusing the earlier reference.
        dialogObj = UIController._GetDialog(dialogName);
        shopDialog = dialogObj == null ? null : dialogObj.GetComponent<ShopDialog>();
        if (shopDialog != null)
        {
          while (true)
          {
            if (shopDialog.GetState() == PanelState.OPENED)
            {
              // With no category, the shop scrolls to the first NEW badge. Otherwise it scrolls to
              // the named category.
              if (string.IsNullOrEmpty(category))
                shopDialog.AutoScrollToBadge(ShopShelfLayout.BadgeType.NEW);
              else
                shopDialog.AutoScrollToCategory(category);
              break;
            }
            if (shopDialog.GetState() == PanelState.START_CLOSE || shopDialog.GetState() == PanelState.CLOSE || shopDialog.GetState() == PanelState.FINISH_CLOSE)
              break;
            yield return null;
          }
        }
      }
    }
  }

  public static void OpenShopAkindoDialog(ItemList item, AkindoShopType type, Action<ItemList> onTapAcceptButton = null, Action onTapCancelButton = null)
  {
    GameObject dialog = UIController._GetDialog("DialogSHOPAkindo");
    if (dialog != null)
    {
      // The UI is set before the dialog is activated, unlike most openers here.
      dialog.GetComponent<ShopAkindoDialog>().SetUI(item, type, onTapAcceptButton, onTapCancelButton);
      dialog.gameObject.SetActive(true);
      // The CDP and fishery-boat shop dialogs open with an empty animation name.
      dialog.GetComponent<DialogBase>().PlayOpenAnimation(string.Empty, dialog.GetComponent<DialogBase>());
    }
  }

  /// <summary>
  /// Closes at once, with no animation and no callback.
  /// </summary>
  public static void CloseShopAkindoDialog()
  {
    UIController.CloseDialogNonAnimation("DialogSHOPAkindo", null);
  }

  public static void OpenSHOPAkindoFisheryBoatDialog(ItemListParam.InnerClass param, GameObject shopDialog, Action<ItemList> onTapAcceptButton = null, Action onTapCancelButton = null)
  {
    GameObject dialog = UIController._GetDialog("DialogSHOPAkindoFisheryBoat");
    if (dialog != null)
    {
      dialog.GetComponent<ShopAkindoDialog>().SetUIFisheryBoat(param, shopDialog, onTapAcceptButton, onTapCancelButton);
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation(string.Empty, dialog.GetComponent<DialogBase>());
    }
  }

  public static void OpenShopAkindoCDPDialog(ItemList selectItem, CustomDecoPartsObject cdp)
  {
    GameObject dialog = UIController._GetDialog("DialogSHOPAkindoCDP");
    if (dialog != null)
    {
      dialog.GetComponent<ShopAkindoCDPDialog>().SetUI(selectItem, cdp);
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation(string.Empty, dialog.GetComponent<DialogBase>());
    }
  }

  public static void CloseShopAkindoCDPDialog()
  {
    UIController.CloseDialogNonAnimation("DialogSHOPAkindoCDP", null);
  }

  public void OpenAccessoryShopDialogAfterClose(string closeDialogName)
  {
    this.StartCoroutine(this._OpenAccessoryShopDialogAfterClose(closeDialogName));
  }

  /// <summary>
  /// The accessory shop is found by its amuse building name. IsShopReady must imply that this
  /// transform exists, or the lookup below throws.
  /// </summary>
  private IEnumerator _OpenAccessoryShopDialogAfterClose(string closeDialogName)
  {
    UIController.CloseDialog(closeDialogName, null);
    while (Singleton<DialogManager>.I.ForefrontPanel != null)
      yield return null;
    if (AccessoryUtil.IsShopReady())
    {
      Debug.Log("@@@ OpenUnityDialog. Request open accessory shop dialog.");
      Transform accessoryShop = GameController.GetAmuseTransform(ItemList.ACCESSORYSHOP.ToString());
      AccessoryUtil.OpenAccessoryShopDialog(accessoryShop.gameObject);
    }
    else
    {
      Debug.Log("@@@ OpenUnityDialog. Accessory shop isn't found.");
      UIController.OpenNotReadyAccessoryShopDialog();
    }
  }

  public static void OpenNotReadyAccessoryShopDialog()
  {
    UIController.OpenCautionDialog(CautionDialog.CautionType.NOT_READY_ACCESSORY_SHOP, null, null, null);
  }

  public static void OpenUseRubyDialog(int rubyCount, GameObject manager, CautionDetailType type, int coinCount = 0, int toolCount = 1)
  {
    GameObject dialog = UIController._GetDialog("DialogUseRuby");
    if (!((UnityEngine.Object) dialog != (UnityEngine.Object) null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    // With a manager object, the manager overload is used and coinCount and toolCount are ignored.
    // Without one, both counts are passed on.
    if ((UnityEngine.Object) manager != (UnityEngine.Object) null)
      dialog.GetComponent<UseRubyDialog>().SetDialog(rubyCount, manager, type);
    else
      dialog.GetComponent<UseRubyDialog>().SetDialog(rubyCount, type, coinCount, toolCount);
  }

  public static void OpenUseEventFacilityTicketDialog(EventFacilityUI ui, GameObject manager, ItemList item)
  {
    GameObject dialog = UIController._GetDialog("DialogUseEventFacilityTicket");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<UseEventFacilityTicketDialog>().SetDialog(ui, manager, item);
  }

  public static void OpenBuyEventFacilityTicketDialog(EventFacilityUI ui, GameObject manager, ItemList item)
  {
    GameObject dialog = UIController._GetDialog("DialogBuyEventFacilityTicket");
    if (!((UnityEngine.Object) dialog != (UnityEngine.Object) null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<BuyEventFacilityTicketDialog>().SetDialog(ui, manager, item);
  }

  /// <summary>
  /// Without a live UIController, as during boot, the dialog opens at once with no wait for a next
  /// panel.
  /// </summary>
  public static void OpenOkDialogStartCoroutine(string title, string message, Action act, DialogBase nextPanel = null, bool autoLineFeed = false, bool blocking = false)
  {
    if (UIController.sInstance != null)
      UIController.sInstance.StartCoroutine(UIController.OpenOkDialog(title, message, act, nextPanel, autoLineFeed, blocking));
    else
      UIController.OpenOkDialogInBoot(title, message, act, autoLineFeed, blocking);
  }

  /// <summary>
  /// Same open steps as OpenOkDialog without any wait; this variant has no title parameter.
  /// </summary>
  public static void OpenOkDialogInBoot(string title, string message, Action act, bool autoLineFeed, bool blocking = false)
  {
    GameObject dialog = UIController._GetDialog("DialogOk");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    OkDialog okDialog = dialog.GetComponent<OkDialog>();
    okDialog.PlayOpenAnimation("OpenDialog", okDialog);
    okDialog.SetMessage(message, autoLineFeed);
    okDialog.SetAction(act, blocking);
    // Every OK dialog plays the not-enough sound on opening.
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  /// <summary>
  /// The text and font size are set before the open clip plays.
  /// </summary>
  public static void OpenCommonTextDialog(string text, float size, Action onComplete = null)
  {
    GameObject dialog = UIController._GetDialog("DialogCommonText");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<CommonTextDialog>().Initialize(text, size, onComplete);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  /// <summary>
  /// If a next panel is given, this waits until that panel is inactive, so the OK dialog follows it
  /// instead of overlapping. The title argument is not used here.
  /// </summary>
  public static IEnumerator OpenOkDialog(string title, string message, Action act = null, DialogBase nextPanel = null, bool autoLineFeed = false, bool blocking = false)
  {
    if (nextPanel != null)
    {
      // If nextPanel never becomes inactive, the coroutine keeps waiting and the OK dialog does
      // not appear.
      while (nextPanel.gameObject.activeSelf)
        yield return null;
    }
    GameObject panel = UIController._GetDialog("DialogOk");
    if (panel != null)
    {
      panel.gameObject.SetActive(true);
      OkDialog dialog = panel.GetComponent<OkDialog>();
      dialog.PlayOpenAnimation("OpenDialog", dialog);
      dialog.SetMessage(message, autoLineFeed);
      dialog.SetAction(act, blocking);
      EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
    }
  }

  public static void OpenConfirmDialog(string message, Action success, Action fail, bool useYes = true, bool useNo = true, bool useClose = true, bool blocking = false)
  {
    // The open steps are wrapped in one closure, so the coroutine path and the direct boot path
    // run the same code.
    System.Action openConfirm = new System.Action(() =>
    {
      string name = "DialogConfirm";
      GameObject dialog = UIController._GetDialog(name);
      if (!(dialog != null))
        return;
      dialog.gameObject.SetActive(true);
      // GetComponent with a string finds the component by its type name, which matches the
      // DialogConfirm class it is cast to.
      DialogConfirm confirmDialog = dialog.GetComponent(name) as DialogConfirm;
      confirmDialog.PlayOpenAnimation("OpenDialog", confirmDialog);
      // Initialize takes its flags in the order close, yes, no, which differs from this method's
      // parameter order.
      confirmDialog.Initialize(useClose, useYes, useNo);
      confirmDialog.SetMessage(message);
      confirmDialog.SetAction(success, fail, blocking);
      EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
    });
    // With a controller present, the open goes through a coroutine. Even so, the action runs on
    // the coroutine's first step, which happens inside StartCoroutine.
    if (UIController.sInstance != null)
      UIController.sInstance.StartCoroutine(UIController._OpenConfirmDialog(openConfirm));
    else
      openConfirm();
  }

  private static IEnumerator _OpenConfirmDialog(System.Action act)
  {
    act();
    yield return (object) null;
  }

  /// <summary>
  /// This has the same waiting rule as OpenOkDialog. autoLineFeed and blocking are accepted but not
  /// used.
  /// </summary>
  public static IEnumerator OpenParentalGateDialog(Action act, DialogBase nextPanel = null, bool autoLineFeed = false, bool blocking = false)
  {
    if (nextPanel != null)
    {
      while (((UnityEngine.Component) nextPanel).gameObject.activeSelf)
        yield return (object) null;
    }
    GameObject panel = UIController._GetDialog("DialogParentalGate");
    if (panel != null)
    {
      panel.gameObject.SetActive(true);
      ParentalGateDialog dialog = panel.GetComponent<ParentalGateDialog>();
      // The success callback is registered before the open clip starts.
      dialog.RegisterOnSuccess(act);
      dialog.PlayOpenAnimation("OpenDialog", (DialogBase) dialog);
      EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
    }
  }

  /// <summary>
  /// Same dispatch as OpenOkDialogStartCoroutine: a coroutine when a controller exists, an
  /// immediate open during boot.
  /// </summary>
  public static void OpenParentalGateDialogStartCoroutine(Action act, DialogBase nextPanel = null, bool autoLineFeed = false, bool blocking = false)
  {
    if (UIController.sInstance != null)
      UIController.sInstance.StartCoroutine((IEnumerator) UIController.OpenParentalGateDialog(act, nextPanel, autoLineFeed, blocking));
    else
      UIController.OpenParentalGateDialogInBoot(act, autoLineFeed, blocking);
  }

  public static void OpenParentalGateDialogInBoot(Action act, bool autoLineFeed, bool blocking = false)
  {
    GameObject dialog = UIController._GetDialog("DialogParentalGate");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    ParentalGateDialog component = dialog.GetComponent<ParentalGateDialog>();
    component.RegisterOnSuccess(act);
    component.PlayOpenAnimation("OpenDialog", (DialogBase) component);
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  public static void OpenYesNoDialog(string title, string message, Action actYes, Action actNo)
  {
    GameObject dialog = UIController._GetDialog("DialogYesNo");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<YesNoDialog>().SetMessage(message);
    // Both actions go to the dialog unchanged, and either may be null.
    dialog.GetComponent<YesNoDialog>().SetAction(actYes, actNo);
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  public static void OpenYesNoDialog2(string message, string yes = "", string no = "", Action actYes = null, Action actNo = null)
  {
    GameObject dialog = UIController._GetDialog("DialogYesNoText");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    YesNoDialog yesNoDialog = dialog.GetComponent<YesNoDialog>();
    yesNoDialog.SetButtonText(yes, no);
    // Underscores in the message become line breaks.
    yesNoDialog.SetMessage(message.Replace("_", Environment.NewLine));
    yesNoDialog.SetAction(actYes, actNo);
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  public static void OpenYesBackDialog(string message, string yesText, string backText, Action actYes, Action actBack)
  {
    GameObject dialog = UIController._GetDialog("DialogYesBack");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    // SetMessage takes the back text before the yes text, the reverse of this method's parameter
    // order.
    dialog.GetComponent<YesBackDialog>().SetMessage(message, backText, yesText);
    dialog.GetComponent<YesBackDialog>().SetAction(actYes, actBack);
  }

  public static IEnumerator OpenExplorerItemDialog(ExplorerManager explorer)
  {
    // After the explorer tutorial, this waits for the explorer request to finish before showing
    // the item.
    if (TutorialController.IsTutorialEnd("LetsExplorer"))
    {
      while (!ExplorerController.GetRequestFinished())
        yield return null;
    }
    GameObject panel = UIController._GetDialog("DialogExplorerItem");
    if (panel != null)
    {
      panel.gameObject.SetActive(true);
      panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenExplorerItemDialog", panel.GetComponent<DialogBase>());
      panel.GetComponent<ExplorerItemDialog>().SetItemInfo(explorer);
    }
  }

  /// <summary>
  /// New-flower notices are queued one second after the request. Update opens them one at a time,
  /// at most once per second, whenever no dialog is showing.
  /// </summary>
  public void OpenNewFlowerDialogRequest(ItemList item)
  {
    this.StartCoroutine(this._OpenNewFlowerDialogRequest(item));
  }

  private IEnumerator _OpenNewFlowerDialogRequest(ItemList item)
  {
    // Each request waits its own second, so a burst of requests reaches the queue at nearly the
    // same time, in request order.
    yield return new WaitForSeconds(1f);
    this.m_NewFlowerQueue.Enqueue(item);
  }

  private static void OpenNewFlowerDialog(ItemList item, System.Action onClose)
  {
    GameObject dialog = UIController._GetDialog("DialogNewFlower");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<NewFlowerDialog>().SetItem(item);
    dialog.GetComponent<NewFlowerDialog>().SetCallback(onClose);
  }

  private void CheckNewFlowerQueue()
  {
    GameObject dialog = UIController._GetDialog("DialogNewFlower");
    // Nothing is dequeued while the dialog is missing or any dialog is showing, so queued flowers
    // wait instead of being lost.
    if (!(dialog != null) || Singleton<DialogManager>.I.IsShowingDialog() || this.m_NewFlowerQueue.Count == 0)
      return;
    // The close callback tries the queue again at once, so several new flowers show back to back
    // without waiting for the next one-second tick.
    UIController.OpenNewFlowerDialog(this.m_NewFlowerQueue.Dequeue(), (System.Action) (() => this.CheckNewFlowerQueue()));
  }

  public void OpenFlowerPointEventDialogRequest()
  {
    // The enqueued 0 is a placeholder; only the number of entries matters.
    this.m_FlowerPointEventQueue.Enqueue(0);
  }

  private void CheckFlowerPointEventQueue()
  {
    // Flower point event dialogs wait until the new-flower queue is empty. Queued flowers are
    // always shown first.
    if (Singleton<DialogManager>.I.IsShowingDialog() || this.m_NewFlowerQueue.Count != 0 || this.m_FlowerPointEventQueue.Count == 0)
      return;
    // One request is used per tick, so two queued events appear on separate ticks at the earliest.
    this.m_FlowerPointEventQueue.Dequeue();
    UIController.OpenFlowerPointEventDialog();
  }

  private static void OpenFlowerPointEventDialog()
  {
    GameObject dialog = UIController._GetDialog("DialogFlowerPointEvent");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public void OpenExplorerPointEventDialogRequest()
  {
    this.m_ExplorerPointEventQueue.Enqueue(0);
  }

  private void CheckExplorerPointEventQueue()
  {
    // Explorer point events also wait behind pending new-flower notices. The queued integer is
    // only a counter; its value is not used.
    if (Singleton<DialogManager>.I.IsShowingDialog() || this.m_NewFlowerQueue.Count != 0 || this.m_ExplorerPointEventQueue.Count == 0)
      return;
    this.m_ExplorerPointEventQueue.Dequeue();
    UIController.OpenExplorerPointEventDialog();
  }

  private static void OpenExplorerPointEventDialog()
  {
    GameObject dialog = UIController._GetDialog("DialogExplorerPointEvent");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenPasswordDialog(Action act)
  {
    GameObject dialog = UIController._GetDialog("DialogPassword");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<PasswordDialog>().SetAction(act);
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  public static void OpenPreviewIslandDecoDialog(int index, IslandDecoShopList.InnerClass param, Action actYes, Action actNo)
  {
    GameObject dialog = UIController._GetDialog("DialogPreviewIslandDeco");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<PreviewIslandDeco>().SetIndex(index);
    dialog.GetComponent<PreviewIslandDeco>().SetUp(param);
    dialog.GetComponent<PreviewIslandDeco>().SetAction(actYes, actNo);
  }

  public static void OpenHardProtectionDialog(string message, int chargeLimit)
  {
    HardProtectionDialog dialog = UIController.GetDialog<HardProtectionDialog>("DialogHardProtection");
    // This opens only when nothing is in front or the add-ruby dialog is. The frontmost panel is
    // stored as next, so it can return after this dialog closes.
    IEnumerable<GameObject> source1 = UIController.m_DialogList.Where<GameObject>((Func<GameObject, bool>) (p => p.name == "DialogHardProtection"));
    // The loop visits each cached entry with that name. The GetDialog call above has just cached
    // the dialog if it can be found.
    IEnumerable<GameObject> source2 = source1.Select<GameObject, GameObject>((Func<GameObject, GameObject>) (p => p.gameObject));
    foreach (GameObject gameObject in source2)
    {
      DialogBase panel = gameObject.GetComponent<DialogBase>();
      if ((UnityEngine.Object) panel != (UnityEngine.Object) null && ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel == (UnityEngine.Object) null || ((UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel).name == "DialogAddRuby") && (UnityEngine.Object) dialog != (UnityEngine.Object) null)
      {
        dialog.SetCautionMessage(message);
        dialog.SetChargeLimit(chargeLimit);
        dialog.m_NextPanel = (DialogBase) Singleton<DialogManager>.I.ForefrontPanel;
        ((Component) panel).gameObject.SetActive(true);
        panel.PlayOpenAnimation("OpenDialog", (DialogBase) panel);
      }
    }
  }

  public static void OpenExplorerExtendDialog(ExtendBuildingObject extend)
  {
    GameObject dialog = UIController._GetDialog("DialogExtendCave");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExtendBuildingDialog>().SetObject(GameString.GetString("EXPLORERCAVESCRIPTION", false, true), extend, null);
  }

  public static void OpenFisheryExtendDialog(ExtendBuildingObject extend)
  {
    GameObject dialog = UIController._GetDialog("DialogExtendFishery");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<ExtendBuildingDialog>().SetObject(GameString.GetString("FISHERYSCRIPTION", false, true), extend, null);
  }

  public static void OpenNetworkErrorDialog(List<string> errorLog = null, Action callback = null)
  {
    NetworkErrorDialog dialog = UIController.GetDialog<NetworkErrorDialog>("DialogNetworkError");
    // An error dialog that is already visible is left as it is. The later error and its callback
    // are dropped instead of replacing the first.
    if (!(dialog != null) || dialog.gameObject.activeSelf)
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    // errorLog may be null and is passed to SetErrorText unchanged, as is the callback.
    dialog.GetComponent<NetworkErrorDialog>().SetErrorText(errorLog);
    dialog.GetComponent<NetworkErrorDialog>().SetCallback(callback);
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  /// <summary>
  /// A gold shortage shows the ruby-shortage caution. Every other error type shows the network
  /// error dialog built from the error object.
  /// </summary>
  public static void OpenErrorDialogByNetwork(Drarivan.Error error, Action callback = null)
  {
    switch (error.type)
    {
      case ErrorType.SHORTAGE_GOLD:
        CautionDialog dialog = UIController.GetDialog<CautionDialog>("DialogCaution");
        if (!((UnityEngine.Object) dialog != (UnityEngine.Object) null))
          break;
        // For a gold shortage, the error message must parse as an integer amount. Any other text
        // makes int.Parse throw.
        dialog.GetComponent<CautionDialog>().SetShortageRubyType(int.Parse(error.message), callback);
        dialog.gameObject.SetActive(true);
        dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
        break;
      default:
        NetworkErrorDialog dialog1 = UIController.GetDialog<NetworkErrorDialog>("DialogNetworkError");
        // As in OpenNetworkErrorDialog, an error dialog that is already visible stays, and this
        // error is dropped.
        if (!((UnityEngine.Object) dialog1 != (UnityEngine.Object) null) || dialog1.gameObject.activeSelf)
          break;
        dialog1.gameObject.SetActive(true);
        dialog1.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog1.GetComponent<DialogBase>());
        dialog1.GetComponent<NetworkErrorDialog>().SetError(error);
        dialog1.GetComponent<NetworkErrorDialog>().SetCallback(callback);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
        break;
    }
  }

  /// <summary>
  /// Same as OpenNetworkErrorDialog, but takes a single error string instead of a list.
  /// </summary>
  public static void OpenErrorDialog(string errorLog = null, Action callback = null)
  {
    NetworkErrorDialog dialog = UIController.GetDialog<NetworkErrorDialog>("DialogNetworkError");
    if (!(dialog != null) || dialog.gameObject.activeSelf)
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<NetworkErrorDialog>().SetErrorText(errorLog);
    dialog.GetComponent<NetworkErrorDialog>().SetCallback(callback);
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NotEnough, -1);
  }

  /// <summary>
  /// The URL is set after activation and before the open clip starts.
  /// </summary>
  public static void OpenWebView(string url)
  {
    WebViewDialog dialog = UIController.GetDialog<WebViewDialog>("DialogWebView");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<WebViewDialog>().SetURL(url);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public void OpenInformationDialog()
  {
    this.StartCoroutine(this._OpenInformationDialog());
  }

  public IEnumerator _OpenInformationDialog()
  {
    // This waits for free touch, no front dialog, and being on the home island before showing
    // news.
    while (!GameController.sInstance.IsTouchFree() || (UnityEngine.Object) Singleton<DialogManager>.I.ForefrontPanel != (UnityEngine.Object) null || FriendIslandController.In())
      yield return (object) null;
    // So the network refreshes in OpenNewsDialog start only once touch is free, the front is empty
    // and the player is on the home island.
    this.OpenNewsDialog();
  }

  /// <summary>
  /// Before showing news, this refreshes server status, purchases (home island only) and missions.
  /// Pending order-count events are sent only if the list is non-empty. Item and score counts are
  /// flushed as well.
  /// </summary>
  public void OpenNewsDialog()
  {
    if (ServerStatusController.sInstance != null)
      ServerStatusController.sInstance.SetServerStatus();
    if (!FriendIslandController.In())
      WebRequest.Refresh(null, null);
    Bits bits = FacilityUtil.CountFacilityBits();
    // The mission request sends the facility bit set and passes no handlers for success or
    // failure.
    WebRequest.sInstance.ReqGetMissions(bits, (APISuccess<Drarivan.Models.Apis.Responses.ChallengeBoardModel>) null, (System.Action<Drarivan.Error>) null);
    // send is captured by the success callback, so ResetCount receives the same model that was
    // sent together with the server's reply.
    OrderCountEventModel send = OrderCountEventController.I.getSendCountData();
    if (send.OrderCountEventList != null && send.OrderCountEventList.Count > 0)
    {
      WebRequest sInstance = WebRequest.sInstance;
      string sendJson = Drarivan.JSONSerializer.Serialize<OrderCountEventModel>(send);
      System.Action<OrderCountEventRecvModel> onSuccess = new System.Action<OrderCountEventRecvModel>(result =>
      {
        Debug.Log("Success Request");
        OrderCountEventController.I.ResetCount(result, send);
      });
      // A failed request only logs, and ResetCount is not called.
      System.Action onFailed = new System.Action(() => Debug.Log("Failed Request"));
      sInstance.setOrderCountEventParameters(sendJson, onSuccess, onFailed);
    }
    ItemGetCountEventUtil.SendItemGetCountDate();
    ScoreEventUtil.SendItemGetCountDate(false, null);
    EventBreedUtil.UpdateEvolvedState();
    // With no news dialog, TutorialLine.StopTutorialByNews is cleared instead of a dialog opening.
    NewsDialog dialog = UIController.GetDialog<NewsDialog>("DialogNews");
    if (dialog != null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<NewsDialog>().SetURL("/information/view");
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    }
    else
      TutorialLine.StopTutorialByNews = false;
  }

  /// <summary>
  /// Opens the given URL without the refresh requests of the other overload.
  /// </summary>
  public void OpenNewsDialog(string url)
  {
    NewsDialog dialog = UIController.GetDialog<NewsDialog>("DialogNews");
    if (dialog != null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<NewsDialog>().SetURL(url);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    }
    else
      TutorialLine.StopTutorialByNews = false;
  }

  /// <summary>
  /// Loads the default event news page without forcing a reload and without the count flushes of
  /// the other overload.
  /// </summary>
  public void OpenEventNewsDialog()
  {
    EventNewsDialog dialog = UIController.GetDialog<EventNewsDialog>("DialogEventNews");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<EventNewsDialog>().SetURL("/eventnews/showfishingevent");
    dialog.GetComponent<EventNewsDialog>().SetForceLoad(false);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  /// <summary>
  /// Flushes item and score counts as the main news opener does, but skips the server status,
  /// purchase and mission refreshes.
  /// </summary>
  public void OpenEventNewsDialog(string url, bool forceLoad = false)
  {
    ItemGetCountEventUtil.SendItemGetCountDate();
    ScoreEventUtil.SendItemGetCountDate(false, null);
    EventBreedUtil.UpdateEvolvedState();
    EventNewsDialog dialog = UIController.GetDialog<EventNewsDialog>("DialogEventNews");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<EventNewsDialog>().SetURL(url);
    dialog.GetComponent<EventNewsDialog>().SetForceLoad(forceLoad);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenPresentGetDialog(List<PresentBoxDialog.AcceptedItem> itemInfoList)
  {
    PresentGetDialog dialog = UIController.GetDialog<PresentGetDialog>("DialogPresentGet");
    if (!(dialog != null) && !(Singleton<DialogManager>.I.ForefrontPanel.name != dialog.name))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.SetItemText(itemInfoList);
  }

  public static void OpenNetworkNoConnection(string type)
  {
    NetworkNoConnectionDialog dialog = UIController.GetDialog<NetworkNoConnectionDialog>("DialogNetworkNoConnection");
    if (!(dialog != null) && !(Singleton<DialogManager>.I.ForefrontPanel.name != dialog.name))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.SetDialog(type);
  }

  public static void OpenSailorYesNoDialog(string message, string yes, string no, System.Action actionYes, System.Action actionNo)
  {
    // Each call creates a new sailor dialog under the UI root. It is not taken from the cached
    // dialog list and is not added to it.
    GameObject sailorDialogObject = UnityEngine.Object.Instantiate<GameObject>(UIController.sInstance.m_SailorSpeechYesNo);
    sailorDialogObject.transform.parent = GameController.sInstance.m_UI.transform;
    sailorDialogObject.transform.localPosition = new Vector3(0.0f, 0.0f, 100f);
    SailorYesNoDialog sailorDialog = sailorDialogObject.GetComponent<SailorYesNoDialog>();
    sailorDialog.SetMessage(message, yes, no);
    sailorDialog.SetAction(actionYes, actionNo);
    sailorDialogObject.GetComponent<DialogBase>().PlayOpenAnimation(null, sailorDialog.GetComponent<DialogBase>());
  }

  public static void OpenScreenShotDialog(Texture2D texture)
  {
    GameObject dialog = UIController._GetDialog("DialogScreenShot");
    if (!(dialog != null))
      return;
    dialog.GetComponent<ScreenShotDialog>().SetUp(texture);
    DialogBase panel = dialog.GetComponent<DialogBase>();
    // Here the animation starts before activation, which differs from the other opens.
    panel.PlayOpenAnimation(null, panel);
    dialog.gameObject.SetActive(true);
  }

  public static void OpenSuccessionBuyDialog(ItemList item, System.Action onPurchased, System.Action onCancel)
  {
    GameObject dialog = UIController._GetDialog("DialogSuccessionBuy");
    if (!((UnityEngine.Object) dialog != (UnityEngine.Object) null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<SuccessionBuyDialog>().SetUI(item, onPurchased, onCancel);
  }

  public static void OpenFacilityEnhanceDialog()
  {
    GameObject dialog = UIController._GetDialog("DialogFacilityEnhance");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  /// <summary>
  /// Unlike IsDialogOpened, this may create the dialog through _GetDialog and asks DialogManager
  /// whether it is open instead of reading activeSelf.
  /// </summary>
  public static bool IsFacilityEnhanceDialogOpening()
  {
    if (UIController._GetDialog("DialogFacilityEnhance") != null)
      return Singleton<DialogManager>.I.HasOpenedDialog(UIController._GetDialog("DialogFacilityEnhance").GetComponent<DialogBase>());
    return false;
  }

  /// <summary>
  /// SetSelectContentsObject runs only after the model and the power-up callback are in place.
  /// </summary>
  public static void OpenFacilityEnhanceDetailDialog(FacilityEnhanceDataModel model, System.Action<FacilityEnhanceDataModel> onPowerUp)
  {
    GameObject dialog = UIController._GetDialog("DialogFacilityEnhanceDetail");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<FacilityEnhanceDetailDialog>().SetObject(model);
    dialog.GetComponent<FacilityEnhanceDetailDialog>().SetCallback(onPowerUp);
    dialog.GetComponent<FacilityEnhanceDetailDialog>().SetSelectContentsObject();
  }

  /// <summary>
  /// The hint text is set only when the object carries FacilityDecoHintDialog, but the dialog opens
  /// either way.
  /// </summary>
  public static void OpenFacilityDecoHintDialog(ItemList item)
  {
    GameObject dialog = UIController._GetDialog("DialogFacilityDecoHint");
    if (!(dialog != null))
      return;
    FacilityDecoHintDialog hintDialog = dialog.GetComponent<FacilityDecoHintDialog>();
    if (hintDialog != null)
      hintDialog.SetHelp(item);
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenFacilityEnhanceHintDialog()
  {
    GameObject dialog = UIController._GetDialog("DialogFacilityEnhanceHint");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  /// <summary>
  /// Refreshes the list only while it is visible in the hierarchy, so a hidden list is not rebuilt.
  /// </summary>
  public static void UpdateOrderLineList()
  {
    GameObject dialog = UIController._GetDialog("DialogOrderLine");
    if (!(dialog != null) || !dialog.activeInHierarchy)
      return;
    dialog.GetComponent<OrderLineDialog>().UpdateOrderLine();
  }

  /// <summary>
  /// Stores the pan's endpoints and first step and raises the flag that makes Update call
  /// MoveCamera each frame; t defaults to 0.1.
  /// </summary>
  private static void SetMoveCameraInfo(GameObject popup, Vector3 startPos, Vector3 goalPos, float t = 0.1f)
  {
    UIController.m_OpenPopup = popup;
    UIController.m_CameraStartPos = startPos;
    UIController.m_CameraGoalPos = goalPos;
    UIController.m_AddTime = t;
    UIController.m_MoveCameraFlag = true;
  }

  private void MoveCamera()
  {
    UIController.m_CameraDeltaTime += UIController.m_AddTime;
    // The step shrinks by 10% each frame, so progress approaches the limit 10 × m_AddTime without
    // reaching it. With the default t = 0.1, progress goes 0.1, 0.19, 0.271 and so on toward 1.0.
    // It passes 0.8 on about the 16th frame, because 0.9^16 ≈ 0.185 < 0.2.
    UIController.m_AddTime *= 0.9f;
    GameController.sInstance.m_MainCamera.transform.localPosition = Vector3.Lerp(UIController.m_CameraStartPos, UIController.m_CameraGoalPos, UIController.m_CameraDeltaTime);
    // The camera stops short at 80% of the way to the goal. That is where the popup opens, so the
    // goal position itself is never reached.
    if (UIController.m_CameraDeltaTime <= 0.8f)
      return;
    UIController.m_MoveCameraFlag = false;
    UIController.m_CameraDeltaTime = 0.0f;
    UIController.m_AddTime = 0.0f;
    // This runs only after the move ends. It maps the selected world object through the main
    // camera to screen space, then into UI-camera world space, so the popup appears over the
    // object. m_SelectedObj must be set by the time the flag clears.
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(GameController.sInstance.m_MainCamera.WorldToScreenPoint(UIController.m_SelectedObj.transform.position));
    GameObject openPopup = UIController.m_OpenPopup;
    // The popup becomes active only here, after the pan has stopped.
    openPopup.SetActive(true);
    // The popup sits 150 units left of the object and at z = -500 so it draws in front of the rest
    // of the UI.
    openPopup.transform.position = new Vector3(popUpPos.x - 150f, popUpPos.y, -500f);
    openPopup.GetComponent<Animation>().Play("OpenPopUp");
    foreach (Transform transform in openPopup.transform)
    {
      transform.gameObject.SetActive(true);
      // The basket child is shown only when the last AnimalPopUpOpen call asked for harvest. This
      // overrides the blanket SetActive(true) just above.
      if (transform.name == "BASKET")
        transform.gameObject.SetActive(UIController.sInstance.m_HarvestFlag);
      // Sickle, tree, animal and pickax popups have children that are not item names. For every
      // other popup, each child except "Bg" must be named after an ItemList member, or Enum.Parse
      // throws.
      if (UIController.m_OpenPopup.name != "SicklePopUp" && UIController.m_OpenPopup.name != "TreePopUp" && (UIController.m_OpenPopup.name != "AnimalPopUp" && UIController.m_OpenPopup.name != "PickaxPopUp") && transform.name != "Bg")
        UIController.SetHarvestItemCount((ItemList) Enum.Parse(typeof (ItemList), transform.name));
    }
  }

  /// <summary>
  /// Opens the normal shutter type with no callbacks; afterPermit is passed through.
  /// </summary>
  public static void OpenShutter(bool afterPermit = false)
  {
    ShutterParentManager.sInstance.AutoOpen(afterPermit, ShutterParentManager.ShutterType.NORMAL, null, null);
  }

  public static void CloseShutter(bool afterPermit = true)
  {
    // The shutter stays open while the processing facility panel is active.
    if (!(UIController.sInstance != null) || ProcessingFacilityUI.isActive(false))
      return;
    ShutterParentManager.sInstance.AutoClose(afterPermit);
  }

  public static void HarvestPopUpOpen(Vector3 position)
  {
    GameObject popUp = UIController.sInstance.m_HarvestPopUp;
    popUp.SetActive(true);
    HarvestPopUpHelper helper = popUp.GetComponent<HarvestPopUpHelper>();
    if (helper != null)
      helper.SetUI();
    // Only children whose names resolve to items get their counters refreshed.
    foreach (Transform child in popUp.transform)
    {
      ItemListParam.InnerClass outItem;
      if (GameController.TryGetItemByName(child.name, out outItem))
        UIController.SetHarvestItemCount(outItem.ObjectName);
    }
    // position is in screen coordinates. It is converted through the UI camera, and the popup
    // keeps its own z.
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    popUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, popUp.transform.position.z);
    popUp.GetComponent<Animation>().Play("OpenPopUp");
    // The tutorial is notified after the popup is placed and its open clip has started.
    TutorialController.OnPopUpOpen(Tutorial.PopupType.HARVEST, null);
  }

  public static void HarvestPopUpClose()
  {
    UIController.sInstance.m_HarvestPopUp.SetActive(false);
    TutorialController.OnPopUpClose(Tutorial.PopupType.HARVEST);
  }

  /// <summary>
  /// Same open sequence as HarvestPopUpOpen, without the tutorial notice.
  /// </summary>
  public static void FlowerBedPopUpOpen(Vector3 position)
  {
    GameObject popUp = UIController.sInstance.m_FlowerBedPopUp;
    popUp.SetActive(true);
    FlowerBedPopUpHelper helper = popUp.GetComponent<FlowerBedPopUpHelper>();
    if (helper != null)
      helper.SetUI();
    foreach (Transform child in popUp.transform)
    {
      ItemListParam.InnerClass outItem;
      if (GameController.TryGetItemByName(child.name, out outItem))
        UIController.SetFlowerBedItemCount(outItem.ObjectName);
    }
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    popUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, popUp.transform.position.z);
    popUp.GetComponent<Animation>().Play("OpenPopUp");
  }

  public static void FlowerBedPopUpClose()
  {
    UIController.sInstance.m_FlowerBedPopUp.SetActive(false);
  }

  /// <summary>
  /// Same open sequence on the explorer popup, refreshing the tool counters.
  /// </summary>
  public static void ExplorerPopUpOpen(Vector3 position)
  {
    GameObject popUp = UIController.sInstance.m_ExplorerPopUp;
    popUp.SetActive(true);
    ExplorerPopUpHelper helper = popUp.GetComponent<ExplorerPopUpHelper>();
    if (helper != null)
      helper.SetUI();
    foreach (Transform child in popUp.transform)
    {
      ItemListParam.InnerClass outItem;
      if (GameController.TryGetItemByName(child.name, out outItem))
        UIController.SetExplorerToolItemCount(outItem.ObjectName);
    }
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    popUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, popUp.transform.position.z);
    popUp.GetComponent<Animation>().Play("OpenPopUp");
  }

  public static void ExplorerPopUpClose()
  {
    UIController.sInstance.m_ExplorerPopUp.SetActive(false);
  }

  /// <summary>
  /// The fishery popup shows itself through FisheryBoatDialog, so no position is needed.
  /// </summary>
  public static void FisheryPopUpOpen()
  {
    FisheryBoatDialog boatDialog = UIController.sInstance.m_FisheryPopUp.GetComponent<FisheryBoatDialog>();
    if (!(boatDialog != null))
      return;
    boatDialog.SetDialog(true);
  }

  /// <summary>
  /// Closes through the dialog's static instance, not through the m_FisheryPopUp field.
  /// </summary>
  public static void FisheryPopUpClose()
  {
    FisheryBoatDialog.sInstance.CloseUI();
  }

  public static void FisheryResultDialogOpen()
  {
    FisheryResultDialog resultDialog = UIController.sInstance.m_FisheryResultPopUp.GetComponent<FisheryResultDialog>();
    if (!(resultDialog != null))
      return;
    resultDialog.SetDialog(true);
  }

  public static void FisheryResultDialogClose()
  {
    FisheryResultDialog.sInstance.CloseUI();
  }

  public static void AnimalPopUpOpen(Vector3 position, bool harvest, int domesticId, GameObject hitObj)
  {
    GameObject popUp = UIController.sInstance.m_AnimalPopUp;
    popUp.SetActive(true);
    // Every child is reactivated, which undoes any AnimalPopUpPartActiveNon left from an earlier
    // tap.
    foreach (Transform child in popUp.transform)
      child.gameObject.SetActive(true);
    Transform dialogTransform = popUp.transform.FindChild("Dialog");
    Transform countTransform = popUp.transform.FindChild("Dialog/Counter/Count");
    if (dialogTransform != null && countTransform != null)
    {
      exSprite dialogSprite = dialogTransform.GetComponent<exSprite>();
      TextMeshHelper countText = countTransform.GetComponent<TextMeshHelper>();
      AnimalPopUp animalPopUp = popUp.GetComponent<AnimalPopUp>();
      if (dialogSprite != null && countText != null)
      {
        // Stays NONE for any other object name, and then the counter and icon keep their previous
        // content.
        ItemList itemList = ItemList.NONE;
        string name = hitObj.name;
        // An animal or its building maps to the feed item shown in the counter: chicken to wheat,
        // bee to astragalus, cow to corn, pig to carrot. When the animal itself is tapped, its
        // manager is found two levels up the hierarchy.
        switch (name)
        {
          case "CHICKEN":
          case "CHICKENCOOP":
            if (hitObj.name == "CHICKEN")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
            else if (hitObj.name == "CHICKENCOOP")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
            itemList = ItemList.WHEAT;
            break;
          case "BEE":
          case "APIARY":
            if (hitObj.name == "BEE")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
            else if (hitObj.name == "APIARY")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
            itemList = ItemList.ASTRAGALUS;
            break;
          case "COW":
          case "COWPASTURE":
            if (hitObj.name == "COW")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
            else if (hitObj.name == "COWPASTURE")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
            itemList = ItemList.CORN;
            break;
          case "PIG":
          case "PIGPEN":
            if (hitObj.name == "PIG")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
            else if (hitObj.name == "PIGPEN")
              animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
            itemList = ItemList.CARROT;
            break;
        }
        if (itemList != ItemList.NONE)
        {
          // The raw count is written here and then overwritten with the capped text and sized
          // frame by SetAnimalItemCount.
          countText.SetText(PlayerController.GetItemCount(itemList).ToString());
          UIController.SetAnimalItemCount(itemList);
          // The icon sprite switches to the feed item, and its texture is loaded at middle
          // priority.
          SpriteUtility.SetItemSprite(dialogSprite, itemList, ItemMaterialType.Default);
          dialogSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
        }
      }
    }
    // The animal popup's dialog part is reset to its home position and scale each time, because
    // earlier taps may have moved or scaled it. This assumes "Dialog" exists, since the null check
    // above does not guard these lines.
    dialogTransform.localPosition = new Vector3(-110f, 110f, -1f);
    dialogTransform.localScale = Vector3.one;
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    popUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, popUp.transform.position.z);
    popUp.GetComponent<Animation>().Play("OpenPopUp");
    // The harvest flag is read later by MoveCamera to decide whether the basket shows.
    UIController.sInstance.m_HarvestFlag = harvest;
    TutorialController.OnPopUpOpen(Tutorial.PopupType.ANIMAL, hitObj.name);
  }

  public static void AnimalPopUpClose()
  {
    UIController.sInstance.m_AnimalPopUp.SetActive(false);
    TutorialController.OnPopUpClose(Tutorial.PopupType.ANIMAL);
  }

  public static void AnimalPopUpPartActiveNon(GameObject hitobj)
  {
    foreach (Transform transform in UIController.sInstance.m_AnimalPopUp.transform)
    {
      if (transform.gameObject != hitobj)
        transform.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// The tapped object must carry an EventBreedManager, whose model sets up the popup before it
  /// appears.
  /// </summary>
  public static void EventBreedPopUpOpen(Vector3 position, GameObject hitObj)
  {
    EventBreedManager breedManager = hitObj.GetComponent<EventBreedManager>();
    UIController.sInstance.m_EventBreedPopUp.SetUp(breedManager.GetModel());
    UIController.sInstance.m_EventBreedPopUp.gameObject.SetActive(true);
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    UIController.sInstance.m_EventBreedPopUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, UIController.sInstance.m_EventBreedPopUp.transform.position.z);
    UIController.sInstance.m_EventBreedPopUp.GetComponent<Animation>().Play("OpenPopUp");
  }

  public static void EventBreedPopUpClose()
  {
    UIController.sInstance.m_EventBreedPopUp.gameObject.SetActive(false);
  }

  /// <summary>
  /// The helper is set up from the tapped object's UpgradeEventManager and then shown without an
  /// open clip or repositioning.
  /// </summary>
  public static void UpgradeEventPopUpOpen(Vector3 position, GameObject hitObj)
  {
    UpgradeEventManager upgradeEvent = hitObj.GetComponent<UpgradeEventManager>();
    UIController.sInstance.m_UpgradeEventPopUpHelper.SetUp(upgradeEvent);
    UIController.sInstance.m_UpgradeEventPopUpHelper.gameObject.SetActive(true);
  }

  public static void UpgradeEventPopUpClose()
  {
    UIController.sInstance.m_UpgradeEventPopUpHelper.gameObject.SetActive(false);
  }

  /// <summary>
  /// Like the animal version, this hides every direct child except the touched one, leaving only
  /// that part visible.
  /// </summary>
  public static void HarvestPopUpPartActiveNon(GameObject hitobj)
  {
    foreach (Transform transform in UIController.sInstance.m_HarvestPopUp.transform)
    {
      if (transform.gameObject != hitobj)
        transform.gameObject.SetActive(false);
    }
  }

  public static void FlowerBedPopUpPartActiveNon(GameObject hitobj)
  {
    foreach (Transform transform in UIController.sInstance.m_FlowerBedPopUp.transform)
    {
      if (transform.gameObject != hitobj)
        transform.gameObject.SetActive(false);
    }
  }

  public static void ExplorerPopUpPartActiveNon(GameObject hitobj)
  {
    foreach (Transform transform in UIController.sInstance.m_ExplorerPopUp.transform)
    {
      if (transform.gameObject != hitobj)
        transform.gameObject.SetActive(false);
    }
  }

  public static void TreePopUpOpen(Vector3 position)
  {
    GameObject popUp = UIController.sInstance.m_TreePopUp;
    popUp.SetActive(true);
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    popUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, popUp.transform.position.z);
    popUp.GetComponent<Animation>().Play("OpenPopUp");
    TutorialController.OnPopUpOpen(Tutorial.PopupType.TREE, null);
  }

  public static void TreePopUpClose()
  {
    UIController.sInstance.m_TreePopUp.SetActive(false);
    // Looked up after deactivation; Transform lookups still reach children of an inactive object.
    Transform wateringCan = UIController.sInstance.m_TreePopUp.transform.FindChild("WateringCan");
    if (wateringCan != null)
    {
      // The watering can is put back to its default spot for the next open. The values must match
      // the prefab layout.
      wateringCan.localPosition = new Vector3(-150f, 140f, -1f);
      wateringCan.localScale = Vector3.one;
    }
    TutorialController.OnPopUpClose(Tutorial.PopupType.TREE);
  }

  public static void TreePopUpPartActiveNon(GameObject hitobj)
  {
    foreach (Transform child in UIController.sInstance.m_TreePopUp.transform)
    {
      if (child.gameObject != hitobj)
        child.gameObject.SetActive(false);
    }
  }

  public static void SignPopUpOpen(Vector3 position, ToolPopUp.Type type)
  {
    GameObject popUp = UIController.sInstance.m_TreeSignPopup.gameObject;
    popUp.SetActive(true);
    // This adds a 5-pixel screen offset to the left before converting into UI space.
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position + new Vector3(-5f, 0.0f, 0.0f));
    popUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, popUp.transform.position.z);
    // The sign popup always shows the axe count.
    UIController.sInstance.m_TreeSignPopup.SetCount(ItemList.AX);
    popUp.GetComponent<Animation>().Play("OpenPopUp");
  }

  public static void SignPopUpClose()
  {
    UIController.sInstance.m_TreeSignPopup.gameObject.SetActive(false);
    Transform signIcon = UIController.sInstance.m_TreeSignPopup.transform.FindChild("SignIcon");
    if (signIcon != null)
    {
      // The sign icon and axe are reset to their default layout positions on close.
      signIcon.localPosition = new Vector3(-92f, 210f, -1f);
      signIcon.localScale = Vector3.one;
    }
    Transform axe = UIController.sInstance.m_TreeSignPopup.transform.FindChild("AXE");
    if (!(axe != null))
      return;
    axe.localPosition = new Vector3(-207f, 115f, -1f);
    axe.localScale = Vector3.one;
  }

  /// <summary>
  /// Position and count are set before Open is called with the type.
  /// </summary>
  public static void AXPopUpOpen(Vector3 position, ToolPopUp.Type type)
  {
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    UIController.sInstance.m_AXPopUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, UIController.sInstance.m_AXPopUp.transform.position.z);
    UIController.sInstance.m_AXPopUp.SetCount(ItemList.AX);
    UIController.sInstance.m_AXPopUp.Open(type);
    TutorialController.OnPopUpOpen(Tutorial.PopupType.AX, null);
  }

  public static void AXPopUpClose()
  {
    UIController.sInstance.m_AXPopUp.Close();
    TutorialController.OnPopUpClose(Tutorial.PopupType.AX);
  }

  public static void PickaxPopUpOpen(Vector3 position, ToolPopUp.Type type)
  {
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    UIController.sInstance.m_PickaxPopUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, UIController.sInstance.m_PickaxPopUp.transform.position.z);
    UIController.sInstance.m_PickaxPopUp.SetCount(ItemList.PICKAX);
    UIController.sInstance.m_PickaxPopUp.Open(type);
    TutorialController.OnPopUpOpen(Tutorial.PopupType.PICKAXE, null);
  }

  public static void PickaxPopUpClose()
  {
    UIController.sInstance.m_PickaxPopUp.Close();
    TutorialController.OnPopUpClose(Tutorial.PopupType.PICKAXE);
  }

  /// <summary>
  /// Found through _GetDialog, so the popup object needs a DialogBase. A null result would throw on
  /// SetActive.
  /// </summary>
  public static void FishingBaitPopUpOpen(Vector3 position)
  {
    GameObject popUp = UIController._GetDialog("FishingBaitPopUp");
    popUp.SetActive(true);
    foreach (Transform child in popUp.transform)
    {
      // Only children tagged UIObject are reset to unit scale.
      if (child.tag == "UIObject")
        child.localScale = Vector3.one;
    }
    Vector3 popUpPos = UIController.sInstance.m_UICamera.ScreenToWorldPoint(position);
    popUp.transform.position = new Vector3(popUpPos.x, popUpPos.y, popUp.transform.position.z);
    popUp.GetComponent<Animation>().Play("OpenPopUp");
  }

  public static void OpenConnectMethodMeowing()
  {
    GameObject dialog = UIController._GetDialog("DialogConnectMethodMeowing");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenConnectMethodLINE()
  {
    GameObject dialog = UIController._GetDialog("DialogConnectMethodLINE");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public void NamePlateActiveOn(Character character, Vector3 position, int flags)
  {
    // Only characters in the normal state get a plate, and any plate already shown stays as it is.
    if (!character.IsNormal())
      return;
    // position is used directly as a world position, with no camera conversion, unlike the popups.
    this.NamePlate.transform.position = position;
    this.NamePlate.SetUpUI(character, flags);
    this.NamePlate.gameObject.SetActive(true);
  }

  public static void GrowMeterActiveOn(FieldManager farm, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    // Every meter variant starts empty, clears its previous target and then binds one manager. The
    // icon is sized to 75 units on its longer side.
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.Farm = farm;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    growMeter.Apply(farm.m_GrowItem, 75f);
    growMeter.m_TargetItem = farm.m_GrowItem;
  }

  public static void GrowMeterActiveOn(FlowerBedManager flowerBed, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_FlowerBed = flowerBed;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    growMeter.Apply(flowerBed.m_GrowItem, 75f);
    growMeter.m_TargetItem = flowerBed.m_GrowItem;
  }

  public static void GrowMeterActiveOn(ExplorerManager explorer, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_Explorer = explorer;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // The explorer and fishery variants set the icon through SetItemSpriteAutoScale instead of
    // Apply.
    UIController.SetItemSpriteAutoScale(growMeter.m_CropImages, explorer.m_ExplorerItem, 75f);
    growMeter.m_TargetItem = explorer.m_ExplorerItem;
  }

  public static void GrowMeterActiveOn(FisheryManager fishery, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_Fishery = fishery;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // The icon and target come from FisheryManager's own instance, not from the fishery argument.
    UIController.SetItemSpriteAutoScale(growMeter.m_CropImages, FisheryManager.sInstance.GetUsingItem(), 75f);
    growMeter.m_TargetItem = FisheryManager.sInstance.GetUsingItem();
  }

  public static void GrowMeterActiveOn(AnimalManager animal, Vector3 position, string state)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.Animal = animal;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // The state "NONE" hides the meter right after it was shown. "FINISH" replaces the timer text,
    // and any other state keeps the meter's own text.
    if (state == "NONE")
      growMeter.gameObject.SetActive(false);
    else if (state == "FINISH")
      growMeter.m_Timer.text = "READY TO COLLECT";
    growMeter.Apply((ItemList) animal.m_GrowItem, 75f);
    growMeter.m_TargetItem = (ItemList) animal.m_GrowItem;
  }

  public static void GrowMeterActiveOn(TreeManager tree, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.Tree = tree;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    growMeter.Apply((ItemList) tree.m_GrowItem, 75f);
    growMeter.m_TargetItem = (ItemList) tree.m_GrowItem;
  }

  public static void GrowMeterActiveOn(ProcessingFacilityManager facility, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.Facility = facility;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // The facility's object name must match an ItemList member, or Enum.Parse throws.
    ItemList itemList = (ItemList) Enum.Parse(typeof (ItemList), facility.name);
    growMeter.Apply(itemList, 75f);
    growMeter.m_TargetItem = itemList;
  }

  public static void GrowMeterActiveOn(AmuseBuildingManager amuse, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_Amuse = amuse;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // The same rule holds for amuse buildings: the object name must be an ItemList member.
    ItemList itemList = (ItemList) Enum.Parse(typeof (ItemList), amuse.name);
    growMeter.Apply(itemList, 75f);
    growMeter.m_TargetItem = itemList;
  }

  public static void GrowMeterActiveOn(ExtendFieldManager extend, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.Extend = extend;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // Field extensions show a named sign sprite and set no target item.
    growMeter.Apply("kanban", 75f);
  }

  public static void GrowMeterActiveOn(ExtendBuildingObject extendBuilding, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.ExtendBuilding = extendBuilding;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // Tram and fishery extensions use their own sign sprites; every other building type uses the
    // default sign.
    switch (extendBuilding.BuildingType)
    {
      case ExtendBuildingObject.ExtendBuildingType.TRAM:
        growMeter.Apply("secondtram_1", 75f);
        break;
      case ExtendBuildingObject.ExtendBuildingType.FISHERY:
        growMeter.Apply("pelagickanban", 75f);
        break;
      default:
        growMeter.Apply("kanban", 75f);
        break;
    }
  }

  public static void GrowMeterActiveOn(GrowMeterObjBase _obj, Vector3 _pos, string _iconName = "kanban")
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = _pos;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_growObject = _obj;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    growMeter.Apply(_iconName, 75f);
    // Objects that go through the generic overload are told they are displayed. GrowMeterActiveOff
    // sends the matching OnDisp(false).
    if (!(growMeter.m_growObject != null))
      return;
    growMeter.m_growObject.OnDisp(true);
  }

  /// <summary>
  /// The state is handled like the animal overload, using the manager's grow state: NONE hides the
  /// meter and FINISH shows the ready text.
  /// </summary>
  public static void GrowMeterActiveOn(EventBreedManager manager, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_EventBreedManager = manager;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    if (manager.m_GrowState == EventBreedManager.GrowState.NONE)
      growMeter.gameObject.SetActive(false);
    else if (manager.m_GrowState == EventBreedManager.GrowState.FINISH)
      growMeter.m_Timer.text = "READY TO COLLECT";
    growMeter.Apply((ItemList) manager.m_GrowItem, 75f);
    growMeter.m_TargetItem = (ItemList) manager.m_GrowItem;
  }

  public static void GrowMeterActiveOn(UpgradeEventManager manager, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_UpgradeManager = manager;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    // An event that is not upgrading hides the meter. The icon shows the next item while the
    // target is the current deco.
    if (!manager.model.IsUpgrading())
      growMeter.gameObject.SetActive(false);
    else if (manager.IsUpgradable())
      growMeter.m_Timer.text = "READY TO COLLECT";
    growMeter.Apply((ItemList) manager.model.nextId, 75f);
    growMeter.m_TargetItem = (ItemList) manager.decoId;
  }

  /// <summary>
  /// Facility decos pass the product time text, stock limit and sub deco to ApplyFacilityDeco
  /// instead of using Apply.
  /// </summary>
  public static void GrowMeterActiveOn(FacilityDecoMain manager, Vector3 position)
  {
    GrowMeter growMeter = UIController.sInstance.m_GrowMeter;
    growMeter.transform.position = position;
    growMeter.m_Meter.scale = new Vector2(0.0f, 1f);
    growMeter.ResetManager();
    growMeter.m_FacilityDecoMain = manager;
    growMeter.gameObject.SetActive(true);
    growMeter.CountFlag = true;
    growMeter.ApplyFacilityDeco(manager.GetProductItem(), 75f, manager.GetProductTimeString(), manager.GetStockableMaxCount(), manager.GetSubDeco());
    growMeter.m_TargetItem = manager.GetProductItem();
  }

  /// <summary>
  /// Goes through NamePlate, so a plate is created first if none exists yet.
  /// </summary>
  public void HideUINamePlate()
  {
    this.NamePlate.gameObject.SetActive(false);
  }

  public static void GrowMeterActiveOff()
  {
    UIController.sInstance.m_GrowMeter.gameObject.SetActive(false);
    if (!(UIController.sInstance.m_GrowMeter.m_growObject != null))
      return;
    UIController.sInstance.m_GrowMeter.m_growObject.OnDisp(false);
  }

  /// <summary>
  /// The tutorial receives the facility's object name after the panel opens.
  /// </summary>
  public static void SetFacility(ProcessingFacilityManager facility)
  {
    ProcessingFacilityUI.sInstance.OpenUI(facility);
    TutorialController.OnPopUpOpen(Tutorial.PopupType.FACILITY, facility.name);
  }

  public static void CloseFacility()
  {
    if (!ProcessingFacilityUI.isActive(true))
      return;
    ProcessingFacilityUI.sInstance.CloseUI();
  }

  public static void CloseEventFacility()
  {
    if (!EventFacilityUI.isActive(true))
      return;
    EventFacilityUI.sInstance.CloseUI();
  }

  public static void CloseMineFacilityUI(ProcessingFacilityManager facility)
  {
    ProcessingFacilityUI sInstance = ProcessingFacilityUI.sInstance;
    // Only the panel showing this facility is closed, so panels for other facilities stay open.
    if (!(sInstance.m_FacilityManager == facility))
      return;
    sInstance.CloseUI();
  }

  /// <summary>
  /// Same ownership check as CloseMineFacilityUI, for event facilities.
  /// </summary>
  public static void CloseMineEventFacilityUI(EventFacilityManager eventFacility)
  {
    EventFacilityUI sInstance = EventFacilityUI.sInstance;
    if (!(sInstance.m_EventFacilityManager == eventFacility))
      return;
    sInstance.CloseUI();
  }

  public static void SetEventFacility(EventFacilityManager eventFacility)
  {
    EventFacilityUI.sInstance.OpenUI(eventFacility);
    TutorialController.OnPopUpOpen(Tutorial.PopupType.EVENT_FACILITY, eventFacility.name);
  }

  public static void SetFacilityReserve(List<FacilityWaitItem> items, ProcessingFacilityManager manager, bool isAllSpriteRefreshed)
  {
    // Reserve slots update only when this manager owns the open panel. Otherwise a warning is
    // logged and nothing changes.
    if (ProcessingFacilityUI.sInstance.m_FacilityManager == manager)
    {
      ProcessingFacilityUI.sInstance.SetReserveSpace(items, isAllSpriteRefreshed);
    }
    else
    {
      Debug.LogWarning("Invalid manager.");
    }
  }

  public static void SetEventFacilityReserve(List<EventFacilityWaitItem> items, EventFacilityManager manager, bool isAllSpriteRefreshed)
  {
    if (EventFacilityUI.sInstance.m_EventFacilityManager == manager)
    {
      EventFacilityUI.sInstance.SetReserveSpace(items, isAllSpriteRefreshed);
    }
    else
    {
      Debug.LogWarning("Invalid manager.");
    }
  }

  public static void OpenFishingFightGauge()
  {
    FishingFightUI.sInstance.OpenFightGauge();
  }

  public static void CloseFishingFightGauge()
  {
    FishingFightUI.sInstance.CloseFightGauge();
  }

  /// <summary>
  /// Checks _sInstance first, so nothing happens while no result UI exists.
  /// </summary>
  public static void CloseFishingResult()
  {
    if (!(FishingResultUI._sInstance != null))
      return;
    FishingResultUI.sInstance.CloseUI();
  }

  public static void CloseFishingRodPopup()
  {
    if (!(FishingRodDialog._sInstance != null))
      return;
    FishingRodDialog.sInstance.CloseUI();
  }

  public static void OpenGetFishingRodDialog(ItemList item)
  {
    GameObject dialog = UIController._GetDialog("DialogGetFishingRod");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenGetFishingRodDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<GetFishingRodDialog>().SetUp(item);
  }

  public static void OpenDialogRodHint(RodHintType type)
  {
    GameObject dialog = UIController._GetDialog("DialogRodHint");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<RodHintDialog>().Setup(type);
  }

  public static void OpenDialogFishDictionaryDetail(ItemList item, bool isEvent = false)
  {
    GameObject dialog = UIController._GetDialog("DialogFishDictionaryDetail");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<FishDictionaryDetailDialog>().Setup(item, isEvent);
  }

  public static void OpenDialogFlowerDictionaryDetail(FlowerDictionaryDetailDialog.Data data)
  {
    GameObject dialog = UIController._GetDialog("DialogFlowerDictionaryDetail");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    dialog.GetComponent<FlowerDictionaryDetailDialog>().Setup(data);
  }

  public static void OpenCustomerBookDialog()
  {
    GameObject dialog = UIController._GetDialog("DialogCustomerBook");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenCustomerBookDetailDialog(Customer.CUSTOMER_ID customerId, CustomerBookDialogPhotoObject photo)
  {
    GameObject dialog = UIController._GetDialog("DialogCustomerBookDetail");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<CustomerBookDetailDialog>().Setup(customerId, photo);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenMyTravelerDialog(Character _chara, System.Action _onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogMyTraveler");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<MyTravelerDialog>().Initialize(_chara, _onComplete);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenTravelerMailBoxDialog(Character _chara)
  {
    GameObject dialog = UIController._GetDialog("DialogTravelerMailBox");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    // Traveler data is read from ServerParamManager when the dialog opens.
    dialog.GetComponent<TravelerMailBoxDialog>().Initialize(_chara, ServerParamManager.I.GetTravelerData());
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenOtherTravelerDialog(Character _chara, System.Action _onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogOtherTraveler");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<OtherTravelerDialog>().Initialize(_chara, _onComplete);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  public static void OpenGetItemDialog(ItemList _item, string _body, System.Action _onComplete = null)
  {
    GameObject dialog = UIController._GetDialog("DialogGetItem");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<GetItemDialog>().Initialize(_item, _body, _onComplete);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
  }

  /// <summary>
  /// Returns the dialog even when it is null, so callers can finish the setup themselves after the
  /// open clip has started.
  /// </summary>
  public static GameObject OpenDialogEx(string _name)
  {
    GameObject dialog = UIController._GetDialog(_name);
    if (dialog != null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    }
    return dialog;
  }

  public static void AllPopUpClose()
  {
    UIController.HarvestPopUpClose();
    UIController.FlowerBedPopUpClose();
    UIController.ExplorerPopUpClose();
    UIController.FisheryPopUpClose();
    UIController.GrowMeterActiveOff();
    // HideUINamePlate can create the name plate on its first call.
    UIController.sInstance.HideUINamePlate();
    UIController.CloseFacility();
    // Order matters: all popups, meters, facility panels and the shutter are closed before the
    // registered popups. The earlier calls use sInstance without a null check, so only the final
    // step is guarded.
    UIController.CloseEventFacility();
    UIController.AnimalPopUpClose();
    UIController.TreePopUpClose();
    UIController.PickaxPopUpClose();
    UIController.AXPopUpClose();
    UIController.SignPopUpClose();
    UIController.CloseShutter(true);
    UIController.CloseFishingResult();
    UIController.CloseFishingRodPopup();
    UIController.EventBreedPopUpClose();
    UIController.UpgradeEventPopUpClose();
    if (!(UIController.sInstance != null))
      return;
    UIController.sInstance.CloseAllPopups();
  }

  public static void SetNetworkConnectPanel(bool visible)
  {
    if (UIController.sInstance != null)
    {
      // While a controller exists, the panel changes only if the request asked for the panel to be
      // visible. During boot, the boot icon is used instead.
      if (!WebRequest.sInstance.m_VisibleConnectingPanel)
        return;
      UIController.sInstance.m_NetworkConnectPanel.SetActive(visible);
    }
    else
    {
      if (!(BootController.sInstance != null) || !(BootController.sInstance.NetWorkIcon != null) || !WebRequest.sInstance.m_VisibleConnectingPanel)
        return;
      BootController.sInstance.NetWorkIcon.SetActive(visible);
    }
  }

  public static void OpenObjectMoveAssistButtons(Vector3 position, int sideDiamond, GameObject targetObj, bool isPurchasing)
  {
    // The buttons are placed before being shown. A move during purchase or repositioning uses the
    // purchase layout; otherwise the move layout is used.
    UIController.MoveObjectMoveAssistButtons(position);
    ObjectMoveAssistButtons.sInstance.gameObject.SetActive(true);
    // Objects without an ObjectManager get the buttons with no layout pattern applied.
    ObjectManager component = targetObj.GetComponent<ObjectManager>();
    if ((UnityEngine.Object) component != (UnityEngine.Object) null)
    {
      if (isPurchasing || TouchController.sInstance.GetRepositFlag())
        ObjectMoveAssistButtons.sInstance.PurchasePattern(component);
      else
        ObjectMoveAssistButtons.sInstance.MovePattern(component);
    }
    ObjectMoveAssistButtons.sInstance.GetComponent<Animation>().Play("OpenPopUp");
  }

  public static void CloseObjectMoveAssistButtons()
  {
    ObjectMoveAssistButtons.sInstance.gameObject.SetActive(false);
  }

  public static void MoveObjectMoveAssistButtons(Vector3 position)
  {
    // The world position goes to screen space through the main camera, then into UI world space.
    // The buttons keep their own depth.
    Vector2 screenPosition = (Vector2) GameController.sInstance.m_MainCamera.WorldToScreenPoint(position);
    Vector2 uiPosition = (Vector2) UIController.sInstance.m_UICamera.ScreenToWorldPoint((Vector3) screenPosition);
    ObjectMoveAssistButtons.sInstance.transform.position = new Vector3(uiPosition.x, uiPosition.y, ObjectMoveAssistButtons.sInstance.transform.position.z);
  }

  /// <summary>
  /// Shows the number as text through the string overload.
  /// </summary>
  public static void ShopBadgeOn(int val, UIController.BadgeType type = UIController.BadgeType.NORMAL)
  {
    UIController.ShopBadgeOn(val.ToString(), type);
  }

  public static void ShopSnoopyBadgeOn()
  {
    foreach (UIController.BadgeContainer shopBadge in UIController.sInstance.m_ShopBadges)
      shopBadge.badge.gameObject.SetActive(false);
    // Slot 2 is BadgeType.SNOOPY. Its number text is hidden and it is pinned to the high position
    // after every other badge has been cleared.
    UIController.sInstance.m_ShopBadges[2].badge.gameObject.SetActive(true);
    UIController.sInstance.m_ShopBadges[2].text.gameObject.SetActive(false);
    UIController.sInstance.m_ShopBadges[2].badge.transform.localPosition = UIController.sInstance.BADGE_POSITION_HIGH;
  }

  public static void ShopFunassyiBadgeOn()
  {
    foreach (UIController.BadgeContainer shopBadge in UIController.sInstance.m_ShopBadges)
      shopBadge.badge.gameObject.SetActive(false);
    // Slot 3 is BadgeType.FUNASSYI. It gets the same treatment as the Snoopy badge: text hidden,
    // high position, all others off.
    UIController.sInstance.m_ShopBadges[3].badge.gameObject.SetActive(true);
    UIController.sInstance.m_ShopBadges[3].text.gameObject.SetActive(false);
    UIController.sInstance.m_ShopBadges[3].badge.transform.localPosition = UIController.sInstance.BADGE_POSITION_HIGH;
  }

  public static void ShopPKidsBadgeOn()
  {
    foreach (UIController.BadgeContainer shopBadge in UIController.sInstance.m_ShopBadges)
      shopBadge.badge.gameObject.SetActive(false);
    // Slot 4 is BadgeType.PKIDS. Like the two badges above, it shows alone with no number.
    UIController.sInstance.m_ShopBadges[4].badge.gameObject.SetActive(true);
    UIController.sInstance.m_ShopBadges[4].text.gameObject.SetActive(false);
    UIController.sInstance.m_ShopBadges[4].badge.transform.localPosition = UIController.sInstance.BADGE_POSITION_HIGH;
  }

  public static void ShopBadgeOn(string text, UIController.BadgeType type = UIController.BadgeType.NORMAL)
  {
    // For example, with NORMAL already active and type FISHING: slot 0 goes high and counts 1.
    // Slot 1 is switched on, placed low and found active as the second badge, so slots 2 to 5 are
    // hidden. Positions are assigned to inactive slots as well, but only active slots raise the
    // count.
    int activeCount = 0;
    // This walks all six badge slots in BadgeType order and shows at most two badges. The first
    // active badge sits at the high position and the next at the low one. Once a second active
    // badge is found, every later slot is hidden.
    for (int index = 0; index < (int) UIController.BadgeType.Max; ++index)
    {
      // Only the slot that matches the requested type is switched on here. Slots that were already
      // active stay on and take part in the two-badge limit.
      if (index == (int) type)
      {
        UIController.sInstance.m_ShopBadges[index].badge.gameObject.SetActive(true);
        // Slots without a text component show the badge without a number.
        if (UIController.sInstance.m_ShopBadges[index].text != null)
          UIController.sInstance.m_ShopBadges[index].text.SetText(text);
      }
      // activeCount counts the active badges seen so far. Zero means this slot takes the high position,
      // and anything more means the low position.
      if (activeCount > 0)
        UIController.sInstance.m_ShopBadges[index].badge.transform.localPosition = UIController.sInstance.BADGE_POSITION_LOW;
      else
        UIController.sInstance.m_ShopBadges[index].badge.transform.localPosition = UIController.sInstance.BADGE_POSITION_HIGH;
      if (UIController.sInstance.m_ShopBadges[index].badge.gameObject.activeSelf)
      {
        // This is the second active badge, so everything after it is hidden. For example, if
        // NORMAL and FISHING are both active, SNOOPY through NEW are turned off.
        if (activeCount >= 1)
        {
          for (int laterIndex = index + 1; laterIndex < (int) UIController.BadgeType.Max; ++laterIndex)
            UIController.sInstance.m_ShopBadges[laterIndex].badge.gameObject.SetActive(false);
          break;
        }
        ++activeCount;
      }
    }
  }

  public static void ShopBadgeOff(UIController.BadgeType type = UIController.BadgeType.NORMAL)
  {
    // Every badge is hidden whatever the type argument is.
    foreach (UIController.BadgeContainer shopBadge in UIController.sInstance.m_ShopBadges)
      shopBadge.badge.gameObject.SetActive(false);
  }

  /// <summary>
  /// Although this is an instance method, it works through sInstance and does nothing without a
  /// present icon.
  /// </summary>
  public void SetPresentIcon(bool isVisible)
  {
    if (UIController.sInstance == null || UIController.sInstance.m_PresentIcon == null)
      return;
    UIController.sInstance.m_PresentIcon.SetActive(isVisible);
  }

  /// <summary>
  /// isForce matters only when showing: it skips the IsShareIconShowable check.
  /// </summary>
  public void SetShareIcon(bool isShow, bool isForce = false)
  {
    if (isShow && isForce)
      this.m_ScreenShotIcon.gameObject.SetActive(true);
    else if (isShow && !isForce)
      this.m_ScreenShotIcon.gameObject.SetActive(this.IsShareIconShowable());
    else
      this.m_ScreenShotIcon.gameObject.SetActive(false);
  }

  private bool IsShareIconShowable()
  {
    // The share icon needs the level threshold, SNS use on, the function unlocked and Twitter
    // available.
    if (PlayerController.GetLevel() >= ScreenShotAction.TWEET_UNLOCK_LEVEL && PrefsAccessor.GetUseSNS() && FunctionController.I.IsFunctionUnlocked(FunctionType.SNS_TWITTER))
      return Native.CheckTwitterEnable();
    return false;
  }

  public void UpdateActiveShareIcon()
  {
    // SNS is unlocked from stored preferences first, so the share icon check below sees the
    // unlock.
    if (!FunctionController.I.IsFunctionUnlocked(FunctionType.SNS_TWITTER) && FunctionController.I.HasPrefsAccessorFunction(FunctionType.SNS_TWITTER))
      FunctionController.I.AddUnlockedFunction(FunctionType.SNS_TWITTER);
    this.SetShareIcon(true, false);
  }

  /// <summary>
  /// lifeTime takes effect only if the prefab carries OneShot; otherwise the clone stays until
  /// something else destroys it.
  /// </summary>
  public static void InstantiateParticle(GameObject prefab, Transform parent, Vector3 pos, float lifeTime = 1.5f)
  {
    GameObject particle = UnityEngine.Object.Instantiate(prefab);
    particle.transform.parent = parent.transform;
    particle.transform.localPosition = pos;
    OneShot oneShot = particle.GetComponent<OneShot>();
    if (!(oneShot != null))
      return;
    oneShot.SetOneShot(lifeTime);
  }

  public void ShowClackerParticle(Transform obj = null)
  {
    // When an object is given, the crackers take its depth so they draw level with it. Otherwise
    // they use the default z of -110.
    this.m_Crackers.transform.localPosition = !(obj != null) ? this.ClackerDefaultPosition : new Vector3(0.0f, -40f, obj.localPosition.z);
    this.m_Crackers.gameObject.SetActive(true);
    // A foreach over a Transform visits direct children only, so emitters deeper in the hierarchy
    // are not started.
    foreach (Transform child in this.m_Crackers)
    {
      ParticleEmitter emitter = child.GetComponent<ParticleEmitter>();
      if (emitter != null)
        emitter.emit = true;
    }
  }

  /// <summary>
  /// A Show call during the six-second wait leaves the pending hide in place, so the group is still
  /// deactivated when the wait ends.
  /// </summary>
  public void HideClackerParticle()
  {
    foreach (Transform child in this.m_Crackers)
    {
      ParticleEmitter emitter = child.GetComponent<ParticleEmitter>();
      if (emitter != null)
        emitter.emit = false;
    }
    this.StartCoroutine(this.DelayHideClackerParticle());
  }

  private IEnumerator DelayHideClackerParticle()
  {
    // Emission stops at once, but the object stays active for 6 seconds so that particles already
    // in flight can fade.
    yield return new WaitForSeconds(6f);
    this.m_Crackers.transform.localPosition = this.ClackerDefaultPosition;
    this.m_Crackers.gameObject.SetActive(false);
  }

  public static bool IsParticleEmitting()
  {
    if (UIController.sInstance == null)
      return false;
    // This reports true while any cracker emitter is still emitting.
    foreach (ParticleEmitter componentsInChild in UIController.sInstance.m_Crackers.GetComponentsInChildren<ParticleEmitter>())
    {
      if (componentsInChild.emit)
        return true;
    }
    // Also reached when the group is inactive, since GetComponentsInChildren skips inactive
    // objects by default.
    return false;
  }

  /// <summary>
  /// Stays true from Show until the delayed hide finishes, which is longer than IsParticleEmitting
  /// stays true.
  /// </summary>
  public static bool IsParticleShowing()
  {
    return UIController.sInstance.m_Crackers.gameObject.activeSelf;
  }

  /// <summary>
  /// Same show, hide and query logic as the main crackers, using the fishery group and its own
  /// default z.
  /// </summary>
  public void ShowFisheryClackerParticle(Transform obj = null)
  {
    this.m_FisheryCrackers.transform.localPosition = !(obj != null) ? this.FisheryClackerDefaultPosition : new Vector3(0.0f, -40f, obj.localPosition.z);
    this.m_FisheryCrackers.gameObject.SetActive(true);
    foreach (Transform child in this.m_FisheryCrackers)
    {
      ParticleEmitter emitter = child.GetComponent<ParticleEmitter>();
      if (emitter != null)
        emitter.emit = true;
    }
  }

  public void HideFisheryClackerParticle()
  {
    foreach (Transform child in this.m_FisheryCrackers)
    {
      ParticleEmitter emitter = child.GetComponent<ParticleEmitter>();
      if (emitter != null)
        emitter.emit = false;
    }
    this.StartCoroutine(this.DelayHideFisheryClackerParticle());
  }

  private IEnumerator DelayHideFisheryClackerParticle()
  {
    yield return new WaitForSeconds(6f);
    this.m_FisheryCrackers.transform.localPosition = this.FisheryClackerDefaultPosition;
    this.m_FisheryCrackers.gameObject.SetActive(false);
  }

  public static bool IsFisheryParticleEmitting()
  {
    if (UIController.sInstance == null)
      return false;
    foreach (ParticleEmitter componentsInChild in UIController.sInstance.m_FisheryCrackers.GetComponentsInChildren<ParticleEmitter>())
    {
      if (componentsInChild.emit)
        return true;
    }
    return false;
  }

  /// <summary>
  /// A null atlas keeps the sprite's current atlas. The scale is worked out from the newly set
  /// sprite's size.
  /// </summary>
  public void SetSpriteAutoScale(exSprite img, string guid, float scaleRate, exAtlas atlas = null)
  {
    img.SetSprite(atlas != null ? atlas : img.atlas, guid, false);
    UIController._SetSpriteScale(img, scaleRate);
  }

  public void SetSpriteAutoScale(exSprite img, int index, float scaleRate, exAtlas atlas = null)
  {
    img.SetSprite(atlas != null ? atlas : img.atlas, index, false);
    UIController._SetSpriteScale(img, scaleRate);
  }

  /// <summary>
  /// The longer side is scaled to scaleRate. For example, a 150×100 sprite with a rate of 75 gets a
  /// scale of 0.5 and shows at 75×50.
  /// </summary>
  private static void _SetSpriteScale(exSprite sprite, float scaleRate)
  {
    float scale = scaleRate / Mathf.Max(sprite.width, sprite.height);
    sprite.scale = new Vector2(scale, scale);
  }

  public static void SetItemSpriteAutoScale(exSprite img, ItemList item, float scaleRate)
  {
    // Any pending load is cancelled before the sprite changes. Scaling uses the new sprite's size,
    // and the texture is loaded afterwards at regular priority.
    img.loadAsync = true;
    img.dynamicAtlasAutoLoad = false;
    img.CancelLoad();
    SpriteUtility.SetItemSprite(img, item, ItemMaterialType.Default);
    UIController._SetSpriteScale(img, scaleRate);
    img.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
  }

  /// <summary>
  /// Same sequence as SetItemSpriteAutoScale, choosing the sprite by name instead of by item.
  /// </summary>
  public static void SetItemSpriteAutoScaleFromName(exSprite img, string name, float scaleRate)
  {
    img.loadAsync = true;
    img.dynamicAtlasAutoLoad = false;
    img.CancelLoad();
    SpriteUtility.SetSpriteFromName(img, name, ItemMaterialType.Default);
    UIController._SetSpriteScale(img, scaleRate);
    img.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
  }

  /// <summary>
  /// The count is capped for display. For example, 1000 or more shows as "999+".
  /// </summary>
  public static string GetItemCountText(int count)
  {
    // Negative counts pass through unchanged; for example, -1 shows as "-1".
    if (count <= 999)
      return count.ToString();
    return "999+";
  }

  /// <summary>
  /// Lookup order: first the cached dialog list, then a child of the "UI" object with this exact
  /// name, and finally a prefab under Resources "Dialog/&lt;name&gt;". A found object is cached
  /// only if it carries a DialogBase. Otherwise null comes back and the search repeats on the next
  /// call.
  /// </summary>
  public static GameObject _GetDialog(string dialogName)
  {
    // Names are compared exactly, so "DialogOk" and "DialogOK" would be separate entries.
    GameObject cachedDialog = UIController.m_DialogList.Find((Predicate<GameObject>) (obj => ((UnityEngine.Object) obj).name == dialogName));
    if ((UnityEngine.Object) cachedDialog != (UnityEngine.Object) null)
      return cachedDialog;
    // GameObject.Find returns active objects only, so an inactive UI root makes every uncached
    // lookup fail.
    GameObject uiRoot = GameObject.Find("UI");
    if ((UnityEngine.Object) uiRoot == (UnityEngine.Object) null)
      return (GameObject) null;
    // A name without a slash matches only direct children of the root, and inactive children are
    // found as well.
    Transform dialogTransform = uiRoot.transform.Find(dialogName);
    if ((UnityEngine.Object) dialogTransform == (UnityEngine.Object) null)
    {
      // The prefab is loaded from a "Dialog" folder under any Resources directory.
      UnityEngine.Object original = Resources.Load("Dialog/" + dialogName);
      if ((UnityEngine.Object) original == (UnityEngine.Object) null)
        return (GameObject) null;
      GameObject created = UnityEngine.Object.Instantiate(original) as GameObject;
      if ((UnityEngine.Object) created == (UnityEngine.Object) null)
        return (GameObject) null;
      // The clone is renamed to the plain dialog name, without "(Clone)". Name-based lookups,
      // ForefrontPanel name checks and the Open/Close button mapping all depend on this.
      created.name = dialogName;
      // The prefab's own localPosition is saved before reparenting, because setting parent keeps
      // the world position and would change the local offset. It is restored afterwards.
      Vector3 localPosition = created.transform.localPosition;
      created.transform.parent = uiRoot.transform;
      dialogTransform = created.transform;
      dialogTransform.localPosition = localPosition;
    }
    // Only objects with a DialogBase are returned and cached, so every caller can call
    // GetComponent<DialogBase>() on the result.
    if ((UnityEngine.Object) dialogTransform.GetComponent<DialogBase>() == (UnityEngine.Object) null)
      return (GameObject) null;
    GameObject dialog = dialogTransform.gameObject;
    // Each found dialog is added here once; later calls return it from the cache.
    UIController.m_DialogList.Add(dialog);
    return dialog;
  }

  /// <summary>
  /// Returns null when the dialog is missing or has no T component. A dialog with a DialogBase is
  /// cached either way.
  /// </summary>
  public static T GetDialog<T>(string dialogName) where T : DialogBase
  {
    GameObject dialog = UIController._GetDialog(dialogName);
    return dialog != null ? dialog.GetComponent<T>() : default (T);
  }

  public static bool IsPopupOpened()
  {
    // This covers the world popups only. Dialogs and facility panels are not included.
    return UIController.sInstance.m_HarvestPopUp.activeSelf || UIController.sInstance.m_AnimalPopUp.activeSelf || (UIController.sInstance.m_TreePopUp.activeSelf || UIController.sInstance.m_TreeSignPopup.gameObject.activeSelf) || (UIController.sInstance.m_AXPopUp.gameObject.activeSelf || UIController.sInstance.m_PickaxPopUp.gameObject.activeSelf || UIController.sInstance.m_FlowerBedPopUp.activeSelf || (UIController.sInstance.m_ExplorerPopUp.activeSelf || UIController.sInstance.m_FisheryPopUp.activeSelf) || UIController.sInstance.m_FisheryResultPopUp.activeSelf);
  }

  /// <summary>
  /// A null-safe form of the active check, for use when the facility UI may not exist.
  /// </summary>
  public static bool IsOpenProcessingFacilityUI()
  {
    if (ProcessingFacilityUI.sInstance == null || ProcessingFacilityUI.sInstance.gameObject == null)
      return false;
    return ProcessingFacilityUI.sInstance.gameObject.activeSelf;
  }

  /// <summary>
  /// Ignored on the home island.
  /// </summary>
  public void ReturnHome(ButtonManager iButton)
  {
    if (!FriendIslandController.In())
      return;
    FriendIslandController.BackToHome(false);
  }

  public void PushLikeButton(ButtonManager iButton)
  {
    // A negative friend id means there is no valid friend island to act on.
    int friendUserId = FriendIslandController.GetFriendUserId();
    if (friendUserId < 0)
      return;
    // A like that was already sent shows the limit caution and plays the sound. No new request is
    // made.
    if (UIController.m_bAlreadyLike)
    {
      TouchController.sInstance.CreateUICaution(this.m_LikeButton.transform, GameString.GetString("LIKE_LIMIT_NYANKO_TEXT", false, true), new Color(0.11f, 0.32f, 0.36f, 1f), new Vector3(-70f, 50f, 0.0f));
      EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Like, -1);
    }
    else
      WebRequest.sInstance.AddLikeCount(friendUserId, (System.Action) (() =>
      {
        this.ChangeLikeMark(true);
        // SetFriendIslandLike rereads FriendIslandDetail, so the count shown changes only if that
        // model was updated.
        this.SetFriendIslandLike();
        GameObject likeEffect = UnityEngine.Object.Instantiate<GameObject>(this.m_LikeEffect);
        likeEffect.transform.parent = this.m_LikeButton.transform;
        likeEffect.transform.localPosition = new Vector3(0.0f, 0.0f, -10f);
        this.m_LikeButton.transform.Find("Bg").GetComponent<Animation>().Play("LikeCount");
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Like, -1);
      }));
  }

  private void ChangeLikeMark(bool alreadyLike)
  {
    if ((UnityEngine.Object) this.m_LikeButton == (UnityEngine.Object) null)
      return;
    // Both icon children must exist under the like button, or the chained call throws.
    this.m_LikeButton.transform.FindChild("Like_After_Icon").gameObject.SetActive(alreadyLike);
    this.m_LikeButton.transform.FindChild("Like_Before_Icon").gameObject.SetActive(!alreadyLike);
    // This also stores the static flag, so the next friend-island screen starts with this state.
    this.SetAlreadyLike(alreadyLike);
  }

  public void SetAlreadyLike(bool alreadyLike)
  {
    UIController.m_bAlreadyLike = alreadyLike;
  }

  public void PushFriendButton(ButtonManager iButton)
  {
    int id = FriendIslandController.GetFriendUserId();
    if (id < 0)
      return;
    if (!UIController.m_bAlreadyFriend)
    {
      string message = GameString.GetString("SPEECH_SAILOR_FRIEND_CONFIRM", false, true);
      string yes = GameString.GetString("FRIEND_FOLLOW_YES", false, true);
      string no = GameString.GetString("FRIEND_FOLLOW_NO", false, true);
      // Follow and unfollow ask for confirmation first. The mark flips only in the server success
      // callback.
      System.Action actionYes = (System.Action) (() => WebRequest.sInstance.FriendFollow(id, (System.Action<FriendFollowModel>) (result => this.ChangeFriendMark(true)), (System.Action<FriendFollowModel>) null, (System.Action) null));
      // Declining does nothing; the empty action only gives the dialog something to call.
      System.Action actionNo = (System.Action) (() => {});
      // Following asks through the sailor dialog, and unfollowing through the yes/back dialog.
      UIController.OpenSailorYesNoDialog(message, yes, no, actionYes, actionNo);
    }
    else
    {
      string message = GameString.GetString("FRIEND_UNFOLLOW_TEXT", false, true);
      string yes = GameString.GetString("FRIEND_UNFOLLOW_YES", false, true);
      string no = GameString.GetString("FRIEND_UNFOLLOW_NO", false, true);
      System.Action actYes = (System.Action) (() => WebRequest.sInstance.FriendUnfollow(id, (System.Action<FriendUnfollowModel>) (result => this.ChangeFriendMark(false)), (System.Action<FriendUnfollowModel>) null, (System.Action) null));
      System.Action actBack = (System.Action) (() => {});
      UIController.OpenYesBackDialog(message, yes, no, actYes, actBack);
    }
  }

  /// <summary>
  /// Mirrors ChangeLikeMark for the follow button, icons and static flag.
  /// </summary>
  private void ChangeFriendMark(bool alreadyFriend)
  {
    if (this.m_FavoriteButton == null)
      return;
    this.m_FavoriteButton.transform.FindChild("Friend_After_Icon").gameObject.SetActive(alreadyFriend);
    this.m_FavoriteButton.transform.FindChild("Friend_Before_Icon").gameObject.SetActive(!alreadyFriend);
    this.SetAlreadyFriend(alreadyFriend);
  }

  public void SetAlreadyFriend(bool alreadyFriend)
  {
    UIController.m_bAlreadyFriend = alreadyFriend;
  }

  /// <summary>
  /// These accessory openers log an error when the dialog cannot be found, instead of returning
  /// silently.
  /// </summary>
  public static void OpenDialogAccessoryShop(Character character)
  {
    GameObject dialog = UIController._GetDialog("DialogAccessoryShop");
    if (dialog != null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
      dialog.GetComponent<AccessoryDialogBase>().SetCharacter(character);
    }
    else
      Debug.LogError("DialogAccessoryShop isn't found.");
  }

  public static void OpenDialogAccessoryCloset(Character character)
  {
    GameObject dialog = UIController._GetDialog("DialogAccessoryCloset");
    if (dialog == null)
    {
      Debug.LogError("DialogAccessoryCloset isn't found.");
    }
    else
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
      dialog.GetComponent<AccessoryDialogBase>().SetCharacter(character);
    }
  }

  public void OpenDialogAccessorySpeech(List<WearAccessoryInfo> wears, System.Action<WearAccessoryInfo> onAccept, System.Action onCancel, System.Action onFinish)
  {
    GameObject dialog = UIController._GetDialog("DialogAccessorySpeech");
    if (dialog != null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
      dialog.GetComponent<AccessorySpeechDialog>().SetUp(wears, onAccept, onCancel, onFinish);
    }
    else
      Debug.LogError("DialogAccessorySpeech isn't found.");
  }

  public void OpenDialogAccessoryAllSet(System.Action _onComplete, System.Action _onCancel = null)
  {
    GameObject dialog = UIController._GetDialog("DialogAccessoryAllSet");
    if (dialog != null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
      dialog.GetComponent<AccessoryAllSetDialog>().SetUp(_onComplete, _onCancel);
    }
    else
      Debug.LogError("DialogAccessoryAllSet isn't found.");
  }

  public void OpenDialogShopItemPack(ItemList _packageID, List<ShopItemPackDialog.ItemData> _items, System.Action _onComplete, System.Action _onCancel)
  {
    GameObject dialog = UIController._GetDialog("DialogShopItemPack");
    if ((UnityEngine.Object) dialog != (UnityEngine.Object) null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
      dialog.GetComponent<ShopItemPackDialog>().SetUp(_packageID, _items, _onComplete, _onCancel);
    }
    else
      Debug.LogError((object) "DialogShopItemPack isn't found.");
  }

  public void OpenDialogShopItemPackCoin(ItemList _packageID, List<ShopItemPackCoinDialog.ItemData> _items, System.Action _onComplete, System.Action _onCancel)
  {
    GameObject dialog = UIController._GetDialog("DialogShopItemPackCoin");
    if ((UnityEngine.Object) dialog != (UnityEngine.Object) null)
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
      dialog.GetComponent<ShopItemPackCoinDialog>().SetUp(_packageID, _items, _onComplete, _onCancel);
    }
    else
      Debug.LogError((object) "DialogShopItemPackCoin isn't found.");
  }

  public void CloseDialogShopItemPack()
  {
    UIController.CloseDialog("DialogShopItemPack", (System.Action) null);
  }

  public void CloseDialogShopItemPackCoin()
  {
    UIController.CloseDialog("DialogShopItemPackCoin", (System.Action) null);
  }

  public void OpenDialogUpdateNyankoName(Character character, CharacterAccessoryManager accessory, System.Action<string> onComplete)
  {
    GameObject dialog = UIController._GetDialog("DialogUpdateNyankoName");
    if (dialog == null)
    {
      Debug.LogError("DialogUpdateNyankoName isn't found.");
    }
    else
    {
      dialog.gameObject.SetActive(true);
      dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
      dialog.GetComponent<UpdateNyankoNameDialog>().SetUp(character, accessory, onComplete);
    }
  }

  public void OpenDialogAccessoryCopy(AccessoryDialogBase dialog)
  {
    this.ToggleAccessoryCopyUI(true, dialog);
  }

  public void CloseAccessoryCopyUI()
  {
    this.ToggleAccessoryCopyUI(false, null);
  }

  /// <summary>
  /// Opening and closing both reach AccessoryCopyUI's singleton through this switch.
  /// </summary>
  public void ToggleAccessoryCopyUI(bool isEnable, AccessoryDialogBase dialog)
  {
    if (isEnable)
      AccessoryCopyUI.sInstance.OpenUI(dialog);
    else
      AccessoryCopyUI.sInstance.CloseUI();
  }

  /// <summary>
  /// While the coin-trade event is enabled, the counter is left visible. Otherwise it is hidden and
  /// its color reset to white.
  /// </summary>
  public void DisableEventCurrencyUI()
  {
    if (EventController.IsPKidsCoinTradeEnable())
      return;
    if ((UnityEngine.Object) this.m_EventCurrency == (UnityEngine.Object) null)
      return;
    this.m_EventCurrency.gameObject.SetActive(false);
    this.m_EventCurrency.color = Color.white;
  }

  public void SetUpOrderLineButtonIsland1(bool isEventEnable)
  {
    // This applies on the first map only. The sprite changes only when the wanted name differs, so
    // repeated calls cost little.
    if (UIController.sInstance.m_OrderLineButton == null || !PlayerController.sInstance.IsFirstMap())
      return;
    if (isEventEnable)
    {
      if (!(this.m_OrderLineButtonSprite.textureName != UIController.ORDERLINE_BUTTON_NAME_EVENT))
        return;
      // The first map swaps the sprite through SpriteUtility, while the second map sets it from
      // the sprite's own atlas by GUID.
      SpriteUtility.SetSpriteFromName3(this.m_OrderLineButtonSprite, UIController.ORDERLINE_BUTTON_NAME_EVENT, ItemMaterialType.Default);
    }
    else
    {
      if (!(this.m_OrderLineButtonSprite.textureName != UIController.ORDERLINE_BUTTON_NAME_NORMAL))
        return;
      // The present-settings cache is cleared when the button leaves event mode.
      OrderPresentSettings.I.ClearCache();
      SpriteUtility.SetSpriteFromName3(this.m_OrderLineButtonSprite, UIController.ORDERLINE_BUTTON_NAME_NORMAL, ItemMaterialType.Default);
    }
  }

  public void SetUpOrderLineButtonIsland2(bool isEventEnable)
  {
    // Update calls this every second. It applies only on the second map with the second line
    // unlocked. A new customer takes priority over the event look.
    if (UIController.sInstance.m_OrderLineButton == null || !PlayerController.sInstance.IsSecondMap() || !CustomerManager.sInstance.m_IsSecondOrderLineUnlocked)
      return;
    if (Singleton<WelComeManager>.I.CheckNewCustomer())
    {
      if (!(this.m_OrderLineButtonSprite.textureName != UIController.ORDERLINE_BUTTON_NAME_NEWCUSTOMER))
        return;
      // The min clip plays when the new-customer look is first applied. The reset clip plays
      // whenever the button switches to either of the other looks.
      this.m_OrderLineButtonAnimation.Play("BadgeMinAnimation");
      // The new-customer sprite is drawn larger. The other looks put the scale back to 1.
      this.m_OrderLineButtonSprite.scale = new Vector2(1.62f, 1.54f);
      this.m_OrderLineButtonSprite.SetSprite(this.m_OrderLineButtonSprite.atlas, this.m_OrderLineButtonSprite.atlas.GetGUIDByName(UIController.ORDERLINE_BUTTON_NAME_NEWCUSTOMER), false);
    }
    else if (isEventEnable)
    {
      if (!(this.m_OrderLineButtonSprite.textureName != UIController.ORDERLINE_BUTTON_NAME_EVENT))
        return;
      this.m_OrderLineButtonAnimation.Play("BadgeMinResetAnimation");
      this.m_OrderLineButtonSprite.scale = new Vector2(1f, 1f);
      this.m_OrderLineButtonSprite.SetSprite(this.m_OrderLineButtonSprite.atlas, this.m_OrderLineButtonSprite.atlas.GetGUIDByName(UIController.ORDERLINE_BUTTON_NAME_EVENT), false);
    }
    else
    {
      if (!(this.m_OrderLineButtonSprite.textureName != UIController.ORDERLINE_BUTTON_NAME_NORMAL))
        return;
      this.m_OrderLineButtonAnimation.Play("BadgeMinResetAnimation");
      this.m_OrderLineButtonSprite.scale = new Vector2(1f, 1f);
      this.m_OrderLineButtonSprite.SetSprite(this.m_OrderLineButtonSprite.atlas, this.m_OrderLineButtonSprite.atlas.GetGUIDByName(UIController.ORDERLINE_BUTTON_NAME_NORMAL), false);
    }
  }

  public void SetVisible(bool visible)
  {
    // Each field is checked on its own, so the method works when parts of the HUD are unassigned.
    if ((UnityEngine.Object) this.CatCount != (UnityEngine.Object) null)
      this.CatCount.gameObject.SetActive(visible);
    if ((UnityEngine.Object) this.Experience != (UnityEngine.Object) null)
      this.Experience.gameObject.SetActive(visible);
    if ((UnityEngine.Object) this.m_OrderLineButton != (UnityEngine.Object) null)
    {
      // When showing, tutorial locks keep the order-line and shop buttons hidden. Hiding is always
      // applied.
      if (visible)
      {
        if (!TutorialController.IsOrderLineButtonLock)
          this.m_OrderLineButton.gameObject.SetActive(visible);
      }
      else
        this.m_OrderLineButton.gameObject.SetActive(visible);
    }
    if ((UnityEngine.Object) this.RubyCount != (UnityEngine.Object) null)
      this.RubyCount.gameObject.SetActive(visible);
    // Shop visibility depends on whether the icon field is assigned, but it is the shop button
    // that gets toggled.
    if ((UnityEngine.Object) this.m_ShopButtonIcon != (UnityEngine.Object) null)
    {
      if (visible)
      {
        if (!TutorialController.ButtonFlag1)
          this.m_ShopButton.gameObject.SetActive(visible);
      }
      else
        this.m_ShopButton.gameObject.SetActive(visible);
    }
    if (!((UnityEngine.Object) this.m_ShutterParent != (UnityEngine.Object) null))
      return;
    // This toggles the shutter parent's own parent, so the whole shutter group shows or hides.
    this.m_ShutterParent.transform.parent.gameObject.SetActive(visible);
  }

  /// <summary>
  /// No duplicate check is made, so a popup registered twice is closed twice.
  /// </summary>
  public void RegisterPopup(BeanPopupBase popup)
  {
    this.m_BeanPopupList.Add(popup);
  }

  public void RegisterPopup(Popup popup)
  {
    this.m_PopupList.Add(popup);
  }

  private void CloseAllPopups()
  {
    // Plain popups are closed before bean popups. Both lists only grow here.
    for (int index = 0; index < this.m_PopupList.Count; ++index)
      this.m_PopupList[index].Close();
    for (int index = 0; index < this.m_BeanPopupList.Count; ++index)
      this.m_BeanPopupList[index].Close();
  }

  public void SearchMissionBoard()
  {
    this.SearchMissionBoard(null);
  }

  public void SearchMissionBoard(Action act = null)
  {
    Transform missionBoardTransform = GameController.GetMissionBoardTransform(ItemList.MISSIONBOARD.ToString());
    // No board means no pan and no callback. _OpenMissionDialog checks for the board first and
    // shows a caution instead.
    if (!(missionBoardTransform != null))
      return;
    UIController.AllPopUpClose();
    // The camera aims 2 units above the board at speed 36, and the action runs when it arrives.
    GameCamera.MoveAndSpeed((Vector2) (missionBoardTransform.transform.position + Vector3.up * 2f), -1f, 36f, act);
  }

  public static void OpenDialogFacilityDecoLevelUp(ItemList item, int prevLevel, int nowLevel, System.Action onClose)
  {
    GameObject dialog = null;
    // Levels 3 and up use the second level-up layout. Lower levels use the first.
    if (3 <= nowLevel)
      dialog = UIController._GetDialog("DialogFacilityDecoLevelUp2");
    else
      dialog = UIController._GetDialog("DialogFacilityDecoLevelUp1");
    if (!(dialog != null))
      return;
    dialog.gameObject.SetActive(true);
    dialog.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", dialog.GetComponent<DialogBase>());
    // Both layouts carry the same DialogFacilityDecoLevelUp component, so only the object differs.
    dialog.GetComponent<DialogFacilityDecoLevelUp>().SetParam(item, prevLevel, nowLevel);
    dialog.GetComponent<DialogFacilityDecoLevelUp>().SetCallback(onClose);
  }

  private static bool IsDialogOfType<T>(GameObject dialog) where T : DialogBase
  {
    // This matches the exact type, so subclasses of T do not count.
    if (dialog != null)
    {
      DialogBase panel = dialog.GetComponent<DialogBase>();
      if (panel != null)
        return panel.GetType() == typeof (T);
      Debug.Log((object) ("has not DialogBase : " + dialog.name));
    }
    return false;
  }

  /// <summary>
  /// Pairs a badge sprite with its number text. ShopBadgeOn tolerates a missing text, while the
  /// single-badge methods for slots 2 to 4 use it without a check.
  /// </summary>
  [Serializable]
  public class BadgeContainer
  {
    public exSprite badge;
    public TextMeshHelper text;
  }

  // Event currency ids that have their own branch, after those of EventCurrencyCounterManager.EventId.
  public enum EventIndex
  {
    HALLOWEEN = 4,
    ORDER = 5,
  }

  /// <summary>
  /// The values double as indexes into m_ShopBadges and set the display priority, since lower
  /// values claim the high position first. Max is the slot count, 6, not a badge.
  /// </summary>
  public enum BadgeType
  {
    NORMAL,
    FISHING,
    SNOOPY,
    FUNASSYI,
    PKIDS,
    NEW,
    Max,
  }
}
