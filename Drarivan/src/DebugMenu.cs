/*
 * Draws an on-screen debug menu with Unity's immediate-mode GUI, so testers can change money,
 * items, levels, fishing, events, cats and accessories, simulate errors and wipe save data. Awake
 * hooks the log callback and stores exceptions; OnGUI reads that store in DrawLogs. Update runs
 * the optional random camera tour and counts down a timer. OnGUI builds every row again on each
 * call and acts when a button returns true. The static InputEnabled counter is raised when the
 * menu opens and lowered when it closes. SetEnabledInput turns that count into the state of box
 * colliders under the game's cameras, and other code can read the static flags too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;

/// <summary>
/// ゲームのデバッグ用メニュー
/// </summary>
public class DebugMenu : MonoBehaviour
{
  // 開発環境用
  public static bool IsWriteSaveData_Common = false;
  /// <summary>
  /// These static toggles, together with IsWriteSaveData_Common above and the two error flags
  /// below, are only flipped by the "Break SaveData" and "Network Error" rows of the menu. Being
  /// static, they keep their value across DebugMenu instances and scene reloads.
  /// </summary>
  public static bool IsWriteSaveData_Island1 = false;
  public static bool IsWriteSaveData_Island2 = false;
  public static bool IsSwitchError = false;
  public static bool IsLoadError = false;
  public static bool IsResError = false;
/// <summary>
/// Upper bound, per category, of entries kept in the head and body "new accessory" lists built by
/// SetAccessoryList; with 16, the combined list holds at most 32 names.
/// </summary>
private readonly int NEW_ACCESSORY_COUNT = 16; // 新着アクセサリに表示する数

  // Jenkins参照用
  private int m_JenkinsBuildDate = 0;

  /// <summary>
  /// Master visibility switch. While false, OnGUI draws only the hidden lower-left corner buttons
  /// and returns before anything else, including the exception log.
  /// </summary>
  bool show = true;

  // ログ表示用
  private class MessageLog
  {
    /// <summary>
    /// One captured exception: the message text and its stack trace, exactly as Unity passed them
    /// to the log callback.
    /// </summary>
    public string condition;
    public string stackTrace;
  };

  /// <summary>
  /// Paging state for the exception viewer: whether the full log panel is open, and which
  /// zero-based entry it shows.
  /// </summary>
  private class LogDrawParam
  {
    public bool isEnable = false;
    public int index = 0;
  };

  /// <summary>
  /// Captured logs keyed by LogType. Awake's callback only ever adds the Exception key, so in
  /// practice this holds a single list that grows without limit while the component lives.
  /// </summary>
  Dictionary<LogType, List<MessageLog>> m_logList = new Dictionary<LogType, List<MessageLog>>();
  private LogDrawParam m_drawLogParam = new LogDrawParam();

  /// <summary>
  /// True while the full menu is open. Each change is paired with a change to InputEnabled: opening
  /// adds one, and the Close button or any ButtonAndCloseMenu press removes one.
  /// </summary>
  bool openDebugMenu = false;

  private string m_accessoryNo = string.Empty;
  /// <summary>
  /// One text field serves two roles: it filters the item list by substring, and the ADD button
  /// parses it as the amount to give. Typing "5" therefore both narrows the list to names
  /// containing "5" and sets the amount to 5.
  /// </summary>
  private string countString = string.Empty;

  // 特販の注文番号
  private string orderID = string.Empty;

  private bool m_isShowItemList = false;
  private bool m_isShowAccessoryList = false;
  private bool m_isShowAnimList = false;
  private int m_ItemSelected = 0;
  private Vector2 m_ItemScrollViewVector = Vector2.zero;
  /// <summary>
  /// Stays null until the DebugMenu button runs SetItemList, so the item controls only work after
  /// the menu has been opened through that button.
  /// </summary>
  private List<string> m_ItemTexts = null;


  /// <summary>
  /// Index into m_AllAccessoryTexts; -1 means the typed name was not found in the list, and the Set
  /// button is then ignored.
  /// </summary>
  private int m_AccessorySelected = 0;
  private string[] m_AllAccessoryTexts;
  private string[] m_HeadAccessoryTexts;
  private string[] m_BodyAccessoryTexts;

  private string categoryString = string.Empty;

  private string friendUserId = string.Empty;

  private int m_AnimeSelected = 0;
  private Vector2 m_AccessoryScrollViewVector = Vector2.zero;
  private string[] m_CharacterAnimeTexts;
  private exSpriteAnimClip[] animeClips;
  /// <summary>
  /// Cache of the player level for which m_CachedBuyableNyankoCount was last fetched, so
  /// GetMaxWorker is only called again after the level changes and not on every OnGUI call.
  /// </summary>
  private int m_CachedPlayerLevel = 0;
  private int m_CachedBuyableNyankoCount = 0;
  private Vector2 m_AnimationScrollViewVector = Vector2.zero;

  private bool m_isShowMemory = false;

  /// <summary>
  /// Head entries followed by body entries, rebuilt each time the menu opens; this is the source
  /// for the accessory list view.
  /// </summary>
  private List<string> m_newAccessoryList = new List<string>();

  /// <summary>
  /// Countdown of OnGUI calls that hide the menu for a screenshot. OnGUI runs several times per
  /// frame (layout and repaint events), so this counts calls, not frames.
  /// </summary>
  private int screenshotCount = 0;
  /// <summary>
  /// Position and size of the "SS" button in the scaled GUI space that is 320 units tall, not in
  /// screen pixels; editable in the Inspector.
  /// </summary>
  [SerializeField]
  private Vector2 ssButtonPosition = new Vector2(510f, 100f);
  [SerializeField]
  private Vector2 ssButtonSize = new Vector2(100f, 150f);
  private bool enableScreenShotButton;

  private string animeToolX = string.Empty;
  private string animeToolY = string.Empty;
  private string animeToolZ = string.Empty;
  /// <summary>
  /// Only decremented in Update while positive; nothing shown here sets it above zero.
  /// </summary>
  private float m_animeToolGetTimer = 0;

  private string followUID = string.Empty;
  private string friendUID = string.Empty;
  private string URL = string.Empty;

  private Vector2 debugMenuScroll = Vector2.zero;

  /// <summary>
  /// Counter of open requests that block input; SetEnabledInput treats zero or less as "game input
  /// allowed". Balanced increments and decrements keep it at 0 or 1.
  /// </summary>
  public static int InputEnabled = 0;

  /// <summary>
  /// Toggled by the "Name Plate" button in the Bait row.
  /// </summary>
  public static bool IsFishNamePlateEnabled = false;

  /// <summary>
  /// Puts the static input counter back to zero, for example when a reload would otherwise leave a
  /// stale count from a menu that was still open.
  /// </summary>
  public static void ResetStaticValues()
  {
    InputEnabled = 0;
  }

  /// <summary>
  /// Draws a GUILayout button and, on the call where it is pressed, closes the menu and gives back
  /// the InputEnabled count taken when it opened. Callers act on the returned true in the same
  /// OnGUI pass, so the action still runs even though the menu is now marked closed.
  /// </summary>
  private bool ButtonAndCloseMenu(string label)
  {
    bool isButtonDown = GUILayout.Button(label);
    if (isButtonDown)
    {
      openDebugMenu = false;
      InputEnabled--;
    }
    return isButtonDown;
  }

  public static void SetEnabledInput()
  {
    // Reads the shared counter and pushes the result to both cameras. It returns quietly when the
    // game controller or its touch controller does not exist yet, because OnGUI calls this on
    // every pass, even before the scene is set up.
    bool enable = InputEnabled <= 0;

    if (GameController.sInstance == null)
    {
      return;
    }

    TouchController touchController = GameController.sInstance.m_TouchController;
    if (touchController == null)
    {
      return;
    }

    // The inverted flag means the colliders under each camera are switched on while the menu holds
    // input (InputEnabled > 0) and switched off when input is allowed.
    _SetEnableBoxCollider(touchController.m_UICamera, !enable);
    _SetEnableBoxCollider(touchController.m_GameCamera, !enable);
  }

  /// <summary>
  /// Switches the first BoxCollider found in the camera's hierarchy; a null camera or a missing
  /// collider is ignored.
  /// </summary>
  private static void _SetEnableBoxCollider(Camera camera, bool enable)
  {
    if (camera == null)
    {
      return;
    }

    // GetComponentInChildren includes the camera's own GameObject and returns only the first
    // match, so at most one collider per camera is changed.
    BoxCollider boxCollider = camera.GetComponentInChildren<BoxCollider>();
    if (boxCollider)
    {
      boxCollider.enabled = enable;
    }
  }

  /// <summary>
  /// スクリーンショットの撮断
  /// </summary>
  /// <remarks>
  /// Androidの場合、PixelsをとってvoidPNGにエンコードするだけでは画面描画がデバッグ表示でちらつくので
  /// 直接ファイルに書き込む方式に変更
  /// </remarks>
  private void _ScreenShot()
  {
    // The timestamp runs down to seconds, giving names such as
    // Screenshot_<year-month-day-hour-min-sec>.png.
    string fileName = "Screenshot_" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png";
    // スクリーンの大きさに合わせるならScreen.widthとScreen.heightをそのまま使えばいい
    int width  = Screen.width;
    int height = Screen.height;
    // スクリーンショットを撮る
    Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
    tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
    tex.Apply();
    // PNGにエンコードする
    byte[] png = tex.EncodeToPNG();

    // Fixed path on the Android shared storage Pictures folder; on platforms without this path,
    // OpenWrite throws.
    string path = "/sdcard/Pictures/Screenshots/" + fileName;

    using (FileStream fs = File.OpenWrite(path))
    {
      fs.Write(png, 0, png.Length);
    }
  }

  /// <summary>
  /// State for the automatic random camera tour driven by DynamicAutoCheck from Update while
  /// dynamicAutoCheck is true.
  /// </summary>
  private bool dynamicAutoCheck = false;
  private int dynamicAutoState = 0;
  private float dynamicAutoTime = 0.0f;
  private Vector3 dynamicPosition = Vector3.zero;

  /// <summary>
  /// Four-state loop that moves the camera to random map positions. 0 picks a position and a wait
  /// time, 1 moves the camera once GameCamera exists, 2 waits, 3 restarts. One full cycle therefore
  /// spans at least three Update calls plus the wait.
  /// </summary>
  private void DynamicAutoCheck()
  {
    switch ( dynamicAutoState ) {
      case 0:
        // The fixed z of -1000 places the camera in front of the scene. x and y are drawn from the
        // ranges below, which bound the tour to that rectangle of the map.
        dynamicPosition.z = -1000;
        dynamicPosition.x = UnityEngine.Random.Range(-52.0f, 96.3f);
        dynamicPosition.y = UnityEngine.Random.Range(-27.6f, 51.0f);
        // Dwell time in seconds at the new spot, between 0.1 and 60.
        dynamicAutoTime = UnityEngine.Random.Range(0.1f, 60.0f);
        dynamicAutoState++;
        break;
      case 1:
        // If no GameCamera exists yet, the state stays at 1 and the move is retried on the next
        // Update.
        if (GameCamera.Get() != null) {
          GameCamera.Get().transform.position = dynamicPosition;
          GameCamera.Get().orthographicSize = 14.0f;
          dynamicAutoState++;
        }
        break;
      case 2:
        dynamicAutoTime -= Time.deltaTime;
        if( dynamicAutoTime <= 0.0f ) {
          dynamicAutoState++;
        }
        break;
      // An extra state that only resets, so a new position is picked one Update after the wait
      // ends.
      case 3:
        dynamicAutoState = 0;
        break;
    }
  }

  /// <summary>
  /// Subscribes to Unity's global log event, so exceptions from any script are captured for
  /// DrawLogs. Messages of every other log type are ignored.
  /// </summary>
  void Awake()
  {
    //ログのコールバックを登録
    Application.logMessageReceived += (string _condition, string _stackTrace, LogType _type) =>
    {
      // The key is created on first use, so m_logList stays empty until the first exception
      // arrives and DrawLogs has nothing to show.
      if (_type == LogType.Exception)        // エラーログか
      {
        if(!m_logList.ContainsKey(_type))    // キーが存在しない
        {
          m_logList.Add(_type, new List<MessageLog>());
        }

        MessageLog msgLog = new MessageLog();
        msgLog.condition = _condition;
        msgLog.stackTrace = _stackTrace;
        m_logList[_type].Add(msgLog);
      }
    };
  }

  /// <summary>
  /// Drives the camera tour and the timer. Update runs once per frame, unlike OnGUI, so
  /// Time.deltaTime is subtracted exactly once per frame here.
  /// </summary>
  void Update()
  {
    if( dynamicAutoCheck ) {
      DynamicAutoCheck();
    }

    if(m_animeToolGetTimer > 0)
    {
      m_animeToolGetTimer -= Time.deltaTime;
    }
  }

  /// <summary>
  /// Builds the whole debug UI on every GUI event. Order matters: the scale matrix and the hidden
  /// corner buttons come first, then the early exits for hidden mode and screenshots, then either
  /// the full menu or the DebugMenu/Skip buttons, and finally the exception log. Every GUILayout
  /// Begin call must meet its End in the same pass.
  /// </summary>
  private void OnGUI()
  {
    var isEnableTrue = true;
    // Scales all GUI drawing so that layouts are authored for a screen 320 units high. For
    // example, a 1080-pixel-high screen gives a scale of 3.375, so a 50-unit button is drawn about
    // 169 pixels tall.
    float scale = Screen.height / 320f;
    GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
    #region カメラ座標が左下端にいたらデバッグ用のボタン
    Vector3 cameraPos = GameCamera.Position;
    // The two unlabeled 50×50 buttons only exist while the camera sits beyond x < -50 and y < -25,
    // the lower-left corner of the map. They can therefore be pressed even while show is false.
    if (cameraPos.x < -50 && cameraPos.y < -25)
    {
      Rect debugShowButton = new Rect(0, 270, 50, 50);

      // XOR with true flips the master visibility switch.
      if (GUI.Button(debugShowButton, string.Empty)) { show ^= isEnableTrue; }

      Rect dialogOff = new Rect(0, 220, 50, 50);

      if (GUI.Button(dialogOff, string.Empty))
      {
        // Toggles the whole UI camera object, hiding or showing the game's own UI.
        GameObject go = UICamera.Get().gameObject;
        go.SetActive(!go.activeSelf);
      }
    }
    #endregion

    // When hidden, the method returns here, before input is re-synced, before the screenshot
    // countdown and before the exception log.
    if (show == false) { return; }

    //　入力を調整
    SetEnabledInput();

    // スクリーンショット
    if (screenshotCount > 0)
    {   // UI非表示
      // Counts 10 down to 0, returning early every time, so the menu is hidden for ten OnGUI
      // calls; the capture happens at value 5, midway through.
      screenshotCount--;
      if (screenshotCount == 5)
      {   // 撮影
        _ScreenShot();
      }
      return;
    }

    // Rect of the top bar button; it reads "Close" when the menu is open and "DebugMenu" when
    // closed. The Skip button is placed right after it.
    Rect debugButton = new Rect(216.666f, 0f, 100f, 20f);
    if (enableScreenShotButton)
    {
      Rect ssButton = new Rect(ssButtonPosition.x, ssButtonPosition.y, ssButtonSize.x, ssButtonSize.y);

      // The space key works as a shortcut, but only while the SS button is enabled, because it is
      // checked in the same branch.
      if (GUI.Button(ssButton, "SS") || Input.GetKeyDown("space"))
      {
        screenshotCount = 10;
        return;
      }

    }

    // Countdown for the Skip button. When it reaches zero or below, the time scale saved when Skip
    // was first pressed is restored. It is decremented per OnGUI call using that frame's
    // deltaTime.
    if (skipTime > 0)
    {
      skipTime -= Time.deltaTime;
      if (skipTime <= 0)
      {
        Time.timeScale = beforeTimeScale;
      }
    }

    if( openDebugMenu )
    {
      // Closing gives back the count taken when opening; the rest of the menu is still drawn in
      // this pass.
      if (GUI.Button(debugButton, "Close"))
      {
        openDebugMenu = false;
        InputEnabled--;
      }

      // pixelWidth and pixelHeight are ints, so one is cast to keep the fractional aspect.
      var ratio = ((float)Camera.main.pixelWidth / Camera.main.pixelHeight);

      var padding = 10f;
      
      // The menu width follows the camera aspect so it fills more of wide screens: at 16:9 the
      // ratio is about 1.778, giving 420 × 1.778 − 20 ≈ 727 units. The height is fixed at 270 of
      // the 320 units.
      var area = new Rect(padding, 30f, 420f * ratio - padding - padding, 270f);
      var box = new Rect(area.x - 10f, area.y - 10f, area.width + 20f, area.height + 20f);

      GUI.Box(box, string.Empty);
      GUI.Box(box, string.Empty);

      GUILayout.BeginArea(area);
      // Everything down to EndScrollView/EndArea at the end of this branch lives in one scroll
      // view. An early return inside the branch would leave the layout groups unbalanced.
      debugMenuScroll = GUILayout.BeginScrollView(debugMenuScroll, GUILayout.Width(area.width), GUILayout.Height(area.height));

      GUILayout.BeginHorizontal();
      GUILayout.Label("Time", GUILayout.MaxWidth(75f));
      // Only one time button can be pressed per pass, so the last one pressed sets the amount;
      // zero means nothing was pressed and the offset is left alone.
      long deltaTimeSec = 0;
      if(ButtonAndCloseMenu("+1m"))
      {
        deltaTimeSec = 1 * 60;
      }

      if(ButtonAndCloseMenu("+10m"))
      {
        deltaTimeSec = 10 * 60;
      }

      if(ButtonAndCloseMenu("+1h"))
      {
        deltaTimeSec = 1 * 60 * 60;
      }

      if(ButtonAndCloseMenu("+10h"))
      {
        deltaTimeSec = 10 * 60 * 60;
      }

      if (ButtonAndCloseMenu("+1d"))
      {
        deltaTimeSec = 1 * 24 * 60 * 60;
      }

      if (ButtonAndCloseMenu("+2d"))
      {
        deltaTimeSec = 2 * 24 * 60 * 60;
      }


      if (deltaTimeSec > 0)
      {
        // Seconds are multiplied by 10,000,000, the number of 100-nanosecond units in a second,
        // before being added to the game's time offset. For example, +1h gives 3600 × 10^7 = 3.6 ×
        // 10^10, which only fits because deltaTimeSec is a long.
        GameController.sInstance.m_DeltaTime += deltaTimeSec * 1000 * 1000 * 10;
      }
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("TimeScale", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("x0.1"))
      {
        Time.timeScale = 0.1f;
      }
      if (ButtonAndCloseMenu("x1"))
      {
        Time.timeScale = 1.0f;
      }

      if (ButtonAndCloseMenu("x10"))
      {
        Time.timeScale = 10.0f;
      }

      if (ButtonAndCloseMenu("x100"))
      {
        Time.timeScale = 100.0f;
      }

      if (ButtonAndCloseMenu("+"))
      {
        // Steps the time scale up or down by 1. Pressing "-" from x1 reaches 0, which stops scaled
        // time.
        Time.timeScale++;
      }

      if (ButtonAndCloseMenu("-"))
      {
        Time.timeScale--;
      }
      GUILayout.EndHorizontal();


      GUILayout.BeginHorizontal();
        GUILayout.Label("Money", GUILayout.MaxWidth(75f));
        long addMoney = 0;
        if (ButtonAndCloseMenu("=0"))
        {
          // "=0" adds the negative of the current balance, so the same add path brings the money
          // to exactly zero.
          addMoney = -PlayerController.GetMoney();
        }
        if (ButtonAndCloseMenu("1K"))
        {
          addMoney = 1000;
        }
        if (ButtonAndCloseMenu("1T"))
        {
          // 10^12 needs the long type that addMoney already has; "IM" adds int.MaxValue
          // (2,147,483,647).
          addMoney = 1000000000000;
        }
        if (ButtonAndCloseMenu("IM"))
        {
          addMoney = System.Int32.MaxValue;
        }
        if (addMoney != 0)
        {
          // The real balance and the displayed "dummy" balance are both changed by the same amount
          // so the UI counter matches the stored value.
          PlayerController.AddMoney(addMoney, false, "DebugMenu");
          PlayerController.AddDummyMoney(addMoney, true);
        }
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Ruby", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("=0"))
      {
        // Reads the balance and adds its negative, so ruby becomes zero.
        int rubyCount = PlayerController.GetRuby();
        NyankoDebugCommands.AddRuby(-rubyCount);
      }
      if (ButtonAndCloseMenu("1K"))
      {
        NyankoDebugCommands.AddRuby(1000);
      }
      if (ButtonAndCloseMenu("1M"))
      {
        NyankoDebugCommands.AddRuby(1000000);
      }
      GUILayout.EndHorizontal();


      // キャットコインの付与
      GUILayout.BeginHorizontal();
      GUILayout.Label("CatCoin", GUILayout.MaxWidth(75f));
      // Same pattern as money: a zero amount means no button was pressed; "=0" uses the negative
      // of the current coins; the stored and display values get the same change.
      int catCoin = 0;
      if (ButtonAndCloseMenu("=0"))
      {
        catCoin = -PlayerController.GetCatCoin();
      }
      if (ButtonAndCloseMenu("1K"))
      {
        catCoin = 1000;
      }
      if (ButtonAndCloseMenu("1M"))
      {
        catCoin = 1000000;
      }
      if (ButtonAndCloseMenu("1G"))
      {
        catCoin = 1000000000;
      }

      if (catCoin != 0)
      {
        PlayerController.AddCatCoin(catCoin, "debug");
        PlayerController.AddDisplayCatCoin(catCoin, true);
      }
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Level", GUILayout.MaxWidth(75f));
      // -1 is the "nothing pressed" value; only positive amounts reach DeBugAddLevel.
      int addLevel = -1;
      if (ButtonAndCloseMenu("+1"))
      {
        addLevel = 1;
      }
      if (ButtonAndCloseMenu("+3"))
      {
        addLevel = 3;
      }
      if (ButtonAndCloseMenu("+5"))
      {
        addLevel = 5;
      }
      if (ButtonAndCloseMenu("+9"))
      {
        addLevel = 9;
      }
      if (ButtonAndCloseMenu("+10"))
      {
        addLevel = 10;
      }
      if (ButtonAndCloseMenu("+30"))
      {
        addLevel = 30;
      }
      if (ButtonAndCloseMenu("+40"))
      {
        addLevel = 40;
      }
      if (ButtonAndCloseMenu("+98"))
      {
        addLevel = 98;
      }
      if (ButtonAndCloseMenu("+100"))
      {
        addLevel = 100;
      }
      if (0 < addLevel)
      {
        GameController.DeBugAddLevel(addLevel);
      }

      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Exp", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("+100"))
      {
        PlayerController.AddExperience(100);
        PlayerController.AddDummyExperience(100);
      }
      if (ButtonAndCloseMenu("+500"))
      {
        PlayerController.AddExperience(500);
        PlayerController.AddDummyExperience(500);
      }

      if (ButtonAndCloseMenu("+1000"))
      {
        PlayerController.AddExperience(1000);
        PlayerController.AddDummyExperience(1000);
      }

      if (ButtonAndCloseMenu("+next-1"))
      {
        // Sets experience to one point below the next level threshold. For example, with a
        // threshold of 500 and 320 current, it adds 500 − 320 − 1 = 179, ending at 499. The
        // displayed experience is computed separately from its own values.
        PlayerController.AddExperience(PlayerController.GetNextLevelExperience() - PlayerController.GetExperience() - 1);
        PlayerController.AddDummyExperience(PlayerController.GetDummyNextLevelExperience() - PlayerController.GetDummyExperience() - 1);
      }
      GUILayout.EndHorizontal();

      // The customer book and customer unlock rows exist only on the second map, and each requires
      // its manager instance.
      if (PlayerController.sInstance.IsSecondMap())
      {
        if (CustomerBookManager.sInstance != null)
        {
          GUILayout.BeginHorizontal();
          GUILayout.Label("CustomerBook", GUILayout.MaxWidth(75f));
          if (ButtonAndCloseMenu("Lock"))
          {
            CustomerBookManager.sInstance.DebugLock();
          }
          if (ButtonAndCloseMenu("R1"))
          {
            CustomerBookManager.sInstance.DebugUnlockRank1();
          }
          if (ButtonAndCloseMenu("R2-1"))
          {
            CustomerBookManager.sInstance.DebugUnlockRank2Before();
          }
          if (ButtonAndCloseMenu("R2"))
          {
            CustomerBookManager.sInstance.DebugUnlockRank2();
          }
          if (ButtonAndCloseMenu("R3-1"))
          {
            CustomerBookManager.sInstance.DebugUnlockRank3Before();
          }
          if (ButtonAndCloseMenu("R3"))
          {
            CustomerBookManager.sInstance.DebugUnlockRank3();
          }
          if (ButtonAndCloseMenu("R4-1"))
          {
            CustomerBookManager.sInstance.DebugUnlockRank4Before();
          }
          if (ButtonAndCloseMenu("R4"))
          {
            CustomerBookManager.sInstance.DebugUnlockRank4();
          }
          GUILayout.EndHorizontal();
        }

        if (CustomerLotController.sInstance != null)
        {
          if (ButtonAndCloseMenu("Unlock All Customer"))
          {
            CustomerLotController.sInstance.UnlockAllCustomer();
          }
        }
      }

      if (PlayerController.sInstance.IsSecondMap())
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Unlock Customer", GUILayout.MaxWidth(75f));
        if (ButtonAndCloseMenu("Celeb001"))
        {
          // Both buttons create a single order from the given customer ID with an empty
          // special-present list.
          CustomerManager.sInstance.TutorialGenerateOrder(0, Customer.CUSTOMER_ID.CELEB001, 0, new List<OrderShopModel.SpecialPresent>(), false);
        }
        if (ButtonAndCloseMenu("Rare001"))
        {
          CustomerManager.sInstance.TutorialGenerateOrder(0, Customer.CUSTOMER_ID.RARE001, 0, new List<OrderShopModel.SpecialPresent>(), false);
        }
        GUILayout.EndHorizontal();
      }

      //隠れんぼイベントアイテム
      List<Drarivan.Models.UserHideSeekEventModel> hideSeekModel = HideSeekEventController.GetInstance().GetModel();
      // Count() is never negative, so the row is shown whenever the model list is not null, even
      // when it is empty.
      if (hideSeekModel != null && hideSeekModel.Count() >= 0)
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("HideSeek Event", GUILayout.MaxWidth(75f));

        int addPandaCoinCnt = 0;
        if (ButtonAndCloseMenu("+10"))
        {
          addPandaCoinCnt = 10;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          addPandaCoinCnt = 100;
        }
        if (ButtonAndCloseMenu("+1000"))
        {
          addPandaCoinCnt = 1000;
        }
        if (ButtonAndCloseMenu("+10000"))
        {
          addPandaCoinCnt = 10000;
        }

        if (addPandaCoinCnt > 0)
        {
          PlayerController.AddItemCount( ItemList.PANDACOIN, addPandaCoinCnt );
        }

        GUILayout.EndHorizontal();
      }

      //たたきのばしイベントアイテム
      List<ItemList> upgradeEventItemList = EventController.sInstance.GetUpgradeEventItems();
      if (upgradeEventItemList != null)
      {
        // Copies the event item list without duplicates, so an item listed twice still gets the
        // chosen amount only once.
        List<ItemList> upgradeEventItemNameList = new List<ItemList>();
        foreach (var item in upgradeEventItemList)
        {
          if (!upgradeEventItemNameList.Contains(item))
            upgradeEventItemNameList.Add(item);
        }

        GUILayout.BeginHorizontal();
        GUILayout.Label("Upgrade Event", GUILayout.MaxWidth(75f));

        int addUgEventItemCnt = 0;
        if (ButtonAndCloseMenu("+10"))
        {
          addUgEventItemCnt = 10;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          addUgEventItemCnt = 100;
        }
        if (ButtonAndCloseMenu("+1000"))
        {
          addUgEventItemCnt = 1000;
        }
        if (ButtonAndCloseMenu("+10000"))
        {
          addUgEventItemCnt = 10000;
        }

        if (addUgEventItemCnt > 0)
        {
          foreach ( ItemList upgradeEventItem in upgradeEventItemNameList)
          {
            PlayerController.AddItemCount(upgradeEventItem, addUgEventItemCnt);
          }
        }

        GUILayout.EndHorizontal();
      }

      //ラッコのスコアイベントアイテム
      SeaOtterEventUtil.STATE s_state = SeaOtterEventUtil.GetRewardState();
      // The row appears only while the sea otter reward state is LEVEL1 or LEVEL2. The four amount
      // buttons pass 1, 5, 10 and 100 to AddItemGetCount, not the numbers shown on their labels.
      if(s_state == SeaOtterEventUtil.STATE.LEVEL1 || s_state == SeaOtterEventUtil.STATE.LEVEL2)
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("SeaOtter", GUILayout.MaxWidth(75f));

        if (ButtonAndCloseMenu("+100"))
        {
          ScoreEventUtil.AddItemGetCount(ItemList.SEAOTTEREVENTITEM0, 1);
        }
        if (ButtonAndCloseMenu("+500"))
        {
          ScoreEventUtil.AddItemGetCount(ItemList.SEAOTTEREVENTITEM0, 5);
        }
        if (ButtonAndCloseMenu("+1000"))
        {
          ScoreEventUtil.AddItemGetCount(ItemList.SEAOTTEREVENTITEM0, 10);
        }
        if (ButtonAndCloseMenu("+10000"))
        {
          ScoreEventUtil.AddItemGetCount(ItemList.SEAOTTEREVENTITEM0, 100);
        }

        if (ButtonAndCloseMenu("+Reward"))
        {
          PlayerController.AddItemCount(ItemList.SEAOTTEREVENTREWARD, 1);
          PlayerController.AddBoxItemList(ItemList.SEAOTTEREVENTREWARD, 1);
        }

        GUILayout.EndHorizontal();
      }


      // 増築完了
      GUILayout.BeginHorizontal();
      GUILayout.Label("Enhance", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("Reset"))
      {
        // 増築を一気に削除
        foreach (ProcessingFacilityManager f in  GameController.GetAllProcessingFacility())
        {
          // A freshly built save model is applied to every processing facility, then the
          // decoration is refreshed so the visible model matches the cleared data.
          f.SetEnhanceSaveData(new FacilityCommonModel.FacilityEnhanceSaveDataModel());
          f.UpdateEnhanceDecoration();
        }
      }
      if (ButtonAndCloseMenu("All"))
      {
        // 増築を一気に設定
        foreach (ProcessingFacilityManager f in GameController.GetAllProcessingFacility())
        {
          // Builds a save model with level 1 for every ability in that facility's settings, keyed
          // by the ability's integer value as a string, for example "3" → 1.
          FacilityCommonModel.FacilityEnhanceSaveDataModel fe = new FacilityCommonModel.FacilityEnhanceSaveDataModel();
          foreach (FacilityEnhanceUtil.ABILITY ability in FacilityEnhanceUtil.GetFacilitySetting(f.m_ProcessingFacilityItemList).Abilities)
          {
            fe.lv.Add("" + (int)ability, 1);
          }
          f.SetEnhanceSaveData(fe);
          f.UpdateEnhanceDecoration();
        }
      }

      if (ButtonAndCloseMenu("+House"))
      {
        PlayerController.AddItemCount(ItemList.FACILITYENHANCER,1);
        PlayerController.AddBoxItemList(ItemList.FACILITYENHANCER, 1);
      }
      if (ButtonAndCloseMenu("+99"))
      {
        PlayerController.AddItemCount(ItemList.FACILITYBLUEPRINT1, 99);
        PlayerController.AddItemCount(ItemList.FACILITYBLUEPRINT2, 99);
        PlayerController.AddItemCount(ItemList.FACILITYBLUEPRINT3, 99);
        PlayerController.AddItemCount(ItemList.FACILITYENHANCERAREITEM, 99);
      }
      if (ButtonAndCloseMenu("FrameMax"))
      {
        // 增築枠を最大
        for (int i = 0; i < PlayerController.sInstance.m_FacilityCount.Length; i++)
        {
          // Every entry of the facility count array is set to 11.
          PlayerController.sInstance.m_FacilityCount[i] = 11;
        }
      }
      GUILayout.EndHorizontal();

      //花図鑑デバッグ用
      if (FlowerDictionary.sInstance != null)
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("FlowerDictionary", GUILayout.MaxWidth(75f));
        if (ButtonAndCloseMenu("GetAllFlower"))
        {
          // Clears the achievement data, then adds one to the total for each flower parameter by
          // name, so every flower counts as obtained once.
          FlowerBedController.I.Achieve.Clear();
          FlowerParam.Param[] flowerParams = GameController.sInstance.m_FlowerParam.Params;
          foreach (FlowerParam.Param flowerParam in flowerParams)
          {
            FlowerBedController.I.AddTotalCountDictionary(flowerParam.Name, 1);
          }
        }
        if (ButtonAndCloseMenu("CompleteAchieve1"))
        {
          foreach (KeyValuePair<string, FlowerDictionaryModel.Info> kvp in FlowerBedController.I.Achieve)
          {
            // Marks achievement slot 0 as cleared for every flower currently in Achieve; the next
            // button does the same with slot 1.
            kvp.Value.isAchieveClearedList[0] = 1;
          }
        }
        if (ButtonAndCloseMenu("CompleteAchieve2"))
        {
          foreach (KeyValuePair<string, FlowerDictionaryModel.Info> kvp in FlowerBedController.I.Achieve)
          {
            kvp.Value.isAchieveClearedList[1] = 1;
          }
        }
        GUILayout.EndHorizontal();
      }

      GUILayout.BeginHorizontal();
      GUILayout.Label("FishingExp", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("Next"))
      {
        // Adds the gap between the current level's Exp threshold and current experience, then
        // opens the level-up dialog with an empty callback. "Next-1" stops one point short and
        // opens no dialog.
        int len = FishingController.GetFishingLevelParam(FishingController.GetLevel()).Exp;
        int nowExp = FishingController.GetExp();
        FishingController.sInstance.AddExpWithUpdateUI(len - nowExp);
        UIController.OpenFishingLevelUpDialog(() =>  {} );
      }
      if (ButtonAndCloseMenu("Next-1"))
      {
        int len = FishingController.GetFishingLevelParam(FishingController.GetLevel()).Exp;
        int nowExp = FishingController.GetExp();
        FishingController.sInstance.AddExpWithUpdateUI(len - nowExp - 1);
      }
      if (ButtonAndCloseMenu("6"))
      {
        this.ChangeFishingLevel(6);
      }
      if (ButtonAndCloseMenu("7"))
      {
        this.ChangeFishingLevel(7);
      }
      if (ButtonAndCloseMenu("10"))
      {
        this.ChangeFishingLevel(10);
      }
      if (ButtonAndCloseMenu("14"))
      {
        this.ChangeFishingLevel(14);
      }
      if (ButtonAndCloseMenu("15"))
      {
        this.ChangeFishingLevel(15);
      }
      if (ButtonAndCloseMenu("16"))
      {
        this.ChangeFishingLevel(16);
      }
      if (ButtonAndCloseMenu("Max"))
      {
        // Adds up the Exp threshold of every level from the current one upward until no parameter
        // exists. For example, at level 3 with thresholds 100, 200 and 300 for levels 3–5, it adds
        // 600 and then opens the level-up dialog.
        int level = FishingController.GetLevel();
        int exp = 0;
        FishingLevelParam.Param fishLevelParam;
        while (true)
        {
          fishLevelParam = FishingController.GetFishingLevelParam(level);
          if (fishLevelParam == null)
            break;
          exp += fishLevelParam.Exp;
          ++level;
        }
        FishingController.sInstance.AddExpWithUpdateUI(exp);
        UIController.OpenFishingLevelUpDialog(() => { });
      }
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Rod All", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("Break"))
      {
        foreach (KeyValuePair<string, FishingModel.RodInfo> info in FishingController.sInstance.m_RodList)
        {
          // Uses each owned rod as many times as its count at the start of the loop, which brings
          // every rod's count to zero. "Break-1" uses each one count − 1 times, leaving a single
          // use.
          for (int j = info.Value.count, countIndex = 0; countIndex < j; ++countIndex)
          {
            FishingController.UseFishingRod(info.Key);
          }
        }
      }
      if (ButtonAndCloseMenu("Break-1"))
      {
        foreach (KeyValuePair<string, FishingModel.RodInfo> info in FishingController.sInstance.m_RodList)
        {
          int count = info.Value.count;
          for (int countIndex = 0; countIndex < count - 1; ++countIndex)
          {
            FishingController.UseFishingRod(info.Key);
          }
        }
      }
      if (ButtonAndCloseMenu("Repair"))
      {
        foreach (FishingRodParam.Param p in FishingController.sInstance.fishRodParam.Params)
        {
          if (FishingController.sInstance.m_RodList.ContainsKey(p.Name.ToString()))
          {
            // Only rods already in m_RodList are reset to their MaxCount; rods not owned are
            // skipped.
            FishingController.sInstance.m_RodList[p.Name.ToString()].count = p.MaxCount;
          }
        }
      }
      if (ButtonAndCloseMenu("Buy All"))
      {
        foreach (FishingRodParam.Param p in FishingController.sInstance.fishRodParam.Params)
        {
          string rodName = p.Name.ToString();
          if (!FishingController.sInstance.m_RodList.ContainsKey(rodName))
          {
            // Buys only the rods whose names are missing from the owned list, so pressing it again
            // changes nothing.
            FishingController.BuyRod(rodName);
          }
        }
      }
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Bait All", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("+99"))
      {
        foreach (FishingBaitParam.Param p in FishingController.sInstance.fishBaitParam.Params)
        {
          string name = p.ObjectName.ToString();
          // Each bait's object name is turned into its item enum by name; "Lost" adds the negative
          // of the current count, bringing every bait to zero.
          ItemList itemName = GameController.GetItemNameByName(name);
          PlayerController.AddItemCount(itemName, 99);
        }
      }
      if (ButtonAndCloseMenu("Lost"))
      {
        foreach (FishingBaitParam.Param p in FishingController.sInstance.fishBaitParam.Params)
        {
          string name = p.ObjectName.ToString();
          ItemList itemName = GameController.GetItemNameByName(name);
          PlayerController.AddItemCount(itemName, PlayerController.GetItemCount(itemName) * -1);
        }
      }
      if (ButtonAndCloseMenu("Name Plate"))
      {
        if (IsFishNamePlateEnabled)
        {
          IsFishNamePlateEnabled = false;
        }
        else
        {
          IsFishNamePlateEnabled = true;
        }
      }
      GUILayout.EndHorizontal();

      if (EventController.IS_FISHING_CAMPAIGN)
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Fish cm", GUILayout.MaxWidth(75f));
        bool check = false;
        int cm = 0;
        if (ButtonAndCloseMenu("+999"))
        {
          check = true;
          cm = 999;
        }
        if (ButtonAndCloseMenu("+1000"))
        {
          check = true;
          cm = 1000;
        }
        if (ButtonAndCloseMenu("+5000"))
        {
          check = true;
          cm = 5000;
        }
        if (ButtonAndCloseMenu("+10000"))
        {
          check = true;
          cm = 10000;
        }
        if (check)
        {
          check = false;
          // Reads the event model, changes it, and writes it back through the setter so the change
          // reaches the controller. The cm and count rows follow this same pattern.
          FishingModel.Event ev = FishingController.GetFishingEventModel();
          ev.length += cm;
          FishingController.SetFishingEventModel(ev);
        }
        GUILayout.EndHorizontal();
      }
      if (EventController.IS_FISHING_CAMPAIGN)
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Fish Count", GUILayout.MaxWidth(75f));
        bool check = false;
        int cnt = 0;
        if (ButtonAndCloseMenu("+1"))
        {
          check = true;
          cnt = 1;
        }
        if (ButtonAndCloseMenu("+5"))
        {
          check = true;
          cnt = 5;
        }
        if (ButtonAndCloseMenu("+10"))
        {
          check = true;
          cnt = 10;
        }
        if (ButtonAndCloseMenu("+50"))
        {
          check = true;
          cnt = 50;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          check = true;
          cnt = 100;
        }
        if (check)
        {
          check = false;
          FishingModel.Event ev = FishingController.GetFishingEventModel();
          ev.count += cnt;
          FishingController.SetFishingEventModel(ev);
        }
        GUILayout.EndHorizontal();
      }
      GUILayout.BeginHorizontal();
      GUILayout.Label("FishDictionary", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("Delete"))
      {
        // "Delete" replaces the record dictionary with an empty one. The two complete buttons
        // rebuild it with one record per FISH shop item, with size 10 and count 1, and the second
        // also sets all three achievement states.
        FishingController.sInstance.m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();
      }
      if (ButtonAndCloseMenu("Fish Compleate"))
      {
        FishingController.sInstance.m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();
        foreach (ItemListParam.InnerClass p in GameController.GetItemsByShopType(ShopType.FISH))
        {
          FishingModel.FishRecord rd = new FishingModel.FishRecord();
          rd.size = 10;
          rd.count = 1;
          rd.isNew = true;
          FishingController.sInstance.m_FishRecordList[p.ObjectName.ToString()] = rd;
        }
      }
      if (ButtonAndCloseMenu("Achieve Compleate"))
      {
        FishingController.sInstance.m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();
        foreach (ItemListParam.InnerClass p in GameController.GetItemsByShopType(ShopType.FISH))
        {
          FishingModel.FishRecord rd = new FishingModel.FishRecord();
          rd.size = 10;
          rd.count = 1;
          rd.achieve1_state = 1;
          rd.achieve2_state = 1;
          rd.achieve3_state = 1;
          rd.isNew = true;
          FishingController.sInstance.m_FishRecordList[p.ObjectName.ToString()] = rd;
        }
      }
      if (EventFishDictionarySettings.I.IsEventEnable())
      {
        if (ButtonAndCloseMenu("Show EventSaveData"))
        {
          // Logs the raw event dictionary save string stored under the "EventFD" PlayerPrefs key;
          // the next button deletes that key.
          Debug.Log("[event dictionary]savedata:" + PlayerPrefs.GetString("EventFD"));
        }
        if (ButtonAndCloseMenu("Delete EventSaveData"))
        {
          PlayerPrefs.DeleteKey("EventFD");
        }
      }
      GUILayout.EndHorizontal();

      //漁師さんデバッグ
      GUILayout.BeginHorizontal();
      GUILayout.Label("Fishery", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("BreakBoat"))
      {
        if (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.NONE)
        {
          // Only while no fishery run is active (state NONE) is the boat in use set to zero uses
          // and shown broken. "BreakBoat-1" sets it to one use without checking state or texture.
          FisheryController.sInstance.m_BoatList[FisheryController.sInstance.m_UsingBoat.ToString()].count = 0;
          FisheryController.GetUsingBoatComponent().SetActiveBrokenTexture(true);
        }
      }
      if (ButtonAndCloseMenu("BreakBoat-1"))
      {
        FisheryController.sInstance.m_BoatList[FisheryController.sInstance.m_UsingBoat.ToString()].count = 1;
      }
      GUILayout.EndHorizontal();

      //ミッションデバッグ
      GUILayout.BeginHorizontal();
      GUILayout.Label("Mission", GUILayout.MaxWidth(75f));
      if (ButtonAndCloseMenu("Delete"))
      {
        MissionController.I.Delete();
      }
      if (ButtonAndCloseMenu("AllClear"))
      {
        MissionController.I.AllCrear();
      }
      GUILayout.EndHorizontal();

      if (EventController.IsFlowerPointEventEnable())
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Flower P", GUILayout.MaxWidth(75f));
        bool check = false;
        int cnt = 0;
        if (ButtonAndCloseMenu("0"))
        {
          check = true;
          cnt = 0;
        }
        if (ButtonAndCloseMenu("+1"))
        {
          check = true;
          cnt = 1;
        }
        if (ButtonAndCloseMenu("+99"))
        {
          check = true;
          cnt = 99;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          check = true;
          cnt = 100;
        }
        if (ButtonAndCloseMenu("+200"))
        {
          check = true;
          cnt = 200;
        }
        if (ButtonAndCloseMenu("+300"))
        {
          check = true;
          cnt = 300;
        }
        if (ButtonAndCloseMenu("+500"))
        {
          check = true;
          cnt = 500;
        }
        if (ButtonAndCloseMenu("+1000"))
        {
          check = true;
          cnt = 1000;
        }

        if (check)
        {
          check = false;
          // "0" resets the event save through Initialize with the event key. Any other button adds
          // its points and raises count by one per press, whatever the amount, then refreshes the
          // currency label.
          if (cnt == 0)
          {
            FlowerPointEventController.I.Initialize(EventController.FLOWER_POINT_EVENT.key);
          }
          else
          {
            FlowerPointEventController.I.m_SaveData.point += cnt;
            ++FlowerPointEventController.I.m_SaveData.count;
            EventCurrencyCounterManager.sInstance.SetEventCurrencyText(FlowerPointEventController.I.m_SaveData.point.ToString());
          }
        }
        GUILayout.EndHorizontal();
      }

      if (ItemGetCountEventUtil.IsXmas2015EventEnable())
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Halloween", GUILayout.MaxWidth(75f));
        bool check = false;
        int cnt = 0;
        if (ButtonAndCloseMenu("0"))
        {
          check = true;
          cnt = 0;
        }
        if (ButtonAndCloseMenu("+1"))
        {
          check = true;
          cnt = 1;
        }
        if (ButtonAndCloseMenu("+99"))
        {
          check = true;
          cnt = 99;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          check = true;
          cnt = 100;
        }
        if (ButtonAndCloseMenu("+200"))
        {
          check = true;
          cnt = 200;
        }
        if (ButtonAndCloseMenu("+300"))
        {
          check = true;
          cnt = 300;
        }
        if (ButtonAndCloseMenu("+500"))
        {
          check = true;
          cnt = 500;
        }
        if (ButtonAndCloseMenu("+1000"))
        {
          check = true;
          cnt = 1000;
        }
        if (check)
        {
          check = false;
          // Shown when IsXmas2015EventEnable is true; it adds the chosen amount to the
          // HALLOWEENCANDY get count, where "0" passes 0.
          ItemGetCountEventUtil.AddItemGetCount(ItemList.HALLOWEENCANDY, cnt);
        }
        GUILayout.EndHorizontal();
      }

      if (EventController.IsExplorerPointEventEnable())
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Explorer P", GUILayout.MaxWidth(75f));
        bool check = false;
        int cnt = 0;
        if (ButtonAndCloseMenu("0"))
        {
          check = true;
          cnt = 0;
        }
        if (ButtonAndCloseMenu("+1"))
        {
          check = true;
          cnt = 1;
        }
        if (ButtonAndCloseMenu("+99"))
        {
          check = true;
          cnt = 99;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          check = true;
          cnt = 100;
        }
        if (ButtonAndCloseMenu("+200"))
        {
          check = true;
          cnt = 200;
        }
        if (ButtonAndCloseMenu("+300"))
        {
          check = true;
          cnt = 300;
        }
        if (ButtonAndCloseMenu("+500"))
        {
          check = true;
          cnt = 500;
        }
        if (ButtonAndCloseMenu("+1000"))
        {
          check = true;
          cnt = 1000;
        }

        if (check)
        {
          check = false;
          if (cnt == 0)
          {
            ExplorerPointEventController.I.Initialize(EventController.EXPLORER_POINT_EVENT.key);
          }
          else
          {
            ExplorerPointEventController.I.m_SaveData.point += cnt;
            ++ExplorerPointEventController.I.m_SaveData.count;
            EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point.ToString());
          }
        }
        GUILayout.EndHorizontal();
      }
      if (EventController.IsFunassyiPearEventEnable())
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Funashi C", GUILayout.MaxWidth(75f));
        bool check = false;
        int cnt = 0;
        if (ButtonAndCloseMenu("=0"))
        {
          check = true;
          cnt = 0;
        }
        if (ButtonAndCloseMenu("+99"))
        {
          check = true;
          cnt = 99;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          check = true;
          cnt = 100;
        }
        if (ButtonAndCloseMenu("+99999"))
        {
          check = true;
          cnt = 99999;
        }

        if (check)
        {
          check = false;
          if (cnt == 0)
          {
            // "=0" subtracts the current pear count. Other buttons add to both the count and its
            // TOTAL counterpart, so spending later does not reduce the total. The label is
            // refreshed in either case, and the PKids row below follows the same rules.
            PlayerController.AddItemCount(ItemList.PEARFUNASSYI, -PlayerController.GetItemCount(ItemList.PEARFUNASSYI));
          }
          else
          {
            PlayerController.AddItemCount(ItemList.PEARFUNASSYI, cnt);
            PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, cnt);
          }
          EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
        }
        GUILayout.EndHorizontal();
      }

      if (EventController.IsPKidsCoinTradeEnable())
      {
        GUILayout.BeginHorizontal();
        GUILayout.Label("PKids C", GUILayout.MaxWidth(75f));
        bool check = false;
        int cnt = 0;
        if (ButtonAndCloseMenu("=0"))
        {
          check = true;
          cnt = 0;
        }
        if (ButtonAndCloseMenu("+99"))
        {
          check = true;
          cnt = 99;
        }
        if (ButtonAndCloseMenu("+100"))
        {
          check = true;
          cnt = 100;
        }
        if (ButtonAndCloseMenu("+99999"))
        {
          check = true;
          cnt = 99999;
        }

        if (check)
        {
          check = false;
          if (cnt == 0)
          {
            PlayerController.AddItemCount(ItemList.PKIDSCOIN, -PlayerController.GetItemCount(ItemList.PKIDSCOIN));
          }
          else
          {
            PlayerController.AddItemCount(ItemList.PKIDSCOIN, cnt);
            PlayerController.AddItemCount(ItemList.PKIDSCOINTOTAL, cnt);
          }
          EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PKIDSCOIN).ToString());
        }
        GUILayout.EndHorizontal();
      }

      GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Cat", GUILayout.MaxWidth(75f));
        int catCount = 0;
        // The buyable cap is fetched again only when the player level differs from the cached one.
        if (m_CachedPlayerLevel != PlayerController.GetLevel())
        {
          m_CachedPlayerLevel = PlayerController.GetLevel();
          m_CachedBuyableNyankoCount = PlayerController.I.GetMaxWorker();
        }
        if (ButtonAndCloseMenu("+1"))
        {
          catCount = 1;
        }
        if (ButtonAndCloseMenu("+10"))
        {
          catCount = 10;
        }
        if (ButtonAndCloseMenu("+50"))
        {
          catCount = 50;
        }
        if (ButtonAndCloseMenu("MAX"))
        {
          // MAX buys up to the cap: with a cap of 30 and 24 cats, it buys 6. If there are already
          // more cats than the cap, the value is negative and the loop below runs zero times.
          catCount = m_CachedBuyableNyankoCount - PlayerController.GetAllCatCount();
        }
        Vector3 pos;
        // Every purchased cat is placed at one spot, derived from the camera position through
        // NormalizePosition.
        pos = CharacterStateBase.NormalizePosition(GameCamera.Position);
        for (int i = 0; i < catCount; i++)
        {
          var character = CatController.PurchaseNewCat();
          character.transform.localPosition = pos;
        }

        // The Remove button is drawn only while no cat is working.
        if (PlayerController.GetWarkingCatCount() == 0)
        {
            if (ButtonAndCloseMenu("Remove"))
            {
                CatController.DebugRemoveNeetCat();
            }
        }

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Cat Jump To Center");

        int jumpCount = 0;
        if (ButtonAndCloseMenu("x1"))
        {
          jumpCount = 1;
        }

        if (ButtonAndCloseMenu("x5"))
        {
          jumpCount = 5;
        }

        if (ButtonAndCloseMenu("xAllFreeCat"))
        {
          // -1 is passed for the all-free-cats button; 0 means no button was pressed.
          jumpCount = -1;
        }

        if (jumpCount != 0)
        {
          CatController.JumpFreeCat(jumpCount, GameCamera.Position);
        }
        GUILayout.EndHorizontal();
      GUILayout.EndVertical();

      GUILayout.BeginVertical();
      GUILayout.BeginHorizontal();
      GUILayout.Label("Other");
      if (ButtonAndCloseMenu("Deco +100"))
      {
        ItemList Item = ItemList.SUNFLOWERSHOWER;
        string Name = Item.ToString();
        // Places up to 100 copies of the prefab. Each pass strips "(Clone)" from the name, asks
        // for currently free coordinates, takes the first one, and registers the object on the
        // map.
        var g = GameController.sInstance.GetItemPrefab(Name);
        for (int i = 0; i < 100; i++)
        {
          var gamenyanko1 = UnityEngine.Object.Instantiate(g);
          gamenyanko1.transform.name = gamenyanko1.transform.name.Replace("(Clone)", string.Empty);
          List<Vector2Int> coordList = MapController.sInstance.GetTransientPuttableCoords(false);


          // When no free coordinate remains, the loop stops, even if fewer than 100 have been
          // placed; the instance made in that pass is left unplaced.
          if (coordList.Count <= 0)
          {
            break;
          }

          // Always the first free coordinate, despite the variable's name.
          Vector2Int pickRandomCoord = coordList[0];

          //親設定
          gamenyanko1.transform.parent = GameObject.Find("Game").transform;
          //フィールド初期化
          ObjectManager oManager = gamenyanko1.GetComponent<ObjectManager>();
          if (oManager != null)
          {
            oManager.m_Coord = pickRandomCoord;
            oManager.m_Item = Item;
            oManager.m_ObjectType = (int)Item;
            oManager.m_OldCoord = Vector2Int.minValue;
            oManager.SetOnMap(pickRandomCoord);
            // Recomputes the free coordinates after each placement, so the next pass does not pick
            // the cell just taken.
            MapController.sInstance.SetTransientPuttableCoords();
          }
        }
      }
      if (ButtonAndCloseMenu("Field + 100"))
      {
        ItemList Item = ItemList.FIELD;
        string Name = Item.ToString();
        var g = GameController.sInstance.GetItemPrefab(Name);

        // Same procedure as "Deco +100" with the FIELD item.
        for (int i = 0; i < 100; i++)
        {
          var gamenyanko1 = UnityEngine.Object.Instantiate(g);
          gamenyanko1.transform.name = gamenyanko1.transform.name.Replace("(Clone)", string.Empty);
          List<Vector2Int> coordList = MapController.sInstance.GetTransientPuttableCoords(false);

          if (coordList.Count <= 0)
          {
            break;
          }

          Vector2Int pickRandomCoord = coordList[0];

          //親設定
          gamenyanko1.transform.parent = GameObject.Find("Game").transform;
          //フィールド初期化
          ObjectManager oManager = gamenyanko1.GetComponent<ObjectManager>();
          if (oManager != null)
          {
            oManager.m_Coord = pickRandomCoord;
            oManager.m_Item = Item;
            oManager.m_ObjectType = (int)Item;
            oManager.m_OldCoord = Vector2Int.minValue;
            oManager.SetOnMap(pickRandomCoord);
            MapController.sInstance.SetTransientPuttableCoords();
          }
        }
      }
      if (ButtonAndCloseMenu("All Extend"))
      {
        // Extends the bridge and the staircase only if their objects are active, skipping the wait
        // each time. If any named object cannot be found, Find returns null and the chain throws.
        ExtendFieldManager efield = GameObject.Find("BackGround").transform.Find("BrokenBridgeBase").GetComponent<ExtendFieldManager>();
        if (efield.gameObject.activeInHierarchy)
        {
          efield.RequestStartExtend();
          efield.SkipTime();
        }

        efield = GameObject.Find("BackGround").transform.Find("BrokenStaircaseBase").GetComponent<ExtendFieldManager>();
        if (efield.gameObject.activeInHierarchy)
        {
          efield.RequestStartExtend();
          efield.SkipTime();
        }

        //草
        for (int i = 0; i < 6; i++)
        {
          string post = "Kanban_" + i;
          //ゲームのオブジェクトからすでに配置されている増築ティーを検索
          efield = GameObject.Find("Game").transform.Find("BushBox(Clone)/" + post).GetComponent<ExtendFieldManager>();
          // Repeats extend and skip for each of the bush signs Kanban_0 to Kanban_5 until that
          // sign's object turns inactive.
          while( efield.gameObject.activeInHierarchy ) {
            efield.RequestStartExtend();
            efield.SkipTime();
          }
        }

        //釣りポイント増築
        var brokenFishingObject = GameObject.Find("Game").transform.Find("FishingPointLocater/BrokenFishingPoint").GetComponent<BrokenFishingObject>();
        // The broken fishing point's extension is started and finished at once without an active
        // check.
        var extendBuildingObject = brokenFishingObject.GetComponent<ExtendBuildingObject>();

        extendBuildingObject.StartExtend();
        extendBuildingObject.SkipTime();
      }
      if (ButtonAndCloseMenu("Tree Rock"))
      {
        // Every child of TreeBox and RockBox plays its removal sequence: trees are reserved for
        // destruction, chopped and felled; rocks are reserved, emit particles and start
        // destruction.
        var t_trans = GameObject.Find("Game").transform.Find("TreeBox");
        foreach (Transform child in t_trans)
        {
          var item = child.GetComponent<ObstacleTreeManager>();
          item.DestroyReserve();
          item.SetChopAction();
          item.SetFallsDownAction(true);
        }
        t_trans = GameObject.Find("Game").transform.Find("RockBox");
        foreach (Transform child in t_trans)
        {
          var item = child.GetComponent<RockManager>();
          item.DestroyReserve();
          item.CreateParticle();
          item.DestroyStart();
        }

      }

      if (ButtonAndCloseMenu("ByeBye 1"))
      {
          ShopLineManager.sInstance.ByeByeAllCat();
          // Sends every cat away and advances the time offset by 10 minutes in the same
          // 10^7-per-second units as the Time row (6 × 10^9). The 10L literal keeps the product in
          // long, since it exceeds the int range.
          GameController.sInstance.m_DeltaTime += 10L * 60 * 1000 * 1000 * 10;
          
      }
      if(ButtonAndCloseMenu("ByeBye 2") )
      {
          CustomerManager.sInstance.ByeByeAllCat();
          GameController.sInstance.m_DeltaTime += 10L * 60 * 1000 * 1000 * 10;
      }
      GUILayout.EndHorizontal();
      GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Item");
        if (!m_isShowItemList)
        {
          // open
          if (GUILayout.Button("Show ItemList", GUILayout.Width(200), GUILayout.Height(30)))
          {
            m_isShowItemList = true;
          }
        }
        else
        {
          m_ItemScrollViewVector = GUILayout.BeginScrollView(m_ItemScrollViewVector, GUILayout.Width(200), GUILayout.Height(150));
          // close
          if (GUILayout.Button("Hide ItemList", GUILayout.Width(200), GUILayout.Height(30)))
          {
            m_isShowItemList = false;
          }

          // With an empty filter, the grid shows every item and m_ItemSelected indexes m_ItemTexts
          // directly.
          if (string.IsNullOrEmpty(countString))
          {
            m_ItemSelected = GUILayout.SelectionGrid(m_ItemSelected, m_ItemTexts.ToArray(), 1);
          }
          else
          {
            // Case-sensitive substring filter. The selected item is looked up in the filtered
            // array; if it is absent, index 0 (the first match) is used.
            string[] filteredTexts = m_ItemTexts.Where(s => s.IndexOf(countString) >= 0).ToArray();
            if (filteredTexts.Length > 0)
            {
              // 選択中のアイテムで絞り込んだ一覧に存在しない場合は 0 にする
              int index = System.Array.IndexOf(filteredTexts, m_ItemTexts[m_ItemSelected]);
              if (index < 0) index = 0;
              // 絞り込んだ一覧で選択させる
              index = GUILayout.SelectionGrid(index, filteredTexts, 1);
              // 選択中アイテム更新
              if (index < 0) index = 0;
              // The grid's choice in the filtered array is mapped back to its position in the full
              // list, so m_ItemSelected always indexes m_ItemTexts.
              m_ItemSelected = m_ItemTexts.IndexOf(filteredTexts[index]);
            }
          }
          GUILayout.EndScrollView();
        }

      GUILayout.BeginVertical();
      // Text typed here is both the list filter above and the amount for ADD below.
      countString = GUILayout.TextField(countString);
        if (GUILayout.Button("+1"))
        {
          // The selected name is parsed back into the enum. Decoration parts are also added to the
          // box list so they can be placed.
          ItemList itemAddName1 = (ItemList)System.Enum.Parse(typeof(ItemList), m_ItemTexts[m_ItemSelected]);
          PlayerController.AddItemCount(itemAddName1, 1);
          if (ItemUtility.IsDecopart(itemAddName1))
            PlayerController.AddBoxItemList(itemAddName1, 1);
        }
        if (GUILayout.Button("+10"))
        {
          ItemList itemAddName10 = (ItemList)System.Enum.Parse(typeof(ItemList), m_ItemTexts[m_ItemSelected]);
          PlayerController.AddItemCount(itemAddName10, 10);
          if (ItemUtility.IsDecopart(itemAddName10))
            PlayerController.AddBoxItemList(itemAddName10, 10);
        }
        if (GUILayout.Button("+100"))
        {
          ItemList itemAddName100 = (ItemList)System.Enum.Parse(typeof(ItemList), m_ItemTexts[m_ItemSelected]);
          PlayerController.AddItemCount(itemAddName100, 100);
          if (ItemUtility.IsDecopart(itemAddName100))
            PlayerController.AddBoxItemList(itemAddName100, 100);
        }
        if (GUILayout.Button("+1000"))
        {
          ItemList itemAddName1000 = (ItemList)System.Enum.Parse(typeof(ItemList), m_ItemTexts[m_ItemSelected]);
          PlayerController.AddItemCount(itemAddName1000, 1000);
          if (ItemUtility.IsDecopart(itemAddName1000))
            PlayerController.AddBoxItemList(itemAddName1000, 1000);
        }
      GUILayout.EndVertical();


      GUILayout.BeginVertical();
        if (GUILayout.Button("ADD"))
        {
          int count = 0;
          // A blank or non-numeric amount falls back to 10; a negative number is accepted and
          // removes items.
          if (!int.TryParse(countString, out count)) count = 10;
          ItemList itemAddName10 = (ItemList)System.Enum.Parse(typeof(ItemList), m_ItemTexts[m_ItemSelected]);
          PlayerController.AddItemCount(itemAddName10, count);
          // Unlike the fixed buttons, ADD puts only 1 into the box list for decoration, non-season
          // and season shop types, whatever the count.
          if(GameController.sInstance.m_ItemList.Param[(int)itemAddName10].ShopType == ShopType.DECORATION
            || GameController.sInstance.m_ItemList.Param[(int)itemAddName10].ShopType == ShopType.NONSEASON
            || GameController.sInstance.m_ItemList.Param[(int)itemAddName10].ShopType == ShopType.SEASON)
          {
            PlayerController.AddBoxItemList(itemAddName10, 1);
          }
        }

        if (ButtonAndCloseMenu("ALL 99"))
        {
          // The item table is indexed by the enum's integer value, so its order must match
          // ItemList. NONE and CDP_MAIN items are skipped.
          foreach (ItemList itemName in System.Enum.GetValues(typeof(ItemList)))
          {
            if (itemName == ItemList.NONE) continue;
            if (GameController.sInstance.m_ItemList.Param[(int)itemName].ShopType == ShopType.CDP_MAIN) continue;

            PlayerController.AddItemCount(itemName, 99);
            if (ItemUtility.IsDecopart(itemName))
              PlayerController.AddBoxItemList(itemName, 99);
          }
        }
        if (ButtonAndCloseMenu("SILO 999"))
        {
          foreach (var item in GameController.sInstance.m_ItemList.Param)
          {
            // The silo and barn flags of each table entry choose the items raised by 999.
            if (item.IsSiloItem)
            {
              PlayerController.AddItemCount(item.ObjectName, 999);
            }
          }
        }
        if (ButtonAndCloseMenu("BARN 999"))
        {
          foreach (var item in GameController.sInstance.m_ItemList.Param)
          {
            if (item.IsBarnItem)
            {
              PlayerController.AddItemCount(item.ObjectName, 999);
            }
          }
        }
        if (ButtonAndCloseMenu("TOOL 999"))
        {
          PlayerController.AddItemCount(ItemList.PICKAX, 999);
          PlayerController.AddItemCount(ItemList.AX, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDSPRINGNORMAL, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDSPRINGGOOD, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDSPRINGBEST, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDSUMMERNORMAL, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDSUMMERGOOD, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDSUMMERBEST, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDAUTUMNNORMAL, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDAUTUMNGOOD, 999);
          PlayerController.AddItemCount(ItemList.FLORISTSEEDAUTUMNBEST, 999);
          PlayerController.AddItemCount(ItemList.EXPLORERSCOOP, 999);
          PlayerController.AddItemCount(ItemList.EXPLORERSCOOPGOOD, 999);
          PlayerController.AddItemCount(ItemList.EXPLORERSCOOPBEST, 999);
        }
        if (ButtonAndCloseMenu("Decoparts Delete"))
        {
          foreach (ItemList itemName in System.Enum.GetValues(typeof(ItemList)))
          {
            // Skips NONE, silo and barn items, zeroes every other count, and also removes
            // decoration-type items (including CDP_MAIN) from the box.
            if (itemName == ItemList.NONE || GameController.sInstance.m_ItemList.Param[(int)itemName].IsSiloItem || GameController.sInstance.m_ItemList.Param[(int)itemName].IsBarnItem) continue;

            int count = PlayerController.GetItemCount(itemName);
            PlayerController.AddItemCount(itemName, -count);
            if ( GameController.sInstance.m_ItemList.Param[ (int)itemName ].ShopType == ShopType.DECORATION || GameController.sInstance.m_ItemList.Param[ (int)itemName ].ShopType == ShopType.SEASON 
              || GameController.sInstance.m_ItemList.Param[ (int)itemName ].ShopType == ShopType.NONSEASON
              || GameController.sInstance.m_ItemList.Param[ (int)itemName ].ShopType == ShopType.CDP_MAIN) {
              PlayerController.GetBox().Remove(itemName);
            }
          }
        }

      if (ButtonAndCloseMenu("Silo Barn Delete"))
      {
        foreach(var item in GameController.sInstance.m_ItemList.Param)
        {
          if (item.IsBarnItem)
          {
            PlayerController.AddItemCount(item.ObjectName, -1 * PlayerController.GetItemCount(item.ObjectName));
          }
          if (item.IsSiloItem)
          {
            PlayerController.AddItemCount(item.ObjectName, -1 * PlayerController.GetItemCount(item.ObjectName));
          }
        }
      }

        if (ButtonAndCloseMenu("All Delete"))
        {
          // Zeroes every item except NONE and removes each one from the box as well.
          foreach (ItemList itemName in System.Enum.GetValues(typeof(ItemList)))
          {
            if (itemName == ItemList.NONE) continue;
            int count = PlayerController.GetItemCount(itemName);
            PlayerController.AddItemCount(itemName, -count);

            PlayerController.GetBox().Remove(itemName);
          }
        }

      GUILayout.EndVertical();
      GUILayout.EndHorizontal();


      GUILayout.BeginHorizontal();
      GUILayout.Label("ようふく");
      GUILayout.BeginVertical();
        if (!m_isShowAccessoryList)
        {
          if (GUILayout.Button("Change Select List", GUILayout.Width(220), GUILayout.Height(25)))
          {
            m_isShowAccessoryList = true;
          }
          // Number entry mode. Enum.Parse accepts an enum name or a numeric string. A name that
          // cannot be parsed throws and is swallowed, leaving the previous selection unchanged.
          string newString = GUILayout.TextField(m_accessoryNo, GUILayout.Width(220), GUILayout.Height(20));
          if (newString != m_accessoryNo)
          {
            m_accessoryNo = newString;
            //番号
            if (!string.IsNullOrEmpty(m_accessoryNo))
            {
              //変更
              ItemList itemList = ItemList.NONE;
              try
              {
                // A parsed value not in the accessory list gives -1 from IndexOf, and the label
                // then shows the not-found text.
                itemList = (ItemList)System.Enum.Parse(typeof(ItemList), m_accessoryNo);
                string itemName = itemList.ToString();
                m_AccessorySelected = System.Array.IndexOf(m_AllAccessoryTexts, itemName);
              }
              catch (System.Exception) { }
            }
          }
          GUILayout.Label(m_AccessorySelected >= 0 ? m_AllAccessoryTexts[m_AccessorySelected] : "[ERROR]ItemList not Found.");
        }
        else
        {
          if (GUILayout.Button("Change Set No", GUILayout.Width(220), GUILayout.Height(25)))
          {
            m_isShowAccessoryList = false;
          }
          m_AccessoryScrollViewVector = GUILayout.BeginScrollView(m_AccessoryScrollViewVector, GUILayout.Width(220), GUILayout.Height(150));
          {
            // List mode shows only the recent accessories. If the current selection is not among
            // them, the grid starts with nothing selected (-1).
            var before = -1;
            var itemCount = -1;
            if (m_AccessorySelected >= 0)
            {
              before = m_newAccessoryList.IndexOf(m_AllAccessoryTexts[m_AccessorySelected]);
            }
            if (before == -1)
            {
              //新着アイテムリストに選択しているアイテムがない場合は未選択の状態にしている
              itemCount = GUILayout.SelectionGrid(itemCount, m_newAccessoryList.ToArray(), 1);
            }
            else
            {
              itemCount = GUILayout.SelectionGrid(before, m_newAccessoryList.ToArray(), 1);
            }
              //選択しているアイテムが変更したら、選択するアイテム番号を変更する
            if (itemCount != before)
            {
                // Fires only when the grid returns a different index than before. The chosen
                // recent name is found again in the full sorted list so the selection stays an
                // index into m_AllAccessoryTexts.
                m_AccessorySelected = System.Array.IndexOf(m_AllAccessoryTexts, m_newAccessoryList[itemCount]);
            }
          }
          GUILayout.EndScrollView();
        }
      GUILayout.EndVertical();

      GUILayout.BeginVertical();
        // The && check runs after the button call, so with no valid selection the press still
        // closes the menu but sets nothing.
        if (ButtonAndCloseMenu("Set") && m_AccessorySelected >= 0)
        {
          var acc = AccessoryResourceHolder.I.GetAccessoryResource(m_AllAccessoryTexts[m_AccessorySelected]);
          var info = acc.GetComponent<WearAccessoryInfo>();
          foreach (Character character in CatController.GetAllCat())
          {
            // For each cat, any accessory in the same part as the new one is removed first, then
            // the new one is worn.
            character.m_AccessoryManager.UnSetSamePart(info);
            character.m_AccessoryManager.SetWearAccessory(m_AllAccessoryTexts[m_AccessorySelected]);
          }
        }
        if (ButtonAndCloseMenu("Unset All"))
        {
          foreach (Character character in CatController.GetAllCat())
          {
            character.m_AccessoryManager.UnSetAccessoryAll();
          }
        }
        if (ButtonAndCloseMenu("Random"))
        {
          foreach (Character character in CatController.GetAllCat())
          {
            // Removes everything from each cat, then puts on one random head entry and one random
            // body entry.
            character.m_AccessoryManager.UnSetAccessoryAll();
            character.m_AccessoryManager.SetWearAccessory(m_HeadAccessoryTexts[UnityEngine.Random.Range(0, m_HeadAccessoryTexts.Count<string>() - 1)]);
            character.m_AccessoryManager.SetWearAccessory(m_BodyAccessoryTexts[UnityEngine.Random.Range(0, m_BodyAccessoryTexts.Count<string>() - 1)]);
          }
        }
        if (ButtonAndCloseMenu("Get All"))
        {
          foreach( var itemInfo in GameController.sInstance.m_ItemList.Param )
          {
            if( itemInfo.ShopType == ShopType.ACCESSORIES_BUYABLE ||
                itemInfo.ShopType == ShopType.ACCESSORIES_NONBUYABLE )
            {
              // Gives one of each accessory item the player has none of; owned accessories are
              // left at their current count.
              if( PlayerController.GetItemCount( itemInfo.ObjectName ) == 0 )
              {
                PlayerController.AddItemCount( itemInfo.ObjectName, 1 );
              }
            }
          }
        }
        if (ButtonAndCloseMenu("Remove All"))
        {
          foreach( var itemInfo in GameController.sInstance.m_ItemList.Param )
          {
            if( itemInfo.ShopType == ShopType.ACCESSORIES_BUYABLE ||
                itemInfo.ShopType == ShopType.ACCESSORIES_NONBUYABLE )
            {
              if( PlayerController.GetItemCount( itemInfo.ObjectName ) > 0 )
              {
                int removeCount = PlayerController.GetItemCount( itemInfo.ObjectName );
                PlayerController.AddItemCount( itemInfo.ObjectName, (removeCount * -1) );
              }
            }
          }
        }
      GUILayout.EndVertical();
      GUILayout.EndHorizontal();

      // Splits elapsed play time into hours, minutes and seconds. For example, 3725 s gives 1h,
      // (3725 − 3600)/60 = 2m, and 125 − 120 = 5s.
      int time = (int)Time.time;
      int h = time / 3600;
      int m = (time - h * 3600) / 60;
      int s = time - h * 3600 - m * 60;
      GUILayout.BeginHorizontal();
      GUILayout.Label("Time");
      GUILayout.Label(h + "h  " + m + "m  " + s + "s");
      GUILayout.EndHorizontal();

      #region WEBデバッグ

      GUILayout.BeginHorizontal();
      GUILayout.Label("Web");
      if (GUILayout.Button("My"))
      {
        // These web buttons use plain GUILayout.Button, so they keep the menu open and do not
        // change InputEnabled.
        WebRequest.sInstance.GetUserData();
      }
      if (GUILayout.Button("Age"))
      {
        WebRequest.sInstance.GetUserAge(
          (UserAgeMyModel) => {
            Debug.Log("success");
          },
          () => { Debug.Log("failed"); });
      }
      if (GUILayout.Button("SetAge"))
      {
        WebRequest.sInstance.UpdateUserAge(1990, 1,
          (UserAgeUpdateBirthdayModel) => {
            Debug.Log("success");
          },
          () => { Debug.Log("failed"); });
      }
      if (GUILayout.Button("WebView"))
      {
        UIController.OpenWebView("/help/terms");
      }
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Web2");
      if (GUILayout.Button("ErrorCookie"))
      {
        WebRequest.sInstance.ErrorCookie();
      }
      if (GUILayout.Button("Advanced"))
      {
        WebRequest.sInstance.GetAdvancedStatus(null);
      }
      if (GUILayout.Button("SetIslandDeco"))
      {
        WebRequest.sInstance.SetIslandDeco(1, "1000", 0);
      }
      if (GUILayout.Button("IslandName"))
      {
        WebRequest.sInstance.ChangeIslandName("test:" + UnityEngine.Random.Range(0, 1000).ToString());
      }
      if (GUILayout.Button("getisland"))
      {
        WebRequest.sInstance.GetFriendIslandData(150, result => { }, () => { });
      }
      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
      // Shows the user ID, the stored build-date field and the current host type of the networking
      // credentials.
      GUILayout.Label("UserId:"+ PlayerController.GetUserId() + "   BuildDate:" + m_JenkinsBuildDate + "   " + Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.hostType.ToString());
      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
      GUILayout.Label("Cookie:" + CookieManager.GetCookie());
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
        GUILayout.Label("！！！触るな危険！！！", GUILayout.Width(75f));
        if(GUILayout.Button( "MemAlloc" ))
        {
          // Allocates 1 GiB (1024³ bytes). Adding it to memoryReference keeps it reachable so the
          // garbage collector cannot free it.
          byte[] block = new byte[ 1024 * 1024 * 1024 ];
          memoryReference.Add( block );
        }
        if(GUILayout.Button( "UnityQuit" ))
        {
          Native.ProcessKillCommit();
        }
        if(GUILayout.Button( "Break Save & UnityQuit" ))
        {
          // Overwrites the "savedata" PlayerPrefs key with a fixed string, saves, clears the
          // load-finished flag, and ends the process.
          PlayerPrefs.SetString( "savedata", "hoge{lag-mva@;" );
          PlayerPrefs.Save();
          SaveDataManager.LoadFinishFlag = false;

          Native.ProcessKillCommit();
        }
        if(GUILayout.Button( "Delete SaveData & Quit" ))
        {
          // PlayerPrefsのKey削除
          PlayerPrefs.DeleteKey( "SaveData_" + Property.SAVE_VERSION );
          PlayerPrefs.DeleteKey( "SystemSaveData_10" ); // プレイヤーNo
          // DeleteAll removes every PlayerPrefs key, including the two deleted just before.
          PlayerPrefs.DeleteAll();

          // キャッシュ削除
          string path = Application.persistentDataPath;
          // Directory.GetFiles lists only top-level files, so the subfolders of the persistent and
          // temporary-cache folders and their contents remain.
          foreach( string filePath in Directory.GetFiles( path ) )
          {
            File.Delete( filePath );
          }
          path = Application.temporaryCachePath;
          foreach( string filePath in Directory.GetFiles( path ) )
          {
            File.Delete( filePath );
          }

          // ロードフラグを削除
          SaveDataManager.LoadFinishFlag = false;
          CookieManager.SetCookie( string.Empty );
          Native.ProcessKillCommit();
        }
      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
      GUILayout.Label("Break SaveData", GUILayout.Width(75f));
      // Each pair shows "Disable" while its flag is set and the flag name while it is clear, so
      // the button always flips that one static flag.
      if (IsWriteSaveData_Common)
      {
        if (GUILayout.Button("Disable"))
        {
          IsWriteSaveData_Common = false;
        }
      }
      else
      {
        if (GUILayout.Button("Common"))
        {
          IsWriteSaveData_Common = true;
        }
      }
      if (IsWriteSaveData_Island1)
      {
        if (GUILayout.Button("Disable"))
        {
          IsWriteSaveData_Island1 = false;
        }
      }
      else
      {
        if (GUILayout.Button("Island 1"))
        {
          IsWriteSaveData_Island1 = true;
        }
      }

      if (IsWriteSaveData_Island2)
      {
        if (GUILayout.Button("Disable"))
        {
          IsWriteSaveData_Island2 = false;
        }
      }
      else
      {
        if (GUILayout.Button("Island 2"))
        {
          IsWriteSaveData_Island2 = true;
        }
      }
        if(GUILayout.Button( "Puzzle" ))
        {
          // Empties the puzzle list in the loaded common save data when puzzle data exists.
          SaveDataModel_2 save = SaveDataManager.GetSaveData();
          if(save.m_commonData.puzzleData != null)
          {
            save.m_commonData.puzzleData.puzzleList.Clear();
          }
        }
      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
      GUILayout.Label("Network Error", GUILayout.Width(75f));
      if (IsSwitchError)
      {
        if (GUILayout.Button("Disable"))
        {
          IsSwitchError = false;
        }
      }
      else
      {
        if (GUILayout.Button("Switch"))
        {
          IsSwitchError = true;
        }
      }
      if (IsLoadError)
      {
        if (GUILayout.Button("Disable"))
        {
          IsLoadError = false;
        }
      }
      else
      {
        if (GUILayout.Button("Load"))
        {
          IsLoadError = true;
        }
      }

      if (IsResError)
      {
        if (GUILayout.Button("Disable"))
        {
          IsResError = false;
        }
      }
      else
      {
        if (GUILayout.Button("Res"))
        {
          IsResError = true;
        }
      }

      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
      GUILayout.Label("Move Island");
      friendUID = GUILayout.TextField(friendUID);
      if (GUILayout.Button("Move"))
      {
        var data = new FriendListDetailModel();
        // Int32.Parse throws on an empty or non-numeric entry. The other fields of the friend
        // record are placeholder values passed to MoveIsland.
        data.userId = Int32.Parse(friendUID);
        data.name = "Sample";
        data.likeCount = 0;
        data.lv = 100;
        data.shopLv = 5;
        data.extendFieldLv = 6;
        data.address = string.Empty;
        FriendIslandController.MoveIsland(friendUID, data, false);
      }
      GUILayout.EndHorizontal();
      #endregion

      #region とりあえず押しておきたいブール値
        {
          // Tutorial step keys that "Apply" marks as skipped for the current user.
          List<string> debugSkinCheckList = new List<string>(); // チュートリアルスキップ用。
          {
            debugSkinCheckList.Add("Opening");
            debugSkinCheckList.Add("Cut");
            debugSkinCheckList.Add("Seed");
            debugSkinCheckList.Add("Feedstuff");
            debugSkinCheckList.Add("Speech5");
            debugSkinCheckList.Add("Speech6");
            debugSkinCheckList.Add("PurchaseField");
            debugSkinCheckList.Add("AddCat");
            debugSkinCheckList.Add("Seed2");
            debugSkinCheckList.Add("EggComplete");
            debugSkinCheckList.Add("Order");
            debugSkinCheckList.Add("Order2");
            debugSkinCheckList.Add("PurchaseAstragalus");
            debugSkinCheckList.Add("Beekeeping");
            debugSkinCheckList.Add("Bakery");
            debugSkinCheckList.Add("Ruby");
            debugSkinCheckList.Add("ExtendShop");
            debugSkinCheckList.Add("AddDecoParts");
            debugSkinCheckList.Add("ExtendField");
            debugSkinCheckList.Add("Banana");
            debugSkinCheckList.Add("Ax");
            debugSkinCheckList.Add("SettingMoveObject");
            debugSkinCheckList.Add("RestoreBridge");
            debugSkinCheckList.Add("BuyAccessoryShop");
            debugSkinCheckList.Add("LetsMission");
            debugSkinCheckList.Add("LetsFlower");
          }

          GUILayout.BeginHorizontal();
          GUILayout.Label("Debug User");
          // GameIsFirstLoadingをここで変えて、ユーザーIDを適応させると、ゲーム再起動なしで街の状態が反映される。
          if( ButtonAndCloseMenu( "Apply" ) )
          {
            // チュートリアルスキンとカクカクキャラを解除。
            PlayerPrefs.SetInt( "GameIsFirstLoading_v524", 1 );
            PlayerPrefs.SetInt( "GameIsFirstAccessoryLoading_v524", 1 );
            
            // チュートリアルをスキップ。
            HashSet<int> skipUserList = new HashSet<int>();
            // One shared set holding the current user ID is stored under every key not yet
            // present; keys already in m_SkipLists keep their existing set.
            skipUserList.Add( PlayerController.GetUserId() );
            foreach( string skinCheckKey in debugSkinCheckList )
            {
              if( !EL_Singleton<TutorialSkipController>.GetInstance().m_SkipLists.ContainsKey( skinCheckKey ) )
              {
                EL_Singleton<TutorialSkipController>.GetInstance().m_SkipLists.Add( skinCheckKey, skipUserList );
              }
            }

            // お金とルビー。
            PlayerController.AddMoney( 1000000000000, false, "DebugMenu" );
            // Apply also gives 10^12 money (stored and displayed) and 100,000 ruby.
            PlayerController.AddDummyMoney( 1000000000000, true );
            NyankoDebugCommands.AddRuby( 100000 );
          }
          GUILayout.EndHorizontal();

          GUILayout.BeginHorizontal();
          GUILayout.Label("Traveler", GUILayout.Width(75f)); //トラベラー
          if( GUILayout.Button("Receive") )
          {
            NyankoDebugCommands.ReceiveTraveler();
          }
          if(GUILayout.Button("KickOut") )
          {
            NyankoDebugCommands.KickOutTraveler();
          }
          GUILayout.EndHorizontal();

          GUILayout.BeginHorizontal();
          GUILayout.Label("DebugCommand", GUILayout.Width(75f));
          if( GUILayout.Button( "Switch" ) )
          {
            // Destroys the components named DebugMenu, DebugInfo and DebugCamera on the game
            // controller's object, then adds the command GUI. When this menu sits on that object
            // it destroys itself, but the current OnGUI pass still runs to its end.
            string[] componentNames = new string[] { "DebugMenu", "DebugInfo", "DebugCamera" };
            foreach( string t_d in componentNames )
            {
              Component t_g = GameController.sInstance.gameObject.GetComponent( t_d );
              Destroy( t_g );
            }
            GameController.sInstance.gameObject.AddComponent<NyankoDebug.DebugCommandGUI>();
          }
          GUILayout.EndHorizontal();

          // 値引き装飾関連
          GUILayout.BeginHorizontal();
          GUILayout.Label("ItemDiscount", GUILayout.MaxWidth(75f));
          if( ButtonAndCloseMenu( "Release" ) )
          {
            // Sets the stored discount scroll ID back to 0.
            PrefsAccessor.SetItemDiscountScrollId( 0 );
          }
          GUILayout.EndHorizontal();

          // Closes the scroll view and area opened at the top of the menu branch, keeping
          // GUILayout balanced.
          GUILayout.EndScrollView();
          GUILayout.EndArea();
        }
      #endregion
    }
    else
    {
      // Opening takes one InputEnabled count and rebuilds the item and accessory lists, so both
      // lists reflect the game state at the moment of opening.
      if (GUI.Button(debugButton, "DebugMenu"))
      {
        openDebugMenu = true;
        InputEnabled++;
        SetItemList();
        SetAccessoryList();
      }

        // Skip sits to the right of the DebugMenu button with a width of 50.
        var skipButton = debugButton;
        skipButton.x = skipButton.x + skipButton.width;
        skipButton.width = 50f;
        if (GUI.Button(skipButton, "Skip"))
        {
          // The first press saves the current time scale and runs at x100 for 30 seconds; presses
          // during an active skip add 30 more seconds without saving the scale again.
          if (skipTime <= 0)
          {
            skipTime = 30;
            beforeTimeScale = Time.timeScale;
            Time.timeScale = 100;
          }
          else
          {
            skipTime += 30;
          }
      }
    }

    // Runs whether the menu is open or closed, but not while hidden or during a screenshot
    // countdown, since those paths return earlier.
    DrawLogs();
  }

  /// <summary>
  /// Shows a red button labeled with the exception count. Pressing it opens a panel at the newest
  /// entry with first, previous, next and last buttons and a close button in the same spot.
  /// </summary>
  private void DrawLogs()
  {
    // 例外ログがあれば表示する
    if (m_logList.Count > 0 && m_logList.ContainsKey(LogType.Exception))
    {
      // An empty Exception list draws nothing, because entries are only ever added.
      if (m_logList[LogType.Exception].Count > 0)
      {
        Rect drawButtonRect = new Rect(0, 280, 440, 40);
        if (m_drawLogParam.isEnable)
        {
          GUIStyle headerStyle = new GUIStyle(GUI.skin.box);
          headerStyle.normal.textColor = Color.red;
          GUI.Box(new Rect(0, 20, 440, 280), "--- Exception Log ---", headerStyle);

            // The < and > checks come after the button call, so each button is still drawn when it
            // is at the end of the range, but the index stays within 0 and Count − 1.
            if (GUI.Button(new Rect(100, 40, 30, 15), "<<"))
            {
              m_drawLogParam.index = 0;
            }
            if (GUI.Button(new Rect(150, 40, 30, 15), "<")
                && m_drawLogParam.index > 0)
            {
              m_drawLogParam.index--;
            }
            if (GUI.Button(new Rect(250, 40, 30, 15), ">")
                && m_drawLogParam.index < m_logList[LogType.Exception].Count - 1)
            {
              m_drawLogParam.index++;
            }
            if (GUI.Button(new Rect(300, 40, 30, 15), ">>"))
            {
              m_drawLogParam.index = m_logList[LogType.Exception].Count - 1;
            }
            GUI.Label(new Rect(200, 40, 40, 15), (m_drawLogParam.index + 1).ToString() + "/" +
                                                        m_logList[LogType.Exception].Count);

            // The shown entry is the message, a separator line, then the stack trace, in one fixed
            // 420×240 label, so long traces are clipped.
            MessageLog msgLog = m_logList[LogType.Exception][m_drawLogParam.index];
            StringBuilder sb = new StringBuilder();
            sb.Append(msgLog.condition).Append(System.Environment.NewLine);
            sb.Append("---------------------------------").Append(System.Environment.NewLine);
            sb.Append(msgLog.stackTrace);

            GUI.Label(new Rect(20, 60, 420, 240), sb.ToString());

            if (GUI.Button(drawButtonRect, "Close"))
            {
                m_drawLogParam.isEnable = false;
            }
        }
        else
        {
          GUIStyle msgStyle = new GUIStyle(GUI.skin.button);
          msgStyle.normal.textColor = Color.red;

          // Opening jumps to the last entry, for example index 4 of 5, shown as "5/5".
          if (GUI.Button(drawButtonRect, m_logList[LogType.Exception].Count.ToString(), msgStyle))
          {
            m_drawLogParam.isEnable = true;
            m_drawLogParam.index = m_logList[LogType.Exception].Count - 1;
          }
        }
      }
    }
  }

  /// <summary>
  /// Builds the item menu list from the item table: silo, barn and non-buyable accessory items are
  /// left out and the rest are sorted by name.
  /// </summary>
  private void SetItemList()
  {
    ItemListParam item = GameController.sInstance.m_ItemList;

    m_ItemTexts = new List<string>();
    foreach (ItemListParam.InnerClass param in item.Param)
    {
      // Silo and barn items are skipped here because they have their own 999 and delete buttons.
      if (param.IsSiloItem || param.IsBarnItem)
        continue;
            // ユーザに販売されているはずのない、System用アイテム
	        if (param.ShopType != ShopType.ACCESSORIES_NONBUYABLE)
                m_ItemTexts.Add(param.ObjectName.ToString());
    }

    // The ordinal-by-culture sort of the names makes the grid alphabetical and independent of enum
    // order.
    m_ItemTexts.Sort();
  }

  /// <summary>
  /// Collects accessory names from the sales lists. Head, eye and mouth entries form the head
  /// group, upper and lower body entries form the body group, and all of them go into a sorted
  /// combined array used for lookups.
  /// </summary>
  private void SetAccessoryList()
  {
    var allList = new List<string>();
    var headList = new List<string>();
    var bodyList = new List<string>();
    // Head and body arrays keep sales-list order; only the combined array is sorted.
    foreach (var item in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.Head)
    {
      allList.Add(item);
      headList.Add(item);
    }
    foreach (var item in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.Eye)
    {
      allList.Add(item);
      headList.Add(item);
    }
    foreach (var item in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.Mouth)
    {
      allList.Add(item);
      headList.Add(item);
    }
    foreach (var item in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.BodyUp)
    {
      allList.Add(item);
      bodyList.Add(item);
    }
    foreach (var item in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.BodyDown)
    {
      allList.Add(item);
      bodyList.Add(item);
    }

    m_AllAccessoryTexts = allList.ToArray();
    m_HeadAccessoryTexts = headList.ToArray();
    m_BodyAccessoryTexts = bodyList.ToArray();

    // The combined array is sorted so name lookups and the number entry label use alphabetical
    // positions; m_AccessorySelected indexes this sorted array.
    Array.Sort<string>(m_AllAccessoryTexts);


    // Each recent list starts as a copy of its sales group.
    List<string> recentListHead = new List<string>(headList);
    List<string> recentListBody = new List<string>(bodyList);

    string[] itemNames = Enum.GetNames(typeof(ItemList));
    // Appends enum names with the CLHEAD or CLBODY prefix that are also in the matching sales
    // group, leaving out the customer-prefixed ones, in enum order. Each list is then trimmed from
    // the front to the last 16 entries. For example, 40 head names plus 30 matches gives 70, so 54
    // are removed and the 16 kept all come from the enum-ordered part.
    recentListHead.AddRange(itemNames.Where(n => n.StartsWith("CLHEAD") && !n.StartsWith("CLHEADCUSTOMER_") && headList.Contains(n)));
    recentListBody.AddRange(itemNames.Where(n => n.StartsWith("CLBODY") && !n.StartsWith("CLBODYCUSTOMER_") && bodyList.Contains(n)));

    //直近NEW_ACCESSORY_COUNT件に収める
    if(recentListHead.Count > NEW_ACCESSORY_COUNT) recentListHead.RemoveRange(0, (recentListHead.Count - NEW_ACCESSORY_COUNT));
    if(recentListBody.Count > NEW_ACCESSORY_COUNT) recentListBody.RemoveRange(0, (recentListBody.Count - NEW_ACCESSORY_COUNT));

    //リスト化
    m_newAccessoryList.Clear();
    // Head entries come first, then body entries, for at most 32 rows in the list view.
    m_newAccessoryList.AddRange(recentListHead);
    m_newAccessoryList.AddRange(recentListBody);
  }

  /// <summary>
  /// Time scale saved by the first Skip press and restored when skipTime runs out; skipTime is the
  /// remaining skip duration in seconds.
  /// </summary>
  private float beforeTimeScale = 1.0f;
  private float skipTime = 0;

  /// <summary>
  /// Holds the MemAlloc blocks for the lifetime of this component.
  /// </summary>
  private List<byte[]> memoryReference = new List<byte[]>();

  /// <summary>
  /// Calls NextFishingLevel once for each level from the current one up to toLevel − 1, then opens
  /// the level-up dialog. If the player is already at or above toLevel, nothing is added but the
  /// dialog still opens.
  /// </summary>
  private void ChangeFishingLevel(int toLevel)
  {
    for (int i = FishingController.GetLevel(); i < toLevel; ++i)
    {
      NextFishingLevel();
    }
    UIController.OpenFishingLevelUpDialog(() => { });
  }
  /// <summary>
  /// Adds exactly the gap between the current level's Exp threshold and current experience. For
  /// example, with a threshold of 300 and 120 current, it adds 180.
  /// </summary>
  private void NextFishingLevel()
  {
    int len = FishingController.GetFishingLevelParam(FishingController.GetLevel()).Exp;
    int nowExp = FishingController.GetExp();
    FishingController.sInstance.AddExpWithUpdateUI(len - nowExp);
  }
}
