/*
 * Keeps the current discounted items and their prices in a lazily created singleton. SetParameter
 * rebuilds the map, then SetAutoScroll may queue one shop auto-scroll, saving the group id when it
 * runs so the same group won't scroll again.
 */
using System.Collections.Generic;
using Drarivan.Models;

public class ShopItemDiscountController {
	private static ShopItemDiscountController m_Instance;
	private Dictionary<ItemList, Drarivan.Models.PriceModel> m_PriceModel = new Dictionary<ItemList, Drarivan.Models.PriceModel>();
	private int m_LatestScrollId = -1;	// 何回目のスクロールが最後か

	private ShopItemDiscountController() {}

	public static ShopItemDiscountController I
	{
		get {
			if (m_Instance == null)
			{
				m_Instance = new ShopItemDiscountController();
			}
			return m_Instance;
		}
	}

	public void SetParameter(List<ItemDiscountModel> _param) {
		m_PriceModel.Clear();

		for (int i = 0; i < _param.Count; i ++) {
			ItemDiscountModel model = _param[i];

			// The first entry for an item wins; later duplicates are skipped.
			if (!m_PriceModel.ContainsKey(model.item)) {
				Drarivan.Models.PriceModel priceModel = new Drarivan.Models.PriceModel();
				priceModel.money = model.price.money;
				priceModel.ruby = model.price.ruby;
				priceModel.catcoin = model.price.catcoin;

				// Holds the groupId of the last newly added entry, not the largest one; an empty
				// list leaves it unchanged.
				m_LatestScrollId = model.groupId;

				m_PriceModel.Add(model.item, priceModel);
			}
		}

		SetAutoScroll();
	}

	private void SetAutoScroll() {
		if (PlayerController.GetLevel() < 10) return;
		// Needs level 10 or higher and a group newer than the saved one: saved 3 with latest 4
		// scrolls, latest 3 doesn't.
		if (m_LatestScrollId <= PrefsAccessor.GetItemDiscountScrollId()) return;

		// Picks the first unlocked item the player lacks and stops; Dictionary key order decides
		// between several.
		foreach (ItemList item in m_PriceModel.Keys) {
			if (GameController.GetItemParam(item).UnLockLevel <= PlayerController.GetLevel()) {
				if (!FacilityUtil.HasFacility(item)) {
					UIController.sInstance.RegistShopDialogAutoScroll(
						item,
						delegate() {
							PrefsAccessor.SetItemDiscountScrollId(m_LatestScrollId);
						}
					);
					break;
				}
			}
		}
	}

	public bool IsDiscountEnable(ItemList item) {
		return m_PriceModel.ContainsKey(item);
	}

	public long GetDiscountMoney(ItemList item) {
		// Throws for an item without a discount, so check IsDiscountEnable first.
		return m_PriceModel[item].money;
	}

	public int GetDiscountRuby(ItemList item) {
		return 0;
	}

	public long GetDiscountCatcoin(ItemList item) {
		return 0;
	}
}
