/*
 * Holds one travelNya colour id, read from the "colorId" key and exposed read-only.
 */
namespace Drarivan.Models
{
    public class UserTravelerColorModel {

        [SerializableField("colorId", "トラベニャーカラーID")]
        protected int m_colorId;

        public UserTravelerColorModel()
        {

        }

        public int colorId
        {
            get
            {
                return m_colorId;
            }
        }

    }
}
