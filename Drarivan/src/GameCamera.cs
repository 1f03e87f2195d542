/*
 * Drives a single orthographic scene camera through a static facade: Awake stores the instance and
 * its Camera, and each guarded static call forwards to that instance or does nothing when none
 * exists yet. A mode field selects the behaviour. Update advances Tracking and Move each frame
 * through _GetNextPosition, easing position and orthographic size together over a time derived
 * from the requested speed, while ShopExpEffect is driven entirely by iTween callbacks. Starting
 * any tracking or move closes all pop-ups, and the zoom-out effect blocks touch input until its
 * return leg completes.
 */
using UnityEngine;
using System;

/// <summary>
/// カメラ操作系
/// </summary>
public class GameCamera : MonoBehaviour
{
    public static Vector3 POSITION_DEFAULT = new Vector3( -27, -5, -1000 );
    public static Vector3 POSITION_DEFAULT_ISLAND2 = new Vector3( -18.5f, -4.5f, -1000 );

    public static Vector3 POSITION_SEASIDE = new Vector3( -31, -15, -1000 );
	public static Vector3 POSITION_SEASIDE_ISLAND2 = new Vector3(-18.5f, -4.5f, -1000);

    public static Vector3 POSITION_CRUISESHIP = new Vector3( -50, -15, -1000 );

    public static int DEFAULT_SIZE = 8;

    [SerializeField]
    //追跡時のカメラの速度
    private float trackingCameraSpeed = 2.0f;
    [SerializeField]
    //追跡時のカメラの速度(高速)
    private float trackingCameraHighSpeed = 6.0f;
    /// <summary>
    /// A negative size here means the tracking call keeps the camera's current orthographic size.
    /// </summary>
    [SerializeField]
    //追跡時のカメラサイズ(負の値なら現在のサイズのまま)
    private float trackingCameraSize = -1.0f;
    [SerializeField]
    //カメラの移動速度
    private float moveCameraSpeed = 5.0f;
    [SerializeField]
    //カメラの移動速度（高速）
    private float moveCameraHighSpeed = 5.0f;
    /// <summary>
    /// Size changes run at this fraction of the movement speed, so with 0.2 a speed of 5 changes
    /// the size by 1 unit per second.
    /// </summary>
    [SerializeField]
    //サイズ変更速度の係数
    private float sizeMoveCoefficient = 0.2f;

    //カメラの取得
    public static Camera Get(){ return s_Camera; }

    /// <summary>
    /// Set in Awake; until then the guarded static entry points do nothing and Get returns null.
    /// </summary>
    private static GameCamera sInstance;
    private static Camera s_Camera;

    private Mode mode; 
    //経過時間
    private float elapsedTime;
    //所要時間
    private float estimatedTime;
    //開始時のカメラサイズ
    private float firstCameraSize;
    //追跡対象のTransform
    private Transform trackingTarget;
    //開始時のカメラ位置
    private Vector2 firstCameraPosition = Vector2.zero;
    //追跡対象のオフセット
    private Vector2 trackingOffset = Vector2.zero;

    public static float TrackingCameraSpeed{ get { return sInstance.trackingCameraSpeed; } }
    public static float TrackingCameraHighSpeed { get { return sInstance.trackingCameraHighSpeed; } }

    //追跡対象位置の履歴の合計
    private Vector2 sumTrackingTargetPosition;
    //履歴
    private Vector2[] trackingTargetPositionHistory = new Vector2[5];
    //履歴の書き込み位置
    private int historyCount;
    //移動先の座標
    private Vector2 m_TargetPosition;
    //目標のカメラサイズ
    private float targetCameraSize;
    //移動完了時のイベント
    private Action m_OnComplete;

    private Vector2 _GetNextPosition(Vector2 cur)
    {
        // r is the 0..1 progress; when estimatedTime is zero the division gives infinity for any
        // positive elapsed time and Clamp01 turns it into 1, so the transition finishes on the
        // first frame.
        elapsedTime += Time.deltaTime;
        float r = Mathf.Clamp01(elapsedTime / estimatedTime);

        Vector2 pos = cur;

        // Size is interpolated only when a change was requested, so a tracking or move that keeps
        // the size leaves the camera's size untouched.
        if(firstCameraSize != targetCameraSize)
        {
            s_Camera.orthographicSize = Mathf.Lerp(firstCameraSize, targetCameraSize, r);
        }
        switch (mode) {
            case Mode.Tracking:
                Vector2 v2 =  (Vector2)trackingTarget.position;
                v2 += trackingOffset;
                // Replaces the oldest sample in constant time: subtract it from the sum, add the
                // new one, then average. If the target jumps from (0,0) to (5,0), the average is
                // (1,0) after one frame and (5,0) after five.
                sumTrackingTargetPosition -= trackingTargetPositionHistory[historyCount];
                sumTrackingTargetPosition += v2;
                trackingTargetPositionHistory[historyCount] = v2;
                historyCount = (historyCount + 1) % trackingTargetPositionHistory.Length;
                v2 = sumTrackingTargetPosition / trackingTargetPositionHistory.Length;
                // The ease keeps its start fixed while its end follows the average; once r reaches
                // 1 the camera sits on the average every frame, and Tracking never ends on its
                // own, only through StopTracking or another call that changes the mode.
                pos = Tween.easeInOutQuad(firstCameraPosition, v2, r);
                break;
            case Mode.Move:
                if (r >= 1) {
                    mode = Mode.None;
                }
                // A touch also ends the move; the camera then stays at the interpolated point for
                // the current r instead of reaching the target.
                if (TouchController.GetTouchingFlag()) {
                    mode = Mode.None;
                }
                //完了イベントを呼ぶ
                if (mode == Mode.None && m_OnComplete != null) {
                    m_OnComplete.Invoke();
                    m_OnComplete = null;
                }

                pos = Vector2.Lerp(firstCameraPosition, m_TargetPosition, r);
                break;
        }
        return pos;
    }

    private void Update()
    {
        if(mode == Mode.None) {
            return;
        }

        switch(mode) {
            case Mode.Tracking:
            case Mode.Move:
                Vector3 cur = transform.position;
                Vector3 v3 = (Vector3)_GetNextPosition( cur );
                // Only x and y are animated; z is kept so the camera's depth never changes.
                v3.z = cur.z;
                transform.position = v3;
                break;
            case Mode.ShopExpEffect:
                break;
        }
    }
    //カメラのパラメータを変える
    private void _ResetParam(Mode mode, Vector2 targetPosition, float speed)
    {
        // Restarts the clock and records the current position and size as the interpolation start
        // points.
        this.mode = mode;
        elapsedTime = 0;

        //現在地取得
        firstCameraPosition = transform.position;
        firstCameraSize = s_Camera.orthographicSize;

        //位置とサイズの移動時間のうち長い方を採用する
        float positionTime = (firstCameraPosition - targetPosition).magnitude / speed;
        // Reads targetCameraSize, so _SetTargetCameraSize must run first. Example: distance 10 at
        // speed 5 gives 2 s, size 8 to 12 at 5 × 0.2 gives 4 s, so the whole transition takes 4 s
        // and the position moves more slowly to stay in step.
        float sizeTime = Mathf.Abs(firstCameraSize - targetCameraSize) / (speed * sizeMoveCoefficient);
        estimatedTime = Mathf.Max(positionTime, sizeTime);

        UIController.AllPopUpClose();
    }
    /// <summary>
    /// 対象、オフセットからサイズはデフォで
    /// </summary>
    private void _StartTracking(Transform target, Vector2 offset)
    {
        _StartTracking(target, offset, trackingCameraSpeed, trackingCameraSize);
    }
    /// <summary>
    /// 高速で追跡開始
    /// </summary>
    private void _StartTrackingHighSpeed(Transform target, Vector2 offset, float size)
    {
        _StartTracking(target, offset, trackingCameraHighSpeed, size);
    }
    /// <summary>
    /// スピードとサイズを指定して追跡して開始
    /// </summary>
    private void _StartTrackingWithSpeed(Transform target,Vector2 offset,float speed,float size)
    {
        _StartTracking(target, offset, speed, size);
    }
    /// <summary>
    /// 追跡開始
    /// </summary>
    private void _StartTracking(Transform target, Vector2 offset, float cameraSpeed,float cameraSize)
    {
        //対象座標にオフセットを足して履歴を初期化する
        Vector2 targetPosition = (Vector2)target.position;
        targetPosition += offset;
        // The history is filled with the current target so the first averages equal it instead of
        // being pulled toward zero.
        sumTrackingTargetPosition = Vector3.zero;
        for (int i = 0; i < trackingTargetPositionHistory.Length; ++i)
        {
            sumTrackingTargetPosition += targetPosition;
            trackingTargetPositionHistory[i] = targetPosition;
        }

        //サイズと速度から移動のパラメータを設定する
        _SetTargetCameraSize(cameraSize);
        _ResetParam(Mode.Tracking, targetPosition, cameraSpeed );

        trackingTarget = target;
        trackingOffset = offset;
    }
    /// <summary>
    /// 追跡を止める
    /// </summary>
    private void _StopTracking()
    {
        mode = Mode.None;
    }
    /// <summary>
    /// 指定座標へ指定スピードで動かす
    /// </summary>
    private void _MoveAndSpeed( Vector2 position,float cameraSize, float speed, Action onComplete) 
    {
        m_TargetPosition = position;
        // Replaces any pending callback from an earlier move without invoking it.
        m_OnComplete = onComplete;
        
        _SetTargetCameraSize(cameraSize);
        _ResetParam(Mode.Move, position, speed);
    }

    /// <summary>
    /// 移動
    /// </summary>
    private void _Move( Vector2 position,float cameraSize, bool highSpeed, Action onComplete)
    {
        m_TargetPosition = position;
        m_OnComplete = onComplete;
        
        _SetTargetCameraSize(cameraSize);
        _ResetParam(Mode.Move, position, (!highSpeed)? moveCameraSpeed:moveCameraHighSpeed);
    }



    /// <summary>
    /// 瞬間移動
    /// </summary>
    private void _InstantMove(Vector3 position, float size){
        transform.position = position;
        // -1 is the sentinel for keeping the current size. Mode is not changed, so an active Move
        // or Tracking overrides this position from its own start point on the next Update.
        if(size != -1.0f)
        {
            s_Camera.orthographicSize = size;
        }
    }
    //目標のカメラサイズ設定
    private void _SetTargetCameraSize(float cameraSize)
    {
        // Any negative value, not just -1, means keep the current size; the target then equals the
        // current size and no size interpolation happens.
        if(cameraSize<0)
        {
            targetCameraSize = s_Camera.orthographicSize;

        }
        else{
            targetCameraSize = cameraSize;
        }
    }

    void Awake()
    {
        sInstance = this;
        s_Camera = this.GetComponent<Camera>();
	}


    public static void StartTracking( Transform target, Vector2 offset)
    {
        if (sInstance)
        {
            sInstance._StartTracking(target, offset);
        }
    }
    /// <summary>
    /// 対象、オフセット、サイズ指定して追跡開始
    /// </summary>
    public static void StartTrackingHighSpeed( Transform target, Vector2 offset , float cameraSize = -1.0f)
    {
        if (sInstance)
        {
            sInstance._StartTrackingHighSpeed( target, offset, cameraSize );
        }
    }
    /// <summary>
    /// デフォサイズで追跡開始
    /// </summary>
    public static void StartTrackingToDefaultSize(Transform target, Vector2 offset)
    {
        if (sInstance)
        {
            // Uses the normal tracking speed with the fixed DEFAULT_SIZE instead of the inspector
            // tracking size.
            sInstance._StartTrackingWithSpeed(target, offset , sInstance.trackingCameraSpeed,DEFAULT_SIZE);
        }
        
    }
    /// <summary>
    /// デフォサイズで高速に追跡開始
    /// </summary>
    public static void StartTrackingToDefaultSizeHighSpeed(Transform target, Vector2 offset)
    {
        if (sInstance)
        {
            sInstance._StartTrackingWithSpeed(target, offset,sInstance.trackingCameraHighSpeed,DEFAULT_SIZE);
        }
        
    }
    /// <summary>
    /// スピードとサイズを指定して追跡開始
    /// </summary>
    public static void StartTrackingWithDetail(Transform target, Vector2 offset,float speed, float size)
    {
        if (sInstance)
        {
            sInstance._StartTrackingWithSpeed(target, offset,speed, size);
        }

    }



    /// <summary>
    /// 追跡止める
    /// </summary>
    public static void StopTracking()
    {
        if (sInstance)
        {
            sInstance._StopTracking();
        }
    }

    /// <summary>
    /// 場所、サイズ、速度、イベントを指定して移動開始
    /// </summary>
    public static void MoveAndSpeed( Vector2 position, float cameraSize = -1.0f, float speed = 8.0f, Action onComplete = null ) 
    {
        if (sInstance) 
        {
            sInstance._MoveAndSpeed( position, cameraSize, speed, onComplete );
        }
    }

    /// <summary>
    /// 移動
    /// </summary>
    public static void Move(Vector2 position, float cameraSize = -1.0f, Action onComplete = null)
    {
        if (sInstance) 
        {
            sInstance._Move( position, cameraSize, false, onComplete );
        }
    }

    /// <summary>
    /// 移動(高速)
    /// </summary>
    public static void MoveHighSpeed(Vector2 position, float cameraSize = -1.0f, Action onComplete = null)
    {
        if (sInstance) 
        {
            sInstance._Move( position, cameraSize, true, onComplete );
        }
    }

    /// <summary>
    /// 瞬間移動
    /// </summary>
    public static void InstantMove(Vector3 position, float size = -1.0f){
        if (sInstance) {
            sInstance._InstantMove( position, size );
        }
    }

    /// <summary>
    /// カメラ移動中か
    /// </summary>
    public static bool IsMoved()
    {
        // True for Tracking as well, since tracking stays active until stopped.
        return sInstance && sInstance.mode != Mode.None;
    }

    /// <summary>
    /// 追跡が終わったか
    /// </summary>
    public static bool IsTrackingFinish() {
        if(!sInstance)
        {
            return false;
        }

        return sInstance.IsFinish();
    }
    
    /// <summary>
    /// カメラのポジションを取得
    /// </summary>
    public static Vector3 Position
    {
        get
        {
            if (sInstance == null)
            {
                // Without an instance the origin is returned rather than throwing.
                return UnityEngine.Vector3.zero;
            }
            return sInstance.transform.position;
        }
    }
    
    /// <summary>
    /// スクリーン座標からレイ飛ばす
    /// </summary>
    public static Ray GetRay( Vector3 screenPoint )
    {
        return s_Camera.ScreenPointToRay( screenPoint );
    }

    [SerializeField]
    private iTween.EaseType expEffectEaseType;
    [SerializeField]
    private float expEffectTime;
    [SerializeField]
    private float expEffectMargin = 2.0f;
    [SerializeField]
    private float expEffectReturnTime;
    [SerializeField]
    private float expEffectReturnDelay;

    /// <summary>
    /// カメラ引き→戻り
    /// </summary>
    public static void ZoomShopExpEffect( Vector3 pos )
    {
        sInstance._ZoomShopExpEffect( pos );
    }
    /// <summary>
    /// 対象から最も遠い箱庭屋の外角を取る
    /// </summary>
    private Vector2 _GetCatHouseFarPoint( Vector2 v )
    {
        // Without the object, v itself is returned, and the push in _ZoomShopExpEffect then adds
        // nothing, since a zero vector normalizes to zero.
        GameObject o = GameObject.Find( "Game/CATHOUSE" );
        if( o == null )
        {
            return v;
        }
        
        // Grows the collider's bounds by the margin on each side, then picks the corner farthest
        // from v by squared distance. Example: bounds (0,0)-(10,4) with margin 2 give corners
        // (-2,-2), (12,6), (-2,6), (12,-2); for v = (1,1) the result is (12,6).
        Vector3 offset = new Vector3( expEffectMargin, expEffectMargin );
        Bounds bound = o.GetComponent<Collider>().bounds;
        Vector2 minPos = bound.min - offset;
        Vector2 maxPos = bound.max + offset;
        Vector2[] points = new Vector2[]{
            minPos,
            maxPos,
            new Vector3( minPos.x, maxPos.y ),
            new Vector3( maxPos.x, minPos.y ),
        };
        
        Vector2 targetPos = points[ 0 ];
        float maxDist = ( points[ 0 ] - v ).sqrMagnitude;
        for( int i = 1; i < points.Length; i++ )
        {
            float dist = ( points[ i ] - v ).sqrMagnitude;
            if( maxDist < dist )
            {
                targetPos = points[ i ];
                maxDist = dist;
            }
        }
        
        return targetPos;
    }

    /// <summary>
    /// 引き戻し停止
    /// </summary>
    private void _StopZoomShopEffect()
    {
        TouchController.m_TouchableFlag = true;
        iTween.Stop( this.gameObject );
    }

    /// <summary>
    /// 引き→戻りを使っているか
    /// </summary>
    public static bool IsPlayingShopExpEffect()
    {
        if( sInstance == null )
        {
            return false;
        }
        return sInstance.mode == Mode.ShopExpEffect;
    }

    /// <summary>
    /// 施設カスタム引き戻しを開始する
    /// </summary>
    private void _ZoomShopExpEffect( Vector2 pos )
    {
        // Only starts from an idle camera, so it never interrupts tracking, a move or an effect
        // already running.
        if (this.mode != Mode.None) return;
        this.mode = Mode.ShopExpEffect;
        TouchController.m_TouchableFlag = false;
        
        Vector2 ownerPos = _GetCatHouseFarPoint( pos );
        // Pushes the point a further two margins away from the far corner, then centres the camera
        // midway between the two so both fit on screen.
        pos += ( pos - ownerPos ).normalized * ( expEffectMargin + expEffectMargin );
        Vector3 targetPos = ( pos + ownerPos ) * 0.5f;
        UnityEngine.Debug.Log( pos + " " + ownerPos );
        
        this.expEffectFromCameraSize = s_Camera.orthographicSize;
        float height = Mathf.Abs( ownerPos.y - targetPos.y );
        // orthographicSize is a half-height, so the horizontal half-span is turned into the
        // half-height that shows it by multiplying by height over width. Example: corner (12,6)
        // and centre (4,2) on a 1920×1080 view give 4 and 8 × 1080/1920 = 4.5, so the size is 4.5
        // unless the current size is larger.
        float width = Mathf.Abs( ownerPos.x - targetPos.x ) * s_Camera.pixelHeight / s_Camera.pixelWidth;
        expEffectToCameraSize = Mathf.Max( width, height );
        // The effect only zooms out, never in.
        expEffectToCameraSize = Mathf.Max( expEffectToCameraSize, expEffectFromCameraSize );

        // The starting position is kept for the return leg and as the reference for size progress.
        zoomShopExpEffectBasePosition = this.transform.position;
        targetPos.z = this.transform.position.z;
        cameraTargetPosition = targetPos;
        iTween.MoveTo( this.gameObject,
                       iTween.Hash(
                              "position", targetPos,
                              "time", expEffectTime,
                              "easetype", this.expEffectEaseType,
                              "onupdatetarget", this.gameObject,
                              "onupdate", "_UpdateZoomOutShopExpEffect",
                              "oncompletetarget", this.gameObject,
                              "oncomplete", "_OnCompleteZoomOutShopExpEffect"
                          ) );
    }

    private float expEffectFromCameraSize;
    private float expEffectToCameraSize;
    private Vector3 zoomShopExpEffectBasePosition = Vector3.zero;
    private Vector3 cameraTargetPosition = Vector3.zero;
    /// <summary>
    /// 施設カスタム引き戻し１
    /// </summary>
    private void _UpdateZoomOutShopExpEffect()
    {
        // Size follows travel progress, not time: t is the share of the base-to-target distance
        // already covered. On the return leg the camera moves back toward the base, so t falls
        // from 1 to 0 and the size shrinks back to its starting value.
        float t = Mathf.Clamp01( 1.0f - ( this.transform.position - cameraTargetPosition ).magnitude / ( zoomShopExpEffectBasePosition - cameraTargetPosition ).magnitude );
        s_Camera.orthographicSize = Mathf.Lerp( expEffectFromCameraSize, expEffectToCameraSize, t );
    }
    /// <summary>
    /// 施設カスタム引き戻し２
    /// </summary>
    private void _OnCompleteZoomOutShopExpEffect()
    {
        // Second leg: returns to the starting position after expEffectReturnDelay, reusing the
        // same size update.
        iTween.MoveTo( this.gameObject,
                       iTween.Hash(
                              "position", zoomShopExpEffectBasePosition,
                              "time", expEffectReturnTime,
                              "easetype", this.expEffectEaseType,
                              "onupdate", "_UpdateZoomOutShopExpEffect",
                              "onupdatetarget", this.gameObject,
                              "oncomplete", "_OnCompleteZoomShopExpEffect",
                              "oncompletetarget", this.gameObject,
                              "delay", expEffectReturnDelay
                          ) );
    }

    /// <summary>
    /// 施設カスタム引き戻し3　終了 
    /// </summary>
    private void _OnCompleteZoomShopExpEffect()
    {
        // Ends only if the mode was not changed meanwhile, restoring touch input and letting a new
        // effect or move start.
        if (this.mode == Mode.ShopExpEffect)
        {
            TouchController.m_TouchableFlag = true;
            this.mode = Mode.None;
        }
    }

    public bool IsFinish()
    {
        // 終わっていればtrue
        if ( estimatedTime <= elapsedTime ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// カメラ外か？
    /// </summary>
    public static bool OutOfScreen( Vector2 targetPosition, float radius)
    {
        var camera = s_Camera;
        if( camera == null )
        {
            // Before a camera exists everything counts as on screen.
            return false;
        }

        var cameraTrans = camera.transform;
        var cameraPos = cameraTrans.position;

        var orthographicSize = camera.orthographicSize;

        // For an orthographic camera the size is the half-height and the half-width is that times
        // the aspect ratio; camera rotation is not taken into account.
        var orthographicHalfHeight = orthographicSize;
        var orthographicHalfWidth = camera.aspect * orthographicHalfHeight;

        var cameraMinX = cameraPos.x - orthographicHalfWidth;
        var cameraMaxX = cameraPos.x + orthographicHalfWidth;

        var cameraMinY = cameraPos.y - orthographicHalfHeight;
        var cameraMaxY = cameraPos.y + orthographicHalfHeight;

        var targetX = targetPosition.x;
        var targetY = targetPosition.y;

        // Distance from the target to the nearest point of the view rectangle, zero when inside.
        // Example: camera at (0,0), size 5, aspect 2, target (13,0): dx = 10 - 13 = -3, so 9 > 4
        // for radius 2 means off screen, while radius 4 gives 9 > 16, false.
        var dx = Mathf.Clamp(targetX, cameraMinX, cameraMaxX) - targetX;
        var dy = Mathf.Clamp(targetY, cameraMinY, cameraMaxY) - targetY;

        return ((dx * dx) + (dy * dy)) > (radius * radius);
    }

    // カメラの状態
    private enum Mode
    {
        None, // 無し
        Tracking, // 追跡
        Move, // 移動
        ShopExpEffect, // 施設カスタムの引き
    }
}
