/*
 * Holds a serialized table of per-item pricing rows. Each row identifies an item by id and
 * ItemList name, carries a boolean EnablePhasePrice and an integer EnablePriceCount, and stores
 * separate integer arrays for coin, ruby, second coin, second ruby and event currency. No logic
 * lives here beyond get/set access to the stored fields.
 */
using System;
using UnityEngine;

public class ItemPriceList : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_ObjectId;

		[SerializeField]
		private ItemList m_ObjectName;

		[SerializeField]
		private bool m_EnablePhasePrice;

		[SerializeField]
		private int m_EnablePriceCount;

		/// <summary>
		/// These arrays are returned and replaced as references. Nothing in this class checks their
		/// lengths against each other or against EnablePriceCount.
		/// </summary>
		[SerializeField]
		private int[] m_Coin;

		[SerializeField]
		private int[] m_Ruby;

		[SerializeField]
		private int[] m_secondCoin;

		[SerializeField]
		private int[] m_secondRuby;

		[SerializeField]
		private int[] m_EventCurrency;

		public int ObjectId
		{
			get
			{
				return m_ObjectId;
			}
			set
			{
				m_ObjectId = value;
			}
		}

		public ItemList ObjectName
		{
			get
			{
				return m_ObjectName;
			}
			set
			{
				m_ObjectName = value;
			}
		}

		public bool EnablePhasePrice
		{
			get
			{
				return m_EnablePhasePrice;
			}
			set
			{
				m_EnablePhasePrice = value;
			}
		}

		public int EnablePriceCount
		{
			get
			{
				return m_EnablePriceCount;
			}
			set
			{
				m_EnablePriceCount = value;
			}
		}

		public int[] Coin
		{
			get
			{
				return m_Coin;
			}
			set
			{
				m_Coin = value;
			}
		}

		public int[] Ruby
		{
			get
			{
				return m_Ruby;
			}
			set
			{
				m_Ruby = value;
			}
		}

		public int[] SecondCoin
		{
			get
			{
				return m_secondCoin;
			}
			set
			{
				m_secondCoin = value;
			}
		}

		public int[] SecondRuby
		{
			get
			{
				return m_secondRuby;
			}
			set
			{
				m_secondRuby = value;
			}
		}

		public int[] EventCurrency
		{
			get
			{
				return m_EventCurrency;
			}
			set
			{
				m_EventCurrency = value;
			}
		}
	}

	[SerializeField]
	private InnerClass[] m_Param;

	/// <summary>
	/// Returns the stored row array itself, not a copy.
	/// </summary>
	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}
}
