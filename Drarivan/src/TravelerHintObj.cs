/*
 * One reward entry on a hint shelf, showing a held count, a name, an accepted mark and either an
 * item icon or a colour swatch.
 */
using UnityEngine;

public class TravelerHintObj : MonoBehaviour {
    [SerializeField] TextMeshHelper m_rewardCount;
    [SerializeField] TextMeshHelper m_rewardName;
    [SerializeField] ItemIconSprite m_rewardIcon;
    [SerializeField] exSprite m_rewardColor;

    [SerializeField] GameObject m_acceptedObj;

    TravelerDialogDictionaryHint m_parent;
    /// <summary>
    /// Item id currently shown on the icon; -1 means the colour swatch is showing.
    /// </summary>
    int m_itemID = -1;

    public void Initialize(TravelerDialogDictionaryHint _parent) {
        m_parent = _parent;
    }

    public void SetItemData(int _cnt, int _item, string _text, bool _isAccept) {
        m_rewardCount.SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT"), _cnt));
        // Replaces each literal "¥n" sequence in the text with a line break.
        m_rewardName.SetText(_text.Replace("¥n", System.Environment.NewLine));
        m_acceptedObj.SetActive(_isAccept);
        // The sprite is set again only when the item changes; because SetColorData resets the id
        // to -1, the next item after a colour always reapplies it.
        if(_item != m_itemID) {
            m_rewardColor.gameObject.SetActive(false);
            m_rewardIcon.gameObject.SetActive(true);
            m_rewardIcon.SetSprite((ItemList)_item);
            m_itemID = _item;
        }
    }

    public void SetColorData(int _cnt, Color _col, string _text, bool _isAccept) {
        m_rewardCount.SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT"), _cnt));
        m_rewardName.SetText(_text.Replace("¥n", System.Environment.NewLine));
        m_acceptedObj.SetActive(_isAccept);
        m_rewardIcon.gameObject.SetActive(false);
        m_rewardColor.gameObject.SetActive(true);
        m_rewardColor.color = _col;
        m_itemID = -1;
    }
}
