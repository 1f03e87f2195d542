using System.Collections.Generic;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// カスタム施設をルビーで購入する。doConsume が false なら確認だけで、true で消費する
	/// </summary>
	[EntryPoint("/building/buy")]
	public class BuyBuilding : Api<Null>
	{
		[PostParam("item", "施設")]
		protected BuyItemModel m_item;

		[PostParam("parts", "足りないパーツ")]
		protected List<BuyItemModel> m_parts;

		/// <summary>
		/// Ruby price of the missing parts, the only ones charged.
		/// </summary>
		[PostParam("price", "価格")]
		protected PriceModel m_price;

		[PostParam("doConsume", "消費するか")]
		protected bool m_doConsume;

		public BuyBuilding() { }

		public BuyBuilding(BuyItemModel item, List<BuyItemModel> parts, bool doConsume)
		{
			m_item = item;
			m_parts = parts;
			m_price = parts.GetRubyPrice();
			m_doConsume = doConsume;
		}
	}
}
