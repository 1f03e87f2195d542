/// <summary>
/// Holds the built-in fishing defaults: constant rates and the unlock level, plus the boat, route
/// and result tables taken lazily from FisheryController's assets. Each table getter fetches its
/// array on the first read and then keeps returning that same cached array instance, so
/// FisheryController.sInstance has to be available at that first read.
/// </summary>
public static class FisherySettingsBase
{
	// 釣り開始が可能となる釣りLv
	public const int FISHERY_UNLOCK_FISHING_LEVEL = 8;
	
	// 魚拡張率
	public const float FISHERY_RICH_RATE = 100;
	public const float FISHERY_RICH_RATE_1 = 15;
	public const float FISHERY_RICH_RATE_2 = 10;
	public const float FISHERY_RICH_RATE_3 = 5;
	
	// 経験値付与倍率
	public const float FISHERY_EXP_RATE = 1;

	// 船の設定を返す
	private static FisheryBoatParam.Param[] m_FisheryBoatParams;
	public static FisheryBoatParam.Param[] FISHERY_BOAT_PARAMS
	{
		get 
		{
			// If the controller's Params is still null, the cache stays empty and the next read
			// asks the controller again.
			FisheryBoatParam.Param[] Params = (m_FisheryBoatParams == null) ? FisheryController.sInstance.m_FisheryBoatParam.Params : m_FisheryBoatParams;
			m_FisheryBoatParams = Params;
			return Params;
		}
	}

	// ルートの設定を返す
	private static FisheryRouteParam.Param[] m_FisheryRouteParam;
	public static FisheryRouteParam.Param[] FISHERY_ROUTE_PARAMS
	{
		get 
		{
			FisheryRouteParam.Param[] Params = (m_FisheryRouteParam == null) ? FisheryController.sInstance.m_FisheryRouteParam.Params : m_FisheryRouteParam;
			m_FisheryRouteParam = Params;
			return Params;
		}
	}

	// 結果テーブルの設定を返す
	private static FisheryResultParam.Param[] m_FisheryResultParam;
	public static FisheryResultParam.Param[] FISHERY_RESULT_PARAMS
	{
		get 
		{
			FisheryResultParam.Param[] Params = (m_FisheryResultParam == null) ? FisheryController.sInstance.m_FisheryResultParam.Params : m_FisheryResultParam;
			m_FisheryResultParam = Params;
			return Params;
		}
	}
}
