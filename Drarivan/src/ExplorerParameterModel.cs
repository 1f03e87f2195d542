/*
 * Converts server-side parameter lists into the lookup shapes ExplorerParameterSettings uses, and
 * holds the IsEnable switch that makes Settings read this class's static fields instead of
 * ExplorerParameterBase. Each _Set helper maps item ids to ItemList values through ItemUtility. On
 * a null input list, a helper clears IsEnable, logs a message and returns null. Within these files
 * IsEnable is only ever assigned false, including by SetServerExplorerParameters, which does not
 * read its argument.
 */
using System.Collections.Generic;

[System.Serializable]
public class ExplorerParameterModel
{
	public static void SetServerExplorerParameters(ServerParameterModel param = null)
	{
		IsEnable = false;
	}

	public static Dictionary<ItemList, int> _SetExplorerParameter(List<ExplorerParameterServerModel> param)
	{
		Dictionary<ItemList, int> result = new Dictionary<ItemList, int>();

		if(param != null)
		{
			foreach(ExplorerParameterServerModel p in param)
			{
				// Dictionary.Add throws if two entries map to the same ItemList.
				result.Add(ItemUtility.GetItemListById(p.itemId), p.count);
			}

			return result;
		}

		IsEnable = false;
		UnityEngine.Debug.Log("Explorer Parameter Not Found");

		return null;
	}

	public static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
	{
		List<DropPerItem> result = new List<DropPerItem>();

		if(param != null)
		{
			foreach(DropPerItemModel p in param)
			{
				DropPerItem temp = new DropPerItem();
				temp.Per = p.per;
				temp.Item = ItemUtility.GetItemListById(p.item);
				temp.Qua = p.quantity;

				result.Add(temp);
			}

			return result;
		}

		IsEnable = false;
		UnityEngine.Debug.Log("Order Scoop Parameter Not Found");

		return null;
	}

	public static Dictionary<ItemList, Dictionary<ItemList, int>> _SetMeneralPopRate(List<MineralPopRateModel> param)
	{
		Dictionary<ItemList, Dictionary<ItemList, int>> result = new Dictionary<ItemList, Dictionary<ItemList, int>>();

		if(param != null)
		{
			foreach(MineralPopRateModel p in param)
			{
				ItemList toolItem = ItemUtility.GetItemListById(p.toolId);
				Dictionary<ItemList, int> temp = new Dictionary<ItemList, int>();

				// Builds the inner weight table for one tool; a repeated mineral id, or a repeated
				// tool id at the outer Add, throws.
				foreach(MineralWeightModel mineral in p.mineralWeight)
				{
					temp.Add(ItemUtility.GetItemListById(mineral.mineralId), mineral.weight);
				}

				result.Add(toolItem, temp);
			}

			return result;
		}

		IsEnable = false;
		UnityEngine.Debug.Log("Mineral Pop Rate Parameter Not Found");

		return null;
	}

	private static bool m_IsEnable = false;
	public static bool IsEnable
	{
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}

	/// <summary>
	/// Field values come from the Settings properties at static initialisation and are what
	/// Settings returns while IsEnable is true.
	/// </summary>
	public static int DROP_TIMBER_COUNT = ExplorerParameterBase.DROP_TIMBER_COUNT;

	public static List<DropPerItem> ORDER_SCOOP_TYPE_RATE = ExplorerParameterSettings.ORDER_SCOOP_TYPE_RATE;
	public static float ORDER_SCOOP_RATE = ExplorerParameterSettings.ORDER_SCOOP_RATE;

	public static Dictionary<ItemList, int> EXPLORING_TIME = ExplorerParameterSettings.EXPLORING_TIME;
	public static Dictionary<ItemList, int> EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME = ExplorerParameterSettings.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME;
	public static Dictionary<ItemList, int> EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME = ExplorerParameterSettings.EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME;
	public static Dictionary<ItemList, Dictionary<ItemList, int>> MINERAL_POP_RATE = ExplorerParameterSettings.MINERAL_POP_RATE;
}
