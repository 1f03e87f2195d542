/// <summary>
/// Values are implicit (0, 1, 2), so reordering changes any stored or compared integer.
/// </summary>
public enum AkindoShopType {
	Purchase,			// 購入
	Present,			// プレゼント
	FacilitySoldOut,	// 在庫を補充する
}
