/*
 * Serializable response whose downloadTextureList holds one AssetBundleModel per texture bundle.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// /asset/texture のダウンロード対象アセット一覧
/// </summary>
[Serializable]
public class UserAssetListModel2 : BaseModel<UserAssetListModel2>
{
	public List<AssetBundleModel> downloadTextureList;
}
