/// <summary>
/// Values are implicit (0 to 4), so reordering changes any stored or compared integer.
/// </summary>
public enum AkindoShopType {
	Purchase,			// 購入
	Present,			// プレゼント
	FacilitySoldOut,	// 在庫を補充する
	AkindoPurchase,		// 商人から購入
	FacilityToDecoDepot,	// 施設アイテムをデコパーツに変換
}
