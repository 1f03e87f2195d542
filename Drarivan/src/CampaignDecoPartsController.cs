using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves decoration parts between the season shelf (SEASON) and the regular one (NONSEASON) as the server's shop list
/// and the season campaign say. Campaign items go back to the shop type they had once the campaign ends.
/// </summary>
public static class CampaignDecoPartsController
{
	// 季節デコパーツで入れ替えた品物の元のショップ種別
	private static Dictionary<ItemList, ShopType> m_CampaignOriginal = new Dictionary<ItemList, ShopType>();

	/// <summary>
	/// サーバーのショップ一覧の1品. An id with no item parameters is ignored.
	/// </summary>
	public static void ShopDecoPartsUpdate(int id, bool isSeason)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam((ItemList)id);
		if (param != null && ItemUtility.IsShopTypeDecoparts(param.ShopType))
		{
			param.ShopType = isSeason ? ShopType.SEASON : ShopType.NONSEASON;
		}
	}

	public static void UpdateShopTypeCampaingDecoparts()
	{
		NewYearDecoPartsToNonSeason();
		NewYearDecoPartsToSeason();
	}

	/// <summary>
	/// 終わったキャンペーンのデコパーツを元の棚に戻す
	/// </summary>
	public static void NewYearDecoPartsToNonSeason()
	{
		foreach (KeyValuePair<ItemList, ShopType> pair in m_CampaignOriginal)
		{
			GameController.GetItemParam(pair.Key).ShopType = pair.Value;
		}
		m_CampaignOriginal.Clear();
	}

	/// <summary>
	/// 開催中キャンペーンのデコパーツを季節の棚に出す
	/// </summary>
	public static void NewYearDecoPartsToSeason()
	{
		if (!EventController.IS_ACTIVE_CAMPAIGN_DECOPARTS || EventController.CAMPAIGN_DECOPARTS_ITEM_LIST == null)
		{
			return;
		}
		foreach (ShopDecoPartsModel model in EventController.CAMPAIGN_DECOPARTS_ITEM_LIST)
		{
			ItemListParam.InnerClass param = GameController.GetItemParam((ItemList)model.id);
			if (param == null || !ItemUtility.IsShopTypeDecoparts(param.ShopType))
			{
				continue;
			}
			if (!m_CampaignOriginal.ContainsKey((ItemList)model.id))
			{
				m_CampaignOriginal.Add((ItemList)model.id, param.ShopType);
			}
			param.ShopType = model.isSeason ? ShopType.SEASON : ShopType.NONSEASON;
		}
	}

	/// <summary>
	/// Before any word from the server the Snoopy parts leave the season shelf; the shop list (or, offline, the saved
	/// one) puts back those on sale. The item table comes with the island: before it (the lasting EventController wakes in the
	/// boot scene) there is nothing to move.
	/// </summary>
	public static void CheckSnoopyDecoparts()
	{
		if (GameController.sInstance == null) return;
		ItemListParam items = GameController.sInstance.m_ItemList;
		for (int i = 0; i < items.Param.Length; i++)
		{
			if (items.Param[i].CopyRightType == CopyRightType.SNOOPY && items.Param[i].ShopType == ShopType.SEASON)
			{
				items.Param[i].ShopType = ShopType.NONSEASON;
			}
		}
	}
}
