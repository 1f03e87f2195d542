/*
 * Picks the item to display for a deposit entry: type 1 gives RUBY, type 2 gives COIN, and any
 * other type looks up itemId among the game's item parameters.
 */
using System.Linq;

[System.Serializable]
public class TwitterDepositModel : BaseModel<TwitterDepositModel>
{
	public int		type;
	public int		itemId;
	public int		count;

    /// <summary>
    /// 生産所に表示するアイテムを返す
    /// </summary>
    /// <returns></returns>
    public ItemList GetItemType()
    {
        if (type == 1)
        {
            return ItemList.RUBY;
        }
        if (type == 2)
        {
            return ItemList.COIN;
        }

        ItemListParam.InnerClass itemInfo = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectId == itemId);
        return itemInfo.ObjectName;
    }
}
