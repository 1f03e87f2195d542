/*
 * Shows one mail on a single shelf row, borrowing a TravelerMail from the controller on the first
 * call and reusing that same object on later calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class TravelerMailShelf : MonoBehaviour
{
    [SerializeField] private TravelerMailController m_mailController;

    private List<TravelerMail> m_mailList = new List<TravelerMail>();

    public void SetMail( long _id, int _type, string _title, bool _isFavorite, bool _isRead )
    {
        TravelerMail mail = null;
        if( m_mailList.Count <= 0 )
        {
            mail = m_mailController.GetMail();
            mail.transform.parent = transform;
            m_mailList.Add( mail );
        }
        else
        {
            mail = m_mailList[0];
        }

        // A z of -1 places the mail in front of the shelf.
        mail.transform.localPosition = new Vector3( 0, 0, -1 );
        mail.transform.localScale = Vector3.one;
        mail.gameObject.SetActive( true );

        mail.SetData( _id, _type, _title, _isFavorite, _isRead );
    }
}
