/*
 * Shows the player's count of the current event's point item in the UI, checks every second
 * whether the counter should be visible, and animates increases. The first time an event is found,
 * IsDisplayEnable resolves the point item and its icon through SetItem. SetCount(true) starts a
 * one-second count-up from the last shown value to the current total. SetCountText sizes the text
 * by its length. The static members rely on sInstance, which Awake sets.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class EventFacilityPointCounterManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; SetItem does nothing while it is null.
    /// </summary>
    public static EventFacilityPointCounterManager sInstance;

    [SerializeField]
    GameObject m_Objects;
    [SerializeField]
    Transform m_CountTransform;
    [SerializeField]
    private TextMeshHelper m_CountFont;
    [SerializeField]
    private TextMesh m_CountMesh;
    [SerializeField]
    private exSprite m_IconSprite;
    [SerializeField]
    private Transform m_UITarget;

    private bool m_IsAnimating = false;
    private int m_LastCount = 0;
    private int m_TargetCount = 0;
    private float m_AnimateTimer;

    EventFacilityModel m_targetEvent;
    /// <summary>
    /// Stays null until SetItem resolves the event's pointId, and stays null if that lookup yields
    /// no value.
    /// </summary>
    ItemList? m_targetItem;

    public Transform UITarget { get { return m_UITarget; } }

    /// <summary>
    /// Also refreshes m_targetEvent from the first current event. The counter is hidden on a
    /// friend's island, with no active event, or while the point item is unknown.
    /// </summary>
    public bool IsDisplayEnable()
    {
        if (FriendIslandController.In())
            return false;

        m_targetEvent = EventController.sInstance.eventFacility.GetCurrentEvent().FirstOrDefault();
        if (m_targetEvent == null)
            return false;

        if (!m_targetItem.HasValue)
            SetItem(m_targetEvent.eventData);

        if (m_targetEvent.eventData == null)
            return false;

        if (!m_targetEvent.eventData.IsActiveEvent())
            return false;

        //画面を開く前はレベル10以上だったか、所持金が0以上だったときに表示されていない。
        //カウントアップアニメーションを再生する為、レベルが10上がるもしくは0より大きくなったときに表示する
        //嘘だ・・・。「一応？」表示しておくべきかも　今は所持金が0の時に、アニメーションを表示しているから
        if (!m_targetItem.HasValue)
            return false;

        // A player below level 10 with no points sees no counter.
        if (PlayerController.sInstance.m_Level < 10 && PlayerController.GetItemCount(m_targetItem.Value) == 0)
            return false;

        return true;
    }

    private void Awake()
    {
        sInstance = this;
    }

    private void Start()
    {
        UpdateDisplayState();
    }

    /// <summary>
    /// Rescales the icon, hides its renderer and starts the sprite load; the coroutine on
    /// UIController turns the renderer on when loading finishes.
    /// </summary>
    public static void SetItem(EventFacilityData item)
    {
        if (sInstance != null && item != null)
        {
            sInstance.m_IconSprite.scale = item.buttonScale;
            sInstance.m_targetItem = GameController.GetItemListByObjectId(item.pointId);
            sInstance.m_IconSprite.CancelLoad();
            sInstance.m_IconSprite.GetComponent<Renderer>().enabled = false;

            if (sInstance.m_targetItem.HasValue)
            {
                SpriteUtility.SetItemSprite(sInstance.m_IconSprite, sInstance.m_targetItem.Value);
                sInstance.m_IconSprite.LoadDynamicSprite();	
            }

            UIController.sInstance.StartCoroutine(WaitLoadSprite(sInstance.m_IconSprite));		// DynamicSpriteRenderer.WaitLoadSprite
        }
    }

    // DynamicSpriteRenderer以外の方法でロードしてるので仕方なく
    public static IEnumerator WaitLoadSprite(exSprite sprite)
    {
        // Polls once per frame until the sprite reports that loading is complete.
        for (; !SpriteUtility.RendererEnabledIfLoadCompleted(sprite); )
            yield return 0;

        // ロード完了
        sprite.GetComponent<Renderer>().enabled = true;
    }

    void Animate()
    {
        m_AnimateTimer += Time.deltaTime;
        // Linear interpolation over one second. For example, going from 100 to 300 shows 200 at
        // 0.5 s.
        m_CountFont.SetText(Util.Number2StringComma(m_LastCount + (int)((m_TargetCount - m_LastCount) * m_AnimateTimer)));
        // Past one second, the exact target is shown and becomes the new starting value.
        if (m_AnimateTimer > 1.0f)
        {
            SetCountText(m_TargetCount);
            m_LastCount = m_TargetCount;
            m_AnimateTimer = 0f;
            m_IsAnimating = false;
        }
    }

    /// <summary>
    /// Without animation, the current total is shown at once. With animation, only the target
    /// changes, and Update counts up from m_LastCount.
    /// </summary>
    public void SetCount(bool isAnimate)
    {
        if (!m_targetItem.HasValue)
            return;

        m_IsAnimating = isAnimate;
        if (m_IsAnimating)
        {
            m_TargetCount = PlayerController.GetItemCount(m_targetItem.Value);
        }
        else
        {
            m_LastCount = PlayerController.GetItemCount(m_targetItem.Value);
            SetCountText(m_LastCount);
        }
    }

    private float m_UpdateOnSecTimer;
    void Update()
    {
        if (m_IsAnimating)
        {
            Animate();
        }

        //1秒に一回の更新
        m_UpdateOnSecTimer += Time.deltaTime;
        // The visibility check runs at most about once per second rather than every frame.
        if (1.0f < m_UpdateOnSecTimer)
        {
            m_UpdateOnSecTimer = 0f;
            UpdateDisplayState();
        }
    }

    private void UpdateDisplayState()
    {
        if (IsDisplayEnable())
        {
            m_Objects.SetActive(true);

            //カウンターアニメーション開始前はPlayerControllerの方に値が変更されている。アニメーション終了時に、どうせ加算された値が格納されているので、
            //加算アニメーションに表示出来ない
            m_LastCount = PlayerController.GetItemCount(m_targetItem.Value);
            SetCountText(m_LastCount);
        }
        else
        {
            m_Objects.SetActive(false);
        }
    }

    /// <summary>
    /// Thresholds use the formatted string length, commas included: "123,456" (7 characters) gets
    /// size 8 at y -13, "1,234,567" (9) gets size 7 at y -11, and 10 or more characters get size
    /// 6.5 at y -10.
    /// </summary>
    private void SetCountText(int _money)
    {
        string valueStr = Util.Number2StringComma(_money);
        if (valueStr.Length > 9)
        {
            m_CountMesh.characterSize = 6.5f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -10, m_CountTransform.localPosition.z);
        }
        else if (valueStr.Length > 8)
        {
            m_CountMesh.characterSize = 7f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -11, m_CountTransform.localPosition.z);
        }
        else if (valueStr.Length > 6)
        {
            m_CountMesh.characterSize = 8f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -13, m_CountTransform.localPosition.z);
        }
        else
        {
            m_CountMesh.characterSize = 10f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -15, m_CountTransform.localPosition.z);
        }
        m_CountFont.SetText(valueStr);
    }

}
