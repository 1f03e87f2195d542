/*
 * Shows one exchange entry for a parent ExchangeDialog and performs the trade. Initialize stores
 * the parent and the exchange ID, and every later method looks up the entry again through the
 * parent, so Initialize must run first. Pressing button 1 checks that the player can pay every
 * source item. A shortfall opens a shortage caution. Otherwise the trade goes to the server, and
 * its success callback applies the item changes through AddItem, refreshes the parent's money and
 * scroll, saves, and opens a completion text. Accessory rewards are shown on a mannequin whose
 * parts are loaded by a coroutine that ShowAccessory starts.
 */
using Drarivan.Models.Apis.Responses;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExchangeView : MonoBehaviour
{
	[SerializeField]
	private ItemIconSprite m_srcSprite;

	[SerializeField]
	private ItemIconSprite m_dstSprite;

	[SerializeField]
	private ExchangeMannequin m_dstMannequin;

	[SerializeField]
	private TextMeshHelper m_srcPriceText;

	[SerializeField]
	private TextMeshHelper m_itemTitleText;

	[SerializeField]
	private TextMeshHelper m_stockText;

	[SerializeField]
	private TextMeshHelper m_copyRightText;

	[SerializeField]
	private GameObject m_currencyRoot;

	[SerializeField]
	private ItemIconSprite m_currencyIcon;

	[SerializeField]
	private TextMeshHelper m_currencyText;

	private ExchangeDialog m_parent;

	private int m_exchangeID;

	private Action m_onClose;

	/// <summary>
	/// Only the first source item and the first destination item are displayed, so both lists need
	/// at least one element; _onComplete is kept and called when the view closes.
	/// </summary>
	public void Initialize(ExchangeDialog _parent, int _id, Action _onComplete)
	{
		m_parent = _parent;
		m_exchangeID = _id;
		m_onClose = _onComplete;
		// Assumes the parent always holds data for this ID; a null result would throw on the next
		// line.
		ExchangeObject exchangeData = m_parent.GetExchangeData(m_exchangeID);
		ExchangeItem itemList = exchangeData.itemList;
		if (itemList != null)
		{
			// The reward's item parameters decide whether it is shown as an icon or on the
			// mannequin, and at what icon size.
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList.destinationItem[0].itemID);
			m_srcSprite.SetSprite(itemList.sourceItems[0].itemID);
			// Accessory rewards are shown on a mannequin instead of an icon.
			if (itemParam.ShopType == ShopType.ACCESSORIES || itemParam.ShopType == ShopType.ACCESSORIESSET || itemParam.ShopType == ShopType.ACCESSORIES_BUYABLE || itemParam.ShopType == ShopType.ACCESSORIES_NONBUYABLE)
			{
				m_dstSprite.gameObject.SetActive(false);
				m_dstMannequin.gameObject.SetActive(true);
			}
			else
			{
				m_dstSprite.gameObject.SetActive(true);
				m_dstMannequin.gameObject.SetActive(false);
				if (itemParam.ShopType == ShopType.FISHINGBAIT)
				{
					m_dstSprite.SetSprite(itemList.destinationItem[0].itemID, new Vector2(125f, 125f));
				}
				else if (itemParam.IsSiloItem || itemParam.IsBarnItem)
				{
					m_dstSprite.SetSprite(itemList.destinationItem[0].itemID, new Vector2(itemParam.IconScaleX, itemParam.IconScaleY) * 60f);
				}
				else
				{
					// For ordinary items the absolute scale is set from the raw IconScale values
					// before the sprite is drawn at 100 times that scale.
					m_dstSprite.SetAbsoluteScale(new Vector2(itemParam.IconScaleX, itemParam.IconScaleY));
					m_dstSprite.SetSprite(itemList.destinationItem[0].itemID, new Vector2(itemParam.IconScaleX, itemParam.IconScaleY) * 100f);
				}
			}
			m_srcPriceText.text = Util.Number2StringComma(itemList.sourceItems[0].count);
			m_itemTitleText.SetTextByKeyString(itemList.destinationItem[0].itemID.ToString());
			// Stock text is shown only while limitCount is positive; zero or less hides it.
			if (exchangeData.limitCount > 0)
			{
				m_stockText.gameObject.SetActive(true);
				// The remaining count is concatenated into the fixed sentence; for example,
				// limitCount 3 puts "3" between the two fixed parts.
				m_stockText.SetText("あと " + exchangeData.limitCount + "かい こうかん できるよ");
			}
			else
			{
				m_stockText.gameObject.SetActive(false);
			}
			string mGameStringCopyRight = itemList.destinationItem[0].param.m_GameStringCopyRight;
			if (mGameStringCopyRight.Length > 0)
			{
				m_copyRightText.SetText(GameString.GetString(itemList.destinationItem[0].param.m_GameStringCopyRight));
			}
			m_currencyRoot.SetActive(true);
			m_currencyIcon.SetSprite(itemList.sourceItems[0].itemID);
			// Shows how much of the paying item the player currently has.
			m_currencyText.SetText(Util.Number2StringComma(PlayerController.GetItemCount(itemList.sourceItems[0].itemID)));
		}
	}

	private void LateUpdate()
	{
		// Runs every frame so the mannequin's accessories keep loading and stay visible.
		m_dstMannequin.NormalCharacterAccessoryManager.StartLoad();
		m_dstMannequin.NormalCharacterAccessoryManager.ReqVisible();
	}

	/// <summary>
	/// Button 1 is the exchange; any other button only closes the view. closeView is never cleared,
	/// so after a request is sent the view closes at once, without waiting for the server reply.
	/// Only the shortage path returns early and leaves the view open.
	/// </summary>
	private void OnPressed(ButtonManager _btn)
	{
		bool closeView = true;
		if (_btn.ButtonNo == 1)
		{
			ExchangeObject exchangeData = m_parent.GetExchangeData(m_exchangeID);
			if (exchangeData.itemList != null)
			{
				List<ExchangeItem.ItemData> sourceItems = exchangeData.itemList.sourceItems;
				List<ExchangeItem.ItemData> destinationItem = exchangeData.itemList.destinationItem;
				bool canAfford = true;
				// Every source item must be affordable; one shortfall stops the trade.
				foreach (ExchangeItem.ItemData item in sourceItems)
				{
					if (PlayerController.GetItemCount(item.itemID) < item.count)
					{
						canAfford = false;
						break;
					}
				}
				if (!canAfford)
				{
					Dictionary<string, int> cautionParams = new Dictionary<string, int>();
					foreach (ExchangeItem.ItemData sourceItem in sourceItems)
					{
						// Negative result is the missing amount. Example: 3 owned and 5 needed
						// gives -2.
						int shortfall = PlayerController.GetItemCount(sourceItem.itemID) - sourceItem.count;
						if (shortfall < 0)
						{
							// Dictionary.Add throws on a repeated key, so this only works when a
							// single source item is short.
							cautionParams.Add("ItemId", (int)sourceItem.itemID);
							cautionParams.Add("NeedCount", shortfall);
						}
					}
					// The early return keeps this view open behind the caution, so the player
					// returns to the same entry.
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, cautionParams, null, () => null);
					return;
				}
				else
				{
					// Local counts change only after the server confirms; on a network error
					// nothing is deducted or granted.
					WebRequest.sInstance.ReqExchange(exchangeData.id, sourceItems, delegate(ExchangeRewardModel _result)
					{
						foreach (ExchangeItem.ItemData sourceItem in sourceItems)
						{
							// Payment goes through the same routing as rewards with a negative
							// count. For example, paying 500 coins calls AddMoney with -500.
							AddItem(sourceItem.itemID, -sourceItem.count);
						}
						foreach (ExchangeItem.ItemData destItem in destinationItem)
						{
							AddItem(destItem.itemID, destItem.count);
						}
						// Stock comes from the server reply, not a local decrement.
						exchangeData.limitCount = _result.limitCount;
						m_parent.UpdateMoney();
						// Refreshes only the shelf icons whose ID matches this entry, so their tap
						// state and sold-out mark follow the entry's current data.
						m_parent.GetScrollController().UpdateData(exchangeData.id);
						// Items, money, the shelf and the save file are updated before the result
						// dialog opens.
						SaveDataManager.Save();
						OpenExchangeCompleteDialog(_result.destinationItem);
					}, delegate
					{
						UIController.OpenNetworkErrorDialog(null, null);
					});
				}
			}
		}
		if (closeView)
		{
			if (m_onClose != null)
			{
				m_onClose();
			}
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only the first rewarded item decides the message. A null or empty list logs an error and
	/// opens no dialog.
	/// </summary>
	private void OpenExchangeCompleteDialog(List<ExchangeItem.ItemData> _items)
	{
		if (_items == null || _items.Count <= 0)
		{
			Debug.LogError("Invalid param.");
			return;
		}
		string exchangeText = GetExchangeText(GameController.GetItemParam(_items[0].itemID));
		UIController.OpenCommonTextDialog(exchangeText, 9.5f);
	}

	/// <summary>
	/// The format key is chosen by the first test that matches, in this order: deco part, fishing
	/// bait, puzzle piece or easel, accessory, and then everything else. An item that is both a
	/// deco part and fishing bait therefore gets EXCHANGETYPE2. The last fallback uses the same key
	/// as puzzle pieces.
	/// </summary>
	private string GetExchangeText(ItemListParam.InnerClass param)
	{
		if (ItemUtility.IsDecopart(param.ObjectName))
		{
			return string.Format(GameString.GetString("EXCHANGETYPE2"), GameString.GetString(ItemNameCache.ToStringCache(param.ObjectName)));
		}
		if (param.ShopType == ShopType.FISHINGBAIT)
		{
			return string.Format(GameString.GetString("EXCHANGETYPE3"), GameString.GetString(ItemNameCache.ToStringCache(param.ObjectName)));
		}
		if (param.ShopType == ShopType.PUZZLE_PIECE || param.ObjectName == ItemList.PUZZLE_EXCHANGE_PIECE || param.ShopType == ShopType.EASEL)
		{
			return string.Format(GameString.GetString("EXCHANGETYPE1"), GameString.GetString(ItemNameCache.ToStringCache(param.ObjectName)));
		}
		if (param.ShopType == ShopType.ACCESSORIES || param.ShopType == ShopType.ACCESSORIESSET || param.ShopType == ShopType.ACCESSORIES_BUYABLE || param.ShopType == ShopType.ACCESSORIES_NONBUYABLE)
		{
			return string.Format(GameString.GetString("EXCHANGETYPE4"), GameString.GetString(ItemNameCache.ToStringCache(param.ObjectName)));
		}
		return string.Format(GameString.GetString("EXCHANGETYPE1"), GameString.GetString(ItemNameCache.ToStringCache(param.ObjectName)));
	}

	/// <summary>
	/// Cat coins and coins change both the stored amount and the displayed amount, and coins also
	/// send a money action log. Any other item is routed by its shop type: decoration kinds go only
	/// to the box list, event-related kinds go to the box list and the item count, and buildings go
	/// to both unless the facility already exists. The default adds to the item count, and
	/// ACCESSORYSHOP is also added to the box list.
	/// </summary>
	private void AddItem(ItemList item, int cnt)
	{
		if (item == ItemList.CATCOIN)
		{
			PlayerController.AddCatCoin(cnt, "exchange");
			PlayerController.AddDisplayCatCoin(cnt, true);
			return;
		}
		if (item == ItemList.COIN)
		{
			PlayerController.AddMoney(cnt, false, "exchange");
			PlayerController.AddDummyMoney(cnt, true);
			WebRequest.sInstance.sendGetMoneyActionLog(cnt, "exchange", "none");
			return;
		}
		ShopType shopType = GameController.GetItemParam(item).ShopType;
		switch (shopType)
		{
		case ShopType.DECORATION:
		case ShopType.SEASON:
		case ShopType.NONSEASON:
			PlayerController.AddBoxItemList(item, cnt);
			break;
		case ShopType.UPGRADEEVENT:
		case ShopType.EASEL:
		case ShopType.EVENTBREED:
			PlayerController.AddBoxItemList(item, cnt);
			PlayerController.AddItemCount(item, cnt);
			break;
		case ShopType.BUILDING:
			// Buildings already owned are not granted again.
			if (!FacilityUtil.HasFacility(item))
			{
				PlayerController.AddBoxItemList(item, cnt);
				PlayerController.AddItemCount(item, cnt);
			}
			break;
		default:
			PlayerController.AddItemCount(item, cnt);
			if (item == ItemList.ACCESSORYSHOP)
			{
				PlayerController.AddBoxItemList(item, cnt);
			}
			break;
		}
	}

	/// <summary>
	/// Does nothing unless the first reward is an accessory. All current accessories are removed
	/// before the new set is loaded, so parts from a previous entry do not remain.
	/// </summary>
	public void ShowAccessory()
	{
		ExchangeObject exchangeData = m_parent.GetExchangeData(m_exchangeID);
		ExchangeItem itemList = exchangeData.itemList;
		if (itemList != null)
		{
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList.destinationItem[0].itemID);
			if (itemParam.ShopType == ShopType.ACCESSORIES || itemParam.ShopType == ShopType.ACCESSORIESSET || itemParam.ShopType == ShopType.ACCESSORIES_BUYABLE || itemParam.ShopType == ShopType.ACCESSORIES_NONBUYABLE)
			{
				m_dstMannequin.NormalCharacterAccessoryManager.UnSetAccessoryAll();
				StartCoroutine(_ShowAccessory(itemList.destinationItem[0].itemID));
			}
		}
	}

	/// <summary>
	/// Polls the resource request once per frame until it finishes. It then renames the mannequin
	/// transform after the asset, resets its scale to 1, puts on each accessory with an animation
	/// sync after each one, and turns the character to face left.
	/// </summary>
	private IEnumerator _ShowAccessory(ItemList itemList)
	{
		ResourceRequest request = EL_Singleton<AccessoryManager>.GetInstance().GetWearAccessoryInfo(itemList);
		while (!request.isDone)
		{
			yield return null;
		}
		WearAccessoryInfo accessoryInfo = request.asset as WearAccessoryInfo;
		ExchangeMannequin targetMannequin = m_dstMannequin;
		Transform mannequinTrans = targetMannequin.transform;
		mannequinTrans.name = accessoryInfo.name;
		mannequinTrans.localScale = Vector3.one;
		accessoryInfo.AccessoryList.ForEach(delegate(Accessory obj)
		{
			targetMannequin.NormalCharacterAccessoryManager.SetAccessory(obj, false);
			targetMannequin.SyncAccessoryAnime();
		});
		targetMannequin.NormalCharacter.SetLeft();
		targetMannequin.NormalCharacterAnimeManager.SyncAccessoryAnime(true);
		// Resets the accessory manager after syncing the animation to the newly set accessories.
		targetMannequin.NormalCharacterAccessoryManager.Reset();
	}
}
