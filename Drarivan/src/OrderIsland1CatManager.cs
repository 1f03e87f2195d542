/*
 * Sets up and persists a customer cat in the order shop: its looks, its walking path and the
 * special presents it brings. SetCatParam either restores saved looks and presents or rolls new
 * ones, then, on the first map, colours the sprite and starts the character walking.
 * LotSpecialItem runs SetSpecialPresentItem, which uses a matching event reward if one exists and
 * otherwise makes up to two weighted draws from shop-level rate tables. The OrderUtilCommon passes
 * then process the same list. GetSaveData packs the resulting state so a later SetCatParam call
 * can rebuild the cat.
 */
using Drarivan.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrderIsland1CatManager : OrderIsland1CharaManager
{
	/// <summary>
	/// Limit on presents per cat; SetSpecialPresentItem and its draw loop compare against the
	/// literal 2 rather than this name.
	/// </summary>
	private const int SPECIAL_ITEM_MAX_COUNT = 2;
	public static float LOT_1_WHEIGHT;
	public static float LOT_2_WHEIGHT;
	public bool m_IsSpecialItemEvent;
	public Vector3 m_StartPos = Vector3.zero;
	[NonSerialized]
	public List<CatOptionManager> m_ActiveOptions = new List<CatOptionManager>();
	/// <summary>
	/// Orders asking for any of these items make IsPikanyanOrder true, which is passed to the
	/// CatLooks constructor.
	/// </summary>
	private readonly ItemList[] m_pikanyanItems = new ItemList[]
	{
		ItemList.EXPLORERAMETHYST,
		ItemList.EXPLOREREMERALD,
		ItemList.EXPLORERTOPAZ
	};

	/// <summary>
	/// On the first map the live sprite position is saved; elsewhere only the stored m_StartPos is
	/// saved. The present list is stored by reference.
	/// </summary>
	public OrderShopModel.VisitorData GetSaveData()
	{
		OrderShopModel.VisitorData visitorData = new OrderShopModel.VisitorData();
		visitorData.OrderId = this.m_OrderId;
		if (PlayerController.sInstance.IsFirstMap())
		{
			Vector3 localPosition = this.m_Character.transform.localPosition;
			visitorData.x = localPosition.x;
			visitorData.y = localPosition.y;
			visitorData.z = localPosition.z;
		}
		else
		{
			visitorData.x = this.m_StartPos.x;
			visitorData.y = this.m_StartPos.y;
			visitorData.z = this.m_StartPos.z;
		}
		if (this.m_CatLooks != null)
		{
			visitorData.CatColor = this.m_CatLooks.m_Color;
			visitorData.OptionList = this.m_CatLooks.m_OptionList;
			visitorData.FlowerColor = this.m_CatLooks.m_FlowerColor;
		}
		visitorData.SpecialItems = this.m_SpecialItemList;
		visitorData.IsOnline = this.m_IsSpecialItemEvent;
		return visitorData;
	}

	/// <summary>
	/// positions must hold at least one point, because the first entry becomes the initial target.
	/// The list is used directly, so the character consumes it. Passing null for looks or
	/// specialPresents rolls new ones, and passing saved values restores them.
	/// </summary>
	public void SetCatParam(int orderId, List<Vector3> positions, CatLooks looks, List<OrderShopModel.SpecialPresent> specialPresents, bool isOnline)
	{
		OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param[orderId];
		this.m_OrderId = orderId;
		this.m_IsSpecialItemEvent = isOnline;
		bool isPickanyanOrder = this.IsPikanyanOrder(order);
		// Random.value lies in [0,1], so the seed falls between 0 and 1000.
		this.m_RndSeed = Mathf.CeilToInt(1000f * UnityEngine.Random.value);
		if (looks == null)
		{
			looks = new CatLooks(this, this._IsFishOrder(order), isPickanyanOrder);
		}
		this.m_CatLooks = looks;
		if (specialPresents == null)
		{
			// LotSpecialItem refills this same cleared list and returns it, so the assignment
			// keeps the same list.
			this.m_SpecialItemList.Clear();
			this.m_SpecialItemList = this.LotSpecialItem();
		}
		else
		{
			this.m_SpecialItemList.Clear();
			this.m_SpecialItemList = specialPresents;
		}
		if (PlayerController.sInstance.IsFirstMap())
		{
			this.m_Character.m_Sprite.color = this.m_CatLooks.m_Color;
			this.m_Character.m_OptionList.FindChild("MABUTA").GetComponent<exSprite>().color = this.m_CatLooks.m_Color;
			// The cat runs to the first point, pops the rest one by one, and ends in WAITSHOP.
			this.m_Character.SetCharaState(OrderIsland1Character.State.MOVESTART);
			this.m_Character.m_LastPos = this.m_Character.transform.localPosition;
			this.m_Character.m_TargetPosList = positions;
			this.m_Character.m_TargetPos = this.m_Character.m_TargetPosList[0];
			this.m_Character.m_TargetPosList.RemoveAt(0);
			this.m_Character.m_AfterMoveState = OrderIsland1Character.State.WAITSHOP;
			this.m_CatLooks.SetLooks(this.m_Character.m_OptionList, this.m_ActiveOptions);
		}
	}

	/// <summary>
	/// With no server data the default lot items are used and the weights are left as they were.
	/// Otherwise entries whose itemId maps to ItemList.NONE are dropped. A null LotItemList keeps
	/// the current list, but both weights are still overwritten.
	/// </summary>
	public static void SetLotItemList(ServerParameterModel presentInfo = null)
	{
		if (presentInfo == null)
		{
			OrderIsland1CharaManager.LotItemList = ServerParameterModel.GetDefaultItemList();
		}
		else
		{
			if (presentInfo.LotItemList != null)
			{
				List<ServerParameterModel.LotItem> list = new List<ServerParameterModel.LotItem>();
				foreach (ServerParameterModel.LotItem current in presentInfo.LotItemList)
				{
					if (ItemUtility.GetItemListById(current.itemId) != ItemList.NONE)
					{
						list.Add(current);
					}
				}
				OrderIsland1CharaManager.LotItemList = list;
			}
			OrderIsland1CatManager.LOT_1_WHEIGHT = presentInfo.LotRate_1;
			OrderIsland1CatManager.LOT_2_WHEIGHT = presentInfo.LotRate_2;
		}
	}

	/// <summary>
	/// The order matters: the presents are drawn first, then the flower seed, scoop and Finalize
	/// passes run over the list built so far.
	/// </summary>
	private List<OrderShopModel.SpecialPresent> LotSpecialItem()
	{
		this.SetSpecialPresentItem(this.m_OrderId);
		OrderUtilCommon.LotFlowerSeed(this.m_SpecialItemList);
		OrderUtilCommon.LotScoop(this.m_SpecialItemList);
		OrderUtilCommon.Finalize(this.m_SpecialItemList);
		return this.m_SpecialItemList;
	}

	public List<OrderShopModel.SpecialPresent> Debug_LotOrderPresentItem()
	{
		this.m_SpecialItemList.Clear();
		this.SetSpecialPresentItem(this.m_OrderId);
		return this.m_SpecialItemList;
	}

	/// <summary>
	/// Adds presents to m_SpecialItemList and never clears it; callers clear it first when a fresh
	/// draw is wanted. An active order event reward takes precedence and returns early even when
	/// its draw yields nothing.
	/// </summary>
	private void SetSpecialPresentItem(int orderId)
	{
		int shopLevel = ShopLevelController.GetShopLevel();
		// Shop level 0, or a list already at the two-present limit, gets nothing.
		if (shopLevel == 0 || 2 <= this.m_SpecialItemList.Count)
		{
			return;
		}
		if (!TutorialController.IsTutorialEnd("Ax"))
		{
			return;
		}
		OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param[orderId];
		if (EL_Singleton<EventController>.GetInstance() != null)
		{
			List<OrderRewardModel> orderReward = EL_Singleton<EventController>.GetInstance().GetOrderReward();
			if (orderReward != null && 0 < orderReward.Count)
			{
				// Picks the first reward group listing any of the order's three requested items.
				OrderRewardModel orderRewardModel = orderReward.FirstOrDefault((OrderRewardModel o) => o.items.Contains(order.Order_0) || o.items.Contains(order.Order_1) || o.items.Contains(order.Order_2));
				if (orderRewardModel != null)
				{
					List<OrderRewardItemModel> orderRewardsWithNone = orderRewardModel.GetOrderRewardsWithNone();
					OrderRewardItemModel orderRewardItemModel = this.LotOrderEventReward(orderRewardsWithNone);
					if (orderRewardItemModel != null && 0 <= orderRewardItemModel.itemId)
					{
						this.m_SpecialItemList.Add(new OrderShopModel.SpecialPresent
						{
							ItemId = (int)orderRewardItemModel.item,
							ItemCount = UnityEngine.Random.Range(orderRewardItemModel.minItemcount, orderRewardItemModel.maxItemcount + 1)
						});
					}
					return;
				}
			}
		}
		List<SpecialPresentRateParam.InnerClass> candidates = new List<SpecialPresentRateParam.InnerClass>();
		List<SpecialPresentRateParam.InnerClass> rateParams = new List<SpecialPresentRateParam.InnerClass>();
		if (OrderUtilIsland1.sInstance.IsRareItemOrderId(orderId))
		{
			rateParams = OrderUtilIsland1.sInstance.GetRareItemPresents(orderId);
		}
		else
		{
			rateParams = OrderPresentSettings.I.SPECIAL_PRESENT_RATE_PARAMS;
		}
		foreach (SpecialPresentRateParam.InnerClass current in rateParams)
		{
			// Candidates are copies, so the shared rate tables stay untouched. Locked or
			// too-high-level items become NONE but keep their rate, so their weight turns into a
			// chance of getting nothing.
			SpecialPresentRateParam.InnerClass candidate = new SpecialPresentRateParam.InnerClass();
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(current.ItemName);
			if (current.ItemName != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.FunctionType) && itemParam.UnLockLevel <= PlayerController.GetLevel())
			{
				candidate.ItemName = current.ItemName;
			}
			else
			{
				candidate.ItemName = ItemList.NONE;
			}
			candidate.Count = current.Count;
			candidate.Rate = current.Rate;
			candidates.Add(candidate);
		}
		// Two independent weighted draws. Example: weights NONE 6 and A 2 give a total of 8. A
		// roll of 7 passes 6, reaches 8 and picks A. A is then removed, so the second draw can
		// only hit NONE.
		for (int i = 0; i < 2; i++)
		{
			if (this.m_SpecialItemList.Count >= 2)
			{
				break;
			}
			float totalWeight = 0f;
			float runningSum = 0f;
			foreach (SpecialPresentRateParam.InnerClass entry in candidates)
			{
				totalWeight += this.GetItemRateByShopLevel(entry, shopLevel);
			}
			// The float Range includes totalWeight, and the check is <=, so the roll always lands
			// on some candidate when the total is positive.
			float roll = UnityEngine.Random.Range(0f, totalWeight);
			ItemList hitItem = ItemList.NONE;
			foreach (SpecialPresentRateParam.InnerClass entry in candidates)
			{
				runningSum += this.GetItemRateByShopLevel(entry, shopLevel);
				if (roll <= runningSum)
				{
					hitItem = entry.ItemName;
					if (hitItem != ItemList.NONE)
					{
						this.m_SpecialItemList.Add(new OrderShopModel.SpecialPresent
						{
							ItemId = (int)entry.ItemName,
							ItemCount = entry.Count
						});
					}
					break;
				}
			}
			// Only real items are removed; NONE stays, so "nothing" can win both draws.
			if (hitItem != ItemList.NONE)
			{
				candidates.RemoveAll((SpecialPresentRateParam.InnerClass item) => item.ItemName == hitItem);
			}
		}
		if (EventController.IsOrderPresentEvent())
		{
			this.m_IsSpecialItemEvent = true;
		}
	}

	/// <summary>
	/// Walks the list, subtracting each weight. Example: weights 2 and 3 with a roll of 4: 4 &gt;
	/// 2, so the roll becomes 2, and 2 &lt;= 3 picks the second entry. The last entry is the
	/// fallback, and an empty list gives null.
	/// </summary>
	private OrderRewardItemModel LotOrderEventReward(List<OrderRewardItemModel> reward)
	{
		float totalWeight = 0f;
		foreach (OrderRewardItemModel current in reward)
		{
			totalWeight += current.weight;
		}
		float roll = UnityEngine.Random.Range(0f, totalWeight);
		for (int i = 0; i < reward.Count; i++)
		{
			if (roll <= reward[i].weight || i == reward.Count - 1)
			{
				return reward[i];
			}
			roll -= reward[i].weight;
		}
		return null;
	}

	/// <summary>
	/// During an order present event, redraws for a cat not yet marked as an event cat. A lone
	/// entry with ItemId -1 is discarded and replaced by a normal draw. Finalize runs whether or
	/// not a redraw happened.
	/// </summary>
	public void SetSpecialPresentItemReLot()
	{
		if (!EventController.IsOrderPresentEvent())
		{
			return;
		}
		if (this.m_IsSpecialItemEvent)
		{
			return;
		}
		if (!TutorialController.IsTutorialEnd("Ax"))
		{
			return;
		}
		if (this.m_SpecialItemList.Count == 1 && this.m_SpecialItemList[0].ItemId == -1)
		{
			this.m_SpecialItemList.RemoveAt(0);
			this.SetSpecialPresentItem(this.m_OrderId);
		}
		OrderUtilCommon.Finalize(this.m_SpecialItemList);
	}

	/// <summary>
	/// Uses the rate for the current shop level, clamped to the last entry. Example: Rate [5,10,20]
	/// at level 4 gives 20. A null or empty Rate gives weight 0, so that entry never wins.
	/// </summary>
	private float GetItemRateByShopLevel(SpecialPresentRateParam.InnerClass itemParam, int shopLevel)
	{
		if (itemParam.Rate != null && 0 < itemParam.Rate.Count)
		{
			if (shopLevel < itemParam.Rate.Count)
			{
				return itemParam.Rate[shopLevel];
			}
			return itemParam.Rate[itemParam.Rate.Count - 1];
		}
		else
		{
			return 0f;
		}
	}

	private float _GetSpecialItemGetCount(ItemList item)
	{
		if (TutorialController.IsTutorialEnd("Ax"))
		{
			return this.GetItemCount(item);
		}
		return 0f;
	}

	/// <summary>
	/// Returns the flat Count from the global rate table and ignores the shop level, apart from the
	/// negative-level guard.
	/// </summary>
	private float GetItemCount(ItemList item)
	{
		int shopLevel = ShopLevelController.GetShopLevel();
		if (shopLevel < 0)
		{
			return 0f;
		}
		SpecialPresentRateParam specialPresentRateList = GameController.sInstance.m_SpecialPresentRateList;
		SpecialPresentRateParam.InnerClass innerClass = specialPresentRateList.Param.SingleOrDefault((SpecialPresentRateParam.InnerClass c) => c.ItemName == item);
		return innerClass.Count;
	}

	private float _GetEventCurrencyCount()
	{
		return this._GetSpecialItemGetCount(ItemList.SNOOPYCOIN);
	}

	/// <summary>
	/// True when any of the three requested items belongs to the FISH shop type; the result chooses
	/// the generated cat's looks.
	/// </summary>
	private bool _IsFishOrder(OrderList.InnerClass order)
	{
		List<ItemList> list = new List<ItemList>();
		list.Add(order.Order_0);
		list.Add(order.Order_1);
		list.Add(order.Order_2);
		foreach (ItemList current in list)
		{
			ItemListParam.InnerClass innerClass;
			if (GameController.TryGetItemByName(current.ToString(), out innerClass) && innerClass.ShopType == ShopType.FISH)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsPikanyanOrder(OrderList.InnerClass order)
	{
		return this.m_pikanyanItems.Contains(order.Order_0) || this.m_pikanyanItems.Contains(order.Order_1) || this.m_pikanyanItems.Contains(order.Order_2);
	}

	/// <summary>
	/// In-place Fisher–Yates shuffle: each step swaps position i with a random index from 0 to i.
	/// The same list instance is returned.
	/// </summary>
	private List<SpecialPresentRateParam.InnerClass> ListShuffle(List<SpecialPresentRateParam.InnerClass> presentList)
	{
		System.Random random = new System.Random();
		int i = presentList.Count;
		while (i > 1)
		{
			i--;
			int index = random.Next(i + 1);
			SpecialPresentRateParam.InnerClass value = presentList[index];
			presentList[index] = presentList[i];
			presentList[i] = value;
		}
		return presentList;
	}

	/// <summary>
	/// Shifts the cat's position up by 0.7 and adds the shop position manager's offset to get a
	/// grid lookup point. Returns (0,0) when any singleton, the character or the grid cell is
	/// missing.
	/// </summary>
	public Vector2Int GetByCoord()
	{
		if (MapController.sInstance != null && OrderShopPositionManager.sInstance != null && this.m_Character != null)
		{
			Vector3 offset = new Vector3(0f, 0.7f, 0f) + OrderShopPositionManager.sInstance.transform.localPosition;
			MapGridController grid = MapController.sInstance.GetGrid(this.m_Character.transform.localPosition + offset);
			if (grid != null)
			{
				return grid.m_Coord;
			}
		}
		return Vector2Int.zero;
	}
}
