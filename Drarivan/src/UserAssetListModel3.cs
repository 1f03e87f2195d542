/*
 * Serializable response whose downloadAccessoryList holds one AssetBundleModel per accessory
 * bundle.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// /asset/accessory のダウンロード対象アセット一覧
/// </summary>
[Serializable]
public class UserAssetListModel3 : BaseModel<UserAssetListModel3>
{
	public List<AssetBundleModel> downloadAccessoryList;
}
