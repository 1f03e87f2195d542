/*
 * Per-island remaining seek count for a hide-and-seek event; no constructor assigns the fields, so
 * they stay 0 unless filled through their SerializableField keys. UserHideSeekEventModel keeps a
 * list of these.
 */
namespace Drarivan.Models
{
    public class UserHideSeekEventRemainingModel
    {
        [SerializableField("islandId", "islandId")]
        protected int m_islandId;
		
        [SerializableField("remainingCount", "叩ける残り叩ける回数")]
        protected short m_remainingCount;
        
        public UserHideSeekEventRemainingModel()
        {
            
        }
            
        public int islandId
        {
            get
            {
                return m_islandId;
            }
        }

        public short remainingCount
        {
            get
            {
                return m_remainingCount;
            }
        }
    }
}
