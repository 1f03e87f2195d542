/*
 * One travelNya mail: a long id, an int type, a lock flag, a subject and a body, each exposed
 * read-only under the names below.
 */
namespace Drarivan.Models
{
    public class UserTravelerMailModel {
        [SerializableField("id", "トラベニャーメールID")]
        protected long m_id;

        [SerializableField("type", "メールタイプ")]
        protected int m_type;

        [SerializableField("isLock", "お気に入りに登録しているかどうか")]
        protected bool m_isLock;

        [SerializableField("subject", "メールのタイトル ")]
        protected string m_subject;

        [SerializableField("body", "メールの本文")]
        protected string m_body;

        public UserTravelerMailModel()
        {

        }

        public long id
        {
            get
            {
                return m_id;
            }
        }

        public int type
        {
            get
            {
                return m_type;
            }
        }

        /// <summary>
        /// Exposes the "isLock" field under the name isFavorite.
        /// </summary>
        public bool isFavorite
        {
            get
            {
                return m_isLock;
            }
        }

        /// <summary>
        /// Returns the "subject" field under the name title.
        /// </summary>
        public string title
        {
            get
            {
                return m_subject;
            }
        }

        public string body
        {
            get
            {
                return m_body;
            }
        }
    }
}
