/*
 * Reads touch and mouse input every frame to zoom and pan an orthographic game camera and to route
 * presses to whichever handler fits the current game mode. Update does nothing unless the static
 * touch-enable flag is on. When it is on, it runs the UI-move check first. It then runs exactly
 * one game-object move handler, chosen by fishing, friend-island or put-away mode, followed by the
 * pinch, the zoom-limit easing, the slide with its reverb, and the object-touch check. The steps
 * share state through instance flags such as m_PinchFlag, m_UITouchFlag and m_MoveUIFlag, so their
 * order decides what each step sees. CheckPinch zooms the game camera and the touch-assist camera
 * together, keeps the world point under the pinch midpoint fixed, and hands the resulting camera
 * position to CameraPinch, which clamps it to map-dependent bounds.
 */
using Drarivan;
using Drarivan.Models;
using System.Collections.Generic;
using UnityEngine;

public partial class TouchController : MonoBehaviour
{
    private readonly ShopType[] m_meshRenableTable = new ShopType[] { ShopType.EASEL };
    /// <summary>
    /// Upper zoom bound used by PinchOverLimitCheck. During a pinch the size may overshoot it by up
    /// to 5 and is eased back once the pinch ends.
    /// </summary>
    private float m_PinchMax = 14f;
    /// <summary>
    /// Lower zoom bound. During a pinch the game camera may drop to this minus 1 (the assist camera
    /// to minus 1.5) before being eased back.
    /// </summary>
    private float m_PinchMin = 5f;
    /// <summary>
    /// Divisor that turns a change in finger distance, in pixels, into a change of orthographic
    /// size. Spreading the fingers 60 px further apart gives -2.
    /// </summary>
    private float m_PinchSmooth = 30f;
    private Vector3 CapsulePos1 = Vector3.zero;
    [SerializeField]
    private Vector2 m_camLimitRightUp;
    [SerializeField]
    private Vector2 m_camLimitLeftDown;
    /// <summary>
    /// World position of the pinch midpoint when the pinch began. It is the anchor that panning is
    /// measured from.
    /// </summary>
    private Vector3 beganDistancePos;
    private Vector3 moveDistancePos;
    private Vector3 moveOldDistancePos;
    private Vector3 moveCameraPos;
    /// <summary>
    /// Game camera position at pinch start. Panning offsets are added to this value, not to the
    /// current position, so they do not accumulate.
    /// </summary>
    private Vector3 beganCameraPos;
    public GameObject m_GameObj;
    public GameObject m_GrowMeter;
    private const float OFFSET_OF_ZORDER_FOR_MOVING_HITOBJECT = -9f;
    private const float START_LIFTING_TIME_SEC = 0.1f;
    private const float START_LIFTUP_TIME_SEC = 0.4f;
    private const float SHOW_NAMEPLATE_TIME_SEC = 0.2f;
    private const int DIAMOND_ONE = 1;
    private const int DIAMOND_FOUR = 4;
    private const int DIAMOND_NINE = 9;
    private const int DIAMOND_SIXTEEN = 0x10;
    private const int DIAMOND_TWENTYFIVE = 0x19;
    /// <summary>
    /// Per-map camera extents, picked by GetCameraLimitX/Y. CameraPinch subtracts 1.6 ×
    /// orthographicSize from them, so the reachable area shrinks as the view widens. On the first
    /// map at size 10, X gives 80 - 16 = 64.
    /// </summary>
    private const float FIRST_CAMERA_X_LIMIT = 80f;
    private const float FIRST_CAMERA_Y_LIMIT = 68f;
    private const float SECOND_CAMERA_X_LIMIT = 95f;
    private const float SECOND_CAMERA_Y_LIMIT = 80f;
    /// <summary>
    /// Per-map shifts of the clamp rectangle, used only in the branches that handle positive X or
    /// the second map.
    /// </summary>
    private const float FIRST_CAMERA_X_OFFSET = 40f;
    private const float FIRST_CAMERA_Y_OFFSET = 30f;
    private const float SECOND_CAMERA_X_OFFSET = 35f;
    private const float SECOND_CAMERA_Y_OFFSET = 20f;
    /// <summary>
    /// Set in Awake; SetPinchVal reads it.
    /// </summary>
    public static TouchController sInstance;
    public MapController m_MapController;
    public GameController m_GameController;
    public Camera m_GameCamera;
    public Camera m_UICamera;
    public Camera m_TouchAssistCamera;
    private int m_MapRow;
    private int m_MapCol;
    private float m_SelectPointX;
    private float m_SelectPointY;
    private TouchState m_state;
    private ItemList m_HitObjectItem;
    /// <summary>
    /// Added to every X bound, shifting the allowed range sideways.
    /// </summary>
    private float m_CameraCenterPos;
    /// <summary>
    /// Finger distance from the last pinch frame that changed the size. It is floored at 1 pixel.
    /// </summary>
    private float backDist;
    private float downSize;
    private float m_Distance;
    private Vector2 m_SlideTouchBeganPos;
    private Vector2 m_SlideTouchNowPos;
    private Vector2 m_SlideTouchOldNowPos;
    private Vector3 m_CameraTouchBeganPos;
    private Vector3 m_CameraTouchNowPos;
    private Vector3 m_SlideMouseBeganPos;
    private Vector3 m_SlideMouseNowPos;
    private Vector3 m_CameraMouseBeganPos;
    private Vector3 m_CameraMouseNowPos;
    private float m_NowCameraSize;
    private bool m_ScrollFlag;
    private bool m_ObjTouchFlag;
    private bool m_UITouchFlag;
    private bool m_PinchFlag;
    private bool m_SlideFlag;
    private bool m_OthersTouchFlag;
    private bool m_AlreadyFarmingFlag;
    private bool m_AlreadyAimalCareFlag;
    /// <summary>
    /// Backing field for m_TouchableFlag. It starts false, so Update ignores input until Start or
    /// ResetStaticValues turns it on.
    /// </summary>
    public static bool m_IsTouchEnable = false;
    private float m_Reverb_X;
    private float m_Reverb_Y;
    public float m_ReverbRate;
    private int m_TouchMoveCount;
    private int m_TouchStayCount;
    /// <summary>
    /// Mouse position at the press. A different position while the button is still held counts as
    /// pinch movement.
    /// </summary>
    private Vector3 m_PrevInputPosition;
    private bool m_ReverbPositiveFlag_X;
    private bool m_ReverbPositiveFlag_Y;
    private GameObject m_HitObj;
    private GameObject m_OldHitObj;
    private float m_Deltatime;
    private Vector3 m_MoveMouseBeganPos;
    private Vector3 m_MoveMouseNowPos;
    private Vector3 m_MoveTouchBeganPos;
    private Vector3 m_MoveTouchNowsPos;
    private Vector3 m_MoveTouachNowsPos;
    private GameObject m_MovingObjInfo;
    private bool m_MovingModeFlag;
    private bool m_MovingObjFlag;
    private bool m_MoveGameObjectBeganFlag;
    private GameObject m_HitUI;
    private GameObject m_OldHitUI;
    private bool m_MoveUIFlag;
    private Vector3 m_MoveUIMouseBeganPos;
    private Vector3 m_MoveUIMouseNowPos;
    private Vector3 m_MoveUITouchBeganPos;
    private Vector3 m_MoveUITouchNowPos;
    private Vector3 m_MoveUIBeganPos;
    private bool m_MoveUIObjectBeganFlag;
    public GameObject m_SpriteCharaBox;
    public GameObject m_SmoothMovesCharaBox;
    private bool m_CanPutFlag;
    private int m_ChoiceObjectMapId;
    private int m_HitObjOldId;
    private bool m_ObjButtonTouchFlag;
    public exAtlas m_MainAtlas;
    private bool m_PurchaseFlag;
    private bool m_RubyPurchaseFlag;
    private bool m_RubyPurchaseOKFlag;
    private bool m_RubyPurchaseTransmitting;
    private bool m_RepositFlag;
    private bool m_FacilityTouchFlag;
    private GameObject m_FacilityTouchObj;
    private bool m_FruitTouchFlag;
    [SerializeField]
    public UseItemAnimation m_UseItemSprite;
    public bool m_IsMoved;
    public bool m_TouchingFlag;
    /// <summary>
    /// Last non-zero size delta applied by a pinch.
    /// </summary>
    private float m_OldTransZ;
    public GameObject m_FieldCautionText;
    public GameObject m_UICautionText;
    public GameObject m_Ripple;
    public AssistArrow m_ObjectMoveAssist;
    private bool m_StartHarvest;
    private bool m_SelectOrderCat;
    private bool m_PushDisideButtonFlag;
    private bool m_CareAnimalFlag;
    private GameObject m_LastHitAnimal;
    private bool m_CutTreeFlag;
    public GameObject m_PurchaseParticle;
    private float m_PutAwayBeforeStationaryElapsedTime;
    private bool m_SeedsFlag;
    private bool m_IsFlowerBedSeed;
    private Vector3 CapsulePos2;
    private bool m_travelerPresentReceive = false;
    private static float PUTAWAY_STATIONARY_INTERVAL_TIME = 0.4f;
    private static string[] m_DecopartsTapAnime = new string[] { "DecopartsTap", "DecopartsTap2" };
    public static readonly HashSet<string> amuseNames = new HashSet<string>() { ItemList.ACCESSORYSHOP.ToString() };

    /// <summary>
    /// Gate checked at the top of Update. Each assignment writes a log line.
    /// </summary>
    public static bool m_TouchableFlag
    {
        get
        {
            return m_IsTouchEnable;
        }
        set
        {
            Debug.Log(!value ? "To Off" : "To On");
            m_IsTouchEnable = value;
        }
    }

    public bool MovingModeFlag
    {
        get
        {
            return this.m_MovingModeFlag;
        }
    }

    public bool MovingObjFlag
    {
        get
        {
            return this.m_MovingObjFlag;
        }
    }

    public bool CanPut
    {
        get
        {
            return this.m_CanPutFlag;
        }
    }

    /// <summary>
    /// Turns input back on through the property, so the change is logged too.
    /// </summary>
    public static void ResetStaticValues()
    {
        m_TouchableFlag = true;
    }

    public GameObject HitObj
    {
        get
        {
            return this.m_HitObj;
        }
    }

    public bool Holds
    {
        get
        {
            return this.m_MoveUIFlag;
        }
    }

    /// <summary>
    /// Registers this component as the shared instance. If more than one exists, the last to wake
    /// wins.
    /// </summary>
    private void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// Input is enabled here unless GameController reports a start boot; otherwise it stays off
    /// until something sets the flag.
    /// </summary>
    private void Start()
    {
        if (!GameController.IsStartBoot())
        {
            m_TouchableFlag = true;
        }
    }

    private void Update()
    {
        bool isFriendIsland = FriendIslandController.In();
        bool isActive = FishingPoint.IsActive;
        bool isMode = PutAwayModeController.I.isMode;
        if (m_TouchableFlag)
        {
            // Runs before the game-object handlers, which are skipped on any frame where
            // m_UITouchFlag or m_MoveUIFlag is set.
            this.CheckMoveUIObj();
            if (!this.m_UITouchFlag && !this.m_MoveUIFlag)
            {
                // Only one handler runs per frame, in this priority: fishing, then friend island,
                // then put-away mode, then the normal map.
                if (isActive)
                {
                    this.CheckMoveGameObjInFishing();
                }
                else if (isFriendIsland)
                {
                    this.CheckMoveGameObjInFriendIsland();
                }
                else if (isMode)
                {
                    this.CheckMoveGameObjInPutAway();
                }
                else
                {
                    this.CheckMoveGameObj();
                }
            }
            // The pinch is checked on every enabled frame. Limit easing waits until no pinch is
            // active, so an overshoot from the pinch stays visible while the fingers are down.
            this.CheckPinch();
            if (!this.m_PinchFlag)
            {
                this.PinchOverLimitCheck();
            }
            // Sliding and its reverb run only when nothing else holds the input: no object touch,
            // UI touch, pinch or UI move.
            if (!this.m_ObjTouchFlag && !this.m_UITouchFlag && !this.m_PinchFlag && !this.m_MoveUIFlag)
            {
                this.CheckSlide();
                this.UpdateReverb();
            }
            // Skipped on a friend's island and only reached while a UI element is being held.
            if (!isFriendIsland && this.m_MoveUIFlag)
            {
                this.CheckTouchObj();
            }
        }
    }

    /// <summary>
    /// Changes only the bounds. The current camera size is moved into them by PinchOverLimitCheck
    /// on later frames without a pinch.
    /// </summary>
    public static void SetPinchVal(float min, float max)
    {
        sInstance.m_PinchMin = min;
        sInstance.m_PinchMax = max;
    }

    /// <summary>
    /// Returns the second-map value only when a PlayerController exists and reports the second map;
    /// otherwise it returns the first-map value. The three getters below follow the same rule.
    /// </summary>
    private float GetCameraLimitX()
    {
        if ((PlayerController.sInstance != null) && (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP))
        {
            return SECOND_CAMERA_X_LIMIT;
        }
        return FIRST_CAMERA_X_LIMIT;
    }

    private float GetCameraLimitY()
    {
        if ((PlayerController.sInstance != null) && (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP))
        {
            return SECOND_CAMERA_Y_LIMIT;
        }
        return FIRST_CAMERA_Y_LIMIT;
    }

    private float GetCameraOffsetX()
    {
        if ((PlayerController.sInstance != null) && (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP))
        {
            return SECOND_CAMERA_X_OFFSET;
        }
        return FIRST_CAMERA_X_OFFSET;
    }

    private float GetCameraOffsetY()
    {
        if ((PlayerController.sInstance != null) && (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP))
        {
            return SECOND_CAMERA_Y_OFFSET;
        }
        return FIRST_CAMERA_Y_OFFSET;
    }

    public void CheckPinch()
    {
        // A pinch needs exactly two touches or a held Fire2 button. Otherwise the flag is cleared
        // and nothing else happens.
        if ((Input.touchCount != 2) && !Input.GetButton("Fire2"))
        {
            this.m_PinchFlag = false;
            return;
        }
        this.m_PinchFlag = true;
        // Canceled matches no case below, so a frame with stationary fingers or an unmoved mouse
        // keeps the pinch flag set and changes nothing.
        TouchPhase phase = TouchPhase.Canceled;
        Vector3 firstPos = Vector3.zero;
        Vector3 secondPos = Vector3.zero;
        if (Input.touchCount > 0)
        {
            // When the two fingers are in different phases, Began wins over Ended and Ended wins
            // over Moved.
            if ((Input.GetTouch(0).phase == TouchPhase.Began) || (Input.GetTouch(1).phase == TouchPhase.Began))
            {
                phase = TouchPhase.Began;
            }
            else if ((Input.GetTouch(0).phase == TouchPhase.Ended) || (Input.GetTouch(1).phase == TouchPhase.Ended))
            {
                phase = TouchPhase.Ended;
            }
            else if ((Input.GetTouch(0).phase == TouchPhase.Moved) || (Input.GetTouch(1).phase == TouchPhase.Moved))
            {
                phase = TouchPhase.Moved;
            }
            firstPos = Input.GetTouch(0).position;
            secondPos = Input.GetTouch(1).position;
        }
        else
        {
            // Mouse emulation treats the screen centre as a fixed first finger and the cursor as
            // the second, so dragging toward or away from the centre zooms.
            if (Input.GetMouseButtonDown(0))
            {
                phase = TouchPhase.Began;
                this.m_PrevInputPosition = Input.mousePosition;
            }
            else if ((this.m_PrevInputPosition != Input.mousePosition) && Input.GetMouseButton(0))
            {
                phase = TouchPhase.Moved;
            }
            else if (Input.GetMouseButtonUp(0) || Input.GetButtonUp("Fire2"))
            {
                phase = TouchPhase.Ended;
            }
            firstPos = new Vector3((float)Screen.width / 2f, (float)Screen.height / 2f);
            secondPos = Input.mousePosition;
        }
        switch (phase)
        {
            case TouchPhase.Began:
            {
                this.m_state = TouchState.Pinch;
                // Floored at 1 pixel in the same way as the Moved case, so both distances are
                // clamped alike.
                this.backDist = Vector2.Distance(firstPos, secondPos);
                if (this.backDist < 1f)
                {
                    this.backDist = 1f;
                }
                // The midpoint is converted through the touch-assist camera, and the later
                // midpoints are converted the same way, so the offsets between them are
                // comparable.
                this.beganDistancePos = this.m_TouchAssistCamera.ScreenToWorldPoint(new Vector3((firstPos.x + secondPos.x) / 2f, (firstPos.y + secondPos.y) / 2f, 0f));
                this.beganCameraPos = this.m_GameCamera.transform.position;
                // A pinch that did not start on UI closes all popups. Unless an object is being
                // moved, it also hides the selected object's Focus child and closes the shutter.
                if (!this.m_UITouchFlag)
                {
                    UIController.AllPopUpClose();
                    if ((this.m_HitObj != null) && !this.m_MovingModeFlag)
                    {
                        Transform focus = this.m_HitObj.transform.FindChild("Focus");
                        if (focus != null)
                        {
                            focus.gameObject.SetActive(false);
                            UIController.CloseShutter(true);
                        }
                    }
                }
                break;
            }
            case TouchPhase.Moved:
            {
                float distance = Vector2.Distance(firstPos, secondPos);
                if (distance < 1f)
                {
                    distance = 1f;
                }
                // Fingers moving apart give a negative delta, which means zoom in. For example,
                // backDist 200 and distance 260 give (200 - 260) / 30 = -2.
                float sizeDelta = (this.backDist - distance) / this.m_PinchSmooth;
                if (sizeDelta != 0f)
                {
                    float f = this.m_GameCamera.orthographicSize + sizeDelta;
                    // Each camera moves only halfway to the target per frame. At size 10 with
                    // target 8, the new size is 9.
                    this.m_GameCamera.orthographicSize = Mathf.Lerp(this.m_GameCamera.orthographicSize, f, 0.5f);
                    this.m_TouchAssistCamera.orthographicSize = Mathf.Lerp(this.m_TouchAssistCamera.orthographicSize, f, 0.5f);
                    // The hard caps compare the unsmoothed target f. Above PinchMax + 5 (19 with
                    // defaults) both cameras snap to that value. Below PinchMin - 1 the game
                    // camera gets min - 1 and the assist camera min - 1.5 (4 and 3.5 with
                    // defaults).
                    if (f >= (this.m_PinchMax + 5f))
                    {
                        this.m_GameCamera.orthographicSize = this.m_PinchMax + 5f;
                        this.m_TouchAssistCamera.orthographicSize = this.m_PinchMax + 5f;
                    }
                    else if ((this.m_PinchMin - 1f) >= f)
                    {
                        this.m_GameCamera.orthographicSize = this.m_PinchMin - 1f;
                        this.m_TouchAssistCamera.orthographicSize = this.m_PinchMin - 1.5f;
                    }
                    // The baseline is updated only when the size changed, so a zero delta leaves
                    // it unchanged.
                    this.backDist = distance;
                    this.m_OldTransZ = sizeDelta;
                }
                this.moveDistancePos = this.m_TouchAssistCamera.ScreenToWorldPoint(new Vector3((firstPos.x + secondPos.x) / 2f, (firstPos.y + secondPos.y) / 2f, 0f));
                // Difference between the starting midpoint and the current midpoint in world
                // space. Adding it to the starting camera position keeps the content under the
                // fingers where it was.
                Vector3 offset = new Vector3(this.beganDistancePos.x - this.moveDistancePos.x, this.beganDistancePos.y - this.moveDistancePos.y, this.beganDistancePos.z - this.moveDistancePos.z);
                // The z value is taken from the starting camera position, so panning never changes
                // depth.
                Vector3 cameraPos = new Vector3(this.beganCameraPos.x + offset.x, this.beganCameraPos.y + offset.y, this.beganCameraPos.z);
                this.CameraPinch(offset, cameraPos);
                // Keeps the move-assist buttons attached to the object being moved after the
                // camera shifts.
                if (this.m_MovingObjInfo != null)
                {
                    UIController.MoveObjectMoveAssistButtons(this.m_MovingObjInfo.transform.position);
                }
                break;
            }
            case TouchPhase.Ended:
                // Clears the reverb values so that no leftover momentum is applied once the pinch
                // ends.
                this.m_state = TouchState.Ready;
                this.m_PinchFlag = false;
                this.m_Reverb_X = 0f;
                this.m_Reverb_Y = 0f;
                break;
        }
    }

    /// <summary>
    /// Clamps a requested camera position to the map bounds and then moves the camera halfway
    /// toward it. The branch depends on the map and on the signs of x and y. A position with x or y
    /// exactly 0 falls to the final rectangular case. Some branches return early and leave the
    /// camera where it is for that frame.
    /// </summary>
    private void CameraPinch(Vector3 newDistancePos, Vector3 newCameraPos)
    {
        float x = newCameraPos.x;
        float y = newCameraPos.y;
        // Bounds shrink as the view widens. On the first map at size 10, limitX = 80 - 16 = 64 and
        // limitY = 68 - 16 = 52.
        float limitX = this.GetCameraLimitX() - (1.6f * this.m_GameCamera.orthographicSize);
        float limitY = this.GetCameraLimitY() - (1.6f * this.m_GameCamera.orthographicSize);
        if ((x > 0f) && (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP))
        {
            float requestedX = x;
            // limitY is rewritten as a sloped function of x, with an extra 0.4 slope, and limitX
            // is then derived from y. This gives a slanted edge rather than a rectangle for
            // positive x on the second map.
            limitY = (((limitY / (limitX + this.GetCameraOffsetX())) + 0.4f) * x) - limitY;
            limitX = ((limitX + this.GetCameraOffsetX()) / limitY) * (y + limitY);
            if (x > (limitX + this.m_CameraCenterPos))
            {
                x = limitX + this.m_CameraCenterPos;
            }
            if (y < (limitY / 2f))
            {
                y = limitY / 2f;
            }
            // Once y is non-negative, the slanted bounds are dropped. The plain limits are
            // recomputed, and x is clamped again from the original request inside the offset
            // rectangle.
            if (y >= 0f)
            {
                limitX = this.GetCameraLimitX() - (1.6f * this.m_GameCamera.orthographicSize);
                limitY = this.GetCameraLimitY() - (1.6f * this.m_GameCamera.orthographicSize);
                x = Mathf.Clamp(requestedX, (-limitX + this.GetCameraOffsetX()) + this.m_CameraCenterPos, (limitX + this.GetCameraOffsetX()) + this.m_CameraCenterPos);
                // Y is only clamped when it lies above the Y offset.
                if (y > this.GetCameraOffsetY())
                {
                    y = Mathf.Clamp(y, (-limitY / 2f) + this.GetCameraOffsetY(), (limitY / 2f) + this.GetCameraOffsetY());
                }
                // Inside the upper-right corner region, the top edge for y falls along a line of
                // slope -ry/rx. With rx 10 and ry 5, moving 4 units into the region lowers the top
                // by 2.
                if ((x >= ((limitX + this.GetCameraOffsetX()) - this.m_camLimitRightUp.x)) && (y >= ((limitY / 2f) + (this.GetCameraOffsetY() - this.m_camLimitRightUp.y))))
                {
                    float slope = -this.m_camLimitRightUp.y / this.m_camLimitRightUp.x;
                    float cornerX = x - ((limitX + this.GetCameraOffsetX()) - this.m_camLimitRightUp.x);
                    float edgeY = (limitY / 2f) + this.GetCameraOffsetY();
                    y = Mathf.Clamp(y, (-limitY / 2f) + this.GetCameraOffsetY(), (slope * cornerX) + edgeY);
                    x = Mathf.Clamp(x, (-limitX + this.m_CameraCenterPos) + this.GetCameraOffsetX(), (limitX + this.m_CameraCenterPos) + this.GetCameraOffsetX());
                }
            }
            newCameraPos = new Vector3(x, y, newCameraPos.z);
            this.m_GameCamera.transform.position = Vector3.Lerp(this.m_GameCamera.transform.position, newCameraPos, 0.5f);
        }
        else if ((x > 0f) && (y < 0f))
        {
            // This uses the same sloped bound as the second-map case but without the extra 0.4
            // slope.
            limitY = ((limitY / (limitX + this.GetCameraOffsetX())) * x) - limitY;
            limitX = ((limitX + this.GetCameraOffsetX()) / limitY) * (y + limitY);
            if (x > (limitX + this.m_CameraCenterPos))
            {
                x = limitX + this.m_CameraCenterPos;
            }
            if (y < (limitY / 2f))
            {
                y = limitY / 2f;
            }
            // If the clamp has pushed y to zero or above, the camera is not moved this frame.
            if (y >= 0f)
            {
                return;
            }
            newCameraPos = new Vector3(x, y, newCameraPos.z);
            this.m_GameCamera.transform.position = Vector3.Lerp(this.m_GameCamera.transform.position, newCameraPos, 0.5f);
        }
        else if ((x < 0f) && (y > 0f))
        {
            // For negative x and positive y, the top bound becomes a line through x, and the left
            // bound is then solved from y.
            limitY = ((limitY + this.GetCameraOffsetY()) * x) / limitX + (limitY + this.GetCameraOffsetY());
            // When the divisor term would be zero or negative, the plain negative limit is used
            // instead of dividing by it.
            if ((1f - ((y + this.GetCameraOffsetY()) / (limitY + this.GetCameraOffsetY()))) <= 0f)
            {
                limitX = -(this.GetCameraLimitX() - (1.6f * this.m_GameCamera.orthographicSize));
            }
            else
            {
                limitX = x / (1f - ((y + this.GetCameraOffsetY()) / (limitY + this.GetCameraOffsetY())));
            }
            if (x < (limitX + this.m_CameraCenterPos))
            {
                x = limitX + this.m_CameraCenterPos;
            }
            if (y > ((limitY + this.GetCameraOffsetY()) / 2f))
            {
                y = (limitY + this.GetCameraOffsetY()) / 2f;
            }
            // If y is zero or below after clamping, the camera is not moved this frame.
            if (y <= 0f)
            {
                return;
            }
            newCameraPos = new Vector3(x, y, newCameraPos.z);
            this.m_GameCamera.transform.position = Vector3.Lerp(this.m_GameCamera.transform.position, newCameraPos, 0.5f);
        }
        else if ((x > 0f) && (y > 0f))
        {
            // Plain clamp inside a rectangle shifted by the X and Y offsets. Y is clamped only
            // above the Y offset.
            x = Mathf.Clamp(x, (-limitX + this.GetCameraOffsetX()) + this.m_CameraCenterPos, (limitX + this.GetCameraOffsetX()) + this.m_CameraCenterPos);
            if (y > this.GetCameraOffsetY())
            {
                y = Mathf.Clamp(y, (-limitY / 2f) + this.GetCameraOffsetY(), (limitY / 2f) + this.GetCameraOffsetY());
            }
            PlayerController sInstance = PlayerController.sInstance;
            if (((sInstance != null) && (sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)) && ((x >= ((limitX + this.GetCameraOffsetX()) - this.m_camLimitRightUp.x)) && (y >= ((limitY / 2f) + (this.GetCameraOffsetY() - this.m_camLimitRightUp.y)))))
            {
                float slope = -this.m_camLimitRightUp.y / this.m_camLimitRightUp.x;
                float cornerX = x - ((limitX + this.GetCameraOffsetX()) - this.m_camLimitRightUp.x);
                float edgeY = (limitY / 2f) + this.GetCameraOffsetY();
                y = Mathf.Clamp(y, (-limitY / 2f) + this.GetCameraOffsetY(), (slope * cornerX) + edgeY);
                x = Mathf.Clamp(x, (-limitX + this.m_CameraCenterPos) + this.GetCameraOffsetX(), (limitX + this.m_CameraCenterPos) + this.GetCameraOffsetX());
            }
            newCameraPos = new Vector3(x, y, newCameraPos.z);
            this.m_GameCamera.transform.position = Vector3.Lerp(this.m_GameCamera.transform.position, newCameraPos, 0.5f);
        }
        else
        {
            // Rectangle around the origin, shifted sideways by m_CameraCenterPos, with y limited
            // to ±limitY/2. At size 10 on the first map that is ±26.
            if (x > (limitX + this.m_CameraCenterPos))
            {
                x = limitX + this.m_CameraCenterPos;
            }
            else if (x < (-limitX + this.m_CameraCenterPos))
            {
                x = -limitX + this.m_CameraCenterPos;
            }
            if (y > (limitY / 2f))
            {
                y = limitY / 2f;
            }
            else if (y < (-limitY / 2f))
            {
                y = -limitY / 2f;
            }
            PlayerController sInstance = PlayerController.sInstance;
            // On the second map, inside the lower-left corner region the bottom bound for y rises
            // along a line of slope ry/-rx, which cuts that corner diagonally.
            if (((sInstance != null) && (sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)) && ((x < (-limitX + this.m_camLimitLeftDown.x)) && (y < ((-limitY / 2f) + this.m_camLimitLeftDown.y))))
            {
                float slope = this.m_camLimitLeftDown.y / -this.m_camLimitLeftDown.x;
                float cornerX = x - (-limitX + this.m_camLimitLeftDown.x);
                float edgeY = -limitY / 2f;
                y = Mathf.Clamp(y, (slope * cornerX) + edgeY, limitY / 2f);
                x = Mathf.Clamp(x, -limitX + this.m_CameraCenterPos, limitX + this.m_CameraCenterPos);
            }
            newCameraPos = new Vector3(x, y, newCameraPos.z);
            this.m_GameCamera.transform.position = Vector3.Lerp(this.m_GameCamera.transform.position, newCameraPos, 0.5f);
        }
    }

    /// <summary>
    /// Skipped while the shop expansion effect plays. Otherwise the size eases 20% of the remaining
    /// gap per frame toward the nearer bound, so a size of 19 with max 14 goes to 18, then 17.2,
    /// and so on. The speed therefore depends on frame rate.
    /// </summary>
    private void PinchOverLimitCheck()
    {
        if (!GameCamera.IsPlayingShopExpEffect())
        {
            if (this.m_GameCamera.orthographicSize < this.m_PinchMin)
            {
                this.m_GameCamera.orthographicSize = Mathf.Lerp(this.m_GameCamera.orthographicSize, this.m_PinchMin, 0.2f);
                this.m_TouchAssistCamera.orthographicSize = Mathf.Lerp(this.m_TouchAssistCamera.orthographicSize, this.m_PinchMin, 0.2f);
            }
            else if (this.m_GameCamera.orthographicSize > this.m_PinchMax)
            {
                this.m_GameCamera.orthographicSize = Mathf.Lerp(this.m_GameCamera.orthographicSize, this.m_PinchMax, 0.2f);
                this.m_TouchAssistCamera.orthographicSize = Mathf.Lerp(this.m_TouchAssistCamera.orthographicSize, this.m_PinchMax, 0.2f);
            }
        }
    }
}
