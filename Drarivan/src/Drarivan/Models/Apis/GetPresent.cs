/*
 * Request model for a debug API that carries an item id and an item count, typed with
 * UserItemModel as its Api result; both fields stay 0 until their properties are assigned.
 */
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [DebugEntryPoint("/admin/debug-command/get-present")]
    public class GetPresent : Api<UserItemModel>
    {
        [PostParam("itemId", "itemId")]
        protected int m_itemId;

        [PostParam("itemCount", "itemCount")]
        protected int m_itemCount;

        public int itemId
        {
            get
            {
                return m_itemId;
            }
            set
            {
                m_itemId = value;
            }
        }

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
