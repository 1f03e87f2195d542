/*
 * Purchase entry built on UserItemModel's id and count, adding a price copied from the item's
 * parameters at construction and a per-entry ruby total that the extension method sums across a
 * collection.
 */
namespace Drarivan.Models
{
    public class BuyItemModel : UserItemModel
    {
        [SerializableField("price", "価格")]
        protected PriceModel m_price = null;
        
        public BuyItemModel()
        {

        }

        public BuyItemModel(int itemId, int itemCount)
        {
            m_itemId = itemId;
            m_itemCount = itemCount;
            // m_itemId must already be set here, because param resolves the item parameters from
            // it.
            m_price = param.price;
        }

        public BuyItemModel(ItemList item, int itemCount)
        {
            if(GameController.sInstance == null) throw new System.Collections.Generic.KeyNotFoundException("Not Found GameController Instance.");
            m_itemId = GameController.sInstance.m_ItemList.Param[(int)item].ObjectId;
            m_itemCount = itemCount; 
            m_price = param.price;
        }

        public int rubyPrice
        {
            // Recomputed from the current item parameters, not from m_price; a ruby price of 30
            // with itemCount 3 gives 90.
            get { return param.price.ruby * itemCount; }
        }
    }

    internal static class ItemModelExtensions
    {
        public static PriceModel GetRubyPrice(this System.Collections.Generic.IEnumerable<BuyItemModel> items)
        {
            int ruby = 0;

            foreach (var item in items)
            {
                ruby += item.rubyPrice;
            }

            // Only the ruby total is carried and the other two arguments are 0; an empty
            // collection gives PriceModel(0, 0, 0).
            return new PriceModel(ruby, 0, 0);
        }
    }
}
