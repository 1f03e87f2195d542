/*
 * User record from the server: an id plus an optional island summary, backup data, travelNya data,
 * settings and hide-and-seek events, all read-only once filled.
 */
using System.Collections.Generic;

namespace Drarivan.Models
{
    public class UserModel
    {
        [SerializableField("id")]
        protected int m_id;
        
        [SerializableField("island", "島最小情報"), Optional]
        protected IslandMin m_island;

		[SerializableField("data"), Optional]
		protected UserBackupModel m_data;

        [SerializableField("travelNya"), Optional]
        protected UserTravelerModel m_traveler;

        [SerializableField("setting"), Optional]
        protected UserSettingModel m_setting;

        [Optional, SerializableField("hideSeeks")]
        protected List<UserHideSeekEventModel> m_hideSeeks = new List<UserHideSeekEventModel>();

        public UserModel()
        {

        }

        public int id
        {
            get
            {
                return m_id;
            }
        }

        public IslandMin island
        {
            get
            {
                return m_island;
            }
        }

        public bool canMoveIsland
        {
            // True exactly when an island summary is present; the 0/1 comparison is equivalent to
            // m_island != null.
            get { return (m_island == null ? 0 : 1) != 0; }
        }

        public UserBackupModel data
        {
            get
            {
                return m_data;
            }
        }

        /// <summary>
        /// Returns the "travelNya" data under the property name traveNya.
        /// </summary>
        public UserTravelerModel traveNya
        {
            get
            {
                return m_traveler;
            }
        }

        public List<UserHideSeekEventModel> hideSeeks
        {
            get { return m_hideSeeks; }
        }

        public UserSettingModel setting
        {
            get { return m_setting; }
        }
    }
}
