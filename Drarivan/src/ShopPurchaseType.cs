/// <summary>
/// Bit flags from bit 0: COIN|RUBY gives 3, all three give 7.
/// </summary>
public enum ShopPurchaseType
{
	NONE		= 0,
	COIN		= (1 << 0),
	RUBY		= (1 << 1),
	CATCOIN		= (1 << 2),
}
