using Drarivan.Models;
using System;
using System.Collections.Generic;

public class OrderCoinExpController
{
	/// <summary>
	/// Copies either model's island and item ids into sets so the queries can test membership with
	/// Contains; both constructors fill the same fields.
	/// </summary>
	public class EventData
	{
		public HashSet<int> islandIds;
		public float remainingTime;
		public float rate;
		public HashSet<ItemList> itemIdList;

		public EventData(OrderCoinUpModel _param)
		{
			islandIds = new HashSet<int>();
			foreach (int islandId in _param.islandIds)
			{
				islandIds.Add(islandId);
			}
			remainingTime = _param.remainingTime;
			rate = _param.rate;
			itemIdList = new HashSet<ItemList>();
			foreach (ItemList itemId in _param.itemIdList)
			{
				itemIdList.Add(itemId);
			}
		}

		public EventData(OrderExpUpModel _param)
		{
			islandIds = new HashSet<int>();
			foreach (int islandId in _param.islandIds)
			{
				islandIds.Add(islandId);
			}
			remainingTime = _param.remainingTime;
			rate = _param.rate;
			itemIdList = new HashSet<ItemList>();
			foreach (ItemList itemId in _param.itemIdList)
			{
				itemIdList.Add(itemId);
			}
		}
	}

	private static OrderCoinExpController m_Instance;
	private List<EventData> m_CoinUp = new List<EventData>();
	private List<EventData> m_ExpUp = new List<EventData>();

	private OrderCoinExpController()
	{
	}

	public static OrderCoinExpController I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new OrderCoinExpController();
			}
			return m_Instance;
		}
	}

	public void SetCoinUpParameter(List<OrderCoinUpModel> _param)
	{
		// Clearing first makes each call replace the events rather than append, and an empty list
		// leaves no coin event. Entries with remainingTime of zero or less are dropped, so times
		// [5, 0, 12] keep two events.
		m_CoinUp.Clear();
		for (int i = 0; i < _param.Count; i++)
		{
			if (0f < _param[i].remainingTime)
			{
				m_CoinUp.Add(new EventData(_param[i]));
			}
		}
	}

	public bool IsCoinEventEnable(int orderId, int islandId)
	{
		// Below level 10 no order qualifies, whatever events are stored.
		if (PlayerController.GetLevel() < 10)
		{
			return false;
		}
		if (IsCoinEventTargetAllEnable(islandId))
		{
			return true;
		}
		if (IsCoinEventTargetSomeEnable(islandId, orderId))
		{
			return true;
		}
		return false;
	}

	private bool IsCoinEventTargetAllEnable(int islandId)
	{
		// True only when the first event lists this island and has no items, meaning it applies to
		// all orders there.
		if (m_CoinUp.Count <= 0 || !m_CoinUp[0].islandIds.Contains(islandId) || 0 < m_CoinUp[0].itemIdList.Count)
		{
			return false;
		}
		return true;
	}

	private bool IsCoinEventTargetSomeEnable(int islandId, int orderId)
	{
		if (m_CoinUp.Count <= 0 || !m_CoinUp[0].islandIds.Contains(islandId) || m_CoinUp[0].itemIdList.Count == 0)
		{
			return false;
		}
		// Island 1 orders are checked on three item slots and island 2 on two. Any other island
		// returns false even if the event lists it. orderId indexes Param directly, so it must be
		// a valid index.
		if (islandId == 1)
		{
			OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param[orderId];
			if (m_CoinUp[0].itemIdList.Contains(order.Order_0) || m_CoinUp[0].itemIdList.Contains(order.Order_1) || m_CoinUp[0].itemIdList.Contains(order.Order_2))
			{
				return true;
			}
		}
		else if (islandId == 2)
		{
			OrderListIsland2.InnerClass order = GameController.sInstance.OrderListIsland2.Param[orderId];
			if (m_CoinUp[0].itemIdList.Contains(order.OrderItem0) || m_CoinUp[0].itemIdList.Contains(order.OrderItem1))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks only the island, not the level or the order's items, so it is meant to be paired with
	/// IsCoinEventEnable; returns 0 when no event covers the island.
	/// </summary>
	public float GetCoinUpRate(int islandId)
	{
		if (m_CoinUp.Count <= 0 || !m_CoinUp[0].islandIds.Contains(islandId))
		{
			return 0f;
		}
		return m_CoinUp[0].rate;
	}

	public void SetExpUpParameter(List<OrderExpUpModel> _param)
	{
		// Same filtering and replacement as SetCoinUpParameter, applied to the experience events.
		m_ExpUp.Clear();
		for (int i = 0; i < _param.Count; i++)
		{
			if (0f < _param[i].remainingTime)
			{
				m_ExpUp.Add(new EventData(_param[i]));
			}
		}
	}

	public bool IsExpEventEnable(int orderId, int islandId)
	{
		if (PlayerController.GetLevel() < 10)
		{
			return false;
		}
		if (IsExpEventTargetAllEnable(islandId))
		{
			return true;
		}
		if (IsExpEventTargetSomeEnable(islandId, orderId))
		{
			return true;
		}
		return false;
	}

	private bool IsExpEventTargetAllEnable(int islandId)
	{
		if (m_ExpUp.Count <= 0 || !m_ExpUp[0].islandIds.Contains(islandId) || 0 < m_ExpUp[0].itemIdList.Count)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Mirrors IsCoinEventTargetSomeEnable, reading m_ExpUp instead of m_CoinUp.
	/// </summary>
	private bool IsExpEventTargetSomeEnable(int islandId, int orderId)
	{
		if (m_ExpUp.Count <= 0 || !m_ExpUp[0].islandIds.Contains(islandId) || m_ExpUp[0].itemIdList.Count == 0)
		{
			return false;
		}
		if (islandId == 1)
		{
			OrderList.InnerClass innerClass = GameController.sInstance.m_OrderList.Param[orderId];
			if (m_ExpUp[0].itemIdList.Contains(innerClass.Order_0) || m_ExpUp[0].itemIdList.Contains(innerClass.Order_1) || m_ExpUp[0].itemIdList.Contains(innerClass.Order_2))
			{
				return true;
			}
		}
		else if (islandId == 2)
		{
			OrderListIsland2.InnerClass innerClass2 = GameController.sInstance.OrderListIsland2.Param[orderId];
			if (m_ExpUp[0].itemIdList.Contains(innerClass2.OrderItem0) || m_ExpUp[0].itemIdList.Contains(innerClass2.OrderItem1))
			{
				return true;
			}
		}
		return false;
	}

	public float GetExpUpRate(int islandId)
	{
		if (m_ExpUp.Count <= 0 || !m_ExpUp[0].islandIds.Contains(islandId))
		{
			return 0f;
		}
		return m_ExpUp[0].rate;
	}
}
