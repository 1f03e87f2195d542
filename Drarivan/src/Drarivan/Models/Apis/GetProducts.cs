using System.Collections.Generic;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
	/// <summary>
	/// ルビー商品一覧取得
	/// </summary>
	[EntryPoint("/product/index")]
	public class GetProducts : Api<List<PurchaseItemModel>> { }
}
