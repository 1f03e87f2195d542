/*
 * Serializable record for one gold product: its id, gold amount, prices and exchange rate.
 */
using System;

[Serializable]
public class PurchaseItemModel
{
	public string productId;

	public int goldCount;

	public int price;

	public int priceTaxInclude;

	public int exchangeRate;
}
