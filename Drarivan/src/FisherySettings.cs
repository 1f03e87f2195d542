/// <summary>
/// Gives the fishing code one place to read its tuning. Each property returns the server-supplied
/// value held in FisherySettingsModel when its IsEnable flag is set, and the FisherySettingsBase
/// constant otherwise. The three list properties merge instead of choosing: they walk the base
/// tables and swap in a parsed server entry wherever one matches by name or id. Nothing is cached,
/// so every read reflects the model's current state and builds new lists. The base tables come from
/// FisheryController, so that controller must exist before the first list read.
/// </summary>
public class FisherySettings
{
	/// <summary>
	/// Unlike the other settings, this one always returns the FisherySettingsBase constant and
	/// never consults the model.
	/// </summary>
	public static int FISHERY_UNLOCK_FISHING_LEVEL { get { return FisherySettingsBase.FISHERY_UNLOCK_FISHING_LEVEL; } }

	// 魚拡張率
	public static float FISHERY_RICH_RATE 
	{ 
		// Before any server parameters arrive (IsEnable false), this is 100 from
		// FisherySettingsBase.
		get 
		{ 
			return FisherySettingsModel.IsEnable
				? FisherySettingsModel.FISHERY_RICH_RATE
				: FisherySettingsBase.FISHERY_RICH_RATE; 
		} 
	}

	/// <summary>
	/// The tiered rates 1 to 3 use the same switch; their base defaults are 15, 10 and 5.
	/// </summary>
	public static float FISHERY_RICH_RATE_1
	{
		get
		{
			return FisherySettingsModel.IsEnable
				? FisherySettingsModel.FISHERY_RICH_RATE_1
				: FisherySettingsBase.FISHERY_RICH_RATE_1;
		}
	}
	public static float FISHERY_RICH_RATE_2
	{
		get
		{
			return FisherySettingsModel.IsEnable
				? FisherySettingsModel.FISHERY_RICH_RATE_2
				: FisherySettingsBase.FISHERY_RICH_RATE_2;
		}
	}
	public static float FISHERY_RICH_RATE_3
	{
		get
		{
			return FisherySettingsModel.IsEnable
				? FisherySettingsModel.FISHERY_RICH_RATE_3
				: FisherySettingsBase.FISHERY_RICH_RATE_3;
		}
	}

	// 経験値付与倍率
	public static float FISHERY_EXP_RATE 
	{ 
		// The base default is 1, which applies whenever the model is disabled.
		get 
		{ 
			return FisherySettingsModel.IsEnable
				? FisherySettingsModel.FISHERY_EXP_RATE
				: FisherySettingsBase.FISHERY_EXP_RATE; 
		} 
	}

	// 船の設定を返す
	public static System.Collections.Generic.List<FisheryBoatParam.Param> FISHERY_BOAT_PARAMS
	{
		// Builds a new list on every read, with one entry per base boat in base order. Server
		// entries whose name is missing from the base table are ignored, so the result never grows
		// beyond the base count.
		get
		{
			System.Collections.Generic.Dictionary<string, FisheryBoatParamSettingsModel> dict
				= new System.Collections.Generic.Dictionary<string, FisheryBoatParamSettingsModel>();

			// マップを作成
			if(FisherySettingsModel.IsEnable)
			{
				System.Collections.Generic.List<FisheryBoatParamSettingsModel> destParams
					= FisherySettingsModel.FISHERY_BOAT_PARAMS;
				// The null check is needed because SetServerFisheryParameters stores the server's
				// list as given, and that list may be null.
				if(destParams != null)
				{
					foreach(FisheryBoatParamSettingsModel param in destParams)
					{
						// Dictionary.Add throws ArgumentException if two server entries share a
						// Name, which aborts the whole read.
						dict.Add(param.Name, param);
					};
				}
			}

			// リストを構築
			System.Collections.Generic.List<FisheryBoatParam.Param> resParams
				= new System.Collections.Generic.List<FisheryBoatParam.Param>();
			foreach(FisheryBoatParam.Param baseParam in FisherySettingsBase.FISHERY_BOAT_PARAMS)
			{
				FisheryBoatParam.Param resParam = new FisheryBoatParam.Param();
				// The base Name is matched by its string form against the server's Name string,
				// using the dictionary's default ordinal, case-sensitive comparison.
				if(dict.ContainsKey(baseParam.Name.ToString()) == true)
				{
					// A matching server entry replaces the base boat entirely through
					// _ParseBoatParam; fields are not merged one by one.
					resParam = FisherySettingsModel._ParseBoatParam(dict[baseParam.Name.ToString()]);
				}
				else
				{
					// Without a server match, the fresh Param is filled from the base entry
					// through Copy.
					resParam.Copy(baseParam);
				}
				resParams.Add(resParam);
			}
			return resParams;
		}
	}

	// ルートの設定を返す
	public static System.Collections.Generic.List<FisheryRouteParam.Param> FISHERY_ROUTE_PARAMS
	{
		// Same merge as the boat list, but keyed by integer Id. For example, base ids 1, 2, 3 with
		// server entries for 2 and 9 yield base 1, server 2, base 3, and id 9 is dropped.
		get
		{
			System.Collections.Generic.Dictionary<int, FisheryRouteParamSettingsModel> dict
				= new System.Collections.Generic.Dictionary<int, FisheryRouteParamSettingsModel>();
			
			// マップを作成
			if(FisherySettingsModel.IsEnable)
			{
				System.Collections.Generic.List<FisheryRouteParamSettingsModel> destParams
					= FisherySettingsModel.FISHERY_ROUTE_PARAMS;
				if(destParams != null)
				{
					foreach(FisheryRouteParamSettingsModel param in destParams)
					{
						// Duplicate server Ids make Add throw, as with boats.
						dict.Add(param.Id, param);
					};
				}
			}
			
			// リストを構築
			System.Collections.Generic.List<FisheryRouteParam.Param> resParams
				= new System.Collections.Generic.List<FisheryRouteParam.Param>();
			foreach(FisheryRouteParam.Param baseParam in FisherySettingsBase.FISHERY_ROUTE_PARAMS)
			{
				FisheryRouteParam.Param resParam = new FisheryRouteParam.Param();
				if(dict.ContainsKey(baseParam.Id) == true)
				{
					resParam = FisherySettingsModel._ParseRouteParam(dict[baseParam.Id]);
				}
				else
				{
					resParam.Copy(baseParam);
				}
				resParams.Add(resParam);
			}
			return resParams;
		}
	}

	// 結果テーブルの設定を返す
	public static System.Collections.Generic.List<FisheryResultParam.Param> FISHERY_RESULT_PARAMS
	{
		// Result table merge, keyed by Id exactly as routes are; the returned list always has the
		// base table's length and order.
		get
		{
			System.Collections.Generic.Dictionary<int, FisheryResultParamSettingsModel> dict
				= new System.Collections.Generic.Dictionary<int, FisheryResultParamSettingsModel>();
			
			// マップを作成
			if(FisherySettingsModel.IsEnable)
			{
				System.Collections.Generic.List<FisheryResultParamSettingsModel> destParams
					= FisherySettingsModel.FISHERY_RESULT_PARAMS;
				if(destParams != null)
				{
					foreach(FisheryResultParamSettingsModel param in destParams)
					{
						dict.Add(param.Id, param);
					};
				}
			}
			
			// リストを構築
			System.Collections.Generic.List<FisheryResultParam.Param> resParams
				= new System.Collections.Generic.List<FisheryResultParam.Param>();
			foreach(FisheryResultParam.Param baseParam in FisherySettingsBase.FISHERY_RESULT_PARAMS)
			{
				FisheryResultParam.Param resParam = new FisheryResultParam.Param();
				if(dict.ContainsKey(baseParam.Id) == true)
				{
					resParam = FisherySettingsModel._ParseResultParam(dict[baseParam.Id]);
				}
				else
				{
					resParam.Copy(baseParam);
				}
				resParams.Add(resParam);
			}
			return resParams;
		}
	}

}
