/*
 * Shows a bobbing popup that cycles through up to four item sprites. While it is open, Update runs
 * a loop of states: OPEN scales it up, OPENED shows items 0 to 3 in turn, CLOSE scales it down and
 * CLOSED waits, then the loop reopens. All timers advance by fixed amounts per frame, not by
 * elapsed time, so durations depend on frame rate. SetOpenParam turns the loop on or off and
 * supplies the item array.
 */
using UnityEngine;

public class OrderCatPopupManager : MonoBehaviour
{
    public exSprite m_ItemSprite;
    private exAtlas m_ItemAtlas;

    private bool m_OpenParam;
    private int m_ViewItemNum;
    private float m_OpenAnimDeltaTime;
    /// <summary>
    /// Defaults to OPEN, the enum's zero value, so the first open starts by scaling up.
    /// </summary>
    private PopupState m_PopupState;

    private float m_WaitDeltaTime;
    private float m_CloseWateTime = 20f;
    private float m_ChangeItemTime = 10f;
    private ItemList[] m_Items = new ItemList[4];

    private float m_AlwaysAnimationDeltaTime;             //上下アニメーション用
    private bool m_AlwaysAnimationSwitcher;               //演出のフラグ分岐用

    private enum PopupState
    {
        NONE = -1,
        OPEN,
        OPENED,
        CLOSE,
        CLOSED,
    }


    void Start()
    {
        m_ItemAtlas = m_ItemSprite.atlas;
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        if (m_OpenParam)
        {
            AlwaysAnimation();

            switch (m_PopupState)
            {
                case PopupState.OPEN:
                    OpenPopup();
                    break;
                case PopupState.OPENED:
                    OpenedPopup();
                    break;
                case PopupState.CLOSE:
                    ClosePopup();
                    break;
                case PopupState.CLOSED:
                    ClosedPopup();
                    break;
            }
        }
    }

    //デコ演出用のアニメーション
    public void AlwaysAnimation()
    {
        // At 0.05 per frame the popup takes 20 frames to go from y 2.0 to 2.1 and 20 to come back;
        // Lerp clamps t if it overshoots either end.
        m_AlwaysAnimationDeltaTime += m_AlwaysAnimationSwitcher ? 0.05f : -0.05f;
        transform.localPosition = Vector3.Lerp(new Vector3(-0.9f, 2.0f, 0f), new Vector3(-0.9f, 2.1f, 0f), m_AlwaysAnimationDeltaTime);

        if (m_AlwaysAnimationSwitcher && m_AlwaysAnimationDeltaTime >= 1.0f)
        {
            m_AlwaysAnimationSwitcher = false;
        }
        else if (!m_AlwaysAnimationSwitcher && m_AlwaysAnimationDeltaTime <= 0.0f)
        {
            m_AlwaysAnimationSwitcher = true;
        }
    }

    public void SetOpenParam(bool param, ItemList[] items)
    {
        m_OpenParam = param;
        // The array is kept by reference and indexed 0 to 3, so it needs at least four entries.
        // Timers and state are not reset, so turning the popup off and on resumes where it
        // stopped.
        m_Items = items;

        if (m_OpenParam)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OpenPopup()
    {
        // At 0.2 per frame the scale reaches 1 after five frames.
        m_OpenAnimDeltaTime += 0.2f;

        transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, m_OpenAnimDeltaTime);

        if (m_OpenAnimDeltaTime >= 1.0f)
        {
            m_OpenAnimDeltaTime = 0.0f;
            m_PopupState = PopupState.OPENED;
        }
    }

    private void OpenedPopup()
    {
        m_WaitDeltaTime += 0.1f;

        // At 0.1 per frame against m_ChangeItemTime 10, each item shows for 100 frames and the
        // popup closes after 400.
        if (m_WaitDeltaTime >= m_ChangeItemTime * 4)
        {
            m_PopupState = PopupState.CLOSE;
            m_ViewItemNum = 0;
            m_WaitDeltaTime = 0f;
        }
        else if (m_WaitDeltaTime >= m_ChangeItemTime * 3)
        {
            // A NONE slot leaves the previous item's sprite showing for that interval.
            if (m_Items[3] != ItemList.NONE && m_ViewItemNum != 3)
            {
                m_ViewItemNum = 3;
                SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[3]);
            }
        }
        else if (m_WaitDeltaTime >= m_ChangeItemTime * 2)
        {
            if (m_Items[2] != ItemList.NONE && m_ViewItemNum != 2)
            {
                m_ViewItemNum = 2;
                SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[2]);
            }
        }
        else if (m_WaitDeltaTime >= m_ChangeItemTime)
        {
            if (m_Items[1] != ItemList.NONE && m_ViewItemNum != 1)
            {
                m_ViewItemNum = 1;
                SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[1]);
            }
        }
        else if (m_WaitDeltaTime >= 0)
        {
            // Unlike the later slots, item 0 is reassigned on every frame of its interval.
            if (m_Items[0] != ItemList.NONE)
            {
                m_ViewItemNum = 0;
                SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[0]);
            }
        }
    }

    private void ClosePopup()
    {
        m_OpenAnimDeltaTime += 0.2f;

        transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, m_OpenAnimDeltaTime);

        if (m_OpenAnimDeltaTime >= 1.0f)
        {
            m_OpenAnimDeltaTime = 0.0f;
            m_PopupState = PopupState.CLOSED;
            // The sprite is reset to item 0 while the popup is hidden, so the next open starts on
            // it.
            SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[0]);
        }
    }

    private void ClosedPopup()
    {
        m_WaitDeltaTime += 0.1f;
        // m_CloseWateTime 20 at 0.1 per frame keeps the popup closed for 200 frames.
        if (m_WaitDeltaTime >= m_CloseWateTime)
        {
            m_WaitDeltaTime = 0f;
            m_PopupState = PopupState.OPEN;
        }
    }
}
