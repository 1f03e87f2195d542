/*
 * Request model for a debug API that carries a single integer count, tagged with the PostParam
 * name "itemCount" and typed with an int Api result.
 */
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [DebugEntryPoint("/admin/debug-command/add-gold")]
    public class AddGold : Api<int>
    {
        [PostParam("itemCount", "付与数")]
        protected int m_itemCount;

        public int itemCount
        {
            get
            {
                return m_itemCount;
            }
            set
            {
                m_itemCount = value;
            }
        }
    }
}
