/*
 * Item id and count pair, and the base of BuyItemModel. The ItemList constructor and the item
 * getter convert between ItemList values and stored object ids through GameController's tables,
 * and param fetches item parameters from the converted value.
 */
namespace Drarivan.Models
{
    public class UserItemModel 
    {
        [SerializableField("itemId", "アイテムID")]
        protected int m_itemId;

        [SerializableField("itemCount", "アイテム数")]
        protected int m_itemCount;

        public UserItemModel()
        {

        }

        public UserItemModel(int itemId, int itemCount)
        {
            m_itemId = itemId;
            m_itemCount = itemCount;            
        }

        public UserItemModel(ItemList item, int itemCount)
        {
            // Throws KeyNotFoundException when there is no GameController instance, before any
            // field is set.
            if(GameController.sInstance == null) throw new System.Collections.Generic.KeyNotFoundException("Not Found GameController Instance.");
            m_itemId = GameController.sInstance.m_ItemList.Param[(int)item].ObjectId;
            m_itemCount = itemCount;            
        }

        public ItemList item
        {
            get {
                // Returns ItemList.NONE when there is no GameController instance; otherwise maps
                // the stored object id back through objectsItemList.
                return GameController.sInstance == null ? ItemList.NONE : GameController.sInstance.objectsItemList[m_itemId];
            }
        }

        public ItemListParam.InnerClass param
        {
            get { return GameController.GetItemParam(item); }
        }

        public int itemCount
        {
            get { return m_itemCount; }
        }
    }
}
