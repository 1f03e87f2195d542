/*
 * Three read-only strings filled from the "information", "badgeStoreBuilding" and
 * "badgeStoreAccessory" keys. The class sets no defaults, so each string stays null until it is
 * filled.
 */
namespace Drarivan.Models
{
    public class VerModel
    {
        
        [SerializableField("information", "お知らせ")]
        protected string m_information;
        
        [SerializableField("badgeStoreBuilding", "バッヂ")]
        protected string m_badgeStoreBuilding;
        
        [SerializableField("badgeStoreAccessory", "バッヂ")]
        protected string m_badgeStoreAccessory;
        
        public VerModel()
        {
            
        }
        
        public string information
        {
            get
            {
                return m_information;
            }
        }
        
        public string badgeStoreBuilding
        {
            get
            {
                return m_badgeStoreBuilding;
            }
        }

        public string badgeStoreAccessory
        {
            get
            {
                return m_badgeStoreAccessory;
            }
        }
        
    }
}
