/*
 * Holds two fixed static lookups. One is a single-entry map from an item to the item returned as
 * its predecessor. The other is a set of function types that is handed out as-is.
 */
using System.Collections.Generic;

public class RequiredFishingLevelItemInfo {

	private static Dictionary<int, int> itemListDict = new Dictionary<int, int>
	{
		{ 1399, 861 }
	};

	// 釣り竿レベルが解放になるのが遅いアイテムリスト
	private static HashSet<FunctionType> itemListFunctionType = new HashSet<FunctionType>
	{
		FunctionType.RYOTEI,
		FunctionType.SUSHI,
		FunctionType.FLOURSHOP,
		FunctionType.FLOWER
	};

	public static ItemList GetBeforeUnlockedItem(ItemList item) {
		int beforeItem;
		// Items absent from the map yield ItemList.NONE rather than an error; the enum is cast to
		// int for the lookup and the found value cast back.
		if ( itemListDict.TryGetValue((int)item, out beforeItem) ) {
			return (ItemList)beforeItem;
		}
		return ItemList.NONE;
	}

	public static HashSet<FunctionType> GetItemListFunctionType() {
		return itemListFunctionType;
	}
}
