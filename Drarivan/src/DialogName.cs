//
// ダイアログ識別子
//
public enum DialogName
{
	/// <summary>
	/// Values start at 0 and follow declaration order, so inserting a member shifts every later
	/// one.
	/// </summary>
	AccessoryShopDialog = 0,	// アクセサリショップ
	ShopDialog,					// ショップ
}
