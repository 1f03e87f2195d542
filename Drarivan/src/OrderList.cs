using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Order table for the first island, indexed by order id. Rows with OrderMinLevel 999 are special orders that only
/// the fishing (OrderFishMinLevel above 0) or flower bed (OrderFlowerBedMinLevel above 0) draws hand out.
/// </summary>
public class OrderList : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		public int OrderId;
		public int OrderMinLevel;
		public int OrderMaxLevel;
		public int OrderFishMinLevel;		// 0: 釣りレベルの条件なし
		public int OrderFishMaxLevel;
		public int OrderFlowerBedMinLevel;	// 0: 花壇の注文ではない
		public int OrderFlowerBedMaxLevel;
		public int Difficulty;
		public int EventId;
		public int ExperiencePoint;
		public int Money;
		public ItemList Order_0 = ItemList.NONE;
		public int OrderCount_0;
		public ItemList Order_1 = ItemList.NONE;
		public int OrderCount_1;
		public ItemList Order_2 = ItemList.NONE;
		public int OrderCount_2;
	}

	[SerializeField]
	private InnerClass[] m_Param = new InnerClass[0];

	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}

	private InnerClass GetSpecialOrder(int orderId)
	{
		if (orderId < 0 || m_Param.Length <= orderId || m_Param[orderId].OrderMinLevel != 999)
		{
			return null;
		}
		return m_Param[orderId];
	}

	// 釣りの注文かどうか
	public bool IsFishingOrder(int orderId)
	{
		InnerClass order = GetSpecialOrder(orderId);
		return order != null && order.OrderFishMinLevel > 0;
	}

	// 花壇の注文かどうか
	public bool IsFlowerBedOrder(int orderId)
	{
		InnerClass order = GetSpecialOrder(orderId);
		return order != null && order.OrderFlowerBedMinLevel > 0;
	}
}
