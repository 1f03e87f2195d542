/*
 * Runs the in-game scene's start-up sequence and its per-frame loop, along with account-restore
 * requests and fishing-rod comparisons. Start fires a login whose result is applied in a callback.
 * It then loads save data for the map held in the static m_loadMapNo and builds scene objects,
 * mostly in separate try/catch blocks so one failure does not stop the rest. It finishes with
 * server, mission and backup work. A save-load failure instead returns home when
 * FriendIslandController.In() is true, or uploads the save data and kills the process through
 * _SendErrorAndProcessKill. Update drains queued late actions a few at a time while no panel is
 * open, advances camera tweens, handles Escape and polls whether to summon the tram.
 */
using DynamicAtlas;
using Drarivan.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
* @brief ゲームコントローラー
*/

public partial class GameController : MonoBehaviour
{
  /// <summary>
  /// The window is hidden first and set back to DEFAULT only on the last line, so an early return
  /// (the Decoparts scene or a save-load failure) leaves it hidden.
  /// </summary>
  private void Start()
  {
    UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.HIDE);
    // Login is requested only when FriendIslandController.In() is false, and its result is applied
    // inside the callback rather than inline here.
    if (!FriendIslandController.In())
    {
      Drarivan.Models.Apis.Login loginApi = new Drarivan.Models.Apis.Login();
      loginApi.SetWaitSignal(false);
      // On success the traveler is set up only if the user has one. On error the traveler is
      // explicitly cleared and the hide-seek model is given null.
      loginApi.RequestWithRetry((Drarivan.Error error, Drarivan.Models.Apis.Responses.Login login) => {
        if (!error.hasError)
        {
          WebRequest.logEnabled = login.logger;
          if (login.user.traveNya != null)
          {
            ServerParamManager.I.SetParamTraveler(login.user.traveNya);
            ServerParamManager.I.SetupTraveler(true);
          }
          HideSeekEventController.GetInstance().UpdateModel(login.user.hideSeeks);
        }
        else
        {
          ServerParamManager.I.SetParamTraveler(null);
          ServerParamManager.I.SetupTraveler(false);
          HideSeekEventController.GetInstance().UpdateModel(null);
        }
      }, 3, 0, 30);
    }
    // The Decoparts scene only needs atlas compression from prefs and the resource version check.
    // It returns before any save data or island objects are touched.
    if (Application.loadedLevelName == "Decoparts")
    {
      DynamicAtlasManager.IsCompressAtlas = PrefsAccessor.GetSavingDeco();
      bool debugForceUpdate = false;
      // When CheckDownLoadList returns false, the version dictionary download is started. The out
      // value is not used.
      if (!Singleton<ResourceManager>.I.CheckDownLoadList(out debugForceUpdate))
        Singleton<ResourceManager>.I.DownloadVersionDicStart();
      return;
    }
    // Return values are discarded, so these calls matter only for their effect inside
    // AccessoryResourceHolder.
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_ARM_R");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_BACK_SPECK_1");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_BACK_SPECK_2");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_BODY_2_BASE");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_CHEEKS_R");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_EAR_R");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_EYE");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_HACHI");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_LEG_FRONT");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_LEG_R");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_SABI_L");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TAIL_BASE");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TORA_BACK");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TORA_HEAD");
    AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TORA_TAIL_1");
    // The static order-hash table is filled only while it is empty, so later scene loads reuse
    // what was built on the first one.
    if (this.m_OrderList != null && GameController.OrderHashList.Count <= 0)
    {
      ulong orderHash = 0;
      for (int index = 0; index < this.m_OrderList.Param.Length; ++index)
      {
        orderHash = OrderUtilIsland1.GenerateOrderHash(this.m_OrderList.Param[index]);
        GameController.OrderHashList.Add(this.m_OrderList.Param[index].OrderId, orderHash);
      }
    }
    // Loading and map setup form one unit: any exception in this block goes to the catch below,
    // and both of its branches return from Start.
    try
    {
      if (PrefsAccessor.GetFirstActive())
      {
        SaveDataManager.Load(GameController.m_loadMapNo, true);
        this.FirstObjectSet();
        PrefsAccessor.SetFirstActive(true);
      }
      else
      {
        SaveDataManager.Load(GameController.m_loadMapNo, false);
        if (!FriendIslandController.In())
          SaveDataManager.StartUniteFlowerDictionarySaveData();
        // Keeps isCreateSecondMap consistent on the first map: if second-island data already
        // exists, the second map counts as created.
        if (PlayerController.sInstance != null && PlayerController.sInstance.IsFirstMap() && !SaveDataManager.GetSaveData().m_commonData.systemData.isCreateSecondMap && SaveDataManager.GetSaveData().m_secondIslandData != null)
          SaveDataManager.GetSaveData().m_commonData.systemData.isCreateSecondMap = true;
        // On entering the second map with its data present but not yet marked created,
        // FirstObjectSet runs once and then the mark is set, so the next load skips it.
        if (PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP && (!SaveDataManager.GetSaveData().m_commonData.systemData.isCreateSecondMap && SaveDataManager.GetSaveData().m_secondIslandData != null))
        {
          this.FirstObjectSet();
          SaveDataManager.GetSaveData().m_commonData.systemData.isCreateSecondMap = true;
        }
      }
      // Both tram-check flags start false and can only become true in the first-map branch below.
      // Update polls them.
      this.m_isCheckSecondBuild = false;
      this.m_isCheckSecondCustomer = false;
      if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP)
      {
        // The returned dialogs are discarded here.
        UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
        UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
        if (PlayerController.I.IsSecondMapOpened())
        {
          SaveDataManager.IslandObjectTime timerList = SaveDataManager.GetTimerList(MAP_TYPE.SECOND_MAP);
          if (timerList != null && !timerList.isNothing)
          {
            SaveDataModel_2.SecondIslandData secondIslandData = SaveDataManager.GetSaveData().m_secondIslandData;
            if (secondIslandData != null)
            {
              long leaveTime = secondIslandData.map.leaveTime;
              // Example: if the remaining work time is 600 and GetDiffTime(leaveTime) is 200, then
              // 200 < 600 arms the build check. Update then compares time since m_startTime
              // against 600.
              this.m_otherMapBuildTimer = this.GetWorkRestTime(timerList);
              if (GameController.GetDiffTime(leaveTime) < this.m_otherMapBuildTimer)
                this.m_isCheckSecondBuild = true;
            }
          }
          // Customer checks are armed whenever the second map is open, regardless of the timers.
          this.m_isCheckSecondCustomer = true;
        }
        // m_startTime is the reference that Update passes to GetDiffTime for the build check.
        this.m_startTime = GameController.GetNowTime();
      }
      if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
      {
        // Thirteen fixed stack slots for the second map, indexed 0 to 12. Each slot gets a grid
        // cell, a world position and a facing, with no ObjectManager and false for the last
        // argument.
        GameController.island2StackInfo = new GameController.Island2StackInfo[13];
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[0], (ObjectManager) null, new Vector2Int(13, 12), new Vector3(-9.28f, -0.47f, 0.79f), Character.DIRECTION.BackRight, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[1], (ObjectManager) null, new Vector2Int(14, 12), new Vector3(-10f, -2f, -2.01f), Character.DIRECTION.BackRight, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[2], (ObjectManager) null, new Vector2Int(15, 12), new Vector3(-9f, -2.5f, -3.01f), Character.DIRECTION.Back, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[3], (ObjectManager) null, new Vector2Int(16, 11), new Vector3(-8.16f, -2.99f, -5.01f), Character.DIRECTION.Back, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[4], (ObjectManager) null, new Vector2Int(16, 10), new Vector3(-7.72f, -3.7f, -6.01f), Character.DIRECTION.Back, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[5], (ObjectManager) null, new Vector2Int(16, 9), new Vector3(-7.39f, -4.41f, -6.01f), Character.DIRECTION.Back, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[6], (ObjectManager) null, new Vector2Int(16, 8), new Vector3(-7.3f, -5.02f, -6.01f), Character.DIRECTION.Back, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[7], (ObjectManager) null, new Vector2Int(15, 7), new Vector3(-7.7f, -5.69f, -6.01f), Character.DIRECTION.BackRight, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[8], (ObjectManager) null, new Vector2Int(14, 7), new Vector3(-8.37f, -6.16f, -6.01f), Character.DIRECTION.BackRight, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[9], (ObjectManager) null, new Vector2Int(13, 7), new Vector3(-9.05f, -6.51f, -6.01f), Character.DIRECTION.BackRight, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[10], (ObjectManager) null, new Vector2Int(12, 7), new Vector3(-9.53f, -6.86f, -6.01f), Character.DIRECTION.BackRight, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[11], (ObjectManager) null, new Vector2Int(11, 8), new Vector3(-10.35f, -7.04f, -6.01f), Character.DIRECTION.BackRight, false);
        GameController.SetIsland2StackInfo(ref GameController.island2StackInfo[12], (ObjectManager) null, new Vector2Int(11, 9), new Vector3(-11.22f, -7.196f, -6.01f), Character.DIRECTION.BackRight, false);
        UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
        UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
        UIController.GetDialog<ShopOrderIsland2Dialog>("DialogCustomerBook");
      }
      // Reached only when loading succeeded. On failure the catch returns first, so m_loadMapNo
      // keeps its value.
      GameController.m_loadMapNo = -1;
    }
    catch (Exception ex)
    {
      // Friend islands fall back to going home. For the player's own save, LoadFinishFlag is
      // cleared and the coroutine uploads every save entry with the exception text before killing
      // the process.
      Debug.LogError("errorSaveData!!   " + ex);
      if (FriendIslandController.In())
      {
        FriendIslandController.BackToHome(true);
        return;
      }
      else
      {
        SaveDataManager.LoadFinishFlag = false;
        this.StartCoroutine(this._SendErrorAndProcessKill(SaveDataManager.GetAllSaveData(), ex.ToString()));
        SaveDataManager.SetDirty();
        return;
      }
    }
    try
    {
      if (!GameController.IsStartBoot())
      {
        // Boot-time starts leave BGM alone. Otherwise BGM stops, and the main theme restarts
        // unless the player is returning home with the move-friend-island dialog still to open.
        EL_Singleton<SoundManager>.GetInstance().StopBGM();
        if (!GameController.BackToHome || GameController.DontOpenMoveFriendIslandDialog)
          this._StartPlayBGM(SoundManager.GetMainBGM());
      }
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    // CreateSceneObjects is not wrapped in a try, so an exception there ends Start. Each of the
    // following steps is isolated, and its failures are only logged.
    this.CreateSceneObjects();
    try
    {
      if (FriendIslandController.In())
        this.CreateFriendObj();
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    try
    {
      this.CreateStarRock();
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    try
    {
      MapController.sInstance.SetTransientPuttableCoords();
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    try
    {
      this.CreateFreeCat();
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    try
    {
      this.CreateCustomer();
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    try
    {
      ForceDispositionManager.Apply();
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    // m_Quit gates the Escape-key quit in Update. It turns true only after the scene objects have
    // been created.
    GameController.m_Quit = true;
    if (!FriendIslandController.In())
    {
      try
      {
        WebRequest.sInstance.WebRequestStart();
      }
      catch (Exception ex)
      {
        Debug.LogError(ex);
      }
      try
      {
        this.CheckPresentBox();
      }
      catch (Exception ex)
      {
        Debug.LogError(ex);
      }
      try
      {
        GameController.SetServerStatus();
      }
      catch (Exception ex)
      {
        Debug.LogError(ex);
      }
      try
      {
        GameController.SetMissionStatus();
      }
      catch (Exception ex)
      {
        Debug.LogError(ex);
      }
      // On the player's own second map, the camera is placed directly at the island-2 default with
      // a fixed orthographic size. On friend islands it jumps to a seaside position chosen by map.
      if (PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
      {
        Camera camera = GameCamera.Get();
        if (camera != null)
        {
          camera.transform.position = GameCamera.POSITION_DEFAULT_ISLAND2;
          camera.GetComponent<Camera>().orthographicSize = 12.125f;
        }
      }
    }
    else if (PlayerController.sInstance.IsFirstMap())
      GameCamera.InstantMove(GameCamera.POSITION_SEASIDE, 10f);
    else
      GameCamera.InstantMove(GameCamera.POSITION_SEASIDE_ISLAND2, 10f);
    // The backup is skipped when returning home. The save snapshot is taken now, and
    // _BackupRoutine uploads it after a short delay.
    if (!FriendIslandController.In() && !GameController.BackToHome)
    {
      Dictionary<string, string> allSaveData = SaveDataManager.GetAllSaveData();
      this.StartCoroutine(this._BackupRoutine(allSaveData));
    }
    if (FriendIslandController.In())
      FunctionController.I.OnFriendSaveDataLoaded();
    else
      FunctionController.I.OnSaveDataLoaded();
    this.VersionUpCheck();
    // BackToHome is consumed here: the dialog opens unless suppressed, the tutorial stops are
    // lifted and the flag is cleared. DontOpenMoveFriendIslandDialog is cleared afterwards whether
    // or not BackToHome was set.
    if (GameController.BackToHome)
    {
      if (!GameController.DontOpenMoveFriendIslandDialog)
        UIController.OpenDialog("DialogMoveFriendIsland", true);
      TutorialLine.StopTutorial = false;
      TutorialLine.StopTutorialByNews = false;
      GameController.BackToHome = false;
    }
    if (GameController.DontOpenMoveFriendIslandDialog)
      GameController.DontOpenMoveFriendIslandDialog = false;
    this._ManageFriendAtlas();
    this.m_ResumeTime = GameController.GetNowTime();
    Singleton<GameService>.I.AutoLogInGameService();
    AchievementController.sInstance.ResentUnlockAchievements();
    if (!FriendIslandController.In())
      PlayerController.SetRemoteNotification();
    if (!FriendIslandController.In())
      FishingController.sInstance.m_FishingPoint.Initialize();
    if (!FriendIslandController.In())
    {
      // The action log gets 1 or 2 according to the map. Nothing is sent if the player is on
      // neither map.
      if (PlayerController.sInstance.IsFirstMap())
        WebRequest.sInstance.sendLoadIslandActionLog(1);
      else if (PlayerController.sInstance.IsSecondMap())
        WebRequest.sInstance.sendLoadIslandActionLog(2);
    }
    if (!FriendIslandController.In())
      ScoreEventUtil.SendItemGetCountDate(true, (Action<bool>) null);
    bool debugForceUpdate1 = false;
    if (!Singleton<ResourceManager>.I.CheckDownLoadList(out debugForceUpdate1))
      Singleton<ResourceManager>.I.DownloadVersionDicStart();
    // Grants one dressmaker, both as a box item and as an item count, to players on the second map
    // who have the function unlocked but no facility yet.
    if (!FriendIslandController.In() && PlayerController.sInstance.IsSecondMap() && (EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(FunctionType.DRESSMAKER) && !FacilityUtil.HasFacility(ItemList.DRESSMAKER)))
    {
      PlayerController.AddBoxItemList(ItemList.DRESSMAKER, 1);
      PlayerController.AddItemCount(ItemList.DRESSMAKER, 1);
    }
    try
    {
      // The component is added only on the player's own island. A failure here is logged and
      // start-up still reaches the window reset.
      if (!FriendIslandController.In())
        this.HideSeekBox.AddComponent<HideSeekEventController>();
    }
    catch (Exception ex)
    {
      Debug.LogError(ex);
    }
    UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
  }

  /// <summary>
  /// Plays the clip and then sets the default volume, so a previously changed BGM volume does not
  /// carry over.
  /// </summary>
  private void _StartPlayBGM(BGMClips clip)
  {
    EL_Singleton<SoundManager>.GetInstance().PlayBGM(clip);
    EL_Singleton<SoundManager>.GetInstance().SetBGMVolume(SoundManager.DefaultBGMVolume);
  }

  /// <summary>
  /// Static, so the value outlives this instance. _BackupRoutine reads it to choose the shorter
  /// delay and the result dialog, and the dialog's OK callback clears it.
  /// </summary>
  public static bool InAdvancedBackup { get; private set; }

  /// <summary>
  /// The flag is set before going home, so a _BackupRoutine started afterwards takes the
  /// advanced-backup path.
  /// </summary>
  public static void AdvancedBackup()
  {
    GameController.InAdvancedBackup = true;
    FriendIslandController.BackToHome(false);
  }

  public static void CreateAdvancedAccount(string email, string password, string confirmPassword, string secretQuestionType, string secretQuestionAnswer, Action onSuccessed)
  {
    // Post parameters alternate name and value, so five fields need ten array entries. onSuccessed
    // runs only when the response carries NON_ERROR. A request failure is only logged, and no
    // callback runs.
    Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>("/register/createnyankoaccount", HTTP.MakePostParams2(new string[10]
    {
      "email",
      email,
      "password",
      password,
      "confirmPassword",
      confirmPassword,
      "secretQuestionType",
      secretQuestionType,
      "secretQuestionAnswer",
      secretQuestionAnswer
    }), (APISuccess<RegisterModel>) (result =>
    {
      ErrorCode errorCode = result.GetErrorCode();
      if (errorCode != ErrorCode.NON_ERROR)
        UIController.OpenNetworkErrorDialog(result.error, (Action) null);
      else
        onSuccessed();
    }), (Action) (() =>
    {
      Debug.LogError("SaveBackup. Request Error");
    }), (string) null, true);
  }

  public static void AuthAdvancedAccount(string email, string password, Action onSuccess, Action onFail)
  {
    // This runs in two steps: the credentials plus this device's id are checked, then a fresh
    // login is requested with retry. onFail is passed directly as the request-error action, so it
    // also runs when the first request fails.
    string uniqueDeviceId = NetworkNative.getUniqueDeviceId();
    Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>("/register/authnyanko", HTTP.MakePostParams2(new string[6]
    {
      "email",
      email,
      "password",
      password,
      "uniqueId",
      uniqueDeviceId
    }), (APISuccess<RegisterModel>) (result =>
    {
      if (result.GetErrorCode() != ErrorCode.NON_ERROR)
      {
        UIController.OpenNetworkErrorDialog(result.error, (Action) null);
        onFail();
      }
      else
      {
        Drarivan.Models.Apis.Login login1 = new Drarivan.Models.Apis.Login(true);
        login1.SetWaitSignal(false);
        login1.RequestWithRetry((Drarivan.Error error, Drarivan.Models.Apis.Responses.Login login2) => {
          if (error.hasError)
          {
            UIController.OpenNetworkErrorDialog((List<string>) null, (Action) null);
            onFail();
          }
          else
          {
            if (login2.user.data != null)
            {
              // Version 1 stores the common data as both the main and the backup save string.
              // Version 2 hands the common and island data to SaveDataManager. Any other version
              // fails before first-active or the settings are written.
              switch (login2.user.data.version)
              {
                case 1:
                  PlayerPrefs.SetString("savedata", login2.user.data.common);
                  PlayerPrefs.SetString("savedata_backup", login2.user.data.common);
                  break;
                case 2:
                  SaveDataManager.WriteStringData(login2.user.data.common, login2.user.data.GetIslands());
                  break;
                default:
                  UIController.OpenNetworkErrorDialog((List<string>) null, (Action) null);
                  onFail();
                  return;
              }
              // Marks first-active, so the next Start loads with the true flag and runs
              // FirstObjectSet.
              PrefsAccessor.SetFirstActive(true);
            }
            PrefsAccessor.SetUsePush(login2.user.setting.useNotify);
            PrefsAccessor.SetUseStopper(login2.user.setting.useStopper);
            PrefsAccessor.SetUseSecurity(login2.user.setting.useFamilySafety);
            // Saves PlayerPrefs explicitly, so the restored data and settings are written before
            // onSuccess runs.
            PlayerPrefs.Save();
            onSuccess();
          }
        }, 3, 0, 30);
      }
    }), onFail, (string) null, true);
  }

  private IEnumerator _BackupRoutine(Dictionary<string, string> jsonData)
  {
    // Waits 1 second normally or 0.2 seconds for an advanced backup, counted down with frame time.
    // Example: at 60 fps, 0.2 takes about 12 frames.
    float delay = !GameController.InAdvancedBackup ? 1f : 0.2f;
    while (delay > 0.0)
    {
      delay -= Time.deltaTime;
      yield return null;
    }
    if (!GameController.InAdvancedBackup)
    {
      SaveDataManager.Backup(jsonData, (Action<bool>) null, false);
    }
    else
    {
      // Either outcome shows one OK dialog whose callback clears InAdvancedBackup, so the flag
      // stays set until the player confirms.
      SaveDataManager.Backup(jsonData, (Action<bool>) (success =>
      {
        System.Action onOkCallback = () =>
        {
          GameController.InAdvancedBackup = false;
        };
        if (success)
          UIController.OpenOkDialogStartCoroutine("hoge", "ok", onOkCallback, (DialogBase) null, false, false);
        else
          UIController.OpenOkDialogStartCoroutine("huge", "error", onOkCallback, (DialogBase) null, false, false);
      }), false);
    }
  }

  /// <summary>
  /// Uploads the save data and the error message, then kills the process whether the request
  /// succeeds, fails, throws or gets no answer within the timeout.
  /// </summary>
  private IEnumerator _SendErrorAndProcessKill(Dictionary<string, string> _jsonData, string errMsg)
  {
    bool finished = false;
    string jsonData = string.Empty;
    // Each entry is appended through KeyValuePair's ToString, which gives "[key, value]" pieces
    // joined with no separator.
    foreach (KeyValuePair<string, string> keyValuePair in _jsonData)
      jsonData += keyValuePair;
    try
    {
      Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>("/save/errorbackuplog", HTTP.MakePostParams2(new string[4]
      {
        "data",
        jsonData,
        "msg",
        errMsg
      }), (APISuccess<EmptyModel>) (result => finished = true), (System.Action) (() => finished = true), (string) null, true);
    }
    catch (Exception)
    {
      finished = true;
    }
    float timeout = 30f;
    // Example: if neither callback ever fires, 30 seconds of accumulated frame time pass before
    // the kill.
    while (!finished && timeout > 0.0)
    {
      timeout -= Time.deltaTime;
      yield return null;
    }
    Native.ProcessKillCommit();
  }

  public static void OpenLogInBonus(bool isResume = false)
  {
    if (FriendIslandController.In())
      return;
    // Sends "1" when Property.debugDaylyBonus is set and "0" otherwise. On a friend island nothing
    // is sent.
    WebRequest.sInstance.StartLoginBonus(!Property.debugDaylyBonus ? "0" : "1", isResume);
  }

  public static void SetServerStatus()
  {
    if (FriendIslandController.In())
      return;
    // Campaign parameters are reset first, and only when an EventController exists, before the
    // server status is applied.
    if (EventController.sInstance != null)
      EventController.sInstance.ResetCampaignParameter();
    ServerStatusController.sInstance.SetServerStatus();
  }

  public static void SetMissionStatus()
  {
    if (FriendIslandController.In())
      return;
    // The mission request carries the bit set from FacilityUtil.CountFacilityBits, and both of its
    // callbacks are null.
    Bits allFacilityBits = FacilityUtil.CountFacilityBits();
    WebRequest.sInstance.ReqGetMissions(allFacilityBits, null, null);
  }

  public void CheckPresentBox()
  {
    if (FriendIslandController.In())
      return;
    WebRequest.sInstance.GetPresentList((Action<PresentListModel>) (result =>
    {
      // HasPresent is true exactly when the returned list is non-empty, and the window is
      // refreshed so its display follows.
      PlayerController.I.HasPresent = result.list.Count > 0;
      UIWindowInGameSceneSwitcher.I.UpdateWindowType(WindowType.DEFAULT);
    }), (Action) null);
  }

  /// <summary>
  /// Called once from Update through m_SecondStartFlag. It rechecks two deco-part sets, then starts
  /// CheckLineMatching only when CheckLineMatchingToken returns true.
  /// </summary>
  public void SecondStart()
  {
    if (Application.loadedLevelName == "Decoparts")
      return;
    this.m_UnderConnectDecoPart.AllDecoPartCheck();
    this.m_ConnectDecoPart.AllDecoPartCheck();
    if (!LINEMatching.CheckLineMatchingToken())
      return;
    this.StartCoroutine(CheckLineMatching());
  }

  /// <summary>
  /// Order within a frame: late actions, the deferred SecondStart, camera tweens, the Escape quit,
  /// then either the level-up dialog or the periodic checks. On a frame where the level-up dialog
  /// opens, the tram, mission, maintenance and unload work is skipped.
  /// </summary>
  private void Update()
  {
    // Late actions wait while either the shop or a dialog is open.
    bool noPanelOpen = true;
    if (ShopDialog.sInstance != null && ShopDialog.sInstance.GetState() == PanelState.OPENED)
      noPanelOpen = false;
    if (DialogBase.sInstance != null && DialogBase.sInstance.GetState() == PanelState.OPENED)
      noPanelOpen = false;
    if (this.m_lateAction.Count > 0 && noPanelOpen)
    {
      // m_lateActionTime counts frames, not seconds. It only decreases on frames when work is
      // pending and no panel is open.
      --this.m_lateActionTime;
      if (this.m_lateActionTime <= 0)
      {
        List<GameController.LateAction> lateActionList = new List<GameController.LateAction>();
        // Runs up to LATE_ACT_CNT actions from the front of the queue. The cast to Vector2Int
        // means each argv must hold a boxed Vector2Int here.
        for (int index = 0; index < GameController.LATE_ACT_CNT && index < this.m_lateAction.Count; ++index)
        {
          this.m_lateAction[index].func(this.m_lateAction[index].argv);
          lateActionList.Add(this.m_lateAction[index]);
          if (this.m_lateCoords.Contains((Vector2Int) this.m_lateAction[index].argv))
            this.m_lateCoords.Remove((Vector2Int) this.m_lateAction[index].argv);
        }
        // Example: with 10 queued actions and LATE_ACT_CNT of 3, windowStart is 7, so a collection
        // runs if any m_releaseCntList entry is 7, 8 or 9. The window is measured on the count
        // before the processed actions are removed.
        int windowStart = this.m_lateAction.Count - GameController.LATE_ACT_CNT;
        int count = this.m_lateAction.Count;
        using (List<int>.Enumerator enumerator = this.m_releaseCntList.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            int current = enumerator.Current;
            if (current >= windowStart && current < count)
            {
              GC.Collect();
              Resources.UnloadUnusedAssets();
              break;
            }
          }
        }
        // Removal happens after the loop, so the indexes stay valid while the actions run.
        using (List<GameController.LateAction>.Enumerator enumerator = lateActionList.GetEnumerator())
        {
          while (enumerator.MoveNext())
            this.m_lateAction.Remove(enumerator.Current);
        }
        // Once the queue is empty, all three deco-part sets are rechecked and the timed unload
        // routine is started by name.
        if (this.m_lateAction.Count <= 0)
        {
          this.m_UnderConnectDecoPart.AllDecoPartCheck();
          this.m_ConnectDecoPart.AllDecoPartCheck();
          this.m_ConnectTileDecoPart.AllDecoPartCheck();
          this.StartCoroutine("UnloadResourceRoutine");
        }
        // Resets the countdown, so the next batch waits LATE_ACT_FRAME eligible frames.
        this.m_lateActionTime = GameController.LATE_ACT_FRAME;
      }
    }
    if (this.m_SecondStartFlag)
    {
      this.SecondStart();
      this.m_SecondStartFlag = false;
    }
    if (this.m_CameraMoveFlag)
    {
      // Progress is clamped to 1 on the finishing frame so CameraMove gets the final value, and is
      // then reset to 0 for the next tween. Example: 0.98 plus 0.03 is clamped to 1, the flag
      // clears, CameraMove runs at 1 and the value returns to 0.
      this.m_CameraMoveDeltaTime += Time.deltaTime;
      if (this.m_CameraMoveDeltaTime >= 1.0)
      {
        this.m_CameraMoveDeltaTime = 1f;
        this.m_CameraMoveFlag = false;
      }
      this.CameraMove();
      if (this.m_CameraMoveDeltaTime == 1.0)
        this.m_CameraMoveDeltaTime = 0.0f;
    }
    if (this.m_CameraSizeFlag)
    {
      this.m_CameraSizeDeltaTime += Time.deltaTime;
      if (this.m_CameraSizeDeltaTime >= 1.0)
      {
        this.m_CameraSizeDeltaTime = 1f;
        this.m_CameraSizeFlag = false;
      }
      this.CameraSize();
      // A finished size tween chains straight into a move tween with a rate of 1.
      if (this.m_CameraSizeDeltaTime == 1.0)
      {
        this.m_CameraSizeDeltaTime = 0.0f;
        this.m_CameraMoveRate = 1f;
        this.m_CameraMoveFlag = true;
      }
    }
    // Escape quits only after start-up has set m_Quit, with no forefront panel and no
    // processing-facility UI open. In moving mode, any pending purchase flags are cleared first.
    if (GameController.m_Quit && Input.GetKeyDown(KeyCode.Escape) && (Singleton<DialogManager>.I.ForefrontPanel == null && !UIController.IsOpenProcessingFacilityUI()))
    {
      if (TouchController.IsMovingMode() && TouchController.sInstance.GetPurchaseFlag())
      {
        TouchController.sInstance.SetPurchaseFlag(false);
        TouchController.SetRubyRubyPurchaseFlag(false);
      }
      Native.applicationQuit();
    }
    if (PlayerController.GetLvUpFlag() && this.IsTouchFree())
    {
      UIController.OpenDialog("DialogLevelUp", null);
      EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
    }
    else
    {
      if (this.m_isCheckSecondBuild || this.m_isCheckSecondCustomer)
      {
        // m_checkTimer counts frames. Every OTHER_MAP_CHECK_TIMER frames, the tram is summoned if
        // the build time has elapsed since m_startTime or there is a new customer. The flags clear
        // only when a tram object exists, so without one the check repeats.
        ++this.m_checkTimer;
        if (this.m_checkTimer >= GameController.OTHER_MAP_CHECK_TIMER)
        {
          bool summonTram = false;
          if (this.m_isCheckSecondBuild && GameController.GetDiffTime(this.m_startTime) >= this.m_otherMapBuildTimer)
            summonTram = true;
          if (this.m_isCheckSecondCustomer && CustomerManager.sInstance.HasNewCustomer())
            summonTram = true;
          if (summonTram)
          {
            TramController tramObject = MapController.I.GetTramObject();
            if (tramObject != null)
            {
              tramObject.SummonApronTram();
              this.m_isCheckSecondBuild = false;
              this.m_isCheckSecondCustomer = false;
            }
          }
          this.m_checkTimer = 0;
        }
      }
      MissionController.I.Update();
      SaveDataMaintenance.UpdateInternal(this);
      ApvController.UpdateInternal(this);
      // The unload loop is started once and its handle kept, so later frames return here without
      // starting another.
      if (this.m_AssetUnload != null)
        return;
      this.m_AssetUnload = this.StartCoroutine(this._UnloadAsset());
    }
  }

  /// <summary>
  /// Never ends on its own: it calls UnloadUnusedAssets each time the accumulated frame time passes
  /// 60 seconds, then starts counting from zero again.
  /// </summary>
  private IEnumerator _UnloadAsset()
  {
    float now = 0.0f;
    float max = 60f;
    while (true)
    {
      now += Time.deltaTime;
      if (max < now)
      {
        now = 0.0f;
        Resources.UnloadUnusedAssets();
      }
      yield return null;
    }
  }

  private IEnumerator UnloadResourceRoutine()
  {
    // Each entry is a wait before the next collection, so the waits add up. Example: entries 1 and
    // 2 collect at about 1 and 3 seconds.
    using (List<float>.Enumerator enumerator = this.m_releaseTimeList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        float time = enumerator.Current;
        yield return new WaitForSeconds(time);
        GC.Collect();
        Resources.UnloadUnusedAssets();
      }
    }
  }

  /// <summary>
  /// Both this and GetMyIslandfailed clear isGetMyIslandAccess, so either result ends the pending
  /// access.
  /// </summary>
  public void GetMyIslandSuccess()
  {
    UIController.OpenDialog("DialogLineMatchingMenu", null);
    this.isGetMyIslandAccess = false;
  }

  public void GetMyIslandfailed()
  {
    Debug.Log("GetMyIslandfailedError");
    UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("INVITE_MYISLAND_ERROR_TEXT1", false, true), (System.Action) null, (DialogBase) null, false, false);
    this.isGetMyIslandAccess = false;
  }

  /// <summary>
  /// Returns true when some other rod, unlocked at the current fishing level, has a larger WaitTime
  /// than the given rod. Example: given WaitTime 5, an unlocked rod with 8 gives true. The rod must
  /// appear in m_ItemList, because givenRod is dereferenced in the comparison.
  /// </summary>
  public bool checkRod1(ItemList rod)
  {
    ItemListParam.InnerClass[] itemParams = GameController.sInstance.m_ItemList.Param;
    List<ItemListParam.InnerClass> rodItems = itemParams.Where<ItemListParam.InnerClass>(c => c.ShopType == ShopType.FISHINGROD).ToList<ItemListParam.InnerClass>();
    ItemListParam.InnerClass givenRod = itemParams.FirstOrDefault<ItemListParam.InnerClass>(c => c.ObjectName == rod);
    for (int index = 0; index < rodItems.Count; ++index)
    {
      FishingRodParam.Param rodParam = FishingController.GetRodParam(rodItems[index].ObjectName);
      if (rodParam != null && rodParam.UnlockFishingLevel <= FishingController.GetLevel() && (rod != rodItems[index].ObjectName && givenRod.WaitTime < rodItems[index].WaitTime))
        return true;
    }
    return false;
  }

  /// <summary>
  /// Uses the same WaitTime comparison as checkRod1, but over rods already bought rather than
  /// unlocked by level. A bought rod with no FishingRodParam is skipped.
  /// </summary>
  public bool checkRod2(ItemList rod)
  {
    ItemListParam.InnerClass[] itemParams = GameController.sInstance.m_ItemList.Param;
    List<ItemListParam.InnerClass> rodItems = itemParams.Where<ItemListParam.InnerClass>(c => c.ShopType == ShopType.FISHINGROD).ToList<ItemListParam.InnerClass>();
    ItemListParam.InnerClass givenRod = itemParams.FirstOrDefault<ItemListParam.InnerClass>(c => c.ObjectName == rod);
    for (int index = 0; index < rodItems.Count; ++index)
    {
      if (FishingController.GetRodBuyStatus(rodItems[index].ObjectName.ToString()) && rod != rodItems[index].ObjectName)
      {
        FishingRodParam.Param rodParam = FishingController.GetRodParam(rodItems[index].ObjectName);
        if (rodParam != null && givenRod.WaitTime < rodItems[index].WaitTime)
          return true;
      }
    }
    return false;
  }
}
