using System;
using System.Collections.Generic;

/// <summary>
/// /asset/init-island: assets the second island needs before it opens, and those of its opening.
/// </summary>
[Serializable]
public class Island2MustAssetModel : BaseModel<Island2MustAssetModel>
{
	public List<AssetBundleModel> assetList;
	public List<AssetBundleModel> openingList;
}
