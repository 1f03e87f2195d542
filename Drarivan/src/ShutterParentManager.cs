/*
 * Drives a sliding panel that holds a scrollable list and is dragged sideways by an object named
 * "Grip". Each frame, Update reads one touch, or a mouse click standing in for one, while the
 * panel is OPEN. It scrolls m_ScrollObj, lets the scroll keep drifting with decaying inertia, and
 * pulls it back inside its limits. ShutterCheck notices a Grip drag starting and, once the UI
 * touch ends, snaps a half-open panel to one end. AutoOpen and AutoClose start a timed Lerp that
 * Update drives through the shared m_DeltaTime until it reaches 1. Start needs
 * TouchController.sInstance and ShutterNormalManager.sInstance to exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShutterParentManager : MonoBehaviour
{

    public enum ShutterType
    {
        NONE,
        NORMAL,
        SPECIAL,
    }

    public enum ShutterState
    {
        NONE,
        OPEN,
        CLOSE
    }

    /// <summary>
    /// Set in Awake, so the most recent instance wins. The static SetSortFrame reads it and does
    /// nothing while it is null.
    /// </summary>
    public static ShutterParentManager sInstance;
    /// <summary>
    /// Picks the axis that UpdateReverb and OverLimitCheck act on. HEIGHT also lets a vertical drag
    /// in CheckTouch move m_ScrollObj.
    /// </summary>
    public ScrollState m_ScrollState;
    /// <summary>
    /// The object that scrolling and inertia move. Start and SwitchShutterType(NORMAL) set it to
    /// m_NormalScrolleObj.
    /// </summary>
    public GameObject m_ScrollObj;

    /// <summary>
    /// CheckTouch, UpdateReverb and OverLimitCheck run only while this is OPEN. OpenShutter sets
    /// OPEN, CloseShutter sets CLOSE, and ShutterCheck sets NONE on the first frame of a snap.
    /// </summary>
    public ShutterState m_ShutterState;

    /// <summary>
    /// The object the current gesture started on, or was handed over to. Null means no gesture is
    /// being tracked, and the Ended handling clears it.
    /// </summary>
    public GameObject m_HitObj;
    private Camera m_UICamera;
    private Vector3 m_FirstShutterPosition;
    private Vector3 m_DefaultMousePosition;
    private Vector3 m_NowMousePosition;
    /// <summary>
    /// True from the frame a Grip drag is noticed until the panel rests at either end after
    /// release.
    /// </summary>
    private bool m_MovingFlag;
    /// <summary>
    /// Start point of the Lerp in OpenShutter and CloseShutter. The auto moves set it to the
    /// opposite end, and a snap sets it to wherever the panel was released.
    /// </summary>
    private Vector3 m_ReleasePosition = Vector3.zero;
    private Vector3 m_TabReleasePosition;
    private float m_GoalPos;
    private float m_TabGoalPos;
    private float m_LastMouseX;
    /// <summary>
    /// Lerp factor shared by auto moves and snaps. It grows by three times the frame time, so a
    /// move takes about a third of a second; at 60 fps it rises by about 0.05 per frame and
    /// finishes in about 20 frames.
    /// </summary>
    private float m_DeltaTime = 0f;
    /// <summary>
    /// The x at which the panel counts as fully open. Start sets it to the closed x plus 600.
    /// </summary>
    private float m_ShutterOpenXPos;

    private float m_ShutterNormalLimitMax;
    private float m_ShutterNormalLimitMin;
    private float m_ShutterSpecialLimitMax;
    private float m_ShutterSpecialLimitMin;

    /// <summary>
    /// Closed position, captured in Start. AutoClose does nothing to the panel while this is still
    /// Vector3.zero.
    /// </summary>
    private Vector3 m_DefaultShutterPosition = Vector3.zero;
    /// <summary>
    /// Inertia is multiplied by this each frame, so a speed of 3 becomes 2.7, then 2.43, and after
    /// 10 frames is about 35% of its start.
    /// </summary>
    private float m_ReverbRate = 0.9f;
    private float m_ShutterBeganPosX;
    public bool m_Touchable = true;
    private Vector3 m_PrevInputPosition;
    private Vector3 m_ScrollTouchBeganPos;
    private Vector3 m_ScrollTouchNowPos;
    private Vector3 m_TouchObjBeganPos;
    private Vector3 m_ScrollTouchOldNowPos;
    /// <summary>
    /// Per-frame inertia speeds, computed when a touch ends and reset to zero when a new touch
    /// begins.
    /// </summary>
    private float m_Reverb_X;
    private float m_Reverb_Y;
    /// <summary>
    /// Counts moved frames and adds 1000 for every nearly still frame. It divides the total drag at
    /// release, so a finger that paused gives almost no fling.
    /// </summary>
    private int m_TouchMoveCount;
    private int m_TouchStayCount;
    /// <summary>
    /// Far scroll bound set through SetLimit. In WIDTH mode it is the lowest allowed x; in HEIGHT
    /// mode it is the highest allowed y.
    /// </summary>
    private float m_Limit;
    /// <summary>
    /// Set once the finger is more than 5 world units from where it began. That stops the release
    /// from counting as a tap on Grip.
    /// </summary>
    private bool m_ScrollFlag;
    /// <summary>
    /// Lowest allowed y in HEIGHT mode, and the y the list is moved to when an auto-open finishes.
    /// </summary>
    private float m_ScrollLimitTop;
    /// <summary>
    /// Auto-move requests handled by Update. If both are set, opening is handled first.
    /// </summary>
    private bool m_OpenAuto;
    private bool m_CloseAuto;
    /// <summary>
    /// Slide permission to apply once an auto move finishes. It also gates dragging and tapping the
    /// Grip.
    /// </summary>
    private bool m_AfterPermit;
    public GameObject m_NormalShutter;
    public GameObject m_NormalScrolleObj;
    private Vector3 m_ShutterItemBeganPos;
    private Vector3 m_MoveUITouchNowPos;
    private Vector3 m_MoveUIBeganPos;
    private GameObject m_ShutterItemParent;
    /// <summary>
    /// Gates ShutterCheck in Update. After each auto move it is set from m_AfterPermit.
    /// </summary>
    private bool m_PermitSlide = true;
    /// <summary>
    /// Lets a hit tagged "UIObject" scroll vertically. It is set when a touch begins and cleared
    /// when it ends.
    /// </summary>
    private bool m_PermitHeightScroll;
    private bool m_PermitWidthScroll;

    /// <summary>
    /// テクスチャアトラス
    /// </summary>
    public exAtlas m_MainAtlas;

    [SerializeField]
    public ShutterItemInfomation m_ItemInformation;

    /// <summary>
    /// SetSortFrame turns on the first N of these and turns off the rest.
    /// </summary>
    [SerializeField]
    private GameObject[] m_SortFrameObjects;

    /// <summary>
    /// Resized in Start to fit the camera height, together with m_ClipCollider.
    /// </summary>
    public exSpriteBorder m_WakuBorder;
    public BoxCollider m_ClipCollider;

    /// <summary>
    /// Registers here rather than in Start, so other components can already reach sInstance from
    /// their own Start.
    /// </summary>
    void Awake()
    {
        sInstance = this;
    }

    void Start()
    {
        m_UICamera = TouchController.sInstance.m_UICamera;
        // The panel's starting local position is taken as the closed position. Open is 600 units
        // to the right along x.
        m_DefaultShutterPosition = transform.localPosition;
        m_ShutterNormalLimitMax = m_DefaultShutterPosition.x + 600f;
        m_ShutterSpecialLimitMax = m_DefaultShutterPosition.x + 300f;
        m_ShutterOpenXPos = m_ShutterNormalLimitMax;
        m_ScrollObj = m_NormalScrolleObj;

        // Example: an orthographic size of 400 gives 400 * 1.5 - 50 = 550, so the inner panel
        // moves by 550 - 580 = -30 in y.
        var uiHeight = m_UICamera.orthographicSize * 1.5f - 50f;
        m_WakuBorder.height = uiHeight;
        ShutterNormalManager.sInstance.transform.localPosition += new Vector3(0, uiHeight - 580f);

        // The centre moves down by half of sax while the size grows by sax, so the top edge stays
        // put and the bottom edge moves down by sax. Example: uiHeight 550 and a collider y of 100
        // give sax ≈ 266.7.
        var sax = uiHeight / 1.5f - m_ClipCollider.transform.localPosition.y;
        m_ClipCollider.center += new Vector3(0, -(sax / 2));
        m_ClipCollider.size += new Vector3(0, sax);
    }

    void Update()
    {
        // Order matters: input first, then inertia, then the limit pull, so anything pushed past a
        // bound is corrected in the same frame.
        if (m_ShutterState == ShutterState.OPEN)
        {
            CheckTouch();
            UpdateReverb();
            OverLimitCheck();
        }

        if (m_PermitSlide)
        {
            ShutterCheck();
        }

        // 自動開
        if (m_OpenAuto)
        {
            // Lerp toward the open end until the factor reaches 1. Then the list is reset to its
            // top, the factor is cleared for the next move, and the stored permission is applied.
            if (m_DeltaTime < 1f)
            {
                OpenShutter();
            }
            else
            {
                m_OpenAuto = false;
                m_DeltaTime = 0f;
                m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, m_ScrollLimitTop, m_ScrollObj.transform.localPosition.z);

                SetSlideParam(m_AfterPermit);
            }
        }
        // 自動閉
        else if (m_CloseAuto)
        {
            // Closing works the same way. When it finishes, global touch comes back on only if no
            // dialog is frontmost.
            if (m_DeltaTime < 1f)
            {
                CloseShutter();
            }
            else
            {
                m_CloseAuto = false;
                m_DeltaTime = 0f;
                if (Singleton<DialogManager>.I.ForefrontPanel == null)
                {
                    TouchController.m_TouchableFlag = true;
                }
                SetSlideParam(m_AfterPermit);
                ShutterNormalManager.sInstance.SetInnerShutter(null, null, false);
            }
        }
    }

    /// <summary>
    /// ボタンが押された時の共通処理を行う
    /// ボタンにはButtonManagerが設定されている必要があります
    /// </summary>
    /// <param name="iButton"></param>
    public void ButtonReleased(ButtonManager iButton)
    {
        // Dispatches on the GameObject name. Only "Config" opens anything, and other names are
        // ignored.
        switch (iButton.name)
        {
            case "Config":
                UIController.OpenDialog("DialogConfig");
                break;
        }
    }

    /// <summary>
    /// Casts a ray from the UI camera at the pointer. On a hit it finds the phase of the first
    /// touch, or builds one from mouse state, and handles Began, Stationary, Moved and Ended. On a
    /// miss it only keeps an active gesture going.
    /// </summary>
    private void CheckTouch()
    {
        Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            // タッチの状態
            TouchPhase touchPhase = TouchPhase.Canceled;

            // タッチしている座標
            Vector3 inputPosition = Vector3.zero;

            if (Input.touchCount > 0)
            {
                touchPhase = Input.GetTouch(0).phase;
                inputPosition = Input.GetTouch(0).position;
            }
            // 実験用にpcのマウスクリックで検証
            else
            {
                // タッチ開始時
                if (Input.GetMouseButtonDown(0))
                {
                    touchPhase = TouchPhase.Began;

                    // DownしたタイミングでPositionを取得
                    m_PrevInputPosition = Input.mousePosition;
                }
                else if (m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
                {
                    touchPhase = TouchPhase.Stationary;
                    inputPosition = Input.mousePosition;
                }
                else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
                {
                    touchPhase = TouchPhase.Moved;
                    inputPosition = Input.mousePosition;
                }
                // タッチ終了時
                else if (Input.GetMouseButtonUp(0))
                {
                    touchPhase = TouchPhase.Ended;
                }
            }

            // タッチ開始時
            if (touchPhase == TouchPhase.Began)
            {
                m_HitObj = hit.transform.gameObject;
                ButtonManager btnManager = hit.transform.GetComponent<ButtonManager>();

                // For a real touch, the touch position is copied here, so the next line works from
                // m_PrevInputPosition for both touch and mouse.
                if (Input.touchCount > 0)
                {
                    m_PrevInputPosition = inputPosition;
                }

                // Records the start points for the drag: the pointer in world space, the list
                // position, and the panel x.
                m_ScrollTouchBeganPos = m_UICamera.ScreenToWorldPoint(m_PrevInputPosition);
                m_TouchObjBeganPos = m_ScrollObj.transform.localPosition;
                m_ShutterBeganPosX = transform.localPosition.x;

                // タッチ対象の判定
                switch (m_HitObj.tag)
                {
                    case "Button":
                        {
                            if (btnManager != null)
                            {
                            }
                        }
                        break;
                    case "ScrollerButton":
                        {
                        }
                        break;
                    case "TransparentButton":
                        {
                            if (btnManager != null)
                            {
                                btnManager.OnTouchBeganCallBack();
                            }
                        }
                        break;
                }

                m_MoveUIBeganPos = m_HitObj.transform.localPosition;


                // Resets the gesture. Zeroing the inertia means a new touch stops any fling that
                // is still drifting.
                m_PermitHeightScroll = true;
                m_PermitWidthScroll = false;
                m_TouchMoveCount = 0;
                m_TouchStayCount = 0;
                m_Reverb_X = 0f;
                m_Reverb_Y = 0f;
                m_ScrollFlag = false;
                SetItemInfo(false);
            }
            else if (touchPhase == TouchPhase.Stationary)
            {
                // Holding still over an item shows its information popup.
                if (m_HitObj != null)
                {
                    SetItemInfo(true, m_HitObj);
                }
            }
            else if (touchPhase == TouchPhase.Moved)
            {
                if (m_HitObj != null)
                {
                    // 主に+ボタンでのタッチ時など、移動後のボタン上にタッチのあったボタンが移ってくるときの対応
                    ButtonManager nowButton = m_HitObj.transform.GetComponent<ButtonManager>();

                    m_ScrollTouchNowPos = m_UICamera.ScreenToWorldPoint(inputPosition);
                    Vector2 distance = m_ScrollTouchNowPos - m_ScrollTouchBeganPos;
                    m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(inputPosition);
                    Vector3 sa = m_MoveUITouchNowPos - m_ScrollTouchBeganPos;

                    // Horizontal drag target: the world-space pointer change plus the hit object's
                    // starting local x. The Grip case below adds the panel's own starting x to
                    // this.
                    float dy = sa.x + m_MoveUIBeganPos.x;
                    float shutterNextY = sa.y + m_MoveUIBeganPos.y;

                    // 縦スクロールのとき
                    if (m_HitObj.transform.tag == "Scroller" || m_HitObj.transform.tag == "ScrollerButton"
                         || m_HitObj.transform.tag == "ShutterItem" || (m_HitObj.transform.tag == "UIObject" && m_PermitHeightScroll))
                    {
                        if (nowButton != null)
                        {
                            // タッチのモーションが外れたとき
                            if (m_HitObj != hit.transform.gameObject)
                            {
                                // モーション取り消し
                                if (m_HitObj != null)
                                {
                                    ButtonManager button = m_HitObj.GetComponent<ButtonManager>();

                                    if (button != null)
                                    {
                                        button.OnTouchEndCallBack();
                                    }
                                }
                                // 現在触ってるオブジェクトを更新
                                m_HitObj = hit.transform.gameObject;
                            }

                            // モーションの変更
                            nowButton.OnTouchMoveCallBack();
                        }

                        // アイテムインフォメーションの再表示
                        SetItemInfo(true, m_HitObj);

                        // 縦スクロールするとき
                        if (m_ScrollState == ScrollState.HEIGHT)
                        {
                            // The list y is its starting y plus the vertical pointer change.
                            // Example: starting at 10 and moving up 2 gives 12.
                            shutterNextY = distance.y + m_TouchObjBeganPos.y;
                            m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, shutterNextY, m_ScrollObj.transform.localPosition.z);
                        }
                    }
                    else
                    {
                        switch (m_HitObj.transform.name)
                        {
                            // 横スクロールのとき
                            case "Grip":
                                {
                                    // シャッターが開いた状態(商品選択中)のとき
                                    if (m_AfterPermit)
                                    {
                                        // Example: closed x 0, open x 600, panel start 0 and Grip
                                        // local x 0. A 250-unit drag puts the panel at 250, and an
                                        // 800-unit drag is held at 600.
                                        dy += m_ShutterBeganPosX;

                                        // 横移動できる範囲制御
                                        if (dy < m_DefaultShutterPosition.x)
                                        {
                                            dy = m_DefaultShutterPosition.x;
                                        }
                                        else if (dy > m_ShutterOpenXPos)
                                        {
                                            dy = m_ShutterOpenXPos;
                                        }

                                        // Only x follows the finger; y and z stay at the closed
                                        // position.
                                        transform.localPosition = new Vector3(dy, m_DefaultShutterPosition.y, m_DefaultShutterPosition.z);
                                    }
                                }
                                break;
                        }
                    }
                    m_TouchMoveCount++;

                    // 前回の触っていた座標と、現在の座標が大体同じ場合は、タッチカウントを上げて、大きい値の場合はタッチした場所が下からスワイプしてきていて、止まっている場合
                    if (Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) < 0.3f)
                    {
                        m_TouchMoveCount += 1000;
                        m_TouchStayCount++;
                    }
                    // 触っていた元の場所から前回の触っていた座標が少し離れていて、止まっていた値がMoveCountよりも大きければ、タッチカウントを元に戻して、それ以外はスクロールしている場合
                    if (Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) > 1f && m_TouchMoveCount > 1000)
                    {
                        m_TouchMoveCount = m_TouchStayCount;
                    }
                    if (Vector2.Distance(m_ScrollTouchBeganPos, m_ScrollTouchNowPos) > 5f)
                    {
                        m_ScrollFlag = true;
                    }

                    m_ScrollTouchOldNowPos = m_ScrollTouchNowPos;
                }
                // 横スクロールのとき
                else if (hit.transform != null && hit.transform.name == "Grip")
                {
                    // シャッター用のカバーUIをタッチできるようにする
                    m_HitObj = hit.transform.gameObject;

                    m_ShutterBeganPosX = transform.localPosition.x;
                    m_MoveUIBeganPos = m_HitObj.transform.localPosition;

                    // タッチしている座標
                    m_ScrollTouchBeganPos = m_UICamera.ScreenToWorldPoint(inputPosition);
                }
            }
            // タッチ終了時
            else if (touchPhase == TouchPhase.Ended)
            {
                // Clearing the UI-touch flag is what lets ShutterCheck start snapping the panel.
                TouchController.sInstance.SetUITouch(false);

                m_PermitHeightScroll = false;
                m_PermitWidthScroll = false;

                if (m_ShutterItemParent != null)
                {
                    m_ShutterItemParent = null;
                }

                // A tap on Grip with no scroll toggles the panel: at exactly the closed x it
                // auto-opens, at exactly the open x it auto-closes, and in between nothing
                // happens.
                if (!m_ScrollFlag)
                {
                    if (m_AfterPermit)
                    {
                        if ((m_HitObj != null && m_HitObj.name == "Grip") ||
                            (hit.transform != null && hit.transform.name == "Grip"))
                        {
                            if (transform.localPosition.x == m_DefaultShutterPosition.x)
                            {
                                AutoOpen(true, ShutterType.NORMAL);
                            }
                            else if (transform.localPosition.x == m_ShutterOpenXPos)
                            {
                                AutoClose(true);
                            }
                        }
                    }
                }

                // Inertia is the average movement per counted frame. Example: 6 units in y over 12
                // frames gives 0.5, which then decays by m_ReverbRate. The non-zero check guards
                // the division.
                if (m_TouchMoveCount != 0 && m_HitObj != null)
                {
                    // リバウンド用数値
                    if (m_HitObj.tag == "Scroller" || m_HitObj.tag == "UIObject" || m_HitObj.tag == "ShutterItem")
                    {
                        m_Reverb_X = (m_ScrollTouchNowPos.x - m_ScrollTouchBeganPos.x) / m_TouchMoveCount;
                        m_Reverb_Y = (m_ScrollTouchNowPos.y - m_ScrollTouchBeganPos.y) / m_TouchMoveCount;
                    }
                }

                if (m_HitObj != null)
                {
                    SetItemInfo(false);
                }
                m_HitObj = null;
            }
        }
        else
        {
            // The ray missed, but a gesture that started on the panel is still active, so Grip
            // dragging and the end of the touch are still handled.
            if (m_HitObj != null)
            {
                // タッチ開始時
                TouchPhase touchPhase = TouchPhase.Canceled;

                // タッチしている座標
                Vector3 inputPosition = Vector3.zero;

                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    touchPhase = touch.phase;
                    inputPosition = Input.GetTouch(0).position;
                }
                // 実験用にpcのマウスクリックで検証
                else
                {
                    // タッチ開始時
                    if (Input.GetMouseButtonDown(0))
                    {
                        touchPhase = TouchPhase.Began;

                        // DownしたタイミングでPositionを取得
                        m_PrevInputPosition = Input.mousePosition;
                    }
                    else if (m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
                    {
                        touchPhase = TouchPhase.Stationary;
                        inputPosition = Input.mousePosition;
                    }
                    else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
                    {
                        touchPhase = TouchPhase.Moved;
                        inputPosition = Input.mousePosition;
                    }
                    // タッチ終了時
                    else if (Input.GetMouseButtonUp(0))
                    {
                        touchPhase = TouchPhase.Ended;
                    }
                }

                if (touchPhase == TouchPhase.Began)
                {
                    m_ShutterBeganPosX = transform.localPosition.x;
                    SetItemInfo(false);
                }
                else if (touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary)
                {
                    m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(inputPosition);
                    Vector3 sa = m_MoveUITouchNowPos - m_ScrollTouchBeganPos;

                    float dy = sa.x + m_MoveUIBeganPos.x;

                    if (m_HitObj != null)
                    {
                        switch (m_HitObj.transform.name)
                        {
                            // 横スクロールのとき
                            case "Grip":
                                {
                                    // シャッターが開いた状態(商品選択中)のとき
                                    if (m_AfterPermit)
                                    {
                                        dy += m_ShutterBeganPosX;

                                        // 横移動できる範囲制御
                                        if (dy < m_DefaultShutterPosition.x)
                                        {
                                            dy = m_DefaultShutterPosition.x;
                                        }
                                        else if (dy > m_ShutterOpenXPos)
                                        {
                                            dy = m_ShutterOpenXPos;
                                        }

                                        transform.localPosition = new Vector3(dy, m_DefaultShutterPosition.y, m_DefaultShutterPosition.z);
                                    }
                                }
                                break;
                        }
                    }
                }
                // タッチ終了時
                else if (touchPhase == TouchPhase.Ended)
                {
                    m_ItemInformation.gameObject.SetActive(false);
                    m_PermitHeightScroll = false;
                    m_PermitWidthScroll = false;
                    m_HitObj = null;
                }
            }

            if (m_ShutterItemParent != null)
            {
                m_ShutterItemParent = null;
            }
        }
    }

    /// <summary>
    /// Moves the list along the active axis by the current speed, then shrinks that speed by
    /// m_ReverbRate. The speed decays geometrically and never reaches exactly zero on its own.
    /// </summary>
    protected void UpdateReverb()
    {
        var nextPos = 0f;
        var nextPosY = 0f;
        if (m_ScrollState == ScrollState.WIDTH)
        {
            float scrollColume = m_ScrollObj.transform.localPosition.x + m_Reverb_X;
            m_ScrollObj.transform.localPosition = new Vector3(scrollColume, m_ScrollObj.transform.localPosition.y, m_ScrollObj.transform.localPosition.z);
            m_Reverb_X *= m_ReverbRate;
        }
        else if (m_ScrollState == ScrollState.HEIGHT)
        {
            nextPosY = m_ScrollObj.transform.localPosition.y + m_Reverb_Y;
            m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, nextPosY, m_ScrollObj.transform.localPosition.z);
            m_Reverb_Y *= m_ReverbRate;
        }
    }

    public void SetLimit(float limit)
    {
        m_Limit = limit;
    }

    /// <summary>
    /// Each frame, pulls the list 30% of the way back toward whichever bound it has passed.
    /// Example: an x of 10 past the 0 bound becomes 7, then 4.9.
    /// </summary>
    protected void OverLimitCheck()
    {
        Vector3 nowPosition = m_ScrollObj.transform.localPosition;
        Vector3 source = Vector3.zero;
        float limitMax = 0f;
        float limitYMax = 0f;
        // In WIDTH mode the allowed x runs from m_Limit up to 0. Anything above 0.1 is pulled
        // toward 0, and anything below m_Limit is pulled toward m_Limit.
        if (m_ScrollState == ScrollState.WIDTH)
        {
            limitMax = m_Limit;
            if (m_ScrollObj.transform.localPosition.x > 0.1f)
            {
                source = new Vector3(0f, nowPosition.y, nowPosition.z);
                float lerpRate = nowPosition.x < 0.1f ? 1f : 0.3f;
                m_ScrollObj.transform.localPosition = Vector3.Lerp(nowPosition, source, lerpRate);
            }
            else if (m_ScrollObj.transform.localPosition.x < limitMax)
            {
                source = new Vector3(limitMax, nowPosition.y, nowPosition.z);
                float lerpRate = nowPosition.x > limitMax ? 1f : 0.3f;
                m_ScrollObj.transform.localPosition = Vector3.Lerp(nowPosition, source, lerpRate);
            }
        }
        else if (m_ScrollState == ScrollState.HEIGHT)
        {
            limitYMax = m_Limit;
            if (m_ScrollObj.transform.localPosition.y < m_ScrollLimitTop)
            {
                source = new Vector3(nowPosition.x, m_ScrollLimitTop, nowPosition.z);
                float lerpY = nowPosition.y > m_ScrollLimitTop ? 1f : 0.3f;
                m_ScrollObj.transform.localPosition = Vector3.Lerp(nowPosition, source, lerpY);
            }
            else if (m_ScrollObj.transform.localPosition.y > limitYMax)
            {
                source = new Vector3(nowPosition.x, limitYMax, nowPosition.z);
                float lerpY = nowPosition.y < limitYMax ? 1f : 0.3f;
                m_ScrollObj.transform.localPosition = Vector3.Lerp(nowPosition, source, lerpY);
            }
        }
    }

    /// <summary>
    /// ボタンに対するタッチのときに呼ばれる主にスクロール表現時などのキー
    /// </summary>
    /// <param name="button"></param>
    /// <param name="touchType"></param>
    public void ButtonCheck(ButtonManager button, string touchType)
    {
        if (button != null)
        {
            switch (touchType)
            {
                // 押したとき
                case "Began":
                    if (button.MethodToInvoke != null)
                    {
                        button.OnTouchBeganCallBack();
                    }
                    button.StartAnimation("Press");
                    break;
                // 離れたとき
                case "Moved":
                    if (button.MethodToMoved != null)
                    {
                        button.OnTouchMoveCallBack();
                    }
                    button.StartAnimation("Release");
                    break;
                // 指を離したとき
                case "Ended":
                    if (button.MethodToEnded != null)
                    {
                        button.OnTouchEndCallBack();
                    }
                    button.StartAnimation("Release");
                    break;
            }
        }
    }

    /// <summary>
    /// スライドに必要なパラメータを設定する
    /// 他のクラスから、もしくはスライド外部からのタッチ時に呼ばれる
    /// </summary>
    public void SetSlideParam(bool permition)
    {
        m_PermitSlide = permition;
    }

    /// <summary>
    /// 自動開
    /// </summary>
    public void AutoOpen(bool afterPermit, ShutterType type, Dictionary<ItemList, int> Items = null, Dictionary<ItemList, int> SecondSoratItems = null)
    {
        if (m_CloseAuto)
        {
            m_CloseAuto = false;
        }

        m_AfterPermit = afterPermit;
        m_ReleasePosition = m_DefaultShutterPosition;

        // シャッターが開いていないか
        if (transform.localPosition.x != m_ShutterOpenXPos)
        {
            m_OpenAuto = true;
        }
        else
        {
            SetSlideParam(m_AfterPermit);
        }

        SwitchShutterType(type, Items, SecondSoratItems);
    }

    /// <summary>
    /// 自動閉
    /// </summary>
    public void AutoClose(bool afterPermit)
    {
        ShutterNormalManager.sInstance.SetStepSort(false, null);

        m_AfterPermit = afterPermit;
        SetItemInfo(false);
        m_ReleasePosition = new Vector3(m_ShutterOpenXPos, m_DefaultShutterPosition.y, m_DefaultShutterPosition.z);

        if (m_DefaultShutterPosition != Vector3.zero)
        {
            if (transform.localPosition.x == m_DefaultShutterPosition.x)
            {
                SetSlideParam(m_AfterPermit);
            }
            else
            {
                m_CloseAuto = true;
            }
        }
    }

    /// <summary>
    /// Passes the call straight on to ShutterNormalManager.
    /// </summary>
    public void SetStepSort(bool isEnable, Dictionary<ItemList, int> Items = null, Dictionary<ItemList, int> SecondSort = null)
    {
        ShutterNormalManager.sInstance.SetStepSort(isEnable, Items, SecondSort);
    }

    /// <summary>
    /// シャッターの機能を切り替える
    /// </summary>
    public void SwitchShutterType(ShutterType type, Dictionary<ItemList, int> Items = null, Dictionary<ItemList, int> SecondSort = null)
    {
        switch (type)
        {
            case ShutterType.NORMAL:
                {
                    m_ShutterOpenXPos = m_ShutterNormalLimitMax;
                    m_ScrollObj = m_NormalScrolleObj;
                    m_NormalShutter.SetActive(true);
                    ShutterNormalManager.sInstance.SetInnerShutter(Items, SecondSort);
                }
                break;
        }
    }

    /// <summary>
    /// シャッター内UIの移動を処理を行う
    /// </summary>
    private void ShutterCheck()
    {
        if (m_MovingFlag)
        {
            // タッチしていなかったら終了
            if (!TouchController.sInstance.IsUITouch())
            {
                // シャッターが半開きならシャッターを元の位置に戻す
                if (transform.localPosition.x != m_ShutterOpenXPos && transform.localPosition.x != m_DefaultShutterPosition.x)
                {
                    // On the first frame of the snap, the release point becomes the Lerp start and
                    // the state is cleared to NONE.
                    if (m_DeltaTime == 0f)
                    {
                        m_ReleasePosition = transform.localPosition;
                        m_ShutterState = ShutterState.NONE;
                    }

                    // シャッターの状態を判定
                    if (transform.localPosition.x > (m_DefaultShutterPosition.x / 2))
                    {
                        OpenShutter();
                    }
                    else
                    {
                        CloseShutter();
                    }
                }
                //シャッターが移動しきっていたら終了
                else
                {
                    // The exact equality checks work because Vector3.Lerp clamps its factor to 1,
                    // so a finished move lands exactly on an end.
                    if (transform.localPosition == m_DefaultShutterPosition)
                    {
                        m_ShutterState = ShutterState.CLOSE;
                    }
                    m_ScrollFlag = false;
                    m_DeltaTime = 0f;
                    m_MovingFlag = false;
                }
            }
        }
        else if (TouchController.sInstance.IsUITouch())
        {
            if (m_HitObj != null)
            {
                if (m_HitObj.name == "Grip")
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter, -1);

                    m_DefaultMousePosition = Input.mousePosition;
                    m_FirstShutterPosition = transform.localPosition;
                    m_MovingFlag = true;
                    ShutterNormalManager.sInstance.SetInnerShutter(null, null, false);
                }
            }
        }
    }

    private void OpenShutter()
    {
        // Advances the shared factor and moves the panel from m_ReleasePosition toward the open
        // point.
        m_DeltaTime += Time.deltaTime * 3f;
        m_ShutterState = ShutterState.OPEN;
        transform.localPosition = Vector3.Lerp(m_ReleasePosition, new Vector3(m_ShutterOpenXPos, m_DefaultShutterPosition.y, m_DefaultShutterPosition.z), m_DeltaTime);
    }

    private void CloseShutter()
    {
        m_DeltaTime += Time.deltaTime * 3f;
        m_ShutterState = ShutterState.CLOSE;
        transform.localPosition = Vector3.Lerp(m_ReleasePosition, m_DefaultShutterPosition, m_DeltaTime);
    }

    /// <summary>
    /// Goes depth first through every descendant and adds each plane whose object is not tagged
    /// "UIObject". Children of "UIObject" objects are still visited.
    /// </summary>
    private void Clipping(exClipping clipObj, Transform clipping)
    {
        foreach (Transform n in clipping)
        {
            exPlane p = n.GetComponent<exPlane>();

            if (p != null && n.tag != "UIObject")
            {
                clipObj.AddPlane(p);
            }

            Clipping(clipObj, n);
        }
    }

    private void SetItemInfo(bool visibility, GameObject box = null)
    {
        // Returns at once if the popup is already in the requested state, so while it is shown,
        // later show calls leave its content unchanged.
        if (m_ItemInformation.gameObject.activeSelf == visibility) return;

        if (visibility)
        {
            // It is shown only when the object sits under a ShutterShelf that returns an item for
            // it. Otherwise nothing changes.
            if (box != null)
            {
                ShutterShelf shelf = box.GetComponentInParent<ShutterShelf>();
                if (shelf == null) return;

                ShutterShelf.Item item = shelf.GetItemInfo(box);
                if (item == null) return;

                ItemList itemList = item.item;
                m_ItemInformation.SetItem(itemList, item);
                m_ItemInformation.gameObject.SetActive(true);
                m_ItemInformation.GetComponent<Animation>().Play("PopItemInformation");
            }
        }
        else
        {
            m_ItemInformation.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every sort frame.
    /// </summary>
    public static void ResetSortFrame()
    {
        SetSortFrame(0);
    }

    /// <summary>
    /// frameCount must be between 0 and the array length: frames below it are turned on and the
    /// rest are turned off. A value outside that range indexes past the array.
    /// </summary>
    public static void SetSortFrame(int frameCount)
    {
        var manager = sInstance;
        if (manager == null) return;
        var frames = manager.m_SortFrameObjects;
        for (var i = 0; i < frameCount; i++)
            frames[i].SetActive(true);
        for (int i = frameCount, imax = frames.Length; i < imax; i++)
            frames[i].SetActive(false);
    }

}
