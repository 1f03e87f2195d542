/*
 * One mail row in the traveler mail list. SetData shows the title, a sender-type icon, a favourite
 * mark and a grey background once read; a press passes the stored id back to the controller.
 */
using UnityEngine;
using Drarivan.Models;

public class TravelerMail : MonoBehaviour {
    [SerializeField] GameObject m_myIcon;
    [SerializeField] GameObject m_otherIcon;
    [SerializeField] GameObject m_favIcon;
    [SerializeField] TextMeshHelper m_text;
    [SerializeField] exSpriteBorder m_bg;
    long m_id;
    TravelerMailController m_parent;
    /// <summary>
    /// Light grey background, 220/255 on each channel, marking read mail.
    /// </summary>
    readonly Color ALREADY_READ_COLOR = new Color(220.0f / 255.0f, 220.0f / 255.0f, 220.0f / 255.0f);

    public void Initialize(TravelerMailController _parent) {
        m_parent = _parent;
    }

    public void SetData(long _id, int _type, string _title, bool _isFavorite, bool _isRead) {
        m_id = _id;
        m_text.SetText(_title);
        // Type 0 shows the own icon and type 1 the other icon; any other value shows neither.
        m_myIcon.SetActive(_type == 0);
        m_otherIcon.SetActive(_type == 1);
        m_favIcon.SetActive(_isFavorite);
        m_bg.color = (_isRead)? ALREADY_READ_COLOR : Color.white;
    }

    //--------------------------------
    // ボタンプレス
    //--------------------------------
    void OnPressed(ButtonManager btn) {
        // Initialize must have set the parent before this runs.
        m_parent.OnTappedMail(m_id);
    }
}
