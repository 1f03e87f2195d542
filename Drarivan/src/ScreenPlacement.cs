/*
 * Pins a GameObject to an edge, corner or center of a camera's view, plus an offset in world
 * units. Reposition maps the two align settings to a viewport point and converts it to a world
 * point through the camera. It then adds m_ScreenPosition and writes the result to the transform.
 * It runs in Awake and, because of ExecuteInEditMode, every frame in the editor; in play mode it
 * repeats every frame only with updateAlways. When m_UICameraFlag is set and no camera is
 * assigned, it looks up an object named UICamera and retries each frame until one with a Camera
 * exists.
 */
using UnityEngine;

/// <summary>
/// スクリーンのどの辺に配置するか指定するクラス
/// </summary>
[ExecuteInEditMode]
public class ScreenPlacement : MonoBehaviour
{
    /// <summary>
    /// NONE leaves the viewport x at 0 in Reposition, the same as SCREEN_LEFT.
    /// </summary>
    public enum HORIZONTAL_ALIGN
    {
        NONE = 0,
        SCREEN_LEFT = 1,
        SCREEN_RIGHT = 2,
        SCREEN_CENTER = 3,
    }
    /// <summary>
    /// NONE leaves the viewport y at 0 in Reposition, the same as SCREEN_BOTTOM.
    /// </summary>
    public enum VERTICAL_ALIGN
    {
        NONE = 0,
        SCREEN_TOP = 1,
        SCREEN_BOTTOM = 2,
        SCREEN_CENTER = 3,
    }

    //--------------------------------------------------------------------
    /// <summary>
    /// カメラ
    /// </summary>
    public Camera m_Camera;
    /// <summary>
    /// 横方向配置
    /// </summary>
    public HORIZONTAL_ALIGN m_HorizontalState;
    /// <summary>
    /// 縦方向配置
    /// </summary>
    public VERTICAL_ALIGN m_VerticalState;
    /// <summary>
    /// スクリーン上での座標
    /// </summary>
    public Vector3 m_ScreenPosition;
    /// <summary>
    /// カメラが作られていないので毎フレーム見に行く
    /// </summary>
    public bool m_UICameraFlag;
    //--------------------------------------------------------------------
    /// <summary>
    /// 初期配置時の座標
    /// </summary>
    public Vector3 m_DefaultPosition;
    /// <summary>
    /// 画面サイズ
    /// </summary>
    private Vector2 m_ScreenSize;
    /// <summary>
    /// ビューポート上での座標
    /// </summary>
    private Vector3 m_ViewportPosition;
    /// <summary>
    /// ワールド上での座標
    /// </summary>
    private Vector3 m_WorldPosition;
    /// <summary>
    /// カメラ取得フラグ
    /// </summary>
    private bool m_UICameraUpdate = false;
    //--------------------------------------------------------------------
    [SerializeField]
    private bool updateAlways = false;
    /// <summary>
    /// When true, z becomes m_ScreenPosition.z minus 500; when false, the transform's current z is
    /// kept.
    /// </summary>
    [SerializeField]
    private bool enabledZ = true;

    /// <summary>
    /// Intialize.
    /// </summary>
    protected void Awake()
    {
        Reposition();
    }

    /// <summary>
    /// 指定された配置に合わせて座標を更新する
    /// </summary>
    public void Reposition()
    {
        //--------------------------------------------------------------------
        //カメラが作られていないので毎回探しに行く
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        // ViewPort 0〜1で中央が(0.5, 0.5)という感じ

        //横一列は全部同じ値を入れてなくてもそんな感じに

        float viewPortH = 0.0f;
        float viewPortV = 0.0f;

        // Viewport runs 0 to 1 on both axes. For example, SCREEN_RIGHT with SCREEN_TOP gives (1,
        // 1), the top-right corner of the camera's view.
        switch (m_HorizontalState)
        {
            case HORIZONTAL_ALIGN.SCREEN_RIGHT:
                viewPortH = 1.0f;
                break;
            case HORIZONTAL_ALIGN.SCREEN_CENTER:
                viewPortH = 0.5f;
                break;
            case HORIZONTAL_ALIGN.SCREEN_LEFT:
                viewPortH = 0.0f;
                break;
        }

        switch (m_VerticalState)
        {
            case VERTICAL_ALIGN.SCREEN_TOP:
                viewPortV = 1.0f;
                break;
            case VERTICAL_ALIGN.SCREEN_CENTER:
                viewPortV = 0.5f;
                break;
            case VERTICAL_ALIGN.SCREEN_BOTTOM:
                viewPortV = 0.0f;
                break;
        }

        // Without a camera nothing moves, and the transform keeps its last position.
        if (!SearchUICamera())
        {
            return;
        }

        m_ViewportPosition = new Vector3(viewPortH, viewPortV, 0.0f);

        // A viewport z of 0 is passed, so the point is converted at zero distance from the camera.
        m_WorldPosition = m_Camera.ViewportToWorldPoint(m_ViewportPosition);

        //UI用なので、カメラは動かさないから
        if (enabledZ)
        {
            // Example: a top-right corner at world (480, 320) with m_ScreenPosition (-20, -30, 0)
            // gives (460, 290, -500).
            m_DefaultPosition = new Vector3(m_WorldPosition.x + m_ScreenPosition.x,
                                            m_WorldPosition.y + m_ScreenPosition.y,
                                            m_ScreenPosition.z - 500.0f);
        }
        else
        {
            m_DefaultPosition = new Vector3(m_WorldPosition.x + m_ScreenPosition.x,
                                            m_WorldPosition.y + m_ScreenPosition.y,
                                            transform.position.z);
        }

        transform.position = m_DefaultPosition;
    }

    /// <summary>
    /// 毎フレーム呼ばれます
    /// </summary>
    protected void Update()
    {
        //--------------------------------------------------------------------
        // カメラがなく、毎フレーム見るフラグが立ってたら見る
        if (m_UICameraUpdate && SearchUICamera())
        {
            // The camera appeared after an earlier failed search. The successful search clears
            // m_UICameraUpdate, so this branch runs only once.
            Reposition();
            return;
        }

        //毎フレーム全部更新する
        if (Application.isPlaying == false || updateAlways)
        {
            // In the editor this repositions every frame, so inspector changes show at once.
            Reposition();
        }
    }

    /// <summary>
    /// カメラの取得
    /// </summary>
    /// <returns>成功 true</returns>
    private bool SearchUICamera()
    {
        // An assigned camera is reused without any lookup.
        if (m_Camera == null)
        {
            if (m_UICameraFlag)
            {
                // カメラ名は決め打ちなので設定方法を考える
                GameObject cameraObj = GameObject.Find("UICamera");

                if (cameraObj == null)
                {
                    // Makes Update retry the lookup every frame.
                    m_UICameraUpdate = true;
                    return false;
                }

                m_Camera = cameraObj.GetComponent<Camera>();

                if (m_Camera == null)
                {
                    m_UICameraUpdate = true;
                    return false;
                }

                m_UICameraUpdate = false;
            }

            // 毎フレーム見ないで終了
            else
            {
                // Without the flag no lookup is done and m_UICameraUpdate stays unset, so no retry
                // happens either.
                return false;
            }
        }
        return true;
    }
}
//--------------------------------------------------------------------
