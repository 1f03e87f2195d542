/*
 * Backup payload made of a common data string and per-island entries; GetIslands turns those
 * entries into a list positioned by island id.
 */
using System.Collections.Generic;

namespace Drarivan.Models
{
    public class UserBackupModel
    {
        [SerializableField("version")]
        protected int    m_version;
        [SerializableField("common")]
        protected string m_common;
        [SerializableField("islands")]
        protected List<UserBackupIslandModel> m_islands;

        public UserBackupModel()
        {
        }

        public UserBackupModel(string _common, List<UserBackupIslandModel> _islands)
        {
            // Version 2 is stamped only by this constructor; a model filled through the field
            // mapping keeps whatever version it was given.
            m_version = 2;
            m_common = _common;
            m_islands = _islands;
        }

        public int version
        {
            get
            {
                return m_version;
            }
        }

        public string common
        {
            get
            {
                return m_common;
            }
        }

        public List<UserBackupIslandModel> islands
        {
            get
            {
                return m_islands;
            }
        }


        /// <summary>
        /// Ids act as 1-based slots and gaps are padded with null: ids 3 then 1 give [data1, null,
        /// data3]. A repeated id keeps the later data, ids of 0 or below are skipped, and a null
        /// islands list returns null.
        /// </summary>
        public List<string> GetIslands()
        {
            if(islands == null)
            {
                return null;
            }
            var retList = new List<string>();
            foreach(UserBackupIslandModel island in islands)
            {
                int id = island.islandId;
                if(id > 0) //1インデックスからなので、0が来たらおかしい。でもエラーでは無い。
                {
                    for(int i = retList.Count; i < id; i++)
                    {
                        retList.Add(null);
                    }
                    retList[id-1] = island.data;
                }
            }
            return retList;
        }
    }
}
