using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The accessories the game knows: the sales catalogue by part (accessory items of the item table, sorted by the part
/// their name starts with: CLHEAD, CLEYE, CLMOUTH, CLBODYDOWN, else CLBODY for the upper body), the loads of their
/// WearAccessoryInfo by part, the base transforms by name, and which items the server has taken off sale.
/// </summary>
public class AccessoryManager : EL_Singleton<AccessoryManager>
{
	public class SalesList
	{
		public List<string> Head = new List<string>();
		public List<string> Eye = new List<string>();
		public List<string> Mouth = new List<string>();
		public List<string> BodyUp = new List<string>();
		public List<string> BodyDown = new List<string>();
	}

	/// <summary>
	/// Loads by accessory name; a name never loaded gives null.
	/// </summary>
	public class RequestTable
	{
		public Dictionary<string, ResourceRequest> m_Requests = new Dictionary<string, ResourceRequest>();

		public ResourceRequest this[string name]
		{
			get
			{
				ResourceRequest request;
				m_Requests.TryGetValue(name, out request);
				return request;
			}
		}
	}

	// 骨格の設定 (the scene's AccessoryTransform assets)
	public AccessoryTransform[] m_AccessoryTransforms = new AccessoryTransform[0];
	public Dictionary<string, AccessoryTransform> m_AccessoryTransform = new Dictionary<string, AccessoryTransform>();

	public RequestTable Head = new RequestTable();
	public RequestTable Eye = new RequestTable();
	public RequestTable Mouth = new RequestTable();
	public RequestTable BodyUp = new RequestTable();
	public RequestTable BodyDown = new RequestTable();

	private SalesList m_Sales;

	// サーバーが送った販売状況: 買えるか, 販売終了の時刻 (Time.realtimeSinceStartup)
	private Dictionary<ItemList, KeyValuePair<bool, float>> m_ItemSales = new Dictionary<ItemList, KeyValuePair<bool, float>>();

	protected override void Initialize()
	{
		foreach (AccessoryTransform t in m_AccessoryTransforms)
		{
			m_AccessoryTransform[t.name] = t;
		}
	}

	/// <summary>
	/// Built from the item table on first use, once the game has loaded it.
	/// </summary>
	public SalesList m_SalesList
	{
		get
		{
			if (m_Sales == null)
			{
				m_Sales = new SalesList();
				foreach (ItemListParam.InnerClass param in GameController.sInstance.m_ItemList.Param)
				{
					if (param.ShopType == ShopType.ACCESSORIES || param.ShopType == ShopType.ACCESSORIES_BUYABLE || param.ShopType == ShopType.ACCESSORIES_NONBUYABLE)
					{
						List<string> part = GetPartList(m_Sales, param.ObjectName.ToString());
						if (part != null) part.Add(param.ObjectName.ToString());
					}
				}
			}
			return m_Sales;
		}
	}

	private static T GetPart<T>(string name, T head, T eye, T mouth, T bodyUp, T bodyDown) where T : class
	{
		if (name.StartsWith("CLHEAD")) return head;
		if (name.StartsWith("CLEYE")) return eye;
		if (name.StartsWith("CLMOUTH")) return mouth;
		if (name.StartsWith("CLBODYDOWN")) return bodyDown;
		if (name.StartsWith("CLBODY")) return bodyUp;
		return null;
	}

	private static List<string> GetPartList(SalesList sales, string name)
	{
		return GetPart(name, sales.Head, sales.Eye, sales.Mouth, sales.BodyUp, sales.BodyDown);
	}

	/// <summary>
	/// Starts (or joins) the load of the item's WearAccessoryInfo; the request's asset is the WearAccessoryInfo.
	/// </summary>
	public ResourceRequest GetWearAccessoryInfo(ItemList item)
	{
		string name = item.ToString();
		RequestTable table = GetPart(name, Head, Eye, Mouth, BodyUp, BodyDown) ?? BodyUp;
		ResourceRequest request = table[name];
		if (request == null)
		{
			request = Resources.LoadAsync<WearAccessoryInfo>(name);
			table.m_Requests[name] = request;
		}
		return request;
	}

	/// <summary>
	/// An item the server never named is on sale; one it named is while buyable and its time has not run out.
	/// </summary>
	public bool IsSalesEnable(ItemList item)
	{
		KeyValuePair<bool, float> sale;
		if (!m_ItemSales.TryGetValue(item, out sale))
		{
			return true;
		}
		return sale.Key && Time.realtimeSinceStartup < sale.Value;
	}

	public void ResetItemList()
	{
		m_ItemSales.Clear();
	}

	/// <summary>
	/// rem is the seconds left on sale.
	/// </summary>
	public void UpdateItemLIst(int id, bool isBuyable, float rem)
	{
		m_ItemSales[(ItemList)id] = new KeyValuePair<bool, float>(isBuyable, Time.realtimeSinceStartup + rem);
	}
}
