/*
 * Runs one fishing spot's session as a coroutine-driven loop: the player picks a bait, a cat is
 * summoned and walks over, and after it arrives `_Fishing` repeatedly waits for a throw, a tap on
 * the sea, a bite or cancel, and then a fight. The loop is coordinated through shared flags and
 * `state`, which outside callers flip: `FishHit` sets Fighting, the fishing collider tap sets
 * Cancel, and `Quit` or `AbortFishing` set `abortFishing`, which every wait loop checks. Only one
 * point at a time is published as `CurrentFishingPoint`; its materials are retained while the
 * session runs and released when it ends. Nearby free cats are sent to watch and react to the
 * result, and the camera is moved between the cat, the bucket and the float at each phase.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FishingPoint : MonoBehaviour
{
    /// <summary>
    /// Each material is retained through `TextureManager` when a session starts and released when
    /// it ends, so the two calls must stay paired.
    /// </summary>
    [SerializeField] private Material[] usedMaterial;
    [SerializeField]
    public Vector3[] Routes;
    [SerializeField]
    private Float fishingFloat;
    [SerializeField]
    private FightController fightController;
    [SerializeField]
    private FishManager m_FishManager;
    [SerializeField]
    private FishingCircleController fishingCircle;
    [SerializeField]
    private exSprite fishingArea;

    [SerializeField]
    public float zOffset;

    private FishingPopup fishingPopup;

    [SerializeField]
    private Vector3 popupOffset;
    /// <summary>
    /// Parameters of the chosen bait; null means no bait is chosen yet, which makes
    /// `_WaitThrowBait` open the bait popup before the cat throws.
    /// </summary>
    private FishingBaitParam.Param m_BaitParam;

    private Transform gameFieldTransform;
    [SerializeField]
    public Vector2Int EntryCoord = new Vector2Int(0, 11);

    [SerializeField]
    public GameObject bucket;

    [SerializeField]
    private bool throwLeft = true;

    [SerializeField]
    public GameObject rodBox;

    [HideInInspector]
    public Character cat;
    /// <summary>
    /// Fishing state object of the summoned cat, fetched once `_Fishing` starts; the throw, cancel,
    /// catch and lose animations are driven through it.
    /// </summary>
    private CharacterState_Fishing2 fishingCat;

    [SerializeField]
    private Vector2 attentionCameraOffset = new Vector2(-2f, 1f);
    [SerializeField]
    private float cameraSize = 6.5f;

    /// <summary>
    /// Camera size and position captured when the bait popup first opens, so `_RepositCamera` can
    /// move the camera back there after the session.
    /// </summary>
    private int FieldCameraSize = 8;
    private Vector3 FieldCameraPosition = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Game time taken when a fight starts; the difference at the end is sent with the action log
    /// as the fight duration.
    /// </summary>
    private long m_ResumeTime = 0;
    private int m_LoseCount = 0;

    /// <summary>
    /// Phase of the current cast: Fishing while the float waits for a bite, Fighting once `FishHit`
    /// runs, Cancel once the player taps the collider without a pending tap action.
    /// </summary>
    public enum State
    {
        None = 0,
        Fishing,
        Fighting,
        Cancel
    }

    public FishingPoint.State state = FishingPoint.State.None;

    public Fish targetFish;

    private bool finishStartAnimation;
    private bool floatLanding;
    private bool abortFishing;
    private bool throwBait;
    /// <summary>
    /// When set, a tap on the fishing collider runs this instead of cancelling the cast.
    /// </summary>
    private System.Action tapAction;
    private ButtonManager fishingCollider;

    /// <summary>
    /// A set, so a watcher that registers twice is only held, cheered and aborted once.
    /// </summary>
    private HashSet<CharacterState_WatchFishing> watchers = new HashSet<CharacterState_WatchFishing>();

    /// <summary>
    /// The point whose session is running; it is set when `_Fishing` starts and cleared at
    /// teardown, and the static `Quit` and `IsEnabledQuitButton` act only on it.
    /// </summary>
    public static FishingPoint CurrentFishingPoint { get; private set; }

    public static bool IsActive { get { return (CurrentFishingPoint != null); } }

    public bool IsFishingPopup { get { return (fishingPopup != null && fishingPopup.gameObject.activeSelf); } }

    /// <summary>
    /// Scene UI objects are looked up by name once here; later calls such as `_SetFishingCollider`
    /// and `fishingPopup.Open` depend on these lookups having succeeded.
    /// </summary>
    private void Start()
    {
        fishingPopup = GameObject.Find("UI").transform.Find("FishingPopUp").GetComponent<FishingPopup>();
        fishingCollider = GameObject.Find("UI").transform.Find("FishingCollider").GetComponent<ButtonManager>();
        gameFieldTransform = GameObject.Find("Game").transform;
        _HideReturnButton();
    }

    /// <summary>
    /// Tears the session down outside the coroutine: it dismisses watchers, closes the fight gauge
    /// and disables the tap collider, then ends fishing and resets the flags.
    /// </summary>
    public void Initialize()
    {
        _WatcherBreakup();
        UIController.CloseFishingFightGauge();

        // A null collider means `Start` has not run yet, so there is nothing to undo.
        if (fishingCollider != null)
        {
            _SetFishingCollider(false);

            if (UIWindowInGameSceneSwitcher.I.GetWindowType() != WindowType.PUTAWAY)
            {
                UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
            }
            _EndFishing(fishingCat);
            // Textures are only retained after `_Fishing` has made this the current point, so they
            // are only released in that case, keeping Retain and Release balanced.
            if (CurrentFishingPoint == this)
            {
                _UnloadTexture();
            }

            CurrentFishingPoint = null;
            _Reset();
        }
    }

    [SerializeField]
    private GameObject linePrefab;
    private FishingLine fishingLine;

    [SerializeField]
    private GameObject returnButton;
    /// <summary>
    /// Consumes one use of the equipped rod and one unit of bait; this is only called once a fish
    /// is hooked, so a cancelled cast costs nothing.
    /// </summary>
    private void _UseItems()
    {
        if (fishingRod != null)
        {
            FishingController.UseFishingRod(fishingRod.name);
        }
        PlayerController.AddItemCount(m_BaitParam.ObjectName, -1);
    }

    private int selectRod = 0;
    [SerializeField]
    private List<string> keepFishingRod;
    private FishingRod fishingRod;

    [SerializeField] private GameObject changeRodButton;

    /// <summary>
    /// Returns true only when a new cat was sent to the spot. It refuses when a cat is already
    /// here, when no free cat exists, or when the equipped rod has no uses left. The rod list is
    /// refreshed before the rod check so that `_SetFishingRod` can find the equipped rod's index.
    /// </summary>
    private bool SummonCat(ItemList bait)
    {
        // A cat is already here, so only the tutorial is notified and no second cat is summoned.
        if (cat != null)
        {
            Tutorial_LetsFishing.OnSummonedCat();
            return false;
        }
        if (PlayerController.GetFreeCatCount() <= 0)
        {
            UIController.OpenCatEmptyDialog();
            return false;
        }
        _UpdateKeepFishingRod();

        if(FishingController.GetCurrentRodInfo().count <=0)
        {
            UIController.OpenCautionDialogOfEmptyRod(FishingController.sInstance.m_UsingRod);
            return false;
        }
        _SetFishingRod();
        m_BaitParam = FishingController.GetFishingBaitParam(bait);
        // The cat is asked to come and fish at this point; its arrival is reported back through
        // `NotifyArrival`.
        cat = CatController.Fishing(this);
        Tutorial_LetsFishing.OnSummonedCat();

        _SetWatcher();

        return true;
    }

    /// <summary>
    /// Called when the summoned cat arrives. It starts the fishing loop unless fishing was aborted
    /// meanwhile or the player is dragging an object; in that case the cat's fishing is ended and
    /// the point is reset.
    /// </summary>
    public void NotifyArrival()
    {
        // Any earlier session coroutine is stopped so that only one `_Fishing` loop runs.
        StopAllCoroutines();
        if (!abortFishing && TouchController.sInstance.GetMovingObject() == null)
        {
            UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.FISHING);
            StartCoroutine(_Fishing());
            Tutorial_LetsFishing.OnArrivedCat();
        }
        else if (cat != null)
        {
            CharacterState_Fishing2 fc = cat.GetStateClass<CharacterState_Fishing2>();
            fc.EndFishing();
            _EndFishing(fc);
            Initialize();
        }
    }

    /// <summary>
    /// Only sets the flag; the running loop notices it at its next wait and unwinds from there.
    /// </summary>
    public void AbortFishing()
    {
        abortFishing = true;
    }

    /// <summary>
    /// Clears the per-cast flags and the hooked fish. `m_BaitParam` is not cleared here, so the
    /// chosen bait survives a cancelled cast.
    /// </summary>
    private void _Reset()
    {
        state = FishingPoint.State.None;
        finishStartAnimation = false;
        floatLanding = false;
        abortFishing = false;
        targetFish = null;
    }

    [SerializeField]
    private GameObject brokenDialogRod;

    /// <summary>
    /// Pulls the float back after a cast ends without a bite. Approaching fish are cleared first so
    /// none can hit while the cat reels in. The coroutine waits for the cat's cancel animation
    /// callback before removing the line, the float and the tap collider.
    /// </summary>
    private IEnumerator _CancelFishing()
    {
        fishingFloat.ClearApproachFish();
        _AttentionToCat();
        fishingLine.Mode = FishingLine.MODE.Tight;
        fishingFloat.Catchup(fishingRod);
        bool onComplete = false;
        fishingCat.CancelFishing(() => { onComplete = true; });
        while(!onComplete)
        {
            yield return null;
        }
        _InactiveFishingLine();
        fishingFloat.gameObject.SetActive(false);
        _SetFishingCollider(false);
    }

    public bool IsFighting()
    {
        return fightController != null && fightController.IsFighting();
    }

    public bool HasCatSummoned()
    {
        return cat != null;
    }

    /// <summary>
    /// Main session loop. The outer loop runs once per bait: it waits for a bait and a throw. The
    /// inner loop repeats casts with that bait: it waits for a sea tap, throws, then waits for a
    /// bite or a cancel. A cancel re-enters the inner loop with the same bait. A fight ends the
    /// inner loop; the bait is then cleared, so the next outer pass asks for a new bait. An abort
    /// leaves both loops and falls through to the teardown at the end.
    /// </summary>
    private IEnumerator _Fishing()
    {
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(0.5f, new System.Action(delegate
        {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_Fishing_DL, null);
        }));
        // Publishing the point here is what lets `Initialize` know the textures were retained, and
        // lets `Quit` reach this session.
        CurrentFishingPoint = this;
        _LoadTexture();
        fishingCat = cat.GetStateClass<CharacterState_Fishing2>();
        while (true)
        {
            _Reset();
            _AttentionToCat();

            // The first pass usually skips the popup, because `_TapBaitItem` already set
            // `m_BaitParam` when the cat was summoned.
            yield return StartCoroutine(_WaitThrowBait());

            bool aborted = false;
            while (true)
            {
                // Checked both before and after waiting for the sea tap, because the return button
                // shown during that wait sets the same flag.
                if (abortFishing)
                {
                    aborted = true;
                    break;
                }
                _ShowReturnButton();
                yield return StartCoroutine(_WaitTapSea());
                _HideReturnButton();

                if (abortFishing)
                {
                    aborted = true;
                    break;
                }

                // The state is set to Fishing before the throw so that `IsFishing` and
                // `IsAlreadyHiting` reflect the cast while the float is in the air.
                state = FishingPoint.State.Fishing;
                _PreStartFishing();
                yield return StartCoroutine(_WaitForFinishStartAnimation());
                _StartFishing();
                _SetFishingCollider(true);

                // This loop waits until `FishHit` sets Fighting or a collider tap sets Cancel.
                while (state == FishingPoint.State.Fishing)
                {
                    yield return null;
                }

                if(state == FishingPoint.State.Fighting)
                {
                    // Bait and rod use are spent only at this point, once a fish is hooked. The
                    // other fish are made to flee so the fight has a single target.
                    _UseItems();
                    m_FishManager.OtherFishEscape(targetFish, true);
                    targetFish.SetCenterToHead();
                    fightController.Setup(targetFish, cat, fishingCat, fishingCollider, fishingCircle, fishingRod);
                    // Each frame of the fight forces the line to stay tight.
                    m_ResumeTime = GameController.GetNowTime();
                    while (fightController.IsFighting())
                    {
                        if (fishingLine != null)
                        {
                            fishingLine.Mode = FishingLine.MODE.Tight;
                        }
                        yield return null;
                    }
                    // The fight result, fish, rod, bait, duration and fishing level are sent as
                    // one action log entry.
                    long diffTime = GameController.GetDiffTime(m_ResumeTime);
                    bool isWin = fightController.IsWin();
                    WebRequest.sInstance.sendPlayFishingActionLog(isWin, targetFish.GetItemList().ToString(), fishingRod.name, ItemNameCache.ToStringCache(m_BaitParam.ObjectName), diffTime, FishingController.GetLevel());

                    //単品釣りきり
                    if(isWin)
                    {
                        //単品大物ゲット
                        bool isGoldFish = FishListParam.IsGoldFish(targetFish.GetItemList());

                        //見ているキャット喜び
                        _StartWatcherGlad(isGoldFish);

                        targetFish.SetCenterToHead();
                        // One caught fish is added to the inventory and to the fishing mission
                        // count before any result UI is shown.
                        PlayerController.AddItemCount(targetFish.GetItemList(), 1);
                        MissionController.I.AddCount(MissionType.FISHING, 1, targetFish.GetItemList());

                        if (targetFish != null)
                        {
                            // The rare-fish time is only stamped when the bait has the gold-fish
                            // limit enabled.
                            if (isGoldFish == true && m_BaitParam.isGoldFishLimitEnable == true)
                            {
                                FishingController.sInstance.RAREFISH_LATEST_GET_TIME = GameController.GetNowTime();

                                if (Tutorial_FishingGoldenFish.IsGoldFishMode())
                                {
                                    Tutorial_FishingGoldenFish.OnFinishGoldFishMode();
                                }
                            }
                        }
                        // The level-up dialog and the broken-rod notice are shown only after the
                        // catch sequence ends, and in that order.
                        yield return StartCoroutine(_FishingWin(isGoldFish));

                        if (FishingController.GetLvUpFlag())
                        {
                            yield return StartCoroutine(_ShowLevelUpDialog());
                        }
                        if(FishingController.IsCurrentRodBroken())
                        {
                            yield return StartCoroutine(_ShowBrokenInfomation());
                        }
                        _EndWatcherGlad();
                        if (!TutorialController.IsTutorialEnd("FishingOrderStart")) {
                            Tutorial_FishingOrderStart.UpdateGetFishes();
                        }
                        if (!TutorialController.IsTutorialEnd("FishingBuyBambooRod")) {
                            Tutorial_FishingBuyBambooRod.OnFinishFishing();
                        }
                        if (!TutorialController.IsTutorialEnd("FishingCreateBait")) {
                            Tutorial_FishingCreateBait.CheckFishingLevel();
                        }
                    }
                    else
                    {//単品失敗
                        yield return StartCoroutine(_FishingLose());
                        if(FishingController.IsCurrentRodBroken())
                        {
                            yield return StartCoroutine(_ShowBrokenInfomation());
                        }
                        // Started without yield, so the hint dialog runs beside the loop and does
                        // not hold up the next cast.
                        StartCoroutine(_HintDialog(targetFish.m_FishInfo.Name));
                    }
                    // Any fight, won or lost, ends the inner loop, so the next round asks for a
                    // new bait.
                    break;
                }
                else
                {
                    // The cancel branch pulls the float in, clears the cast flags and turns the
                    // camera back to the cat before the next sea tap.
                    yield return StartCoroutine(_CancelFishing());
                    _Reset();
                    _AttentionToCat();
                }
            }

            if (aborted)
            {
                break;
            }

            // The caught or escaped fish object is destroyed before the next bait round. After an
            // abort the loop exits earlier and skips this.
            if (targetFish != null)
            {
                Destroy(targetFish.gameObject);
            }

            // An abort requested during the fight or its dialogs ends the session here instead of
            // asking for another bait.
            if(abortFishing)
            {
                break;
            }
            // Clearing the bait forces `_WaitThrowBait` to open the bait popup on the next pass.
            m_BaitParam = null;
        }

        // Teardown: the cat, watchers, UI, line, rod, float and camera are restored, the textures
        // are released, the point is unpublished, and the music fades back to the main BGM.
        fishingCat.EndFishing();
        _WatcherBreakup();
        UIController.CloseFishingFightGauge();
        _SetFishingCollider(false);
        UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
        _EndFishing(fishingCat);
        _RepositCamera();
        _UnloadTexture();

        CurrentFishingPoint = null;
        _Reset();
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, new System.Action(delegate
        {
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, SoundManager.GetMainBGM(), null);
        }));
    }

    /// <summary>
    /// Only the cat reference and the window type are cleared here; the line, rod and float are
    /// left as they are.
    /// </summary>
    public void QuitFishingFromCat()
    {
        cat = null;
        if (UIWindowInGameSceneSwitcher.I.GetWindowType() != WindowType.PUTAWAY)
        {
            UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
        }
    }
    /// <summary>
    /// Removes the line, the rod object and the float, stops camera tracking and sends every fish
    /// away. It is shared by the normal teardown, `Initialize` and an arrival that was aborted.
    /// </summary>
    private void _EndFishing(CharacterState_Fishing2 fishingCat)
    {
        _InactiveFishingLine();
        _InactiveFishingRod();
        fishingFloat.gameObject.SetActive(false);
        _UnlockCamera();
        m_FishManager.AllFishEscape();
    }

    public bool IsFishing()
    {
        return state == FishingPoint.State.Fishing;
    }

    /// <summary>
    /// Catch sequence. The fish jumps to the cat's catch position with the line now attached to the
    /// fish image. After the jump the result UI runs, then the fish is hidden and the cat's joy
    /// animation plays. `isSuper` carries the gold-fish flag into that animation.
    /// </summary>
    private IEnumerator _FishingWin(bool isSuper)
    {
        targetFish.StopMove();
        EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.FishGet);
        fishingCat.StartCatch();
        yield return new WaitForSeconds(0.1f);

        bool finished = false;
        GameCamera.StartTrackingWithDetail(cat.transform, new Vector2(5f, 2f), 5f, 5.5f);
        targetFish.JumpToCat(fishingCat.GetCatchupPosition(), () => { finished = true; });
        fishingLine.SetEndPoint(targetFish.GetFishImageTransform(), UnityEngine.Vector3.zero);
        
        fishingCat.WaitCatch();
        while (!finished)
        {
            yield return null;
        }

        fishingCat.WaitUIClose();
        yield return StartCoroutine(_OpenResultUI());
        _InactiveFishingLine();
        targetFish.gameObject.SetActive(false);

        finished = false;
        fishingCat.GladForWin(isSuper, () => { finished = true; });
        while (!finished)
        {
            yield return null;
        }
        // A win resets the losing streak that `_FishingLose` counts up.
        m_LoseCount = 0;
    }

    private IEnumerator _FishingLose()
    {
        _InactiveFishingLine();
        _InactiveFishingRod();
        bool onFinish = false;
        targetFish.Escape(cat.transform.position, true);
        fishingCat.FightLose(() => { onFinish = true; });
        while (!onFinish)
        {
            yield return null;
        }
        // Counts consecutive lost fights; the reset happens in `_FishingWin`.
        m_LoseCount++;
    }

    /// <summary>
    /// The fish record is written to both the normal and the event dictionaries before the result
    /// window opens. The coroutine waits until the window's close callback, which also rolls the
    /// bonus items.
    /// </summary>
    private IEnumerator _OpenResultUI()
    {
        float size = targetFish.m_Size;
        FishingController.sInstance.SetFishRecord(targetFish.m_FishInfo, size, targetFish.m_MissCount);
        EventFishDictionaryController.I.SetFishRecord(targetFish.m_FishInfo, size, targetFish.m_MissCount);
        bool opend = true;
        FishingResultUI.sInstance.gameObject.SetActive(true);

        
        FishingResultUI.sInstance.SetUp(targetFish, size, () => { 
            LodBonusItem(targetFish);
            opend = false; 
        });
        while (opend)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 釣りボーナスアイテムを抽選する
    /// </summary>
    private void LodBonusItem( Fish _fish)
    {
        // Without a bonus item controller, no bonus is rolled.
        if( EL_Singleton<BonusItemController>.I !=null )
        {
            ItemList targetItem = _fish.m_FishInfo.Name;
            List<BonusItemController.ResultData> resultList = EL_Singleton<BonusItemController>.I.LotItems( BonusItemController.DropType.FISHING, targetItem, 1 );

            //魚のボーナスアイテムはずれ
            if (targetItem != ItemList.NONE)
            {
                // When the roll for this particular fish produced nothing, a second roll is made
                // with `ItemList.NONE` as the target.
                if (resultList == null || resultList.Count <= 0)
                {
                     resultList = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.FISHING, ItemList.NONE, 1);
                }
            }

            if(resultList!=null && resultList.Count > 0 )
            {
                // Each result is expanded into repeated entries, for example results (A, 2) and
                // (B, 1) give [A, A, B], and the items are dropped at the fish's cat.
                List<ItemList> itemLst = new List<ItemList>();
                foreach( var result in resultList )
                {
                    for( int i=0; i<result.count; i++ )
                    {
                        itemLst.Add(result.item);
                    }
                }

                EL_Singleton<BonusItemController>.I.ShowDropItemNone(itemLst, _fish.Cat.transform.position);
            }
        }
    }

    private IEnumerator _ShowLevelUpDialog()
    {
        // Waits for any open dialog to close first, so the level-up dialog does not stack on the
        // result UI.
        while (Singleton<DialogManager>.I.ForefrontPanel != null)
        {
            yield return null;
        }
        bool isOpeningDialog = true;
        EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
        UIController.OpenFishingLevelUpDialog(() => {
            isOpeningDialog = false;
        });
        // Extra frames before and after the wait give the dialog a frame to open and to close
        // before the loop continues.
        yield return null;
        while (isOpeningDialog)
        {
            yield return null;
        }
        yield return null;
    }

    private IEnumerator _HintDialog(ItemList fishName)
    {
        // Picks one hint after a lost fight: a rod that can be bought, a better owned rod, or a
        // general lose hint. Only the buyable-rod hint waits for its dialog to close and then
        // notifies the tutorial.
        if(FishingController.GetBuyableRod(true, true) != ItemList.NONE )
        {
            bool IsOpening = true;
            Dictionary<string, int> tmp = new Dictionary<string, int>();
            tmp.Add("ItemId", (int)FishingController.sInstance.m_UsingRod);
            tmp.Add("FishId", (int)fishName);
            UIController.OpenCautionDialog(CautionDialog.CautionType.HINT_BUYABLE_ROD, tmp, () => { IsOpening = false; });
            while (IsOpening) {
                yield return null;
            }
            if (!TutorialController.IsTutorialEnd("FishingBuyRod")) {
                Tutorial_FishingBuyRod.OnLose();
            }
        }
        else if(FishingController.GetSuperordinateRod() != ItemList.NONE )
        {
            Dictionary<string, int> tmp = new Dictionary<string, int>();
            tmp.Add("ItemId", (int)FishingController.sInstance.m_UsingRod);
            tmp.Add("FishId", (int)fishName);
            UIController.OpenCautionDialog(CautionDialog.CautionType.HINT_EQUIPABLE_ROD, tmp);
        }
        else
        {
            Dictionary<string, int> tmp = new Dictionary<string, int>();
            tmp.Add("ItemId", (int)FishingController.sInstance.m_UsingRod);
            tmp.Add("FishId", (int)fishName);
            UIController.OpenCautionDialog(CautionDialog.CautionType.HINT_LOSE_FISHING, tmp );
        }
    }

    private void TapBucket()
    {
        OpenBaitPopUp();
    }

    public void OpenBaitPopUp()
    {
        // If no rod is equipped but the player owns rods, the first entry of the rod list is
        // equipped before the popup opens.
        if (FishingController.sInstance.m_UsingRod == ItemList.NONE && FishingController.sInstance.m_RodList.Count != 0)
        {
            FishingController.EquipRod(GameController.GetItemNameByName(FishingController.sInstance.m_RodList.First().Key));
        }

        // With no cat yet, this opens the bait popup that summons one and records the current
        // camera size and position. The size is truncated to an int, so 7.6 is stored as 7.
        if (cat == null)
        {
            UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.FISHING);

            fishingPopup.Open(transform.position + popupOffset, _TapBaitItem, () => { UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT); }, true);

            _SetFieldCameraParam((int)GameCamera.Get().orthographicSize, GameCamera.Get().transform.position);

            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
        }
        else if (state == FishingPoint.State.None && IsActive == true)
        {
            // With a cat already waiting between casts at an active point, the camera moves to the
            // bucket. Closing the popup turns it back to the cat unless fishing is being aborted.
            _TrackPopUp();

            fishingPopup.Open(transform.position + popupOffset, _TapBaitItem, () =>
            {
                if (!abortFishing)
                {
                    _AttentionToCat();
                }

            }, false);
        }
        Tutorial_LetsFishing.OnTapFishPoint();
    }

    /// <summary>
    /// Bait popup callback used outside the fishing loop; returning false keeps the popup from
    /// treating the bait as used. With a cat present, the current fish leave and new ones are
    /// summoned for the new bait. Otherwise a cat is summoned, and fish are spawned only if that
    /// succeeds.
    /// </summary>
    public bool _TapBaitItem(ItemList bait)
    {
        if(PlayerController.GetItemCount(bait) <= 0)
        {
            UIController.OpenCautionDialogOfEmptyBait(bait);
            return false;
        }

        // The use-item effect starts at the bucket's image child, 3.5 units above it and 2 units
        // toward the camera.
        Transform itemTransform = bucket.transform.FindChild("image");
        TouchController.CreateUseItems(itemTransform, bait, new Vector3(0f, 3.5f, -2f));

        m_BaitParam = FishingController.GetFishingBaitParam(bait);

        if (cat != null)
        {
            m_FishManager.AllFishEscape();
            m_FishManager.Summon(m_BaitParam.ObjectName);

            if(IsActive)
            {
                _AttentionToCat();
            }

            return true;
        }
        else if (SummonCat(m_BaitParam.ObjectName))
        {
            // The abort flag is cleared for the new cat so that `NotifyArrival` starts the loop
            // instead of sending the cat home.
            abortFishing = false;
            m_FishManager.Summon(m_BaitParam.ObjectName);

            return true;
        }
        return false;
    }

    /// <summary>
    /// True once a fish has hit and the cast has not been cancelled.
    /// </summary>
    public bool IsAlreadyHiting()
    {
        return targetFish != null && state != FishingPoint.State.Cancel;
    }

    /// <summary>
    /// Called when a fish takes the bait. The line is reattached from the float to the fish, and
    /// setting Fighting releases the wait in `_Fishing`.
    /// </summary>
    public void FishHit(Fish fish)
    {
        targetFish = fish;
        targetFish.StopMove();
        fishingFloat.Hit();
        fishingLine.SetEndPoint(fish.GetFishingLinePoint(), Vector3.zero);
        state = FishingPoint.State.Fighting;
        fishingLine.Mode = FishingLine.MODE.Tight;
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, 0.4f);
    }

    public void NotifyFinishStartAnimation()
    {
        finishStartAnimation = true;
    }

    /// <summary>
    /// Waits until the cat's start animation has finished and the float has landed. Meanwhile the
    /// line sags while the float is more than 0.5 units horizontally beyond the rod tip on the
    /// throwing side. For example, with `throwLeft` true, a rod tip at x 2 and the float at x 1.2,
    /// the float is left of the tip and 0.8 away, so the line switches to Dangle2.
    /// </summary>
    private IEnumerator _WaitForFinishStartAnimation()
    {
        while (!finishStartAnimation || !floatLanding)
        {
            Vector3 floatPosition = fishingFloat.transform.position;
            float floatPositionX = floatPosition.x;
            float rodPositionX = fishingRod.GetTopPointTransform().position.x;
            if (fishingLine != null && (throwLeft ^ floatPositionX > rodPositionX) && Mathf.Abs(rodPositionX - floatPositionX) > 0.5f)
            {
                fishingLine.Mode = FishingLine.MODE.Dangle2;
            }
            yield return null;
        }
    }
    private void _PreStartFishing()
    {
        // `_ThrowFloat` is passed as the callback, so the float leaves only at the moment the
        // cat's throw animation calls it.
        fishingCat.StartFishing(_ThrowFloat);
    }

    private void _ThrowFloat()
    {
        fishingFloat.Reset(this);
        // The float flies from the rod tip to the point computed in `_WaitTapSea`; its landing
        // callback sets the second flag that `_WaitForFinishStartAnimation` waits on.
        fishingFloat.Throw(fishingRod.GetTopPointTransform().position, fishingPoint, () => { floatLanding = true; });
        _ActiveFishingLine();
    }

    /// <summary>
    /// After landing, the splash and ripple play, the line begins easing out of its dangle, and the
    /// camera follows the float.
    /// </summary>
    private void _StartFishing()
    {
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishSplash);
        fishingFloat.CreateRipple();
        fishingLine.Mode = FishingLine.MODE.Dangle2To1;
        _LockCamera();
    }

    /// <summary>
    /// Invoked by name through the collider's `MethodToInvoke`, which `_SetFishingCollider`
    /// assigns.
    /// </summary>
    private void TapFishingCollider()
    {
        if (tapAction != null)
        {
            tapAction();
        }
        else
        {
            state = FishingPoint.State.Cancel;
        }
    }

    private void _SetFishingCollider(bool active)
    {
        fishingCollider.gameObject.SetActive(active);
        if (active)
        {
            // The collider calls back by method name, so renaming `TapFishingCollider` requires
            // changing this string too.
            fishingCollider.CallBackClass = gameObject;
            fishingCollider.MethodToInvoke = "TapFishingCollider";
        }
        else
        {
            fishingCollider.CallBackClass = null;
            fishingCollider.MethodToInvoke = string.Empty;
        }
    }

    private bool IsBaitEmpty(ItemList item)
    {
        if (PlayerController.GetItemCount(item) <= 0)
        {
            UIController.OpenCautionDialogOfEmptyBait(item);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Bait popup callback used inside the fishing loop. Unlike `_TapBaitItem`, it also refuses
    /// when the equipped rod has no uses left, but it lets a missing rod info pass. Setting
    /// `m_BaitParam` ends the wait in `_WaitThrowBait`.
    /// </summary>
    private bool SelectBait(ItemList bait)
    {
        if (IsBaitEmpty(bait))
        {
            return false;
        }

        var rodInfo = FishingController.GetCurrentRodInfo();
        if (rodInfo != null && rodInfo.count <= 0)
        {
            UIController.OpenCautionDialogOfEmptyRod(FishingController.sInstance.m_UsingRod);
            return false;
        }

        m_BaitParam = FishingController.GetFishingBaitParam(bait);

        Transform itemTransform = bucket.transform.FindChild("image");
        TouchController.CreateUseItems(itemTransform, bait, new Vector3(0f, 3.5f, -2f));

        m_FishManager.Summon(m_BaitParam.ObjectName);

        return true;
    }

    /// <summary>
    /// Closing the popup without picking a bait aborts the session; a bait that is already set
    /// keeps it going.
    /// </summary>
    private void _CloseFishingPopup()
    {
        if (m_BaitParam == null)
        {
            abortFishing = true;
        }
    }

    private bool waitThrowBait = false;
    public IEnumerator _WaitThrowBait()
    {
        // While this flag is true, `IsEnabledQuitButton` reports that the quit button is usable.
        waitThrowBait = true;
        if (m_BaitParam == null)
        {
            // The popup is opened only when no bait is set. The wait ends on a chosen bait or on
            // an abort, in which case the popup is closed and the coroutine returns without a
            // throw.
            fishingPopup.Open(transform.position + popupOffset, SelectBait, _CloseFishingPopup, true);
            while (m_BaitParam == null && !abortFishing)
            {
                yield return null;
            }

            if (abortFishing)
            {
                fishingPopup.Close();
                yield break;
            }
        }

        waitThrowBait = false;

        bool onFinished = false;
        // The rod object is created inside the cat's throw callback, so it appears during the
        // animation.
        fishingCat.ThrowBait(() => 
        {
            _ActiveFishingRod();
            onFinished = true;
        });
        while (!onFinished)
        {
            yield return null;
        }

        _AttentionToCat();
    }

    private Vector3 fishingPoint;
    // Aim for sea
    private bool waitTapSea = false;
    public IEnumerator _WaitTapSea()
    {
        // Zero means that no tap has happened yet. `TapSea` fills the point only while it is still
        // zero, so later taps are ignored until the next cast resets it.
        fishingPoint = Vector3.zero;
        waitTapSea = true;
        while (fishingPoint == Vector3.zero && !abortFishing)
        {
            yield return null;
        }
        waitTapSea = false;

        if (!abortFishing)
        {
            // The tapped point is moved into the game field's local space, its height is copied
            // into depth, and it is moved back. For example, local (3, 2, 0) becomes (3, 2, 2), so
            // points higher on screen sit farther back.
            fishingPoint = gameFieldTransform.InverseTransformPoint(fishingPoint);
            fishingPoint.z = fishingPoint.y;
            fishingPoint = gameFieldTransform.TransformPoint(fishingPoint);
        }
    }

    /// <summary>
    /// Screen taps are turned into world points by the game camera; only the first tap of a cast is
    /// kept.
    /// </summary>
    private void TapSea(Vector3 touchPositionOnScreen)
    {
        if (fishingPoint == Vector3.zero)
        {
            fishingPoint = GameCamera.Get().ScreenToWorldPoint(touchPositionOnScreen);
            Tutorial_LetsFishing.OnTapSea();
        }
    }

    private void TapBook()
    {
        if (EventFishDictionarySettings.I.IsEventEnable())
        {
            UIController.OpenDialog("DialogEventFishDictionary");
        }
        else
        {
            UIController.OpenDialog("DialogFishDictionary");
        }
    }

    /// <summary>
    /// Radius of the random offset added to each watcher's position, so cats at the same watch
    /// point do not overlap exactly.
    /// </summary>
    [SerializeField]
    public float WatchPointRandomRadius;

    /// <summary>
    /// One authored spot for a watching cat: where it stands, the route point it uses and the
    /// direction it faces, all relative to this point's parent.
    /// </summary>
    [System.Serializable]
    public class WatchPoint
    {
        public Vector3 position;
        public Vector3 route;
        public Character.DIRECTION direction;
    }

    [SerializeField]
    public FishingPoint.WatchPoint[] watchPoint;

    private void _ActiveFishingArea()
    {
        fishingArea.gameObject.SetActive(true);
        string animName = "FishingAreaAnimation";
        // The animation time is rewound to 0 before playing, so the area animation restarts from
        // the beginning each time.
        fishingArea.GetComponent<Animation>()[animName].time = 0;
        fishingArea.GetComponent<Animation>().Play(animName);
    }

    private void _InactiveFishingArea()
    {
        fishingArea.gameObject.SetActive(false);
    }

    public void SetFishingRod()
    {
        _SetFishingRod();
        _ActiveFishingRod();
    }

    /// <summary>
    /// Selects the equipped rod by its index in `keepFishingRod`, compared by name. If the rod is
    /// not in that list, the previous `selectRod` stays.
    /// </summary>
    private void _SetFishingRod()
    {
        ItemList rodItem = FishingController.sInstance.m_UsingRod;
        int index = keepFishingRod.IndexOf(rodItem.ToString());
        if (index == -1)
        {
            return;
        }
        selectRod = index;
    }

    private void _UpdateKeepFishingRod()
    {
        // Keeps only rods that are bought and have uses left, sorted by name, so `selectRod`
        // indexes a stable order.
        keepFishingRod = FishingController.sInstance.m_RodList.Where(pair => pair.Value.count > 0 && pair.Value.isBuy == true).Select(pair => pair.Key).ToList();
                
        keepFishingRod.Sort();
    }
    private void _ActiveFishingRod()
    {
        if (fishingRod != null)
        {
            // Any previous rod object is destroyed first, so only one rod exists at a time.
            Destroy(fishingRod.gameObject);
        }
        if (cat == null)
        {
            return;
        }
        // A negative selection means no rod, and the cat's rod is cleared.
        if (selectRod < 0)
        {
            cat.GetStateClass<CharacterState_Fishing2>().Rod = null;
            return;
        }
        if (keepFishingRod == null || keepFishingRod.Count <= selectRod)
        {
            return;
        }
        Object rod = ResUtils.LoadResource(keepFishingRod[selectRod]);
        if (rod == null)
        {
            return;
        }
        GameObject rodObject = (GameObject)Instantiate(rod);
        if (rodObject == null)
        {
            return;
        }
        // The "(Clone)" suffix is removed so that the rod's name equals its resource key, which
        // `_UseItems` and the action log pass on as the rod id.
        rodObject.name = rodObject.name.Replace("(Clone)", string.Empty);
        fishingRod = rodObject.GetComponent<FishingRod>();
        if (fishingRod == null)
        {
            return;
        }
        fishingRod.Setup(cat);
        cat.GetStateClass<CharacterState_Fishing2>().Rod = fishingRod;
    }

    private void _InactiveFishingRod()
    {
        if (fishingRod != null)
        {
            Destroy(fishingRod.gameObject);
            fishingRod = null;
        }
    }

    public void _TapRodBox()
    {
        Tutorial_FishingEquipRod.OnTapRodButton();
        Tutorial_FishingRepairRod.OnTapRodRepairPoint();

        FishingRodDialog.sInstance.SetDialog(true);
        _UpdateKeepFishingRod();
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
    }

    private void _ActiveFishingLine()
    {
        if (fishingLine != null)
        {
            Destroy(fishingLine.gameObject);
        }
        GameObject lineObj = Instantiate(linePrefab);
        fishingLine = lineObj.GetComponent<FishingLine>();
        // The rod must already exist: the line runs from the rod tip to the float, and the rod
        // keeps a reference to it.
        fishingLine.SetBeginPoint(fishingRod.GetTopPointTransform(), Vector3.zero);
        fishingLine.SetEndPoint(fishingFloat.transform, Vector3.zero);
        fishingLine.Mode = FishingLine.MODE.Tight;
        fishingLine.Setup(cat);
        fishingRod.Line = fishingLine;
    }

    private void _InactiveFishingLine()
    {
        if (fishingLine != null)
        {
            Destroy(fishingLine.gameObject);
            fishingLine = null;
        }
    }

    /// <summary>
    /// Stores the camera state to return to when the session ends.
    /// </summary>
    private void _SetFieldCameraParam(int size, Vector3 position)
    {
        FieldCameraSize = size;
        FieldCameraPosition = position;
    }

    /// <summary>
    /// All camera helpers track a target with a fixed offset at `cameraSize`; this one frames the
    /// cat using the configurable `attentionCameraOffset`.
    /// </summary>
    private void _AttentionToCat()
    {
        GameCamera.StartTrackingWithDetail(cat.transform, attentionCameraOffset, 10f, cameraSize);
    }

    private void _TrackPopUp()
    {
        GameCamera.StartTrackingWithDetail(bucket.transform, new Vector2(-0.6568f, 2.11467f), 10f, cameraSize);
    }

    private void _LockCamera()
    {
        GameCamera.StartTrackingWithDetail(fishingFloat.transform, new Vector2(4f, 1f), 10f, cameraSize);
    }

    private void _UnlockCamera()
    {
        GameCamera.StopTracking();
    }

    /// <summary>
    /// Moves the camera quickly back to the size and position stored by `_SetFieldCameraParam` when
    /// the popup first opened.
    /// </summary>
    private void _RepositCamera()
    {
        GameCamera.MoveHighSpeed(FieldCameraPosition, FieldCameraSize);
    }

    protected void _LoadTexture()
    {
        foreach (Material material in usedMaterial)
        {
            TextureManager.Retain(material);
        }
    }

    protected void _UnloadTexture()
    {
        foreach (Material material in usedMaterial)
        {
            TextureManager.Release(material);
        }
    }

    private void _ShowReturnButton()
    {
        returnButton.SetActive(true);
        // The scale is set to zero before the open animation plays, so the button grows in from
        // nothing every time it is shown.
        returnButton.transform.localScale = Vector3.zero;
        returnButton.GetComponent<Animation>().Play("OpenButton");
    }

    private void _HideReturnButton()
    {
        returnButton.SetActive(false);
    }

    private void _PushReturnButton()
    {
        abortFishing = true;
    }

    /// <summary>
    /// Quits through the current session's abort flag; the loop then unwinds at its next wait.
    /// </summary>
    public static void Quit()
    {
        if (CurrentFishingPoint != null)
        {
            CurrentFishingPoint._PushReturnButton();
        }
    }

    /// <summary>
    /// Quitting is offered only while the current session waits for a sea tap or for a bait.
    /// </summary>
    public static bool IsEnabledQuitButton()
    {
        if (CurrentFishingPoint != null)
        {
            return CurrentFishingPoint.waitTapSea || CurrentFishingPoint.waitThrowBait;
        }
        return false;
    }

    public void RegisterWatcher(CharacterState_WatchFishing watcher)
    {
        watchers.Add(watcher);
    }

    public void UnregisterWatcher(CharacterState_WatchFishing watcher)
    {
        watchers.Remove(watcher);
    }

    private void _StartWatcherGlad(bool super)
    {
        foreach (var watcher in watchers)
        {
            watcher.StartGlad(super);
        }
    }

    private void _EndWatcherGlad()
    {
        foreach (var watcher in watchers)
        {
            watcher.EndGlad();
        }
    }

    /// <summary>
    /// Each watcher is aborted before the set is cleared, so no cat stays in the watching state
    /// after the session ends.
    /// </summary>
    private void _WatcherBreakup()
    {
        foreach (var watcher in watchers)
        {
            watcher.Abort();
        }
        watchers.Clear();
    }

    /// <summary>
    /// Watch point positions are offset by the parent's local position.
    /// </summary>
    public Vector3 GetPosition()
    {
        return transform.parent.localPosition;
    }

    /// <summary>
    /// Asks for up to one free cat per watch point near this spot. The points are shuffled first,
    /// so each cat gets a random point. The random jitter lies in the x-y plane, because the
    /// unit-circle sample has z set to 0.
    /// </summary>
    private void _SetWatcher()
    {
        Vector3 offset = GetPosition();

        // The local array hides the `watchers` field; these cats are only registered as watchers
        // when they call `RegisterWatcher`.
        Character[] watchers = CatController.GetNearFreeCat(offset, watchPoint.Length);
        ArrayUtility_.Shuffle(watchPoint);
        for (int i = 0; i < watchers.Length; i++)
        {
            CharacterState_WatchFishing.aj watcherData = new CharacterState_WatchFishing.aj();
            WatchPoint point = watchPoint[i];
            watcherData.position = point.position + offset + ((Vector3)Random.insideUnitCircle * WatchPointRandomRadius);
            watcherData.route = point.route + offset;
            watcherData.direction = point.direction;
            watcherData.fishingPoint = this;

            CatController.WatchFishing(watchers[i], watcherData);

        }
    }

    /// <summary>
    /// Gives watchers something to look at, in priority order: the hooked fish, then the float if
    /// it is shown, then the cat, then this point. The result is relative to the grandparent's
    /// world position.
    /// </summary>
    public Vector3 GetWatchPoint()
    {
        var offset = transform.parent.parent.position;
        if (targetFish != null)
        {
            return targetFish.transform.position - offset;
        }
        if (fishingFloat != null && fishingFloat.gameObject.activeSelf)
        {
            return fishingFloat.transform.position - offset;
        }
        if (cat != null)
        {
            return cat.transform.position - offset;
        }

        return this.transform.position - offset;
    }

    /// <summary>
    /// Waits half a second, then shows the broken-rod dialog for the equipped rod. The coroutine
    /// waits until the dialog's close callback, with one extra frame before and after.
    /// </summary>
    private IEnumerator _ShowBrokenInfomation()
    {
        yield return new WaitForSeconds(0.5f);

        bool isOpeningDialog = true;
        UIController.OpenFishingBrokenDialog(FishingController.sInstance.m_UsingRod, () => {
            isOpeningDialog = false;
        });
        yield return null;
        while (isOpeningDialog)
        {
            yield return null;
        }
        yield return null;
    }


    /// <summary>
    /// デバック用
    /// 魚を指定して抽出
    /// </summary>
    public FishListParam.InnerClass Debug_LotFishListParam()
    {
        // The lot is drawn with the current bait, which may be null between rounds.
        return m_FishManager.Debug_LotFishListParam(m_BaitParam);
    }
}
