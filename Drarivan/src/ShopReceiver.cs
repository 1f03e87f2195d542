/*
 * Keeps store price data received as JSON and handles the purchase-complete callback. The object
 * survives scene loads, and ItemPrices is replaced wholesale on each update. For a non-empty item
 * id, buyItem refreshes the user data and shows a success dialog.
 */
using Drarivan;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ShopReceiver : Singleton<ShopReceiver>
{
		public ItemPriceSetList ItemPrices;

		protected override void Initialize ()
		{
		}

		void Start ()
		{
				DontDestroyOnLoad (gameObject);
		}

		public void ReceiveItemPriceData (string json)
		{
				// Empties the old list before replacing ItemPrices, so any code still holding the
				// previous ItemList sees it empty.
				ItemPrices.ItemList.Clear ();
				ItemPrices = JSONSerializer.Deserialize<ItemPriceSetList> (json);
		}

		public ItemPriceSet GetItemMarketPriceByProductId (string productId)
		{
				// Returns the first entry whose sku matches, or null if none does.
				ItemPriceSet found = ItemPrices.ItemList.Find (x => x.sku == productId);
				if (found != null) {
						return found;
				}
				return null;
		}

		public void buyItem (string itemId)
		{
				// The add-ruby dialog's protect state is cleared even when itemId is empty.
				AddRubyDialog addRubyDialog = UIController.GetDialog<AddRubyDialog> ("DialogAddRuby");
				if (addRubyDialog != null) {
						addRubyDialog.SetProtectActive (false);
				}

				if (!string.IsNullOrEmpty (itemId)) {
						Debug.Log ("BUYITEM:" + itemId);
						WebRequest.sInstance.GetUserData (null, null, false);
						UIController.OpenOkDialogStartCoroutine (null, GameString.GetString ("PURCHASE_SUCCESS", false, true), null, null, false, false);
						Native.TrackPageView ("/PurchaseCompletion");
				}
		}
}

[Serializable]
public class ItemPriceSetList
{
		public List<ItemPriceSet> ItemList;
}

[Serializable]
public class ItemPriceSet
{
		public string sku;
		public string price;
		public string title;
		public string description;
}
