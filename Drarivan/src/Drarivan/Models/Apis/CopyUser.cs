/*
 * Request model for a debug API that carries a user id plus a username and password pair; each
 * field is tagged with a PostParam name, and the properties only read and write those fields.
 */
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [DebugEntryPoint("/admin/copy/create")]
    public class CopyUser : Api<int>
    {
        [PostParam("userId", "id")]
        protected int m_userId;

        /// <summary>
        /// The username and password stay null until their properties are assigned.
        /// </summary>
        [PostParam("username", "ldapユーザーID")]
        protected string m_username;

        [PostParam("password", "ldapユーザーPassword")]
        protected string m_password;

        public int userId
        {
            get
            {
                return m_userId;
            }
            set
            {
                m_userId = value;
            }
        }

        public string username
        {
            get
            {
                return m_username;
            }
            set
            {
                m_username = value;
            }
        }

        public string password
        {
            get
            {
                return m_password;
            }
            set
            {
                m_password = value;
            }
        }
    }
}
