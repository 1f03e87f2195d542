/*
 * Static store of item stages keyed by the item's enum name, replaced wholesale when save data is
 * set. Items with no entry report LEVEL1.
 */
using System.Collections.Generic;

/// <summary>
/// 進化するイベントアイテムの段階 (by item name), kept in the common save data.
/// </summary>
public static class EvolutionItemController
{
	public enum Level { LEVEL1 = 1, LEVEL2 = 2 }

	private static EvolutionItemModel s_Data = new EvolutionItemModel();

	public static Level GetItemLevel(ItemList item)
	{
		int level;
		return s_Data.target.TryGetValue(item.ToString(), out level) ? (Level)level : Level.LEVEL1;
	}

	public static void SetItemLevel(ItemList item, Level level)
	{
		s_Data.target[item.ToString()] = (int)level;
	}

	public static EvolutionItemModel GetSaveData() { return s_Data; }

	public static void SetSaveData(EvolutionItemModel data)
	{
		// A null model or a null dictionary is replaced with an empty one, so later lookups and
		// writes have a dictionary to use.
		s_Data = data ?? new EvolutionItemModel();
		if (s_Data.target == null) s_Data.target = new Dictionary<string, int>();
	}
}
