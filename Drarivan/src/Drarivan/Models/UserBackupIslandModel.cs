/*
 * One island's backup entry, pairing an island id with its data string under the "islandId" and
 * "data" keys; values come from the two-argument constructor or the field mapping and are exposed
 * read-only.
 */
namespace Drarivan.Models
{
    public class UserBackupIslandModel
    {
        [SerializableField("islandId")]
        protected int m_islandId;
        [SerializableField("data")]
        protected string m_data;
        
        public UserBackupIslandModel()
        {
        }
        
        public UserBackupIslandModel(int _islandId, string _data)
        {
            m_islandId = _islandId;
            m_data     = _data;
        }

        public int islandId
        {
            get
            {
                return m_islandId;
            }
        }
        
        public string data
        {
            get
            {
                return m_data;
            }
        }
    }
}
