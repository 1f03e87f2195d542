using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Special present rates of the order present event as the server sends them; null while the server
/// sends none, and OrderPresentSettings then uses the game's table.
/// </summary>
public class OrderPresentSettingsModel
{
	public static List<SpecialPresentRateParam.InnerClass> ORDER_PRESENT_RATE_PARAMS = null;

	/// <summary>
	/// Item names from the server become ItemList values through GameController.GetItemNameByName.
	/// </summary>
	public static void SetServerParameters(ServerParameterModel param = null)
	{
		if (param == null || param.ORDER_PRESENT_RATE_PARAMS == null)
		{
			ORDER_PRESENT_RATE_PARAMS = null;
			return;
		}
		ORDER_PRESENT_RATE_PARAMS = param.ORDER_PRESENT_RATE_PARAMS
			.Select(x => new SpecialPresentRateParam.InnerClass(GameController.GetItemNameByName(x.ItemName), x.Count, x.Rate))
			.ToList();
	}
}
