/*
 * Shows one treasure's padded number and sprite, tints the icon and its background light or dark
 * by whether the player owns any, toggles the new badge, and passes taps to the callback given in
 * Initialize. The dialog reuses icons across opens and calls Initialize again each time, so tint
 * and text follow the current count.
 */
using UnityEngine;

/// <summary>
/// One cell of the collection grid; it is lit or dimmed by the player's item count.
/// </summary>
public class TravelerDictionaryIcon : MonoBehaviour {
    [SerializeField] ItemIconSprite m_icon;
    [SerializeField] exSpriteBorder m_bg;
    [SerializeField] TextMeshHelper m_noText;
    [SerializeField] GameObject m_newIcon;

    TravelerDictionaryDialog m_parent;
    ItemList m_id;
    System.Action<TravelerDictionaryIcon> m_onTapped;

    readonly Color UNLOCK_COLOR = new Color(1.0f, 1.0f, 1.0f);
    readonly Color LOCKED_COLOR = new Color(34.0f/255.0f, 34.0f/255.0f, 34.0f/255.0f);
    readonly Color UNLOCK_BG_COLOR = new Color(1.0f, 1.0f, 176.0f/255.0f);
    readonly Color LOCKED_BG_COLOR = new Color(157.0f/255.0f, 181.0f/255.0f, 188.0f/255.0f);

    //==================================================
    // 初期化
    //==================================================
    public ItemList GetID() { return m_id; }

    // 初期化
    public void Initialize(TravelerDictionaryDialog _parent, ItemList _id, System.Action<TravelerDictionaryIcon> _onTapped) {
        m_parent = _parent;
        m_id = _id;
        m_onTapped = _onTapped;
        // Must run after m_id is assigned, because SetData looks up the treasure param for that
        // id.
        SetData();
        // Any count above zero lights the cell; zero dims it.
        if (PlayerController.GetItemCount(_id) > 0) {
            m_icon.SetColor(UNLOCK_COLOR);
            m_bg.color = UNLOCK_BG_COLOR;
        } else {
            m_icon.SetColor(LOCKED_COLOR);
            m_bg.color = LOCKED_BG_COLOR;
        }
    }

    public void SetNew(bool isNew) {
        m_newIcon.SetActive(isNew);
    }

    // 押したときの処理
    void ButtonReleased(ButtonManager btn) {
        // A tap before Initialize has no callback, so it is ignored.
        if (m_onTapped != null) {
            m_onTapped.Invoke(this);
        }
    }

    void SetData() {
        var param = TravelerController.I.GetTreasureParam(m_id);
        // Treasure number padded to three digits, so 7 shows as "007".
        m_noText.SetText(string.Format("{0:000}", param.no));
        m_icon.SetSprite(m_id);
    }
}
