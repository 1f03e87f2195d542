/*
 * Holds the order table for a second island, with each row describing one order: its level range,
 * experience and money rewards, one target customer, up to two requested items with counts, and
 * two build slots. Values are stored in narrow types (short, sbyte) and cast to and from enums and
 * ints by the accessors. Customer preference points sit in a table of int arrays that each row
 * selects through PreferencePointListIndex. Init maps each customer id to its column in that table
 * and must run before GetPreferencePoint. GetParam builds an id-to-row cache on its first call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrderListIsland2 : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_Id;

		[SerializeField]
		private short m_MinLevel;

		[SerializeField]
		private short m_MaxLevel;

		[SerializeField]
		private int m_ExperiencePoint;

		[SerializeField]
		private int m_Money;

		[SerializeField]
		private short m_TargetCustomer0;

		/// <summary>
		/// -1 marks an empty item slot, and GetItemCount relies on that marker.
		/// </summary>
		[SerializeField]
		private short m_Item0 = -1;

		[SerializeField]
		private short m_Item1 = -1;

		/// <summary>
		/// Counts are stored as sbyte, so the setters keep only values from -128 to 127; the
		/// default unchecked cast turns 200 into -56.
		/// </summary>
		[SerializeField]
		private sbyte m_ItemCount0;

		[SerializeField]
		private sbyte m_ItemCount1;

		/// <summary>
		/// Index into m_PreferencePointTable that picks the preference point array for this order.
		/// </summary>
		public ushort PreferencePointListIndex;

		[SerializeField]
		private short m_UnlockBuild0 = -1;

		[SerializeField]
		private short m_UnlockBuild1 = -1;

		public int Id
		{
			get
			{
				return m_Id;
			}
			set
			{
				m_Id = value;
			}
		}

		public short MinLevel
		{
			get
			{
				return m_MinLevel;
			}
			set
			{
				m_MinLevel = value;
			}
		}

		public short MaxLevel
		{
			get
			{
				return m_MaxLevel;
			}
			set
			{
				m_MaxLevel = value;
			}
		}

		public int ExperiencePoint
		{
			get
			{
				return m_ExperiencePoint;
			}
			set
			{
				m_ExperiencePoint = value;
			}
		}

		public int Money
		{
			get
			{
				return m_Money;
			}
			set
			{
				m_Money = value;
			}
		}

		/// <summary>
		/// Only one target customer is stored, and GetTargetCustomer returns NONE for any index
		/// other than 0.
		/// </summary>
		public int GetTargetCustomerCount()
		{
			return 1;
		}

		public Customer.CUSTOMER_ID GetTargetCustomer(int index)
		{
			if (index == 0)
			{
				return (Customer.CUSTOMER_ID)m_TargetCustomer0;
			}
			return Customer.CUSTOMER_ID.NONE;
		}

		public void SetTargetCustomer(int index, Customer.CUSTOMER_ID customer)
		{
			if (index == 0)
			{
				m_TargetCustomer0 = (short)customer;
			}
		}

		public ItemList OrderItem0
		{
			get
			{
				return (ItemList)m_Item0;
			}
			set
			{
				m_Item0 = (short)value;
			}
		}

		public ItemList OrderItem1
		{
			get
			{
				return (ItemList)m_Item1;
			}
			set
			{
				m_Item1 = (short)value;
			}
		}

		public int OrderItemCount0
		{
			get
			{
				return m_ItemCount0;
			}
			set
			{
				m_ItemCount0 = (sbyte)value;
			}
		}

		public int OrderItemCount1
		{
			get
			{
				return m_ItemCount1;
			}
			set
			{
				m_ItemCount1 = (sbyte)value;
			}
		}

		/// <summary>
		/// Assumes the slots fill in order. m_Item0 = 5 and m_Item1 = -1 gives 1, and an empty slot
		/// 0 gives 0 even when slot 1 holds an item.
		/// </summary>
		public int GetItemCount()
		{
			if (m_Item0 == -1)
			{
				return 0;
			}
			if (m_Item1 == -1)
			{
				return 1;
			}
			return 2;
		}

		/// <summary>
		/// Indices other than 0 and 1 return ItemList.NONE, and GetOrderItemCount returns 0 for
		/// them; the setters ignore such indices.
		/// </summary>
		public ItemList GetOrderItem(int i)
		{
			ItemList result = ItemList.NONE;
			switch (i)
			{
			case 0:
				result = (ItemList)m_Item0;
				break;
			case 1:
				result = (ItemList)m_Item1;
				break;
			}
			return result;
		}

		public int GetOrderItemCount(int i)
		{
			int result = 0;
			switch (i)
			{
			case 0:
				result = m_ItemCount0;
				break;
			case 1:
				result = m_ItemCount1;
				break;
			}
			return result;
		}

		public void SetOrderItem(int index, ItemList item)
		{
			switch (index)
			{
			case 0:
				m_Item0 = (short)item;
				break;
			case 1:
				m_Item1 = (short)item;
				break;
			}
		}

		public void SetOrderItemCount(int index, int count)
		{
			switch (index)
			{
			case 0:
				m_ItemCount0 = (sbyte)count;
				break;
			case 1:
				m_ItemCount1 = (sbyte)count;
				break;
			}
		}

		public void SetUnlockBuild(int i, ItemList item)
		{
			switch (i)
			{
			case 0:
				m_UnlockBuild0 = (short)item;
				break;
			case 1:
				m_UnlockBuild1 = (short)item;
				break;
			}
		}

		public ItemList GetUnlockBuild(int i)
		{
			switch (i)
			{
			case 0:
				return (ItemList)m_UnlockBuild0;
			case 1:
				return (ItemList)m_UnlockBuild1;
			default:
				return ItemList.NONE;
			}
		}
	}

	[Serializable]
	private struct PreferencePointList
	{
		public int[] points;

		/// <summary>
		/// Folds the points in order with multiplier 137: {1, 2} gives (0*137+1)*137+2 = 139. The
		/// same values in a different order usually hash differently, which matches the
		/// order-sensitive SequenceEqual used by Equals.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 0;
			for (int i = 0; i < points.Length; i++)
			{
				hash = hash * 137 + points[i];
			}
			return hash;
		}

		public override bool Equals(object obj)
		{
			PreferencePointList preferencePointList = (PreferencePointList)obj;
			return points.SequenceEqual(preferencePointList.points);
		}
	}

	/// <summary>
	/// Matches the two item slots that each row holds.
	/// </summary>
	public const int ITEM_COUNT = 2;

	public const int DISLIKE = -1;

	[SerializeField]
	private InnerClass[] m_Param;

	public static bool Initialize;

	private Dictionary<int, InnerClass> m_CachedOrderId;

	private List<ItemList> m_HasBuiltFacilityOnlyList = new List<ItemList>
	{
		ItemList.DONUTSHOP, ItemList.SOUPSHOP, ItemList.CREPESHOP, ItemList.RAMENSHOP, ItemList.DRESSMAKER, ItemList.GELATOSHOP, ItemList.WOODWORKNEW, ItemList.CAFESHOP
	};

	private Dictionary<Customer.CUSTOMER_ID, int> m_CustomerToIndex = new Dictionary<Customer.CUSTOMER_ID, int>();

	[SerializeField]
	private List<Customer.CUSTOMER_ID> m_CustomerIdList = new List<Customer.CUSTOMER_ID>();

	[SerializeField]
	private PreferencePointList[] m_PreferencePointTable = new PreferencePointList[0];

	public List<Customer.CUSTOMER_ID> CustomerIdList
	{
		get
		{
			return m_CustomerIdList;
		}
		set
		{
			m_CustomerIdList = value;
		}
	}

	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}

	static OrderListIsland2()
	{
	}

	public int GetPreferencePoint(Customer.CUSTOMER_ID customer, InnerClass param)
	{
		// The row's PreferencePointListIndex picks the array, and the customer's position in
		// CustomerIdList picks the column within it.
		int[] points = m_PreferencePointTable[param.PreferencePointListIndex].points;
		int column;
		// An unknown customer falls back to PATTERN001's column. If PATTERN001 is not mapped
		// either, for example because Init has not run, the fallback lookup throws
		// KeyNotFoundException.
		if (!m_CustomerToIndex.TryGetValue(customer, out column))
		{
			column = m_CustomerToIndex[Customer.CUSTOMER_ID.PATTERN001];
		}
		return points[column];
	}

	/// <summary>
	/// Rebuilds the customer-to-column map from CustomerIdList, so call it again after replacing
	/// that list. A customer id listed twice makes Add throw.
	/// </summary>
	public void Init()
	{
		m_CustomerToIndex.Clear();
		for (int i = 0; i < CustomerIdList.Count; i++)
		{
			m_CustomerToIndex.Add(CustomerIdList[i], i);
		}
	}

	public InnerClass GetParam(int orderId)
	{
		// The cache is built once from m_Param on the first call. Rows added to m_Param afterwards
		// are not picked up, and duplicate ids make Add throw.
		if (m_CachedOrderId == null)
		{
			m_CachedOrderId = new Dictionary<int, InnerClass>();
			foreach (InnerClass innerClass in m_Param)
			{
				m_CachedOrderId.Add(innerClass.Id, innerClass);
			}
		}
		if (!m_CachedOrderId.ContainsKey(orderId))
		{
			// The error is only logged: the indexer on the next line still throws
			// KeyNotFoundException for an unknown id.
			Debug.LogError("Order ID not found");
		}
		return m_CachedOrderId[orderId];
	}
}
