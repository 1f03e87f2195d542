/*
 * Owned book item entry for travelNya: a book item id, an item stored as an object id, and a
 * count. The item getter returns ItemList.NONE when there is no GameController instance; otherwise
 * it maps the object id through objectsItemList.
 */
using UnityEngine;

namespace Drarivan.Models
{
    public class UserTravelerBookItemModel {
		
        [SerializableField("travelNyaBookItemId", "図鑑ID")]
        protected int m_travelNyaBookItemId;

        [SerializableField("itemId", "アイテムID")]
        protected int m_itemId;

        [SerializableField("itemCount", "アイテム数")]
        protected int m_itemCount;
        
        public UserTravelerBookItemModel()
        {

        }
        
        public int bookItemId
        {
            get
            {
                return m_travelNyaBookItemId;
            }
        }
        
        public ItemList item
        {
            get {
                return GameController.sInstance == null ? ItemList.NONE : GameController.sInstance.objectsItemList[m_itemId];
            }
        }

        public int itemCount
        {
            get
            {
                return m_itemCount;
            }
        }
    }
}
