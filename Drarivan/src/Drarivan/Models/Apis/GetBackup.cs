/*
 * Request model for a debug API that carries an int user id and a bool rewrite flag, typed with
 * UserBackupModel as its Api result.
 */
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [DebugEntryPoint("/admin/debug-command/get-backup")]
    public class GetBackup : Api<UserBackupModel>
    {
        [PostParam("userId", "id")]
        protected int m_userId;

        /// <summary>
        /// This flag defaults to false unless the rewrite property is set.
        /// </summary>
        [PostParam("rewrite", "今のユーザーIDで上書きをするかどうか")]
        protected bool m_rewrite;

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

        public bool rewrite
        {
            get
            {
                return m_rewrite;
            }
            set
            {
                m_rewrite = value;
            }
        }
    }
}
