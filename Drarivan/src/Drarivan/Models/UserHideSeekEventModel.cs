/*
 * Hide-and-seek event state: an event id, candidate objects, a trigger item stored as its object
 * id, an appearance limit, a hasOriginal flag, remaining time and per-island remaining seek
 * counts. The constructor and UpdateSeek copy incoming lists into fresh lists owned by the model.
 * The getters hand out those lists directly, so edits made through them change the model.
 * triggerItem converts the stored object id back into an ItemList value on every read.
 */
using System.Collections.Generic;

namespace Drarivan.Models
{
    
    public class UserHideSeekEventModel
    {
        [SerializableField("id", "ID")]
        protected int m_eventId;

        [SerializableField("objects", "オブジェクト候補")]
        protected List<UserHideSeekEventObjectModel> m_targets;

        [SerializableField("itemId", "トリガーアイテム")]
        protected int m_itemId;

        [SerializableField("enableCount", "島内に出現する最大数")]
        protected short m_enableCount;

        [SerializableField("hasOriginal", "同じ種類のオブジェクトを作らない")]
        protected bool m_HasOriginal;

        [SerializableField("remainingTime", "1タームの期間(残時間)")]
        protected int m_remainingTime;

        [SerializableField("seeks", "叩ける残り叩ける回数")]
        protected List<UserHideSeekEventRemainingModel> m_seeks;
        
        public UserHideSeekEventModel()
        {
            
        }
        
        public UserHideSeekEventModel(int _eventId, List<UserHideSeekEventObjectModel> _targets, ItemList _triggerItem, short _enableCount, bool _hasOriginal, int _remainingTime, List<UserHideSeekEventRemainingModel> _seeks)
        {
            m_eventId    = _eventId;
            // The list is new but holds the same element objects; a null _targets throws
            // NullReferenceException in the loop below.
            m_targets    = new List<UserHideSeekEventObjectModel>();
            
            foreach(var target in _targets)
            {
                m_targets.Add(target);
            }

            if(_triggerItem == ItemList.NONE)
            {
                // ItemList.NONE is stored as -1 instead of being looked up, so no item parameters
                // are needed for it.
                m_itemId = -1;
            }
            else
            {
                m_itemId = GameController.GetItemParam(_triggerItem).ObjectId;
            }

            m_enableCount     = _enableCount;
            // Stored exactly as passed in _hasOriginal, with no inversion.
            m_HasOriginal     = _hasOriginal;
            m_remainingTime   = _remainingTime;

            m_seeks = new List<UserHideSeekEventRemainingModel>();
            
            foreach(var seek in _seeks)
            {
                // Adding through the seeks getter reaches the list just assigned to m_seeks; a
                // null _seeks throws here as with _targets.
                seeks.Add(seek);
            }
        }
        
        public int eventId
        {
            get
            {
                return m_eventId;
            }
        }

        public List<UserHideSeekEventObjectModel> targets
        {
            get
            {
                return m_targets;
            }
        }        
        
        public ItemList triggerItem
        {
            get
            {
                // Looked up again from the stored object id on each read rather than cached.
                return GameController.GetItemListByObjectId(m_itemId);
            }
        }

        public short enableCount
        {
            get
            {
                return m_enableCount;
            }
        }

        public bool hasOriginal
        {
            get
            {
                return m_HasOriginal;
            }
        }
        
        public int remainingTime
        {
            get
            {
                return m_remainingTime;
            }
        }

        public List<UserHideSeekEventRemainingModel> seeks
        {
            get
            {
                return m_seeks;
            }
        }

        /// <summary>
        /// The new list has to be assigned before the loop, because Add goes through the seeks
        /// getter; the caller's list is copied, so later changes to it do not reach this model.
        /// </summary>
        public void UpdateSeek(List<UserHideSeekEventRemainingModel> models)
        {
            m_seeks = new List<UserHideSeekEventRemainingModel>();
            
            foreach(var model in models)
            {
                seeks.Add(model);
            }
        }
    }
}
