/*
 * Turns the current map's shop layout settings into ordered lists of ShopShelf.Data for the shop
 * screen, and each shelf holds up to four ShopItem.Data entries. GetShopItemData walks every
 * non-box layout. GetShopCategoryData uses the first non-empty layout whose Category matches, and
 * before that it refills any box layout it passes from the player's box. Each item id goes through
 * CreateShopItemDataById, which works out price and currency, unlock levels, a display type and a
 * sold-out flag from the item tables and the live scene. Locked items are grouped by kind and
 * appended after the available ones, but only from player level 10 up, and SetShelfIndex numbers
 * the finished shelves last.
 */
using UnityEngine;
/// <summary>
/// Its own state is only a few readonly limits. The shelf builders rebuild their result from
/// controllers and save data on each call, and GetShopCategoryData also rewrites box layouts' item
/// lists in place in the shared layout settings.
/// </summary>
public class ShopData
{
	public static readonly string BOX_ITEM_CATEGORY_NAME = "BOXITEM";

	/// <summary>
	/// Shelf capacity: a shelf is closed and a new one started once it reaches 4 items. In
	/// GetShopItemData a layout that is not deployed stops taking items at 3 (this value minus
	/// one), so it yields a single shelf of at most three items.
	/// </summary>
	private readonly int SHOP_ITEM_MAX_NUM_IN_SHELF = 4;

	/// <summary>
	/// Player level from which locked items are shown at the end of a layout; below it SHOP_LOCKED
	/// items are collected and then dropped.
	/// </summary>
	private readonly int SHOW_LOCKED_ITEM_LEVEL = 10;

	/// <summary>
	/// Shop types left out when GetShopCategoryData rebuilds a box layout from the player's box.
	/// </summary>
	private readonly System.Collections.Generic.List<ShopType> IGNORE_BOX_ITEM = new System.Collections.Generic.List<ShopType> { ShopType.EASEL };

	public ShopData()
	{
	}

	/// <summary>
	/// Picks the layout list for the map the player is on: the second map uses secondLayout and any
	/// other map type uses ShopLayoutList. Both builders and GetItemPartModel read through here, so
	/// their results follow the current map.
	/// </summary>
	private static System.Collections.Generic.List<ShopLayoutModel> GetShopLayoutData()
	{
		if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			return ShopLayoutSettings.I.ShopLayoutData.secondLayout;
		}
		return ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList;
	}

	/// <summary>
	/// Searches the current map's layouts in order, layout by layout and item by item, and returns
	/// the parts of the first entry whose item equals target. When no layout has the item, a new
	/// empty list is returned rather than null, so callers can iterate the result directly. Box
	/// layouts are searched too, with whatever items GetShopCategoryData last wrote into them.
	/// </summary>
	public static System.Collections.Generic.List<Drarivan.Models.StoreBuildingCategoryItemPartModel> GetItemPartModel(ItemList target)
	{
		System.Collections.Generic.List<ShopLayoutModel> shopLayoutData = GetShopLayoutData();
		for (int i = 0; i < shopLayoutData.Count; i++)
		{
			System.Collections.Generic.List<Drarivan.Models.StoreBuildingCategoryItemModel> items = shopLayoutData[i].items;
			for (int j = 0; j < items.Count; j++)
			{
				if (items[j].item == target)
				{
					return items[j].parts;
				}
			}
		}
		return new System.Collections.Generic.List<Drarivan.Models.StoreBuildingCategoryItemPartModel>();
	}

	/// <summary>
	/// Builds the shelves for all non-box layouts of the current map, in layout order, and returns
	/// an empty list when the layout settings are null. Within each layout, available items fill
	/// shelves first; locked ones are held back in three lists and appended afterwards.
	/// </summary>
	public System.Collections.Generic.List<ShopShelf.Data> GetShopItemData()
	{
		if (ShopLayoutSettings.I.ShopLayoutData == null)
		{
			return SetShelfIndex(new System.Collections.Generic.List<ShopShelf.Data>());
		}
		System.Collections.Generic.List<ShopShelf.Data> shelfList = new System.Collections.Generic.List<ShopShelf.Data>();
		foreach (ShopLayoutModel layout in GetShopLayoutData())
		{
			// Null layouts and box layouts are skipped here; box contents are built only by
			// GetShopCategoryData.
			if (layout == null || layout.isBox)
			{
				continue;
			}
			System.Collections.Generic.List<ShopShelf.Data> shelves = new System.Collections.Generic.List<ShopShelf.Data>();
			// Locked items are split three ways: locked by player level only, by fishing level
			// only, or by both.
			System.Collections.Generic.List<ShopItem.Data> levelLockedItems = new System.Collections.Generic.List<ShopItem.Data>();
			System.Collections.Generic.List<ShopItem.Data> fishingLockedItems = new System.Collections.Generic.List<ShopItem.Data>();
			System.Collections.Generic.List<ShopItem.Data> doubleLockedItems = new System.Collections.Generic.List<ShopItem.Data>();
			// Unlike shelves opened after a full one, this first shelf keeps the badge and label
			// values the ShopShelf.Data constructor gives it.
			ShopShelf.Data data = new ShopShelf.Data(layout);
			foreach (Drarivan.Models.StoreBuildingCategoryItemModel item in layout.items)
			{
				if (item.param == null)
				{
					continue;
				}
				ItemList objectName = item.param.ObjectName;
				ItemListParam.InnerClass itemParam = GameController.GetItemParam(objectName);
				ShopItem.Data itemData = CreateShopItemDataById((int)objectName);
				// An item is dropped when its display type is NONE, its item param is missing, or
				// its FunctionType is not yet unlocked.
				if (itemData == null || itemData.m_displayType == ShopItem.DisplayType.NONE || itemParam == null || !FunctionController.I.IsFunctionUnlocked(itemParam.FunctionType))
				{
					continue;
				}
				// A SHOP_LOCKED item goes into exactly one list. Both unlock levels above 0 sends
				// it to doubleLockedItems, and a player level above 0 alone sends it to
				// levelLockedItems. Anything else goes to fishingLockedItems, so unlock level 0
				// with fishing level 5 lands there.
				if (itemData.m_displayType == ShopItem.DisplayType.SHOP_LOCKED)
				{
					if (GetUnlockLevel(objectName) > 0 && GetUnlockFishingLevel(objectName) > 0)
					{
						doubleLockedItems.Add(itemData);
					}
					else if (GetUnlockLevel(objectName) > 0)
					{
						levelLockedItems.Add(itemData);
					}
					else
					{
						fishingLockedItems.Add(itemData);
					}
					continue;
				}
				// Cap for layouts that are not deployed: once the current shelf holds three items,
				// the rest of this layout's available items are skipped.
				if (!layout.IsDeploy && data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF - 1)
				{
					continue;
				}
				// Reached after the previous shelf filled to four and was moved to shelves. The
				// replacement is opened lazily, so an exact multiple of four leaves no empty
				// trailing shelf.
				if (data == null)
				{
					data = new ShopShelf.Data(layout);
					data.m_badgeName = string.Empty;
					data.m_labelType = "NONE";
					data.m_labelName = string.Empty;
				}
				// Only unlocked items, or items the player already has in the box, are shown;
				// anything else that is not SHOP_LOCKED is dropped without notice.
				if (itemParam.IsUnlocked() || IsInBox(itemParam.ObjectName))
				{
					data.m_itemDataList.Add(itemData);
					if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
					{
						shelves.Add(data);
						data = null;
					}
				}
			}
			// Locked items appear only from SHOW_LOCKED_ITEM_LEVEL up. Each sorted list
			// contributes only its leading group, the items that share the lowest unlock level.
			if (PlayerController.GetLevel() >= SHOW_LOCKED_ITEM_LEVEL)
			{
				// Sorted ascending by unlock level; the comparers put null entries after all
				// others.
				levelLockedItems.Sort(CompareByUnlockLevel);
				fishingLockedItems.Sort(CompareByUnlockFishingLevel);
				ShopItem.Data lastItem = null;
				foreach (ShopItem.Data lockedItem in levelLockedItems)
				{
					// The three-item cap for undeployed layouts also stops each locked list.
					if (!layout.IsDeploy && data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF - 1)
					{
						break;
					}
					// Stops at the first item whose unlock level differs from the previous one, so
					// only the lowest-level group is appended. Example: sorted levels 12, 12, 15
					// add the two level-12 items and stop before 15.
					if (lastItem != null && lastItem.m_unlockLevel != lockedItem.m_unlockLevel)
					{
						break;
					}
					if (data == null)
					{
						data = new ShopShelf.Data(layout);
						data.m_badgeName = string.Empty;
						data.m_labelType = "NONE";
						data.m_labelName = string.Empty;
					}
					if (lockedItem != null)
					{
						data.m_itemDataList.Add(lockedItem);
						lastItem = lockedItem;
					}
					if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
					{
						shelves.Add(data);
						data = null;
					}
				}
				// Fishing-locked and double-locked items are appended only once FishingController
				// reports HasExtended.
				if (FishingController.sInstance.HasExtended())
				{
					// Reset so the group check starts over for the fishing list, which keeps the
					// same lowest-group rule on m_unlockFishingLevel.
					lastItem = null;
					foreach (ShopItem.Data lockedItem in fishingLockedItems)
					{
						if (!layout.IsDeploy && data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF - 1)
						{
							break;
						}
						if (lastItem != null && lastItem.m_unlockFishingLevel != lockedItem.m_unlockFishingLevel)
						{
							break;
						}
						if (data == null)
						{
							data = new ShopShelf.Data(layout);
							data.m_badgeName = string.Empty;
							data.m_labelType = "NONE";
							data.m_labelName = string.Empty;
						}
						if (lockedItem != null)
						{
							data.m_itemDataList.Add(lockedItem);
							lastItem = lockedItem;
						}
						if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
						{
							shelves.Add(data);
							data = null;
						}
					}
					// Double-locked items are not grouped by level. Each one is appended in the
					// order it was collected, subject only to the three-item cap for undeployed
					// layouts.
					foreach (ShopItem.Data lockedItem in doubleLockedItems)
					{
						if (!layout.IsDeploy && data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF - 1)
						{
							break;
						}
						if (data == null)
						{
							data = new ShopShelf.Data(layout);
							data.m_badgeName = string.Empty;
							data.m_labelType = "NONE";
							data.m_labelName = string.Empty;
						}
						if (lockedItem != null)
						{
							data.m_itemDataList.Add(lockedItem);
							lastItem = lockedItem;
						}
						if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
						{
							shelves.Add(data);
							data = null;
						}
					}
				}
			}
			// Flushes the partly filled last shelf; a shelf with zero items is not kept.
			if (data != null && data.m_itemDataList.Count > 0)
			{
				shelves.Add(data);
				data = null;
			}
			// This layout's shelves follow those of earlier layouts, so SetShelfIndex numbers them
			// across all layouts.
			foreach (ShopShelf.Data shelf in shelves)
			{
				shelfList.Add(shelf);
			}
		}
		return SetShelfIndex(shelfList);
	}

	/// <summary>
	/// Builds the shelves for the first layout whose Category equals category and that still has
	/// items after any box refill. Box layouts met on the way are refilled even when their category
	/// does not match. Unlike GetShopItemData there is no three-item cap, and every returned shelf
	/// has m_isDeploy set to true. An unknown category or null layout settings gives an empty list.
	/// </summary>
	public System.Collections.Generic.List<ShopShelf.Data> GetShopCategoryData(string category)
	{
		System.Collections.Generic.List<ShopShelf.Data> shelfList = new System.Collections.Generic.List<ShopShelf.Data>();
		if (ShopLayoutSettings.I.ShopLayoutData != null)
		{
			System.Collections.Generic.List<ShopLayoutModel> shopLayoutData = GetShopLayoutData();
			foreach (ShopLayoutModel layout in shopLayoutData)
			{
				if (layout.isBox)
				{
					// Copies the player's box into a SortedDictionary so it iterates in ascending
					// ItemList order, then adds the custom deco parts held in the box.
					// SortedDictionary.Add throws if one of those keys is already in the box.
					System.Collections.Generic.SortedDictionary<ItemList, int> box = new System.Collections.Generic.SortedDictionary<ItemList, int>((System.Collections.Generic.IDictionary<ItemList, int>)PlayerController.GetBox());
					System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ItemList, int>> inBoxCDP = CustomDecoPartsUtil.GetInBoxCDP();
					for (int i = 0; i < inBoxCDP.Count; i++)
					{
						box.Add(inBoxCDP[i].Key, inBoxCDP[i].Value);
					}
					// The box layout's items are replaced in place in the shared layout settings.
					// The rewrite therefore outlives this call, and GetItemPartModel later
					// searches it.
					layout.items.Clear();
					// Inserting each entry at index 0 reverses the ascending key order, so the
					// layout lists box items from the highest ItemList value down. NONE keys are
					// skipped.
					foreach (System.Collections.Generic.KeyValuePair<ItemList, int> boxEntry in box)
					{
						if (boxEntry.Key != ItemList.NONE)
						{
							ItemListParam.InnerClass itemParam = GameController.GetItemParam(boxEntry.Key);
							// Items whose shop type is in IGNORE_BOX_ITEM are left out of the
							// rebuilt box layout.
							if (itemParam == null || !IGNORE_BOX_ITEM.Contains(itemParam.ShopType))
							{
								layout.items.Insert(0, new Drarivan.Models.StoreBuildingCategoryItemModel(GameController.GetItemParam(boxEntry.Key).ObjectId));
							}
						}
					}
				}
				// Empty layouts are skipped before the category test, so a box layout left empty
				// by the refill never matches.
				if (layout.items.Count <= 0)
				{
					continue;
				}
				if (layout.Category.Equals(category))
				{
					System.Collections.Generic.List<ShopShelf.Data> shelves = new System.Collections.Generic.List<ShopShelf.Data>();
					System.Collections.Generic.List<ShopItem.Data> levelLockedItems = new System.Collections.Generic.List<ShopItem.Data>();
					System.Collections.Generic.List<ShopItem.Data> fishingLockedItems = new System.Collections.Generic.List<ShopItem.Data>();
					System.Collections.Generic.List<ShopItem.Data> doubleLockedItems = new System.Collections.Generic.List<ShopItem.Data>();
					ShopShelf.Data data = new ShopShelf.Data(layout);
					// Same item routing as GetShopItemData, without the cap for undeployed
					// layouts.
					foreach (Drarivan.Models.StoreBuildingCategoryItemModel categoryItem in layout.items)
					{
						int id = (int)categoryItem.param.ObjectName;
						ItemListParam.InnerClass itemParam = GameController.GetItemParam((ItemList)id);
						ShopItem.Data itemData = CreateShopItemDataById(id);
						if (itemData == null || itemData.m_displayType == ShopItem.DisplayType.NONE || itemParam == null || !FunctionController.I.IsFunctionUnlocked(itemParam.FunctionType))
						{
							continue;
						}
						if (itemData.m_displayType == ShopItem.DisplayType.SHOP_LOCKED)
						{
							if (GetUnlockLevel((ItemList)id) > 0 && GetUnlockFishingLevel((ItemList)id) > 0)
							{
								doubleLockedItems.Add(itemData);
							}
							else if (GetUnlockLevel((ItemList)id) > 0)
							{
								levelLockedItems.Add(itemData);
							}
							else
							{
								fishingLockedItems.Add(itemData);
							}
							continue;
						}
						if (data == null)
						{
							data = new ShopShelf.Data(layout);
							data.m_badgeName = string.Empty;
							data.m_labelType = "NONE";
							data.m_labelName = string.Empty;
						}
						if (itemParam.IsUnlocked() || IsInBox(itemParam.ObjectName))
						{
							data.m_itemDataList.Add(itemData);
							if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
							{
								shelves.Add(data);
								data = null;
							}
						}
					}
					// Same locked-item rule as in GetShopItemData: the lowest-level group of each
					// sorted list, with fishing-locked and double-locked items added only after
					// HasExtended.
					if (PlayerController.GetLevel() >= SHOW_LOCKED_ITEM_LEVEL)
					{
						levelLockedItems.Sort(CompareByUnlockLevel);
						fishingLockedItems.Sort(CompareByUnlockFishingLevel);
						ShopItem.Data lastItem = null;
						foreach (ShopItem.Data lockedItem in levelLockedItems)
						{
							if (lastItem != null && lastItem.m_unlockLevel != lockedItem.m_unlockLevel)
							{
								break;
							}
							if (data == null)
							{
								data = new ShopShelf.Data(layout);
								data.m_badgeName = string.Empty;
								data.m_labelType = "NONE";
								data.m_labelName = string.Empty;
							}
							if (lockedItem != null)
							{
								data.m_itemDataList.Add(lockedItem);
								lastItem = lockedItem;
							}
							if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
							{
								shelves.Add(data);
								data = null;
							}
						}
						if (FishingController.sInstance.HasExtended())
						{
							lastItem = null;
							foreach (ShopItem.Data lockedItem in fishingLockedItems)
							{
								if (lastItem != null && lastItem.m_unlockFishingLevel != lockedItem.m_unlockFishingLevel)
								{
									break;
								}
								if (data == null)
								{
									data = new ShopShelf.Data(layout);
									data.m_badgeName = string.Empty;
									data.m_labelType = "NONE";
									data.m_labelName = string.Empty;
								}
								if (lockedItem != null)
								{
									data.m_itemDataList.Add(lockedItem);
									lastItem = lockedItem;
								}
								if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
								{
									shelves.Add(data);
									data = null;
								}
							}
							foreach (ShopItem.Data lockedItem in doubleLockedItems)
							{
								if (data == null)
								{
									data = new ShopShelf.Data(layout);
									data.m_badgeName = string.Empty;
									data.m_labelType = "NONE";
									data.m_labelName = string.Empty;
								}
								if (lockedItem != null)
								{
									data.m_itemDataList.Add(lockedItem);
									lastItem = lockedItem;
								}
								if (data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF)
								{
									shelves.Add(data);
									data = null;
								}
							}
						}
					}
					if (data != null && data.m_itemDataList.Count > 0)
					{
						shelves.Add(data);
						data = null;
					}
					// Category shelves are flagged as deployed whatever the layout's own IsDeploy
					// value is.
					foreach (ShopShelf.Data shelf in shelves)
					{
						shelf.m_isDeploy = true;
						shelfList.Add(shelf);
					}
					// Only the first matching layout is used; later layouts, later box layouts
					// included, are neither visited nor refilled.
					break;
				}
			}
		}
		return SetShelfIndex(shelfList);
	}

	/// <summary>
	/// Numbers the shelves 0, 1, 2 and so on in list order by writing m_index on each, then returns
	/// the same list instance it was given.
	/// </summary>
	private System.Collections.Generic.List<ShopShelf.Data> SetShelfIndex(System.Collections.Generic.List<ShopShelf.Data> dataList)
	{
		int index = 0;
		foreach (ShopShelf.Data data in dataList)
		{
			data.m_index = index;
			index++;
		}
		return dataList;
	}

	/// <summary>
	/// Builds the display data for one item id. m_itemId keeps the id passed in. For id 2371, every
	/// lookup below uses the item that GetCruiseShipData returns for
	/// MapController.GetCruiseShipLevel(1), when one is found.
	/// </summary>
	private ShopItem.Data CreateShopItemDataById(int itemId)
	{
		ShopItem.Data data = new ShopItem.Data();
		data.m_itemId = itemId;
		data.m_purchaseType = ShopPurchaseType.NONE;
		if (itemId == 2371)
		{
			ItemListParam.InnerClass cruiseShipData = GameController.GetCruiseShipData(MapController.GetCruiseShipLevel(1));
			if (cruiseShipData != null)
			{
				itemId = (int)cruiseShipData.ObjectName;
			}
		}
		int coinPrice = GameController.GetCoinPrice((ItemList)itemId);
		int rubyPrice = GameController.GetRubyPrice((ItemList)itemId);
		int catCoinPrice = GameController.GetCatCoinPrice((ItemList)itemId);
		// A currency is chosen only when exactly one of the three prices is positive. Example:
		// coin 500, ruby 0 and cat coin 0 give COIN with m_price 500. Mixed prices, such as coin
		// 100 with ruby 5, match none of the first three branches and become RUBY only for
		// CDP_MAIN items; otherwise the purchase type stays NONE and m_price is not assigned here.
		if (coinPrice >= 1 && rubyPrice <= 0 && catCoinPrice <= 0)
		{
			data.m_purchaseType = ShopPurchaseType.COIN;
			data.m_price = coinPrice;
		}
		else if (coinPrice <= 0 && rubyPrice >= 1 && catCoinPrice <= 0)
		{
			data.m_purchaseType = ShopPurchaseType.RUBY;
			data.m_price = rubyPrice;
		}
		else if (coinPrice <= 0 && rubyPrice <= 0 && catCoinPrice >= 1)
		{
			data.m_purchaseType |= ShopPurchaseType.CATCOIN;
			// Cat coin prices are stored in m_catCoinPrice, not in m_price.
			data.m_catCoinPrice = catCoinPrice;
		}
		else if (GameController.GetItemParam((ItemList)itemId).ShopType == ShopType.CDP_MAIN)
		{
			data.m_purchaseType = ShopPurchaseType.RUBY;
			data.m_price = rubyPrice;
		}
		// Unlock levels, display type and sold-out flag are all computed for the possibly
		// substituted id.
		data.m_unlockLevel = GetUnlockLevel((ItemList)itemId);
		data.m_unlockFishingLevel = GetUnlockFishingLevel((ItemList)itemId);
		data.m_displayType = GetDisplayType(itemId);
		data.m_isSoldOut = IsSoldOut((ItemList)itemId);
		return data;
	}

	/// <summary>
	/// Works out the display state through checks in a fixed order, and the first match wins:
	/// hidden, second-island cat shop, in the box, CDP_MAIN, sold out, locked, otherwise unlocked.
	/// Because of this order, an item the player has in the box shows as SHOP_IN_BOX even if it is
	/// also locked or sold out, except an easel that is already owned, which shows as SOLD_OUT.
	/// </summary>
	private ShopItem.DisplayType GetDisplayType(int itemId)
	{
		ItemList itemList = (ItemList)itemId;
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList);
		if (IsDisplayNone(itemList))
		{
			return ShopItem.DisplayType.NONE;
		}
		// A second-island cat shop shows as SOLD_OUT when its color is the cat shop color in the
		// save data, otherwise as unlocked; it skips the checks below.
		if (ItemUtility.IsSecondIslandCatShop(itemList))
		{
			if (IsCatShopUsingColor(itemList))
			{
				return ShopItem.DisplayType.SOLD_OUT;
			}
			return ShopItem.DisplayType.SHOP_UNLOCKED;
		}
		if (IsInBox(itemList))
		{
			if (itemParam != null && itemParam.ShopType == ShopType.EASEL && GameController.GetEaselCount() > 0)
			{
				return ShopItem.DisplayType.SOLD_OUT;
			}
			return ShopItem.DisplayType.SHOP_IN_BOX;
		}
		// A CDP_MAIN item is SHOP_IN_BOX while CustomDecoPartsUtil reports a positive shop item
		// count for it, and SHOP_UNLOCKED at 0 or below. The sold-out and lock checks are not
		// applied to it.
		if (itemParam.ShopType == ShopType.CDP_MAIN)
		{
			return 0 >= CustomDecoPartsUtil.GetShopItemCount(itemList) ? ShopItem.DisplayType.SHOP_UNLOCKED : ShopItem.DisplayType.SHOP_IN_BOX;
		}
		if (IsSoldOut(itemList))
		{
			return ShopItem.DisplayType.SOLD_OUT;
		}
		if (IsLocked(itemList))
		{
			return ShopItem.DisplayType.SHOP_LOCKED;
		}
		return ShopItem.DisplayType.SHOP_UNLOCKED;
	}

	/// <summary>
	/// Runs three switches in turn. The first checks owned counts by shop type (PRODUCT_MAIN,
	/// EASEL), and the second checks purchase status by shop type (FISHINGROD, FISHERYBOAT). A true
	/// from either returns at once; otherwise the switch on the item itself decides, and its
	/// default checks animals, facilities and event facilities.
	/// </summary>
	private bool IsSoldOut(ItemList item)
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		switch (itemParam.ShopType)
		{
		case ShopType.PRODUCT_MAIN:
		{
			int facilityDecoMainCount = GameController.GetFacilityDecoMainCount(item);
			if (facilityDecoMainCount > 0)
			{
				return true;
			}
			break;
		}
		case ShopType.EASEL:
		{
			int easelCount = GameController.GetEaselCount();
			if (easelCount > 0)
			{
				return true;
			}
			break;
		}
		}
		switch (itemParam.ShopType)
		{
		case ShopType.FISHINGROD:
			if (FishingController.GetRodBuyStatus(ItemNameCache.ToStringCache(item)))
			{
				return true;
			}
			break;
		case ShopType.FISHERYBOAT:
			if (FisheryController.GetBoatBuyStatus(ItemNameCache.ToStringCache(item)))
			{
				return true;
			}
			break;
		}
		switch (item)
		{
		// The extend-shop item is sold out exactly at shop level 4.
		case ItemList.EXTENDSHOP:
			return ShopLevelController.GetShopLevel() == 4;
		case ItemList.CRUISESHIP_EXTEND:
			return (int)MapController.GetCruiseShipLevel(0) >= 2;
		// Sold out once the player's total cat count reaches the buyable count from
		// GetBuyableNyankoCount.
		case ItemList.NYANKO:
			return GetBuyableNyankoCount() <= PlayerController.GetTotalCatCount();
		case ItemList.FIELD:
			return SoldOutUtility.IsFieldSoldOut();
		case ItemList.FLOWERBED:
			return SoldOutUtility.IsFlowerBedSoldOut();
		case ItemList.FLORISTFLOWERBOOK:
			return SoldOutUtility.IsOnceSoldOut(ItemList.FLORISTFLOWERBOOK, GameController.sInstance.FlowerDictionaryBox.transform);
		// Coops start from an allowance of 1 before the per-level unlock counts are added, while
		// apiaries, pastures and pens start from 0. Example: unlock counts of 1 at two levels at
		// or below the player's level give 1 + 1 + 1 = 3, so coops are sold out once the coop box
		// has three children.
		case ItemList.CHICKENCOOP:
			return GetBuyableLevelUnlockItemCount(item, 1) <= GameController.sInstance.m_ChickenCoopBox.transform.childCount;
		case ItemList.APIARY:
			return GetBuyableLevelUnlockItemCount(item) <= GameController.sInstance.m_ApiaryBox.transform.childCount;
		case ItemList.COWPASTURE:
			// On the second map a single placed pasture already counts as sold out. On other maps
			// the level-based allowance applies, and the pig pen below follows the same rule.
			if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
			{
				return 1 <= GameController.sInstance.m_CowPastureBox.transform.childCount;
			}
			return GetBuyableLevelUnlockItemCount(item) <= GameController.sInstance.m_CowPastureBox.transform.childCount;
		case ItemList.PIGPEN:
			if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
			{
				return 1 <= GameController.sInstance.m_PigPenBox.transform.childCount;
			}
			return GetBuyableLevelUnlockItemCount(item) <= GameController.sInstance.m_PigPenBox.transform.childCount;
		// Any other item is sold out if it is an animal with no free capacity, or a facility or
		// event facility that is already placed.
		default:
			if (IsSoldOutAnimal(item))
			{
				return true;
			}
			if (IsFacilitySoldOut(item))
			{
				return true;
			}
			if (IsEventFacilitySoldOut(item))
			{
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Decides whether an item is left out of the shop entirely. The first switch handles specific
	/// items, and many of its cases return at once. Items that reach its end, including
	/// MISSIONBOARD and FACILITYENHANCER when not hidden there, go on to the shop-type checks after
	/// it.
	/// </summary>
	private bool IsDisplayNone(ItemList item)
	{
		switch (item)
		{
		// The four second-island cat shop variants are shown only on the second map, once the
		// Island2_MakeoverShop tutorial has ended or its running instance reports the shelf
		// unlocked. On any other map they are hidden.
		case ItemList.CATSHOP2_RED:
		case ItemList.CATSHOP2_BLUE:
		case ItemList.CATSHOP2_GREEN:
		case ItemList.CATSHOP2_PINK:
			if (PlayerController.sInstance.IsSecondMap())
			{
				if (TutorialController.IsTutorialEnd("Island2_MakeoverShop"))
				{
					return false;
				}
				if (Tutorial_Island2_MakeoverShop.sInstance != null && Tutorial_Island2_MakeoverShop.sInstance.IsUnlockedMakeoverShopShelf())
				{
					return false;
				}
			}
			return true;
		// On the first map all seven of these shops become visible together, keyed only on whether
		// a DONUTSHOP facility exists. On the second map they follow the Island2_Opening5 tutorial
		// the way the cat shops follow theirs. On other map types they are hidden.
		case ItemList.DONUTSHOP:
		case ItemList.SOUPSHOP:
		case ItemList.CREPESHOP:
		case ItemList.RAMENSHOP:
		case ItemList.GELATOSHOP:
		case ItemList.WOODWORKNEW:
		case ItemList.CAFESHOP:
			if (PlayerController.sInstance.IsFirstMap())
			{
				if (FacilityBuildController.sInstance.IsExist(ItemList.DONUTSHOP))
				{
					return false;
				}
			}
			else if (PlayerController.sInstance.IsSecondMap())
			{
				if (TutorialController.IsTutorialEnd("Island2_Opening5"))
				{
					return false;
				}
				if (Tutorial_Island2_Opening5.sInstance != null && Tutorial_Island2_Opening5.sInstance.IsUnlockedBuildShelf())
				{
					return false;
				}
			}
			return true;
		case ItemList.AX:
		case ItemList.PICKAX:
			return PlayerController.GetLevel() < 6;
		case ItemList.EXTENDSHOP:
			// Hidden while the shop level is -1 or the player is below level 8.
			return ShopLevelController.GetShopLevel() == -1 || PlayerController.GetLevel() < 8;
		default:
		{
			switch (item)
			{
			case ItemList.CHICKENCOOP:
			case ItemList.CHICKEN:
				return PlayerController.GetLevel() < 4;
			// Cruise ship entries are hidden everywhere except on the second map. There they show
			// once the Island2_CruiseShip tutorial has ended, or while that tutorial reports its
			// shelf unlocked.
			case ItemList.CRUISESHIP_EXTEND:
			case ItemList.CRUISESHIP_01:
			case ItemList.CRUISESHIP_02:
			case ItemList.CRUISESHIP_03:
			case ItemList.CRUISESHIP_04:
			case ItemList.CRUISESHIP_05:
				if (PlayerController.sInstance.IsSecondMap())
				{
					if (TutorialController.IsTutorialEnd("Island2_CruiseShip"))
					{
						return false;
					}
					if (Tutorial_Island2_CruiseShip.sInstance != null && Tutorial_Island2_CruiseShip.sInstance.IsUnlockedCruiseShipShelf())
					{
						return false;
					}
				}
				return true;
			case ItemList.XMAS2015CPTICKET:
				return true;
			// On the second map the mission board stays hidden unless the first map's saved object
			// list holds an object with this item's id. When shown, it still goes through the
			// shop-type checks below.
			case ItemList.MISSIONBOARD:
				if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
				{
					System.Collections.Generic.Dictionary<Vector2Int, int> objectList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
					bool placedOnFirstMap = false;
					if (objectList != null)
					{
						foreach (System.Collections.Generic.KeyValuePair<Vector2Int, int> placedObject in objectList)
						{
							if ((int)item == placedObject.Value)
							{
								placedOnFirstMap = true;
							}
						}
					}
					if (!placedOnFirstMap)
					{
						return true;
					}
				}
				break;
			// Hidden on the second map until the FacilityEnhance tutorial is recorded as ended in
			// the save data.
			case ItemList.FACILITYENHANCER:
				if (PlayerController.I.IsSecondMap() && !SaveDataManager.IsTutorialEnd("FacilityEnhance"))
				{
					return true;
				}
				break;
			}
			break;
		}
		}
		// Shop-type rules: product and item-pack types are hidden below their UnLockLevel, event
		// facility types are hidden, and fishery boats depend on the fishery being extended.
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		switch (itemParam.ShopType)
		{
		case ShopType.PRODUCT_MAIN:
			if (PlayerController.GetLevel() < itemParam.UnLockLevel)
			{
				return true;
			}
			break;
		case ShopType.PRODUCT_SUB:
			if (PlayerController.GetLevel() < itemParam.UnLockLevel)
			{
				return true;
			}
			break;
		case ShopType.ITEMPACK:
		case ShopType.ITEMPACK_COIN:
			if (PlayerController.GetLevel() < itemParam.UnLockLevel)
			{
				return true;
			}
			break;
		// Before the fishery is extended every boat is hidden. Afterwards, a boat that is not
		// bought is shown only if it is the boat GetNextBoatInShop returns, so unbought boats
		// appear one at a time. The lookup by ObjectName string throws KeyNotFoundException for a
		// boat missing from m_BoatListIndexSorted.
		case ShopType.FISHERYBOAT:
		{
			if (!FisheryController.sInstance.m_HasExtended)
			{
				return true;
			}
			System.Collections.Generic.Dictionary<string, FisheryModel.BoatInfo> boatListIndexSorted = FisheryController.sInstance.m_BoatListIndexSorted;
			if (!boatListIndexSorted[itemParam.ObjectName.ToString()].isBuy && !(FisheryController.sInstance.GetNextBoatInShop() == item))
			{
				return true;
			}
			break;
		}
		case ShopType.EVENT_FACILITY_ITEM:
		case ShopType.EVENT_FACILITY_TICKET:
		case ShopType.EVENT_FACILITY_POINT:
			return true;
		}
		return false;
	}

	/// <summary>
	/// An item counts as in the box when the player holds one or more of it there.
	/// </summary>
	private bool IsInBox(ItemList item)
	{
		return PlayerController.GetCountInBox(item) > 0;
	}

	/// <summary>
	/// Locked if either requirement is unmet, and a requirement of 0 is met by any non-negative
	/// level. Example: a rod needing fishing level 5 is locked at fishing level 3 whatever the
	/// player level, since GetUnlockLevel gives 0 for rods.
	/// </summary>
	private bool IsLocked(ItemList item)
	{
		return PlayerController.GetLevel() < GetUnlockLevel(item) || FishingController.GetLevel() < GetUnlockFishingLevel(item);
	}

	/// <summary>
	/// True only when the item is one of the four second-island cat shops and its color matches
	/// catShopColor in the second-island save data; missing save data gives false.
	/// </summary>
	private bool IsCatShopUsingColor(ItemList item)
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		if (itemParam != null && ItemUtility.IsSecondIslandCatShop(itemParam.ItemList) && saveData != null && saveData.m_secondIslandData != null)
		{
			CatShopInfo.KIND catShopColor = saveData.m_secondIslandData.catShopInfo.catShopColor;
			if ((item == ItemList.CATSHOP2_RED && catShopColor == CatShopInfo.KIND.RED)
				|| (item == ItemList.CATSHOP2_GREEN && catShopColor == CatShopInfo.KIND.GREEN)
				|| (item == ItemList.CATSHOP2_BLUE && catShopColor == CatShopInfo.KIND.BLUE)
				|| (item == ItemList.CATSHOP2_PINK && catShopColor == CatShopInfo.KIND.PINK))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts how many cats the player may own. It starts from 3 and walks level rows 0 through the
	/// player's level inclusive; each of the six unlock slots naming NYANKO adds its count, or 1
	/// when the count is 0 or below. Rows 100 and up count only once SECOND_ISLAND is unlocked.
	/// Example: at level 5, count 0 at row 2 and count 2 at row 5 give 3 + 1 + 2 = 6. Param is
	/// indexed by level, so it needs at least level + 1 rows.
	/// </summary>
	public int GetBuyableNyankoCount()
	{
		int count = 3;
		int level = PlayerController.GetLevel();
		LevelController levelController = GameController.sInstance.m_LevelController;
		for (int i = 0; i < level + 1; i++)
		{
			if (i >= 100 && !FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND))
			{
				continue;
			}
			var levelParam = levelController.Param[i];
			if (levelParam.LevelUnLockItem_0 == ItemList.NYANKO)
			{
				count += levelParam.LevelUnLockItemCount_0 <= 0 ? 1 : levelParam.LevelUnLockItemCount_0;
			}
			if (levelParam.LevelUnLockItem_1 == ItemList.NYANKO)
			{
				count += levelParam.LevelUnLockItemCount_1 <= 0 ? 1 : levelParam.LevelUnLockItemCount_1;
			}
			if (levelParam.LevelUnLockItem_2 == ItemList.NYANKO)
			{
				count += levelParam.LevelUnLockItemCount_2 <= 0 ? 1 : levelParam.LevelUnLockItemCount_2;
			}
			if (levelParam.LevelUnLockItem_3 == ItemList.NYANKO)
			{
				count += levelParam.LevelUnLockItemCount_3 <= 0 ? 1 : levelParam.LevelUnLockItemCount_3;
			}
			if (levelParam.LevelUnLockItem_4 == ItemList.NYANKO)
			{
				count += levelParam.LevelUnLockItemCount_4 <= 0 ? 1 : levelParam.LevelUnLockItemCount_4;
			}
			if (levelParam.LevelUnLockItem_5 == ItemList.NYANKO)
			{
				count += levelParam.LevelUnLockItemCount_5 <= 0 ? 1 : levelParam.LevelUnLockItemCount_5;
			}
		}
		return count;
	}

	/// <summary>
	/// Same level-row walk as GetBuyableNyankoCount, but for FIELD: the base is 4, counts are added
	/// as they stand with no minimum of 1, and there is no second-island gate.
	/// </summary>
	private int GetBuyableFieldCount()
	{
		int count = 4;
		int level = PlayerController.GetLevel();
		LevelController levelController = GameController.sInstance.m_LevelController;
		for (int i = 0; i < level + 1; i++)
		{
			var levelParam = levelController.Param[i];
			if (levelParam.LevelUnLockItem_0 == ItemList.FIELD)
			{
				count += levelParam.LevelUnLockItemCount_0;
			}
			if (levelParam.LevelUnLockItem_1 == ItemList.FIELD)
			{
				count += levelParam.LevelUnLockItemCount_1;
			}
			if (levelParam.LevelUnLockItem_2 == ItemList.FIELD)
			{
				count += levelParam.LevelUnLockItemCount_2;
			}
			if (levelParam.LevelUnLockItem_3 == ItemList.FIELD)
			{
				count += levelParam.LevelUnLockItemCount_3;
			}
			if (levelParam.LevelUnLockItem_4 == ItemList.FIELD)
			{
				count += levelParam.LevelUnLockItemCount_4;
			}
			if (levelParam.LevelUnLockItem_5 == ItemList.FIELD)
			{
				count += levelParam.LevelUnLockItemCount_5;
			}
		}
		return count;
	}

	/// <summary>
	/// Same walk for FLOWERBED from a base of 0, with counts added as they stand.
	/// </summary>
	private int GetBuyableFlowerBedCount()
	{
		int count = 0;
		int level = PlayerController.GetLevel();
		LevelController levelController = GameController.sInstance.m_LevelController;
		for (int i = 0; i < level + 1; i++)
		{
			var levelParam = levelController.Param[i];
			if (levelParam.LevelUnLockItem_0 == ItemList.FLOWERBED)
			{
				count += levelParam.LevelUnLockItemCount_0;
			}
			if (levelParam.LevelUnLockItem_1 == ItemList.FLOWERBED)
			{
				count += levelParam.LevelUnLockItemCount_1;
			}
			if (levelParam.LevelUnLockItem_2 == ItemList.FLOWERBED)
			{
				count += levelParam.LevelUnLockItemCount_2;
			}
			if (levelParam.LevelUnLockItem_3 == ItemList.FLOWERBED)
			{
				count += levelParam.LevelUnLockItemCount_3;
			}
			if (levelParam.LevelUnLockItem_4 == ItemList.FLOWERBED)
			{
				count += levelParam.LevelUnLockItemCount_4;
			}
			if (levelParam.LevelUnLockItem_5 == ItemList.FLOWERBED)
			{
				count += levelParam.LevelUnLockItemCount_5;
			}
		}
		return count;
	}

	/// <summary>
	/// Sums the unlock counts for item over level rows 0 through the player's level, starting from
	/// initVal. It goes through GenerateUnlockItem, so slots whose item function is still locked
	/// add nothing.
	/// </summary>
	private int GetBuyableLevelUnlockItemCount(ItemList item, int initVal = 0)
	{
		int count = initVal;
		int level = PlayerController.GetLevel();
		for (int i = 0; i < level + 1; i++)
		{
			System.Collections.Generic.Dictionary<ItemList, int> unlockItems = GenerateUnlockItem(i);
			if (unlockItems.ContainsKey(item))
			{
				count += unlockItems[item];
			}
		}
		return count;
	}

	/// <summary>
	/// Maps the unlock slots of one level row to their counts, skipping NONE slots and items whose
	/// FunctionType is locked. ItemListParam.Param is indexed by the ItemList value, so the two
	/// must line up. Dictionary.Add throws if the same item fills two slots of one row.
	/// </summary>
	private System.Collections.Generic.Dictionary<ItemList, int> GenerateUnlockItem(int level)
	{
		System.Collections.Generic.Dictionary<ItemList, int> unlockItems = new System.Collections.Generic.Dictionary<ItemList, int>();
		var levelParam = GameController.sInstance.m_LevelController.Param[level];
		ItemListParam itemListParam = GameController.sInstance.m_ItemList;
		if (levelParam.LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelParam.LevelUnLockItem_0].FunctionType))
		{
			unlockItems.Add(levelParam.LevelUnLockItem_0, levelParam.LevelUnLockItemCount_0);
		}
		if (levelParam.LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelParam.LevelUnLockItem_1].FunctionType))
		{
			unlockItems.Add(levelParam.LevelUnLockItem_1, levelParam.LevelUnLockItemCount_1);
		}
		if (levelParam.LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelParam.LevelUnLockItem_2].FunctionType))
		{
			unlockItems.Add(levelParam.LevelUnLockItem_2, levelParam.LevelUnLockItemCount_2);
		}
		if (levelParam.LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelParam.LevelUnLockItem_3].FunctionType))
		{
			unlockItems.Add(levelParam.LevelUnLockItem_3, levelParam.LevelUnLockItemCount_3);
		}
		if (levelParam.LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelParam.LevelUnLockItem_4].FunctionType))
		{
			unlockItems.Add(levelParam.LevelUnLockItem_4, levelParam.LevelUnLockItemCount_4);
		}
		if (levelParam.LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelParam.LevelUnLockItem_5].FunctionType))
		{
			unlockItems.Add(levelParam.LevelUnLockItem_5, levelParam.LevelUnLockItemCount_5);
		}
		return unlockItems;
	}

	/// <summary>
	/// Matches on the enum name. CHICKEN, BEE and PIG are sold out unless some child of their
	/// container has a DomesticAnimalManager with m_AnimalMax for its type above its active count.
	/// COW uses IsActiveAnimalFull instead and stops at the first free pasture. An empty container
	/// means not sold out, and any other name returns false.
	/// </summary>
	private bool IsSoldOutAnimal(ItemList animal)
	{
		bool isSoldOut = true;
		switch (animal.ToString())
		{
		case "CHICKEN":
			if (GameController.sInstance.m_ChickenCoopBox.transform.childCount == 0)
			{
				return false;
			}
			foreach (UnityEngine.Transform child in GameController.sInstance.m_ChickenCoopBox.transform)
			{
				DomesticAnimalManager manager = child.GetComponent<DomesticAnimalManager>();
				if (manager != null && manager.m_AnimalMax[(int)manager.m_AnimalType] - manager.GetActiveAnimalCount() > 0)
				{
					isSoldOut = false;
				}
			}
			break;
		case "BEE":
			if (GameController.sInstance.m_ApiaryBox.transform.childCount == 0)
			{
				return false;
			}
			foreach (UnityEngine.Transform child in GameController.sInstance.m_ApiaryBox.transform)
			{
				DomesticAnimalManager manager = child.GetComponent<DomesticAnimalManager>();
				if (manager != null && manager.m_AnimalMax[(int)manager.m_AnimalType] - manager.GetActiveAnimalCount() > 0)
				{
					isSoldOut = false;
				}
			}
			break;
		case "COW":
			if (GameController.sInstance.m_CowPastureBox.transform.childCount == 0)
			{
				return false;
			}
			foreach (UnityEngine.Transform child in GameController.sInstance.m_CowPastureBox.transform)
			{
				DomesticAnimalManager manager = child.GetComponent<DomesticAnimalManager>();
				if (manager != null && !manager.IsActiveAnimalFull())
				{
					isSoldOut = false;
					break;
				}
			}
			break;
		case "PIG":
			if (GameController.sInstance.m_PigPenBox.transform.childCount == 0)
			{
				return false;
			}
			foreach (UnityEngine.Transform child in GameController.sInstance.m_PigPenBox.transform)
			{
				DomesticAnimalManager manager = child.GetComponent<DomesticAnimalManager>();
				if (manager != null && manager.m_AnimalMax[(int)manager.m_AnimalType] - manager.GetActiveAnimalCount() > 0)
				{
					isSoldOut = false;
				}
			}
			break;
		default:
			return false;
		}
		return isSoldOut;
	}

	/// <summary>
	/// Treats a placed facility as sold out by matching child names against the item's cached name
	/// string. Processing facilities, flower books and facility enhancers also count when
	/// SoldOutUtility finds them placed on the other map. The accessory shop and mission board are
	/// checked on the current map only, and other items return false.
	/// </summary>
	private bool IsFacilitySoldOut(ItemList facility)
	{
		if (FacilityUtil.IsFacilityItem(facility))
		{
			foreach (ProcessingFacilityManager facilityManager in GameController.GetFacilityTransforms())
			{
				if (facilityManager.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
			if (SoldOutUtility.IsItemPutOnInOtherMap(facility))
			{
				return true;
			}
		}
		else if (facility == ItemList.ACCESSORYSHOP)
		{
			foreach (UnityEngine.Transform amuse in GameController.GetAmuseTransforms())
			{
				if (amuse.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
		}
		else if (facility == ItemList.FLORISTFLOWERBOOK)
		{
			foreach (UnityEngine.Transform flowerBook in GameController.GetFlowerBookTransforms())
			{
				if (flowerBook.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
			if (SoldOutUtility.IsItemPutOnInOtherMap(facility))
			{
				return true;
			}
		}
		else if (facility == ItemList.MISSIONBOARD)
		{
			foreach (UnityEngine.Transform missionBoard in GameController.GetMissionBoardTransforms())
			{
				if (missionBoard.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
		}
		else if (facility == ItemList.FACILITYENHANCER)
		{
			foreach (UnityEngine.Transform enhancer in GameController.sInstance.FacilityEnhancerBox.transform)
			{
				if (enhancer.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
			if (SoldOutUtility.IsItemPutOnInOtherMap(facility))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same name match for event facilities, plus the other-map check; items that are not event
	/// facilities return false.
	/// </summary>
	private bool IsEventFacilitySoldOut(ItemList facility)
	{
		if (EventFacilityUtil.IsEventFacilityItem(facility))
		{
			foreach (EventFacilityManager eventFacility in GameController.GetEventFacilityTransforms())
			{
				if (eventFacility.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
			if (SoldOutUtility.IsItemPutOnInOtherMap(facility))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Player level needed for an item, where 0 means no level requirement to the callers. Cow and
	/// pig items report a fixed 35 or 42 while sold out (0 on the second map) and their table level
	/// otherwise. Rods and boats report 0, so only the fishing level gates them. In the last branch
	/// a table value above 999 becomes 0: 1000 turns into 0, so the item is never treated as
	/// level-locked.
	/// </summary>
	private int GetUnlockLevel(ItemList item)
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		int unlockLevel = 0;
		if (item == ItemList.COWPASTURE || item == ItemList.COW)
		{
			if (IsSoldOut(item))
			{
				unlockLevel = PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP ? 0 : 35;
			}
			else
			{
				unlockLevel = itemParam.UnLockLevel;
			}
		}
		else if (item == ItemList.PIGPEN || item == ItemList.PIG)
		{
			if (IsSoldOut(item))
			{
				unlockLevel = PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP ? 0 : 42;
			}
			else
			{
				unlockLevel = itemParam.UnLockLevel;
			}
		}
		else if (itemParam.ShopType == ShopType.FISHERYBOAT || itemParam.ShopType == ShopType.FISHINGROD)
		{
			unlockLevel = 0;
		}
		else
		{
			unlockLevel = itemParam.UnLockLevel;
			if (unlockLevel > 999)
			{
				unlockLevel = 0;
			}
		}
		return unlockLevel;
	}

	/// <summary>
	/// Fishing level needed for an item. Rods read it from FishingController's rod table and log an
	/// error with 0 when the rod has no entry; boats read it from FisheryController's boat table,
	/// and everything else from the item table.
	/// </summary>
	private int GetUnlockFishingLevel(ItemList item)
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		int unlockFishingLevel = 0;
		if (itemParam.ShopType == ShopType.FISHINGROD)
		{
			FishingRodParam.Param rodParam = FishingController.GetRodParam(item);
			if (rodParam != null)
			{
				unlockFishingLevel = rodParam.UnlockFishingLevel;
			}
			else
			{
				UnityEngine.Debug.LogError("FishingRodParam.Param not found " + item);
			}
		}
		else if (itemParam.ShopType == ShopType.FISHERYBOAT)
		{
			unlockFishingLevel = FisheryController.sInstance.GetBoatParamByName(item).UnlockFishingLevel;
		}
		else
		{
			unlockFishingLevel = itemParam.UnLockFishingLevel;
		}
		return unlockFishingLevel;
	}

	/// <summary>
	/// Returns the ShopType from the item's table entry.
	/// </summary>
	private ShopType GetShopType(int itemId)
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam((ItemList)itemId);
		return itemParam.ShopType;
	}

	/// <summary>
	/// Ascending comparer on m_unlockLevel for List.Sort. A null entry compares greater than any
	/// non-null one (a null a against a non-null b gives 1), so nulls sort to the end.
	/// </summary>
	private static int CompareByUnlockLevel(ShopItem.Data a, ShopItem.Data b)
	{
		if (a == null)
		{
			return b == null ? 0 : 1;
		}
		if (b == null)
		{
			return -1;
		}
		return a.m_unlockLevel.CompareTo(b.m_unlockLevel);
	}

	/// <summary>
	/// Same ordering on m_unlockFishingLevel, with nulls last.
	/// </summary>
	private static int CompareByUnlockFishingLevel(ShopItem.Data a, ShopItem.Data b)
	{
		if (a == null)
		{
			return b == null ? 0 : 1;
		}
		if (b == null)
		{
			return -1;
		}
		return a.m_unlockFishingLevel.CompareTo(b.m_unlockFishingLevel);
	}
}
