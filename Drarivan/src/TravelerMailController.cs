/*
 * Shows a scrolling list of mail entries with a fixed ring of shelf transforms that are moved and
 * refilled, and a pool of TravelerMail objects. Initialize fills the pool, and ResetMailList and
 * AddMailList rebuild the MailData rows and the scroll limit. UpdateScrollPos clamps a scroll
 * value and passes the row number and remainder to SetShelf, which repositions every shelf and
 * refills the shelves only when the first visible row changes. Shelves borrow and return pooled
 * objects through GetMail and RemoveMail. UpdateShelf redraws from the row stored in m_prevBaseNo,
 * so SetShelf must have run at least once before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TravelerMailController : MonoBehaviour
{
    [SerializeField] private Object m_mailPrefab;
    [SerializeField] private List<Transform> m_shelfList;

    /// <summary>
    /// Height of one shelf row in local units. It is used both to place the shelves and to turn a
    /// scroll value into a row number.
    /// </summary>
    private readonly float SHELF_HEIGHT = 100.0f;
    /// <summary>
    /// Number of entries per shelf row. With 1, each shelf row shows exactly one mail.
    /// </summary>
    private readonly int ACCESSORY_WIDTH = 1;

    /// <summary>
    /// Every TravelerMail created so far, whether it is pooled or in use.
    /// </summary>
    private List<TravelerMail> m_mailList = new List<TravelerMail>();
    /// <summary>
    /// Pooled mail objects. GetMail takes from the end and RemoveMail appends.
    /// </summary>
    private List<TravelerMail> m_freeMailList = new List<TravelerMail>();
    private List<MailData> m_mailData = new List<MailData>();

    private TravelerDialogMailMenu m_parent;
    private Transform m_cacheTrans;

    private float m_maxScrollY;
    /// <summary>
    /// -1 means no row has been drawn yet, so the next SetShelf always refills.
    /// </summary>
    private int m_prevBaseNo = -1;

    private void Awake()
    {
        m_cacheTrans = transform;
    }

    public void Initialize( TravelerDialogMailMenu _parent )
    {
        // Resetting this makes the next SetShelf refill the shelves even if the row number has not
        // changed.
        m_prevBaseNo = -1;

        m_parent = _parent;

        // The pool is built only on the first call: twice the shelf count times ACCESSORY_WIDTH
        // objects. Later calls only hide the existing ones.
        if( m_mailList.Count <= 0 )
        {
            for( int i = 0; i < m_shelfList.Count * 2; ++i )
            {
                for( int j = 0; j < ACCESSORY_WIDTH; ++j )
                {
                    TravelerMail mail = CreateMail();
                    m_freeMailList.Add( mail );
                }
            }
        }

        foreach( var m in m_mailList )
        {
            m.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Instantiates the prefab under this controller, hides it and records it in m_mailList. The
    /// caller decides whether the object goes to the pool or into use.
    /// </summary>
    private TravelerMail CreateMail()
    {
        GameObject go     = GameObject.Instantiate(m_mailPrefab) as GameObject;
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        TravelerMail mail = go.GetComponent<TravelerMail>();

        mail.Initialize( this );

        go.SetActive( false );
        m_mailList.Add( mail );

        return mail;
    }

    public void ResetMailList()
    {
        m_mailData.Clear();
        m_maxScrollY = 0.0f;
    }

    public void AddMailList( TravelerMailModel mail )
    {
        m_mailData.Add( new MailData( mail.id, mail.type, mail.title, mail.isFavorite ) );

        // 4件以上の場合はスクロール可能
        if( m_mailData.Count > 4 )
        {
            // Four rows fit without scrolling. For example, 6 mails give (6 - 4) * 100 + 20 = 220.
            // With four or fewer mails the limit stays 0 after ResetMailList.
            m_maxScrollY = ( m_mailData.Count - 4 ) * SHELF_HEIGHT + 20;
        }
    }

    public float UpdateScrollPos( float y, bool isForce = false )
    {
        // Only the upper bound is clamped, so a negative y passes through. The row number is
        // floored at 0, but the offset can then be negative.
        float scrollY = y;

        // スクロール上限
        if( y > m_maxScrollY )
        {
            scrollY = m_maxScrollY;
        }

        // Example: y = 250 with a limit of 220 gives scrollY 220, row 2 and offset 20.
        int baseNo = Mathf.Max( 0, (int)( scrollY / SHELF_HEIGHT ) );
        SetShelf( baseNo, scrollY % SHELF_HEIGHT, isForce );

        return scrollY;
    }

    private void SetShelf( int baseNo, float offset, bool isForceUpdate = false )
    {
        // Row numbers wrap around the ring of shelves, so row baseNo is drawn by shelf baseNo %
        // count.
        int baseIdx = baseNo % m_shelfList.Count;

        Transform target = m_shelfList[baseIdx];
        for( int i = 0; i < m_shelfList.Count; ++i )
        {
            // Shelf i below the first is placed at y = -(i * 100 - offset). With offset 20, the
            // first shelf sits at y = 20 and the next at y = -80.
            m_shelfList[( baseIdx + i ) % m_shelfList.Count].localPosition = Vector3.down * ( i * SHELF_HEIGHT - offset );
            m_shelfList[( baseIdx + i ) % m_shelfList.Count].localScale = Vector3.one;
        }

        // Contents are rewritten only when the first visible row changes or an update is forced.
        // Scrolling within a row only moves the shelves.
        if( baseNo != m_prevBaseNo || isForceUpdate )
        {
            int baseIdx2    = baseNo * ACCESSORY_WIDTH;
            int cnt     = 0;
            List<MailData> mail = m_mailData;

            // Fills at most one row per shelf, starting at row baseNo, and stops early when the
            // data runs out.
            for( int k = baseIdx2; k < mail.Count && cnt < ( ACCESSORY_WIDTH * m_shelfList.Count ); k += ACCESSORY_WIDTH )
            {
                var mailLine = new List<MailData>();
                for( int l = k; l < mail.Count && l < k + ACCESSORY_WIDTH; ++l )
                {
                    mailLine.Add( mail[l] );
                }

                // The read state is looked up by list index k, not by mail id.
                bool isRead = EL_Singleton<TravelerController>.GetInstance().IsReadMail( k );

                TravelerMailShelf mailShelf = target.GetComponent<TravelerMailShelf>();
                mailShelf.SetMail( mailLine[0].id, mailLine[0].type, mailLine[0].text, mailLine[0].isFavorite, isRead );
                cnt += ACCESSORY_WIDTH;

                // Moves on to the next shelf in the ring after the one just filled.
                target = m_shelfList[( baseIdx + ( cnt / ACCESSORY_WIDTH ) ) % m_shelfList.Count];
            }

            m_prevBaseNo = baseNo;
        }

        foreach( var shelf in m_shelfList )
        {
            // Shelves with a local y outside -400 to 140 are hidden, and the rest are shown.
            if( shelf.localPosition.y < - 400 || shelf.localPosition.y > 140 )
            {
                shelf.gameObject.SetActive( false );
            } else
            {
                shelf.gameObject.SetActive( true );
            }
        }
    }

    /// <summary>
    /// A null mail skips the data update and only redraws. An id that is not in the list returns
    /// without redrawing.
    /// </summary>
    public void UpdateShelf( TravelerMailModel mail )
    {
        if( mail != null )
        {
            var hitMail = m_mailData.FirstOrDefault( m => m.id == mail.id );
            if( hitMail == null )
            {
                return;
            }

            hitMail.type = mail.type;
            hitMail.text = mail.title;
            hitMail.isFavorite = mail.isFavorite;
        }

        int baseIdx = m_prevBaseNo % m_shelfList.Count;
        Transform target = m_shelfList[baseIdx];
        int baseIdx2 = m_prevBaseNo * ACCESSORY_WIDTH;
        int cnt = 0;
        List<MailData> mailList = m_mailData;

        for( int i = baseIdx2; i < mailList.Count && cnt < ( ACCESSORY_WIDTH * m_shelfList.Count ); i += ACCESSORY_WIDTH )
        {
            var mailLine = new List<MailData>();
            for( int j = i; j < mailList.Count && j < i + ACCESSORY_WIDTH; ++j )
            {
                mailLine.Add( mailList[j] );
            }

            bool isRead = EL_Singleton<TravelerController>.GetInstance().IsReadMail( i );

            TravelerMailShelf mailShelf = target.GetComponent<TravelerMailShelf>();
            mailShelf.SetMail( mailLine[0].id, mailLine[0].type, mailLine[0].text, mailLine[0].isFavorite, isRead );
            cnt += ACCESSORY_WIDTH;

            target = m_shelfList[( baseIdx + ( cnt / ACCESSORY_WIDTH ) ) % m_shelfList.Count];
        }
    }

    /// <summary>
    /// Returns the last pooled object, or creates a new one when the pool is empty.
    /// </summary>
    public TravelerMail GetMail()
    {
        if( m_freeMailList.Count <= 0 )
        {
            return CreateMail();
        }
        else
        {
            int idx = m_freeMailList.Count - 1;
            var ret = m_freeMailList[idx];
            m_freeMailList.RemoveAt( idx );

            return ret;
        }
    }

    public void RemoveMail( TravelerMail _mail )
    {
        m_freeMailList.Add( _mail );
        // Puts the object back under the controller and hides it, ready for the next GetMail.
        _mail.transform.parent = m_cacheTrans;
        _mail.gameObject.SetActive( false );
    }

    public void OnTappedMail( long _id )
    {
        m_parent.OpenMail(_id);
    }

    /// <summary>
    /// Row data for one mail. The title is kept in text.
    /// </summary>
    private class MailData
    {
        public long id;
        public int type;
        public string text;
        public bool isFavorite;

        private MailData() { }

        public MailData( long _id, int _type, string t, bool f )
        {
            id = _id;
            type = _type;
            text = t;
            isFavorite = f;
        }
    }
}
