/*
 * Read-only description of one hide-and-seek candidate object: id, name, a short weight and a
 * float lifeTime, set by the four-argument constructor or through the SerializableField keys.
 * UserHideSeekEventModel holds a list of these as its targets.
 */
namespace Drarivan.Models
{
    public class UserHideSeekEventObjectModel
    {
        [SerializableField("id", "HideSeekObjectId")]
        protected int m_id;

        [SerializableField("name", "object名")]
        protected string m_name;
		
        /// <summary>
        /// Stored as short, so a weight must fit between -32768 and 32767.
        /// </summary>
        [SerializableField("weight", "ウェイト")]
        protected short m_weight;
		
        [SerializableField("lifeTime", "生存時間")]
        protected float m_lifeTime;
        
        public UserHideSeekEventObjectModel()
        {
            
        }
        
        public UserHideSeekEventObjectModel(int id, string name, short weight, float lifeTime)
        {
            m_id       = id;
            m_name       = name;
            m_weight       = weight;
            m_lifeTime       = lifeTime;
        }
        
        public int id
        {
            get
            {
                return m_id;
            }
        }

        public string name
        {
            get
            {
                return m_name;
            }
        }

        public short weight
        {
            get
            {
                return m_weight;
            }
        }
        
        public float lifeTime
        {
            get
            {
                return m_lifeTime;
            }
        }
    }
}
