/*
 * Stores fishing settings received from the server in static fields and converts server row models
 * into the game's Param types. SetServerFisheryParameters fills the fields and turns IsEnable on,
 * which FisherySettings checks to decide whether to read these values or the base defaults.
 * Passing null turns the flag off again.
 */
using System.Collections.Generic;

public class FisherySettingsModel
{
	/// <summary>
	/// Starts false, so until server parameters are applied every setting falls back to
	/// FisherySettingsBase.
	/// </summary>
	private static bool m_IsEnable = false;
	public static bool IsEnable 
	{ 
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}

	// 設定パラメータ
	public static int FISHERY_UNLOCK_FISHING_LEVEL = FisherySettingsBase.FISHERY_UNLOCK_FISHING_LEVEL;
	public static float FISHERY_RICH_RATE = FisherySettingsBase.FISHERY_RICH_RATE;
	public static float FISHERY_RICH_RATE_1 = FisherySettingsBase.FISHERY_RICH_RATE_1;
	public static float FISHERY_RICH_RATE_2 = FisherySettingsBase.FISHERY_RICH_RATE_2;
	public static float FISHERY_RICH_RATE_3 = FisherySettingsBase.FISHERY_RICH_RATE_3;
	public static float FISHERY_EXP_RATE = FisherySettingsBase.FISHERY_EXP_RATE;
	
	// 船の設定
	public static List<FisheryBoatParamSettingsModel> FISHERY_BOAT_PARAMS = new List<FisheryBoatParamSettingsModel>();
	
	// ルートの設定
	public static List<FisheryRouteParamSettingsModel> FISHERY_ROUTE_PARAMS = new List<FisheryRouteParamSettingsModel>();
	
	// 結果テーブルの設定
	public static List<FisheryResultParamSettingsModel> FISHERY_RESULT_PARAMS = new List<FisheryResultParamSettingsModel>();

	// 釣りのパラメータを更新
	public static void SetServerFisheryParameters(ServerParameterModel param = null)
	{
		// パラメータ初期化
		if(param == null)
		{
			// Only the flag is reset; the previous server values stay in the fields but are
			// ignored while IsEnable is false.
			IsEnable = false;
			return;
		}

		// インゲーム用のデータに変換する
		IsEnable = true;

		FISHERY_RICH_RATE = param.FISHERY_RICH_RATE;
		FISHERY_RICH_RATE_1 = param.FISHERY_RICH_RATE_1;
		FISHERY_RICH_RATE_2 = param.FISHERY_RICH_RATE_2;
		FISHERY_RICH_RATE_3 = param.FISHERY_RICH_RATE_3;
		FISHERY_EXP_RATE = param.FISHERY_EXP_RATE;

		// The server's lists are stored by reference and may be null; FisherySettings checks for
		// null before using them.
		FISHERY_BOAT_PARAMS = param.FISHERY_BOAT_PARAMS;
		FISHERY_ROUTE_PARAMS = param.FISHERY_ROUTE_PARAMS;
		FISHERY_RESULT_PARAMS = param.FISHERY_RESULT_PARAMS;
	}

	// 船の設定をゲーム用パラメータに変換
	public static FisheryBoatParam.Param _ParseBoatParam(FisheryBoatParamSettingsModel _param)
	{
		FisheryBoatParam.Param _set = new FisheryBoatParam.Param();

		// Names arrive as strings and are turned into the game's item name values through
		// GameController.GetItemNameByName; the numeric fields are assigned unchanged.
		_set.Name = GameController.GetItemNameByName(_param.Name);
		_set.UnlockFishingLevel = _param.UnlockFishingLevel;
		_set.MaxUseCount = _param.MaxUseCount;
		_set.RepairTime = _param.RepairTime;
		_set.MinResultCount = _param.MinResultCount;
		_set.MaxResultCount = _param.MaxResultCount;
		_set.Rich1 = _param.Rich1;
		_set.Rich2 = _param.Rich2;
		_set.Rich3 = _param.Rich3;

		return _set;
	}
	// ルートの設定をゲーム用パラメータに変換
	public static FisheryRouteParam.Param _ParseRouteParam(FisheryRouteParamSettingsModel _param)
	{
		FisheryRouteParam.Param _set = new FisheryRouteParam.Param();
		
		_set.Id = _param.Id;
		// Both the route name and its boat name go through the same lookup, while Id is kept as-is
		// so FisherySettings can match it against the base table.
		_set.Name = GameController.GetItemNameByName(_param.Name);
		_set.BoatName = GameController.GetItemNameByName(_param.BoatName);
		_set.NeedPeople = _param.NeedPeople;
		_set.FisheryTime = _param.FisheryTime;
		return _set;
	}
	// 結果テーブルの設定をゲーム用パラメータに変換
	public static FisheryResultParam.Param _ParseResultParam(FisheryResultParamSettingsModel _param)
	{
		FisheryResultParam.Param _set = new FisheryResultParam.Param();
		
		_set.Id = _param.Id;
		_set.Name = GameController.GetItemNameByName(_param.Name);
		_set.FishName = GameController.GetItemNameByName(_param.FishName);
		_set.Rate = _param.Rate;
		_set.Sea = _param.Sea;
		return _set;
	}
}
