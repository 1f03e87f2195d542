/*
 * PriceModel is an amount in three currencies. Its Add, Sub and Mul each return a new instance and
 * leave both operands unchanged. The file also holds a list-scaling extension for UserItemModel
 * and PurchaseItemModel, a read-only product record.
 */
using System.Collections.Generic;
using System.Linq;
using Drarivan;

namespace Drarivan.Models
{
	public class PriceModel
	{
		/// <summary>
		/// The serialized "gold" key fills this ruby field.
		/// </summary>
		[SerializableField("gold")]
		public int ruby;

		[SerializableField("money")]
		public long money;

		[SerializableField("catcoin")]
		public long catcoin;

		public PriceModel()
		{
		}

		public PriceModel(int ruby, long money, long catcoin)
		{
			this.ruby = ruby;
			this.money = money;
			this.catcoin = catcoin;
		}

		public PriceModel(PriceModel price) : this(price.ruby, price.money, price.catcoin)
		{
		}

		public PriceModel Add(PriceModel addModel)
		{
			return new PriceModel(ruby + addModel.ruby, money + addModel.money, catcoin + addModel.catcoin);
		}

		public PriceModel Sub(PriceModel subModel)
		{
			return new PriceModel(ruby - subModel.ruby, money - subModel.money, catcoin - subModel.catcoin);
		}

		/// <summary>
		/// Each product is cast back by truncating toward zero. For example, ruby 10 times 0.15
		/// gives 1.5 and stores 1, and money -7 times 0.5 stores -3.
		/// </summary>
		public PriceModel Mul(float value)
		{
			return new PriceModel((int)((float)ruby * value), (long)((float)money * value), (long)((float)catcoin * value));
		}
	}

	public static class ItemExtensions
	{
		/// <summary>
		/// Returns null for a null list. Otherwise it gives a new list of new UserItemModel entries
		/// with each count multiplied, so count 3 with val 2 gives 6.
		/// </summary>
		public static List<UserItemModel> Mul(this List<UserItemModel> items, int val)
		{
			if (items == null)
			{
				return null;
			}
			return items.Select((UserItemModel x) => new UserItemModel(x.item, x.itemCount * val)).ToList();
		}
	}

	public class PurchaseItemModel
	{
		[SerializableField("productId")]
		protected string m_productId;

		[SerializableField("goldCount")]
		protected int m_gold;

		[SerializableField("priceTaxInclude")]
		protected int m_price;

		[SerializableField("description")]
		protected string m_description;

		public string productId
		{
			get
			{
				return m_productId;
			}
		}

		public int gold
		{
			get
			{
				return m_gold;
			}
		}

		public int price
		{
			get
			{
				return m_price;
			}
		}

		public string description
		{
			get
			{
				return m_description;
			}
		}
	}
}
