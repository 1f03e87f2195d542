using System;
using System.Collections.Generic;

/// <summary>
/// /asset/island: the second island's assets loaded while playing.
/// </summary>
[Serializable]
public class Island2DynamicAssetModel : BaseModel<Island2DynamicAssetModel>
{
	public List<AssetBundleModel> assetList;
}
