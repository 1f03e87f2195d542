/// <summary>
/// Holds one drop entry, its chance, item and quantity, through read-write properties; the empty
/// constructor leaves all three at their defaults.
/// </summary>
public class DropPerItem
{
	//ドロップする確率を表します
	int		per;
	//ドロップするアイテムを表します
	ItemList item;
	//ドロップするアイテムの数量を表します
	int		quantity;

	public DropPerItem()
	{
	}
	
	public DropPerItem(int per,ItemList item,int quantity)
	{
		this.per = per;
		this.item = item;
		this.quantity = quantity;
	}
	
	public int Per
	{
		set
		{
			per = value;
		}
		get
		{
			return per;
		}
	}
	
	public ItemList Item
	{
		set
		{
			item = value;
		}
		get
		{
			return item;
		}
	}
	
	public int Qua
	{
		set
		{
			quantity = value;
		}
		get
		{
			return quantity;
		}
	}
}
