/*
 * Runs the tutorial for the current scene. At Start it gathers the TutorialLine components on its
 * own GameObject whose map type matches the player's map and starts each one, taking saved
 * progress from the island's owner when on a friend island. It then uses lesson completion to lock
 * or unlock the shop button, the order-line button, the cruise ship and the treasure ship. After
 * that, game code reports events through the static On* methods, which reach lessons through the
 * single sInstance and the shared m_tutorialLines list; QuitTutorialLine shrinks that list. The
 * instance helpers pan the game camera over several frames in Update, spawn speech bubbles, open
 * the paper dialog and show the ghost hand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-wide hub for the tutorial lines on this object. Only lines whose map type matches the
/// current map are kept, and every game event is forwarded to the current lesson of each kept line.
/// </summary>
public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake wins. The static entry points return early (or
    /// report "ended") while this is null, so game code may call them before the controller exists.
    /// </summary>
    public static TutorialController sInstance;
    /// <summary>
    /// Handed to every speech bubble through SpeechManager.SetParam in both SetSpeech overloads.
    /// </summary>
    public Camera m_UICamera;
    public Transform m_TutoGhostHandParent;
    public exSprite m_TutoGhostHand;
    /// <summary>
    /// ActiveCloseButton activates this object and plays its "NextBtnAnimation" clip, so it needs
    /// an Animation component that holds a clip of that name.
    /// </summary>
    public exSprite m_CloseButton;
    /// <summary>
    /// Awake hides it and its direct children except the title and comment, and SetDialog shows it
    /// again. The DialogBase on it, when present, plays the open and close animations.
    /// </summary>
    public exSpriteBorder m_BgPaper;
    /// <summary>
    /// SetDialog starts its open animation, and the CloseButton case in ButtonReleased starts its
    /// close animation.
    /// </summary>
    public TutorialBlackBackGround m_BgBlack;
    /// <summary>
    /// Hidden at startup when no line started a lesson and the player is level 2 or below.
    /// ActiveShopButton is the only method here that shows it again.
    /// </summary>
    public GameObject m_ShopButton;
    /// <summary>
    /// Startup hides or shows it depending on which unlock lesson has ended for the current map.
    /// ActiveOrderLineButton shows it unconditionally.
    /// </summary>
    public GameObject m_OrderLineButton;

    // 吹き出しの会話主
    [SerializeField]
    public CatPrefab m_CatPrefab;

    // ダイアログ
    public TextMeshHelper m_TutoDialogTitle;
    public TextMeshHelper m_TutoDialogComment;

    // Dialog
    string m_OpenAnimation = "OpenDialog";
    /// <summary>
    /// Clip names passed to DialogBase. The open clip is used in SetDialog and the close clip in
    /// ButtonReleased.
    /// </summary>
    string m_CloseAnimation = "CloseDialog";

    public GameObject m_LikeButton;
    public GameObject m_FriendButton;
    public bool UnlockedOpenPlayerShop = false;

    /// <summary>
    /// True while a camera pan is in progress. SetMoveCameraWithCoefficient sets it, and Update
    /// clears it when progress reaches 1 or the player touches the screen.
    /// </summary>
    bool m_MoveCameraFlag = false;
    /// <summary>
    /// Pan progress from 0 to 1, used as the lerp factor in MoveCamera and reset to 0 whenever a
    /// pan ends.
    /// </summary>
    float m_MoveCameraDeltaTime;
    /// <summary>
    /// Coefficient used by SetMoveCamera. At 1, a pan lasts about one second of game time.
    /// </summary>
    float m_DefCoefficient = 1;
    /// <summary>
    /// Copied from the caller on each SetMoveCameraWithCoefficient call and read every frame by
    /// Update.
    /// </summary>
    float m_Coefficient;

    /// <summary>
    /// Captured when a pan starts and copied straight into the from position.
    /// </summary>
    Vector3 m_GameCameraNowPosition;
    Vector3 m_GameCameraFromPosition;
    Vector3 m_GameCameraToPosition;

    /// <summary>
    /// Both sizes are set from the camera's current size in SetMoveCameraWithCoefficient, so the
    /// size lerp returns that same value.
    /// </summary>
    float m_GameCameraFromSize;
    float m_GameCameraToSize;

    /// <summary>
    /// Static, so it keeps its value across controller instances for the rest of the run; nothing
    /// shown here resets it to false.
    /// </summary>
    public static bool ButtonFlag1 = false;
    /// <summary>
    /// Static lock for the order-line button, set true or false during startup depending on the map
    /// and the unlock lessons.
    /// </summary>
    public static bool IsOrderLineButtonLock = false;
    public int m_AdvertiseLimitLevel = 5;
    public float m_AdvertiseZoomTime = 1;
    public float m_AdvertiseZoomInterval = 1;
    public float m_AdvertiseZoomPixel = 10; // どれだけズームするか
    public int m_ShopScrollLvMax = 8;
    /// <summary>
    /// Filled once in Start and shrunk by QuitTutorialLine. Every forwarder and completion query
    /// walks it in order, and an empty list makes IsEnded and IsTutorialEnd return true.
    /// </summary>
    private List<TutorialLine> m_tutorialLines = new List<TutorialLine>();

    /// <summary>
    /// Handed through unchanged to SpeechManager.SetParam by both SetSpeech overloads.
    /// </summary>
    public delegate void SpeechCallBack(GameObject obj);

    /// <summary>
    /// Each GetSpeech* helper loads a speech prefab by a fixed name from a Resources folder.
    /// Resources.Load returns null when no asset has that name, and the null would reach
    /// Instantiate in SetSpeech.
    /// </summary>
    public static GameObject GetSpeechCat()
    {
        return Resources.Load<GameObject>("SpeechCat");
    }

    public static GameObject GetSpeechNoBgCat()
    {
        return Resources.Load<GameObject>("SpeechNoBgCat");
    }

    public static GameObject GetSpeechAkindoCat()
    {
        return Resources.Load<GameObject>("SpeechAkindoCat");
    }

    public static GameObject GetSpeechVisitorCat()
    {
        return Resources.Load<GameObject>("SpeechVisitorCat");
    }

    public static GameObject GetSpeechSailorCat()
    {
        return Resources.Load<GameObject>("SpeechSailorCat");
    }

    public static GameObject GetSpeechSailorCatNoImg()
    {
        return Resources.Load<GameObject>("SpeechSailorCatNoImg");
    }

    public static GameObject GetSpeechFunassyi()
    {
        return Resources.Load<GameObject>("SpeechFunassyi");
    }

    /// <summary>
    /// The method name says Tailor, but the asset it loads is named "SpeechTailorCat".
    /// </summary>
    public static GameObject GetSpeechTailor()
    {
        return Resources.Load<GameObject>("SpeechTailorCat");
    }

    public static GameObject GetSpeechGachapin()
    {
        return Resources.Load<GameObject>("SpeechGachapin");
    }

    public static GameObject GetSpeechMukku()
    {
        return Resources.Load<GameObject>("SpeechMukku");
    }

    public static GameObject GetSpeechCustomerPattern006()
    {
        return Resources.Load<GameObject>("SpeechCustomerPattern006");
    }

    public static GameObject GetSpeechRedEpronCat()
    {
        return Resources.Load<GameObject>("SpeechRedEpronCat");
    }

    public static GameObject GetSpeechWorker()
    {
        return Resources.Load<GameObject>("SpeechWorker");
    }

    public static GameObject GetSpeechGatenyan()
    {
        return Resources.Load<GameObject>("SpeechGatenyan");
    }

    public static GameObject GetSpeechTraveler()
    {
        return Resources.Load<GameObject>("SpeechTraveler");
    }

    public static GameObject GetSpeechNameko()
    {
        return Resources.Load<GameObject>("SpeechNameko");
    }

    /// <summary>
    /// Reads sInstance without a null check, so it needs a live controller. It returns false as
    /// soon as any kept line is unfinished; with no kept lines it returns true.
    /// </summary>
    public static bool IsEnded()
    {
        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            if (line.IsEnded() == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Serializable so that Unity saves its field and shows it nested under m_CatPrefab in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class CatPrefab
    {
        public GameObject m_Normal;
    }

    /// <summary>
    /// Returns -1 when no line holds the named lesson or the cast to TutorialBase2&lt;T&gt; fails;
    /// a failed cast is logged rather than thrown.
    /// </summary>
    public int GetTutorialState<T>(string name)
    {
        int state = -1;
        try
        {
            // A cast of null succeeds and gives null, so a missing lesson yields -1 without
            // logging. A current lesson of another type throws InvalidCastException, which the
            // catch below logs.
            var t = (TutorialBase2<T>)GetTutorial(name);
            if (t != null)
            {
                state = t.Progress;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        return state;
    }

    /// <summary>
    /// Returns the current lesson of the first line that has the name, which may be a different
    /// lesson than the one named.
    /// </summary>
    TutorialBase GetTutorial(string name)
    {
        // Lines are searched in the order GetComponents returned them at startup, so when two
        // lines share a name the earlier component wins.
        foreach (TutorialLine line in m_tutorialLines)
        {
            if (line.hasTutorial(name))
            {
                return line.CurrentTutorial;
            }
        }

        return null;
    }

    void Awake()
    {
        // Assigned in Awake so that Start methods on other objects, which run after every Awake,
        // can already use the static entry points.
        sInstance = this;

        // The paper stays hidden until SetDialog activates it.
        m_BgPaper.gameObject.SetActive(false);

        // BGの特定の名前以外のGOを全非アクティブにする  2016/06/27 速度改善
        string[] names = new string[] { "TitleBg", "CommentText" };

        // Iterating a Transform visits only direct children, so grandchildren keep their own
        // active state.
        foreach (Transform t in m_BgPaper.gameObject.transform)
        {
            var target = t.gameObject;
            var targetName = target.name;
            // Array.IndexOf returns -1 when the name is not in the list. Only children named
            // exactly "TitleBg" or "CommentText" are left untouched.
            if (Array.IndexOf(names, targetName) == -1)
            {
                target.SetActive(false);
            }
        }
    }

    void Start()
    {
        // Deferred to Start, which runs after every Awake in the scene.
        _TutorialStart();
    }

    void _TutorialStart()
    {
        // Finds only TutorialLine components on this same GameObject; lines on child objects are
        // not collected.
        var components = GetComponents<TutorialLine>();
        foreach (TutorialLine line in components)
        {
            // Lines for other maps are never added, so they are never started, receive no events
            // and do not count in IsEnded or IsTutorialEnd.
            if (line.mapType == PlayerController.sInstance.GetMapType())
            {
                m_tutorialLines.Add(line);
            }
        }

        // Becomes true if any line's TutorialStart returns true. It decides whether the shop
        // button is locked below.
        bool isTutorialRunning = false;

        // Removing from a List while a foreach walks that same list throws
        // InvalidOperationException, which the copy avoids.
        foreach (TutorialLine line in new List<TutorialLine>(m_tutorialLines))
        {
            // On a friend island only lines flagged IsEnableInFriendIsland are started. Unflagged
            // lines stay in the kept list without TutorialStart being called.
            if (FriendIslandController.In())
            {
                if (line.IsEnableInFriendIsland)
                {
                    // The line name is the key into the owner's saved progress dictionary.
                    string lineName = line.GetLineName();
                    string currentTutorialName = string.Empty;

                    // Progress is read from the owner's island type, not this map. A missing save
                    // or missing key leaves the name empty, which TutorialStart receives as-is.
                    if (FriendIslandController.GetMyIslandType() == MAP_TYPE.SECOND_MAP)
                    {
                        var tutorial = FriendIslandController.GetTutorialData(MAP_TYPE.SECOND_MAP);
                        // ContainsKey guards the indexer, which would throw KeyNotFoundException
                        // for a line that has no saved entry.
                        if (tutorial != null && tutorial.progress.ContainsKey(lineName))
                        {
                            currentTutorialName = tutorial.progress[lineName].name;
                        }
                    }
                    else
                    {
                        // Any owner island type other than SECOND_MAP reads FIRST_MAP data.
                        var tutorial = FriendIslandController.GetTutorialData(MAP_TYPE.FIRST_MAP);
                        if (tutorial != null && tutorial.progress.ContainsKey(lineName))
                        {
                            currentTutorialName = tutorial.progress[lineName].name;
                        }
                    }

                    // Keeps a line's own result out of the short-circuit so every line is started.
                    // Written as "isTutorialRunning || line.TutorialStart(...)", the later lines
                    // would be skipped once one returned true.
                    isTutorialRunning = line.TutorialStart(this, currentTutorialName) || isTutorialRunning;
                }
            }
            else
            {
                // On the player's own island every kept line is started with an empty name, and
                // TutorialStart decides where to resume.
                isTutorialRunning = line.TutorialStart(this, string.Empty) || isTutorialRunning;
            }
        }

        // チュートリアルが無く、初めから(low <= 2)の場合に左下ボタンを押せなくする
        if (!isTutorialRunning && PlayerController.GetLevel() <= 2)
        {
            // Set only here. It records that the bottom-left button was locked for a new player.
            ButtonFlag1 = true;
            // For example, a level-1 player whose lines all returned false from TutorialStart
            // loses the shop button until ActiveShopButton is called.
            m_ShopButton.SetActive(false);
        }

        // メイン島の建物一覧ボタン
        if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
        {
            // IsTutorialEnd combines all kept lines, so the button stays locked until every line
            // reports this lesson done.
            if (!IsTutorialEnd("UnlockOrderFormButton"))
            {
                IsOrderLineButtonLock = true;
                m_OrderLineButton.SetActive(false);
            }
        }

        // クルーズ船
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP && !CustomerManager.sInstance.IsCruiseShipUnlocked)
        {
            // Reached only while the cruise ship is still locked, so an island already unlocked
            // skips the lesson check.
            if (IsTutorialEnd("Island2_Opening1"))
            {
                // The flag is set before the ship is placed, so code that reads the flag already
                // sees the ship as unlocked.
                CustomerManager.sInstance.IsCruiseShipUnlocked = true;
                // クルーズ船を出港
                CruiseShipManager.sInstance.SetNormalPosition();
            }
            else
            {
                CustomerManager.sInstance.IsCruiseShipUnlocked = false;
            }
        }

        // Unlocks the island-2 order line once Island2_Opening3 is done. Otherwise it keeps both
        // the button and the customer flag locked.
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP && !CustomerManager.sInstance.m_IsSecondOrderLineUnlocked)
        {
            if (IsTutorialEnd("Island2_Opening3"))
            {
                IsOrderLineButtonLock = false;
                m_OrderLineButton.SetActive(true);
                CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = true;
            }
            else
            {
                IsOrderLineButtonLock = true;
                m_OrderLineButton.SetActive(false);
                CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = false;
            }
        }

        // 宝の船
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
        {
            // On the second map the treasure ship is enabled regardless of any lesson.
            ShipController.I.SetEnableShip(true);
        }
        else
        {
            // Off the second map, the treasure ship stays disabled until the island has been
            // named.
            ShipController.I.SetEnableShip(IsTutorialEnd("InputIslandName"));
        }
    }

    void Update()
    {
        if (m_MoveCameraFlag)
        {
            // Progress runs from 0 to 1, advanced by the coefficient per second. With a
            // coefficient of 1 the pan takes about one second; with 2, about half a second.
            m_MoveCameraDeltaTime += Time.deltaTime * m_Coefficient;
            // For example, at 60 fps with coefficient 2 each frame adds about 0.033, so progress
            // passes 1 after about 30 frames and is clamped here.
            if (m_MoveCameraDeltaTime >= 1.0f)
            {
                // Clamped to exactly 1.0 so the last frame lands on the target and the equality
                // test below can end the move.
                m_MoveCameraDeltaTime = 1.0f;
            }
            // Runs before the end check, so the frame that reaches 1 still moves the camera to the
            // exact target.
            MoveCamera();
            // An exact float comparison works here only because the clamp above assigns exactly
            // 1.0.
            if (m_MoveCameraDeltaTime == 1.0f)
            {
                // Progress is reset so that the next pan starts from 0.
                m_MoveCameraFlag = false;
                m_MoveCameraDeltaTime = 0.0f;
            }
            // A player touch cancels the pan at once, leaving the camera wherever this frame's
            // MoveCamera put it.
            if (TouchController.m_TouchableFlag && TouchController.GetTouchingFlag())
            {
                m_MoveCameraFlag = false;
                m_MoveCameraDeltaTime = 0.0f;
            }
        }
        // Recomputed every frame: the shop-button arrow is hidden while any dialog or the
        // processing facility UI is open.
        TutorialArrowObject.ShowOnShopButton = !(DialogManager.I.IsShowingDialog() || ProcessingFacilityUI.isActive());
    }

    void MoveCamera()
    {
        // Lerps from the start point captured in SetMoveCameraWithCoefficient. If that start were
        // read fresh each frame, the pan would ease out instead of moving linearly.
        TouchController.sInstance.m_GameCamera.transform.position = Vector3.Lerp(m_GameCameraFromPosition, m_GameCameraToPosition, m_MoveCameraDeltaTime);
        // From and to sizes are equal, so this writes back the size the camera had when the pan
        // started.
        TouchController.sInstance.m_GameCamera.orthographicSize = Mathf.Lerp(m_GameCameraFromSize, m_GameCameraToSize, m_MoveCameraDeltaTime);
        // Keeps the touch-assist camera's zoom matched to the game camera so touch mapping follows
        // the visible view.
        TouchController.sInstance.m_TouchAssistCamera.orthographicSize = TouchController.sInstance.m_GameCamera.orthographicSize;
    }

    public void ButtonReleased(ButtonManager iButton)
    {
        // Dispatches on the GameObject name of the released button. Only "CloseButton" is handled,
        // and any other name does nothing.
        switch (iButton.name)
        {
            // Closing the tutorial dialog plays the paper close animation, fades the black
            // background, and then tells every line's current lesson. Unlike the event forwarders,
            // this call does not check whether the lesson is RUNNING.
            case "CloseButton":
                {
                    // 背景
                    DialogBase dialog = m_BgPaper.GetComponent<DialogBase>();
                    if (dialog != null)
                    {
                        // Only the close animation is requested here; this method does not
                        // deactivate the paper.
                        dialog.PlayCloseAnimation(m_CloseAnimation, null);
                    }

                    // 背景（黒）非表示
                    m_BgBlack.SetCloseAnima();

                    // 各チュートリアル処理
                    foreach (TutorialLine line in m_tutorialLines)
                    {
                        // Lines without a current lesson are skipped. A lesson in any state, not
                        // only RUNNING, receives the close.
                        var tutorial = line.CurrentTutorial;
                        if (tutorial != null)
                        {
                            tutorial.OnCloseButtonOnPanel();
                        }
                    }
                }
                break;
        }
    }

    // チュートリアルで収穫を見せるサムネイルの貼り付け
    public void UpdateResource(string str)
    {
        // Exact string matches select one texture and one target material. Any other key changes
        // nothing, and the matching material field must be assigned in the inspector.
        if (str == "Feedstuff")
        {
            m_TamagoKanseiMaterial.mainTexture = ResUtils.LoadResource<UnityEngine.Texture>("Tutorial/Tutorial_tamagoKansei");
        }
        else if (str == "Bee")
        {
            m_HachimtsuKanseiMaterial.mainTexture = ResUtils.LoadResource<UnityEngine.Texture>("Tutorial/Tutorial_hachimtsuKansei");
        }
        else if (str == "CreateBread")
        {
            m_KakouMaterial.mainTexture = ResUtils.LoadResource<UnityEngine.Texture>("Tutorial/Tutorial_kakou");
        }
        else if (str == "SuggestDecoration")
        {
            m_HanabiTutorialMaterial.mainTexture = ResUtils.LoadResource<UnityEngine.Texture>("Tutorial/HanabiTutorial");
        }
        else if (str == "LetsFlower")
        {
            m_FlowerTutorialMaterial.mainTexture = ResUtils.LoadResource<UnityEngine.Texture>("Tutorial/Tutorial_flower_kakou");
        }
    }

    public void ActiveShopButton()
    {
        // Shows the button hidden at startup for new players. ButtonFlag1 keeps its value.
        m_ShopButton.SetActive(true);
    }
    public bool IsActivedShopButton()
    {
        // activeSelf reports only this object's own flag, so it can be true while an inactive
        // parent still hides the button.
        return m_ShopButton.activeSelf;
    }

    public void ActiveOrderLineButton()
    {
        // Shows the button without clearing IsOrderLineButtonLock.
        m_OrderLineButton.SetActive(true);
    }

    /// <summary>
    /// cameraSize is accepted but ignored. Size start and end are set equal in
    /// SetMoveCameraWithCoefficient, so only position moves.
    /// </summary>
    public void SetMoveCamera(Vector3 position, float cameraSize = -1)
    {
        // Closes open popups before panning so they do not stay anchored over the moving view.
        UIController.AllPopUpClose();
        // The default coefficient of 1 gives a pan of about one second.
        SetMoveCameraWithCoefficient(position, m_DefCoefficient);
    }

    // positionにカメラを移動する時の演出率を変えられる
    public void SetMoveCameraWithCoefficient(Vector3 position, float coefficient)
    {
        // The start point and size are captured once here, and MoveCamera lerps from them every
        // frame.
        var camera = TouchController.sInstance.m_GameCamera;
        m_GameCameraNowPosition = camera.transform.position;
        m_GameCameraFromPosition = m_GameCameraNowPosition;
        // Keeps the camera's current depth; only x and y are moved toward the target.
        position.z = m_GameCameraNowPosition.z;

        // From and to sizes are the same value, so the zoom lerp in MoveCamera leaves the size
        // unchanged.
        m_GameCameraFromSize = m_GameCameraToSize = camera.orthographicSize;

        // Only x and y differ from the start, because z was copied from the camera above.
        m_GameCameraToPosition = position;

        m_Coefficient = coefficient;
        // Set last, after all pan data is in place, so the next Update reads a complete set of
        // values.
        m_MoveCameraFlag = true;
    }

    // 吹き出し生成 SpeechDemoに使う
    public void SetSpeech(
          GameObject prefab
        , TutorialController.SpeechCallBack callback
        , string SpeechId
        , float delay = 0
        , string key0 = ""
        , string key1 = ""
        , string key2 = ""
    )
    {
        // Copies this controller's local position, which becomes the new object's local position.
        // The instance is created without a parent, so that value is used as a world position. z
        // minus 1 puts the bubble in front.
        Vector3 tmpVec_ = gameObject.transform.localPosition; // 位置取得
        // The prefab must carry a SpeechManager, since both calls below use
        // GetComponent<SpeechManager>() without a null check.
        var obj_ = Instantiate(prefab);
        obj_.transform.localPosition = new Vector3(tmpVec_.x, tmpVec_.y, tmpVec_.z - 1.0f);
        // The callback, speech id, UI camera, delay and up to three keys are passed unchanged, and
        // SpeechManager decides how it uses them.
        obj_.GetComponent<SpeechManager>().SetParam(callback, SpeechId, m_UICamera, delay, key0, key1, key2);

        // Loads the bubble's textures right after SetParam, so the parameters are already set when
        // loading starts.
        obj_.GetComponent<SpeechManager>().TextureRetains(); // テクスチャ読み込み 2016/07/05速度改善
    }

    /// <summary>
    /// Overload taking literal text instead of a speech id. It returns the SpeechManager so the
    /// caller can drive the bubble further.
    /// </summary>
    public SpeechManager SetSpeech(
        string _text
        , GameObject prefab
        , TutorialController.SpeechCallBack callback
        , float delay = 0
    )
    {
        // Positions the bubble the same way as the id-based overload.
        Vector3 tmpVec_ = gameObject.transform.localPosition; // 位置取得
        var obj_ = Instantiate(prefab);
        obj_.transform.localPosition = new Vector3(tmpVec_.x, tmpVec_.y, tmpVec_.z - 1.0f);
        var speech = obj_.GetComponent<SpeechManager>();
        // Unlike the id-based overload, this one does not call TextureRetains.
        speech.SetParam(_text, callback, m_UICamera, delay);

        // The caller gets the same SpeechManager instance that received the parameters.
        return speech;
    }

    public void DeactiveGhostHand()
    {
        // Both parent and child are turned off, and ActiveGhostHand turns both back on.
        m_TutoGhostHandParent.gameObject.SetActive(false);
        m_TutoGhostHand.gameObject.SetActive(false);
    }

    /// <summary>
    /// The parent carries the position, the child carries the animation, and both must be active
    /// for the hand to show.
    /// </summary>
    public void ActiveGhostHand(Vector3 pos, string animation_name)
    {
        // The position is set before the objects are activated, so the hand first appears at the
        // new spot.
        m_TutoGhostHandParent.transform.position = pos;
        m_TutoGhostHandParent.gameObject.SetActive(true);
        m_TutoGhostHand.gameObject.SetActive(true);
        // Plays the named clip on the child's Animation component, which must exist and hold that
        // clip.
        m_TutoGhostHand.GetComponent<Animation>().Play(animation_name);
    }

    /// <summary>
    /// Shows the black backdrop, activates the paper, sets the localized title and body by key, and
    /// then plays the open animation if a DialogBase is attached.
    /// </summary>
    public void SetDialog(string title, string text)
    {
        // 背景
        m_BgBlack.SetOpenAnima();

        // 背景
        m_BgPaper.gameObject.SetActive(true);

        // ダイアログにタイトルとコメントをセットする
        m_TutoDialogTitle.SetTextByKeyString(title, true, string.Empty);
        m_TutoDialogComment.SetTextByKeyString(text, true, string.Empty);

        // ダイアログを開く
        DialogBase dialog = m_BgPaper.GetComponent<DialogBase>();
        // Without a DialogBase the paper is only activated and shown, with no open animation.
        if (dialog != null)
        {
            // オープンアニメーション開始
            dialog.PlayOpenAnimation(m_OpenAnimation, dialog);
        }
    }

    public static void ActiveCloseButton()
    {
        // Makes the call a no-op before Awake has run or when no controller exists.
        if (sInstance == null)
            return;
        var go = sInstance.m_CloseButton.gameObject;
        go.SetActive(true);
        var anim = go.GetComponent<Animation>();
        // Calling it again restarts the clip from the beginning.
        anim.Play("NextBtnAnimation");
    }

    // 指定したチュートリアル処理が終了ているか
    public static bool IsTutorialEnd(string tutorialName)
    {
        // With no controller every lesson counts as done. For example, PlayingOrderTutorial then
        // returns false at its first check.
        if (sInstance == null)
        {
            return true;
        }

        // Starts at true, so an empty list of lines reports the lesson as ended. For example, two
        // lines that return true and false combine to false.
        bool ret = true;
        var lines = sInstance.m_tutorialLines;
        // The count is read once, which holds because nothing here changes the list during the
        // loop.
        for (int i = 0, count = lines.Count; i < count; ++i)
        {
            TutorialLine line = lines[i];
            // The &= does not short-circuit, so every line is asked even after one has returned
            // false.
            ret &= line.IsTutorialEnd(tutorialName);
        }
        return ret;
    }

    /// <summary>
    /// Called when a line finishes, so it stops receiving events and no longer counts in IsEnded or
    /// IsTutorialEnd. This runs during startup, which is why the start loop works on a copy.
    /// </summary>
    public static void QuitTutorialLine(TutorialLine line)
    {
        if (sInstance == null)
        {
            return;
        }

        // List.Remove does nothing and returns false when the line is not in the list, so removing
        // a line twice has no effect.
        sInstance.m_tutorialLines.Remove(line);
    }

    /// <summary>
    /// Each On* method below forwards one game event only to lessons in the RUNNING state, so
    /// lessons that are waiting or finished ignore it.
    /// </summary>
    public static void OnOpenShopDialog()
    {
        // Every forwarder shares this guard, so events raised before Awake or in scenes without a
        // controller are dropped.
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            // Lines with no current lesson, or whose lesson is not RUNNING, are skipped, and the
            // remaining lines are visited in list order.
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnOpenShopDialog();
            }
        }
    }

    public static void OnCloseShopDialog()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnCloseShopDialog();
            }
        }
    }

    /// <summary>
    /// The shop tab type is passed unchanged to each running lesson.
    /// </summary>
    public static void OnOpenShopTab(ShopType type)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnOpenShopTab(type);
            }
        }
    }

    /// <summary>
    /// All three arguments reach each running lesson unchanged. The lesson decides what the button
    /// name, the item name and the purchase flag mean.
    /// </summary>
    public static void OnShopButtonReleased(string buttonName, string name, bool purchase)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnShopButtonReleased(buttonName, name, purchase);
            }
        }
    }

    public static void OnShopTabButtonReleased(string name)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnShopTabButtonReleased(name);
            }
        }
    }

    /// <summary>
    /// The cancelled target object is forwarded as-is, and the lesson compares it with whatever
    /// target it is waiting for.
    /// </summary>
    public static void OnAssistButtonCancel(ObjectManager target)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnAssistButtonCancel(target);
            }
        }
    }

    public static void OnAssistButtonDecide(ObjectManager target)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnAssistButtonDecide(target);
            }
        }
    }

    /// <summary>
    /// Level-up goes to the line itself rather than its current lesson, so a line can start a
    /// lesson that is waiting on a level.
    /// </summary>
    public static void OnLevelUp()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            // Called on every kept line, whatever the state of its current lesson and even when it
            // has none.
            line.OnLevelUp();
        }
    }

    /// <summary>
    /// Same RUNNING-only forwarding as the methods above.
    /// </summary>
    public static void OnFinishBGOpen()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnFinishBGOpen();
            }
        }
    }

    /// <summary>
    /// The harvested field is passed through so that a lesson can check which field was used.
    /// </summary>
    public static void OnHarvest(FieldManager field)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnHarvest(field);
            }
        }


    }

    public static void OnTapField(FieldManager field)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTapField(field);
            }
        }
    }

    /// <summary>
    /// The popup type and name both pass through, so a lesson can wait for one specific popup.
    /// </summary>
    public static void OnPopUpOpen(Tutorial.PopupType type, string name)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnPopUpOpen(type, name);
            }
        }


    }

    public static void OnPopUpClose(Tutorial.PopupType type)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnPopUpClose(type);
            }
        }


    }

    /// <summary>
    /// Carries both the field and the seeded item, so a lesson can require a particular crop on a
    /// particular field.
    /// </summary>
    public static void OnSeed(FieldManager field, ItemList item)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnSeed(field, item);
            }
        }

    }

    public static void OnTapPopupItem(string name)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTapPopupItem(name);
            }
        }

    }


    public static void OnOpenPlayerShop()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnOpenPlayerShop();
            }
        }

    }

    public static void OnPreOpenPlayerShop()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnPreOpenPlayerShop();
            }
        }
    }

    public static void OnTapOrderChara()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTapOrderChara();
            }
        }
    }

    public static void OnClearOrder(OrderIsland1CharaManager orderCat)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnClearOrder(orderCat);
            }
        }
    }

    public static void OnCancelOrder(OrderIsland1CharaManager orderCat)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnCancelOrder(orderCat);
            }
        }
    }

    public static void OnCloseShopOrderDialog()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnCloseShopOrderDialog();
            }
        }
    }

    public static void OnGrowth(AnimalManager animal)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnGrowth(animal);
            }
        }
    }

    /// <summary>
    /// This overload and the AnimalManager one share a name. The compiler chooses between them by
    /// argument type, and each calls the lesson overload of the same type.
    /// </summary>
    public static void OnGrowth(TreeManager tree)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnGrowth(tree);
            }
        }
    }

    public static void OnFeed(AnimalManager animal)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnFeed(animal);
            }
        }
    }

    public static void OnCompletionItem(ItemList item)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnCompletionItem(item);
            }
        }
    }

    public static void OnBuildCompletion(Tutorial.BuildingType type)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnBuildCompletion(type);
            }
        }
    }

    public static void OnTapButton(Tutorial.ButtonType type)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTapButton(type);
            }
        }
    }

    public static void OnOrderShopFinishOpen(OrderIsland1CharaManager cat)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnOrderShopFinishOpen(cat);
            }
        }
    }

    /// <summary>
    /// The island-2 variant passes order customer data, while the island-1 variant above passes the
    /// order character object.
    /// </summary>
    public static void OnOrderShopIsland2FinishOpen(OrderShopModel.CustomerData cat)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnOrderShopIsland2FinishOpen(cat);
            }
        }
    }

    public static void OnFruitCut(ItemList item)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnFruitCut(item);
            }
        }
    }

    public static void OnTreeGrowStart(TreeManager tree)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTreeGrowStart(tree);
            }
        }
    }

    public static void OnTapExtendField(ExtendFieldManager extend)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTapExtendField(extend);
            }
        }
    }

    /// <summary>
    /// The item type and the count both pass through unchanged; no totals are kept here.
    /// </summary>
    public static void OnGetItem(ItemList itemType, int count)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnGetItem(itemType, count);
            }
        }
    }

    public static void OnGoCat(string type)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnGoCat(type);
            }
        }
    }

    public static void OnFinishOpenDialog(string name)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnFinishOpenDialog(name);
            }
        }
    }

    /// <summary>
    /// The newly bought character is handed to each running lesson.
    /// </summary>
    public static void OnPurchaseNewCat(Character chara)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnPurchaseNewCat(chara);
            }
        }
    }

    // 建築物を購入した
    public static void OnPurchaseObject(ObjectManager obj)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnPurchaseObject(obj);
            }
        }
    }

    // 建築物を移動した
    public static void OnRepositObject(ObjectManager obj)
    {
        if (sInstance == null)
        {
            return;
        }


        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnRepositObject(obj);
            }
        }
    }

    public static void OnPushOkRubyDialog()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnPushOkRubyDialog();
            }
        }
    }

    // エフェクト再生（再生開始）
    public static void OnStartEffect()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnStartEffect();
            }
        }
    }

    // エフェクト再生終了（エフェクト停止・配置処理終了）
    public static void OnStopEffect()
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnStopEffect();
            }
        }

    }

    /// <summary>
    /// The object being moved is forwarded so that a lesson can point at it.
    /// </summary>
    public static void OnOpenObjectMoveAssist(GameObject obj)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnOpenObjectMoveAssist(obj);
            }
        }
    }

    // イベントチケット使用矢印
    public static void OnTapEventFacilityTicketButton(GameObject obj)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTapEventFacilityTicketButton(obj);
            }
        }
    }
    /// <summary>
    /// Paired with OnTapEventFacilityTicketButton above: that one reports a tap on the ticket
    /// button, this one the use of the ticket.
    /// </summary>
    public static void OnTapEventFacilityTicketUse(GameObject obj)
    {
        if (sInstance == null)
        {
            return;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            var tutorial = line.CurrentTutorial;
            if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING)
            {
                tutorial.OnTapEventFacilityTicketUse(obj);
            }
        }
    }

    // ネココ退去
    public static void CatByebye()
    {
        // オートセーブするのでここでは処理しない
        TutorialSaveManager.SetCatByebye();
    }

    // オーダー配達チュートリアル中かどうか
    public static bool PlayingOrderTutorial()
    {
        // Both order lessons must have ended for this to return false early. If either one is
        // still open, the lines are searched below.
        if (IsTutorialEnd("Order") && IsTutorialEnd("ExtendsOrder"))
        {
            return false;
        }

        // This loop dereferences sInstance without a check. Reaching it requires a live instance,
        // because IsTutorialEnd returns true for both names when sInstance is null.
        foreach (var line in sInstance.m_tutorialLines)
        {
            // An as-cast yields null for any other lesson type, so each line is checked for the
            // order lesson first and then for the extended one.
            var tutorial = line.CurrentTutorial as Tutorial_Order;
            if (tutorial != null)
            {
                // The first matching line decides the result. For example, Progress 8 returns true
                // and Progress 9 returns false.
                return tutorial.Progress <= 8;
            }
            var extend_tutorial = line.CurrentTutorial as Tutorial_ExtendsOrder;
            if (extend_tutorial != null)
            {
                return extend_tutorial.Progress == 1; // 超過イベントで、運河を初めて作成したオーダー配達終了まで
            }
        }
        // Also reached when an order lesson is unfinished but no line currently holds either order
        // type as its lesson.
        return false;
    }
    
    /// <summary>
    /// Returns the first current lesson of type T across the kept lines, or null. Only current
    /// lessons are searched, not ones already finished.
    /// </summary>
    public static T GetTutorial<T>() where T : class
    {
        if (sInstance == null)
        {
            return null;
        }

        foreach (TutorialLine line in sInstance.m_tutorialLines)
        {
            // Matches subclasses of T as well, and the first line in list order wins.
            var tutorial = line.CurrentTutorial as T;
            if (tutorial != null)
            {
                return tutorial;
            }
        }

        return null;
    }

    /// <summary>
    /// Looked up lazily by path within the friend-island dialog and cached. It stays null until
    /// that dialog exists, and a wrong path would throw on .gameObject.
    /// </summary>
    public GameObject GetRecommendButton()
    {
        // Unity's == null is also true for a destroyed object, so a destroyed button causes a
        // fresh lookup instead of returning the stale one.
        if (m_RecommendButton == null)
        {
            GameObject dialog = UIController._GetDialog("DialogMoveFriendIsland");
            if (dialog != null)
            {
                // Transform.Find with a slash-separated path walks down from the dialog root one
                // named child at a time.
                m_RecommendButton = dialog.transform.Find("CenterTopAnchor/Title/Buttons/RecommendButton").gameObject;
            }
        }
        return m_RecommendButton;
    }

    /// <summary>
    /// Same lazy lookup and cache as GetRecommendButton, using the connect button's path inside the
    /// same dialog.
    /// </summary>
    public GameObject GetConnectButton()
    {
        if (m_ConnectButton == null)
        {
            GameObject dialog = UIController._GetDialog("DialogMoveFriendIsland");
            if (dialog != null)
            {
                m_ConnectButton = dialog.transform.Find("LeftBottomAnchor/ConnectButton").gameObject;
            }
        }
        return m_ConnectButton;
    }
    GameObject m_TargetArrowPrefab;
    /// <summary>
    /// Caches filled by GetRecommendButton and GetConnectButton.
    /// </summary>
    GameObject m_RecommendButton;
    GameObject m_ConnectButton;
    GameObject m_FavoriteButton;
    GameObject m_FireworksIcon;
    GameObject m_FireworksBuyButton;
    /// <summary>
    /// These materials receive the textures loaded by UpdateResource, each selected by its own key.
    /// </summary>
    public Material m_HanabiTutorialMaterial;
    public Material m_HachimtsuKanseiMaterial;
    public Material m_KakouMaterial;
    public Material m_TamagoKanseiMaterial;
    public Material m_FlowerTutorialMaterial;
}
