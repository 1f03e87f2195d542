using System.Collections.Generic;

/// <summary>
/// Built-in fallback values, used by PKidsSettings whenever PKidsParameterModel.IsEnable is false.
/// </summary>
public static class PKidsParameterBase
{
	/// <summary>
	/// メダル提出で与えられるアイテムの割合 (Per is a whole weight: 3 + 2 + 1 slots)
	/// </summary>
	public static List<DropPerItem> ORDER_PKIDSCOIN_TYPE_RATE = new List<DropPerItem> {
		new DropPerItem(3, ItemList.PKIDSCOIN, 1),
		new DropPerItem(2, ItemList.PKIDSCOIN, 2),
		new DropPerItem(1, ItemList.PKIDSCOIN, 3),
	};
}
