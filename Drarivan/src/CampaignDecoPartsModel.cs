/// <summary>
/// Serializable model holding a single decoration part id.
/// </summary>
[System.Serializable]
public class CampaignDecoPartsModel {
	public int id;	// 削除不可。デコパーツ用のモデル
}
