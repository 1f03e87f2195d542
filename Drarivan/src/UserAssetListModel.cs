/*
 * Serializable response whose downloadSoundList holds one AssetBundleModel per sound bundle.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// /asset/sound のダウンロード対象アセット一覧
/// </summary>
[Serializable]
public class UserAssetListModel : BaseModel<UserAssetListModel>
{
	public List<AssetBundleModel> downloadSoundList;
}
