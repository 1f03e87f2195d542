/*
 * travelNya data for a user: the user's own character, other users' characters, a visited count,
 * mails, owned book items and a force flag, all read-only once filled.
 */
using System.Collections.Generic;

namespace Drarivan.Models
{
    public class UserTravelerModel {

        [SerializableField("self", "自分のトラベニャー")]
        protected UserTravelerCharacterModel m_self;

        [SerializableField("others", "他人のトラベニャー")]
        protected List<UserTravelerCharacterModel> m_others;

        [SerializableField("visitedCount", "お世話されたトラベニャの数")]
        protected int m_visitedCount;

        /// <summary>
        /// Filled from the "messages" key and exposed as mails.
        /// </summary>
        [SerializableField("messages", "メールリスト")]
        protected List<UserTravelerMailModel> m_mails;

        [SerializableField("bookItems", "所持図鑑アイテム")]
        protected List<UserTravelerBookItemModel> m_bookItems;

        /// <summary>
        /// The only field in this class marked Optional; it is exposed as forceUpdate.
        /// </summary>
        [OptionalAttribute, SerializableField("force")]
        protected bool m_forceUpdate;

        public UserTravelerModel()
        {

        }

        public UserTravelerCharacterModel self
        {
            get
            {
                return m_self;
            }
        }

        public List<UserTravelerCharacterModel> others
        {
            get
            {
                return m_others;
            }
        }

        public int visitedCount
        {
            get
            {
                return m_visitedCount;
            }
        }

        public List<UserTravelerMailModel> mails
        {
            get
            {
                return m_mails;
            }
        }

        public List<UserTravelerBookItemModel> bookItems
        {
            get
            {
                return m_bookItems;
            }
        }

        public bool forceUpdate
        {
            get
            {
                return m_forceUpdate;
            }
        }
    }
}
