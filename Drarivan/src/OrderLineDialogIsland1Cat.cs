/*
 * Island-1 cat version of the order-line row. SetOrderLineMenu reads up to three ordered items
 * from the order table and works out the money, bonus and exp texts. It then walks the row's
 * children by name to show, fill or hide each one, and tints the row for fish orders.
 * SetOrderLineWait and SetOrderLineMove switch the row to the timer view through ShowTimerUI,
 * after which the base Update runs the countdown. ButtonReleased handles the OK, bye-bye and
 * shortage buttons, and the skip methods pull the revisit time to now in both this row and
 * ShopLineManager's wait list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OrderLineDialogIsland1Cat : OrderLineDialogBase
{
	[Serializable]
	public class UIParts
	{
		public TextMeshHelper m_Money;

		public TextMeshHelper m_Exp;

		public GameObject m_MoneyUpArrow;
	}

	/// <summary>
	/// Title and paper colours used when any of the three order items is a fish.
	/// </summary>
	private Color FISH_TITLE_COLOR = new Color(0.353f, 0.678f, 1f);

	private Color FISH_PAPER_COLOR = new Color(0.631f, 0.929f, 0.988f);

	/// <summary>
	/// Order table indexed directly by m_OrderId.
	/// </summary>
	private OrderList.InnerClass[] m_Param => GameController.sInstance.m_OrderList.Param;

	public UIParts m_UI;

	/// <summary>
	/// The longer of the money and exp strings picks one size for both lines: up to 5 characters
	/// gives 9, 6 to 7 gives 8, and anything longer gives 7. Commas count, so "12,345" (6
	/// characters) gives 8.
	/// </summary>
	private int GetCharacterSize(string moneyText, string expText)
	{
		int longestLength = Mathf.Max(moneyText.Length, expText.Length);
		if (longestLength <= 5)
		{
			return 9;
		}
		if (longestLength <= 7)
		{
			return 8;
		}
		return 7;
	}

	/// <summary>
	/// Same steps as GetCharacterSize, one size smaller at each step, for the "(+bonus)" text.
	/// </summary>
	private int GetBonusCharacterSize(string bonusText)
	{
		int bonusLength = bonusText.Length;
		if (bonusLength <= 5)
		{
			return 8;
		}
		if (bonusLength <= 7)
		{
			return 7;
		}
		return 6;
	}

	/// <summary>
	/// After the base countdown, the idle cat animation restarts whenever it stops. Each option's
	/// animation is re-triggered at the same moment so the options stay in step with the body.
	/// </summary>
	protected void Update()
	{
		base.Update();
		if (m_CatAnimation.gameObject.activeSelf && !m_CatAnimation.IsPlaying())
		{
			m_CatAnimation.Play("waitflont");
			foreach (Transform item in m_CatOptionList)
			{
				item.GetComponent<CatOptionAnimationManager>().SetAnimation();
			}
		}
	}

	/// <summary>
	/// Reapplies the money display each time the row is enabled, but only for a row with an order
	/// whose bonus is nonzero, which is the blinking case. Rows without a bonus keep the text
	/// SetOrderLineMenu set.
	/// </summary>
	protected void OnEnable()
	{
		if (m_OrderId != 0 && ShopLineManager.sInstance.GetOrderMoneyEnhanceOnly(m_OrderId) != 0)
		{
			string moneyText = Util.Number2StringComma(ShopLineManager.sInstance.GetOrderMoney(m_OrderId));
			string bonusText = Util.Number2StringComma(ShopLineManager.sInstance.GetOrderMoneyEnhanceOnly(m_OrderId));
			string expText = Util.Number2StringComma(m_Param[m_OrderId].ExperiencePoint);
			SetUpMoney(moneyText, bonusText, expText);
		}
	}

	/// <summary>
	/// The first branch also fires for a press on a button that carries this row component. While
	/// counting, it offers to skip the wait for rubies, priced from the time left. When the row is
	/// neither counting nor moving, it opens the shop order dialog for this cat. A moving row does
	/// nothing.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.GetComponent<OrderLineDialogIsland1Cat>() != null || iButton.name == "ButtonOK")
		{
			if (ShopOrderDialog.sInstance != null)
			{
				ShopOrderDialog.sInstance.m_NormalOrderAddMoney.ResetAnimation();
			}
			if (m_IsCountingTime)
			{
				UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, CautionDetailType.SKIPTIME, 0);
			}
			else if (!m_MovingFlag)
			{
				// If this cat is already the one selected in the shop order dialog, only the line
				// dialog is closed.
				if (m_Island1CharaManager.transform.name == UIController.GetDialog<ShopOrderDialog>("DialogShopOrder").m_SelectCatName)
				{
					UIController.CloseDialog("DialogOrderLine");
					return;
				}
				UIController.sInstance.CloseShopLineDialogNonAnimation();
				// If the island-2 order dialog is open, it is brought to the front and closed, and
				// the island-1 dialog opens only in its close callback. Otherwise the dialog stack
				// is cleared and the dialog opens at once.
				if (Singleton<DialogManager>.I.HasOpenedDialog(UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>()))
				{
					Singleton<DialogManager>.I.ForefrontPanel = UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>();
					UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>().CloseDialog(delegate
					{
						UIController.OpenShopOrderDialog(m_Island1CharaManager);
					});
				}
				else
				{
					Singleton<DialogManager>.GetInstance().ClearStack();
					UIController.OpenShopOrderDialog(m_Island1CharaManager);
				}
			}
		}
		else if (iButton.name == "ButtonByeBye")
		{
			// Bye-bye removes the cat from the line and counts one order cancel. After the line
			// dialog closes, it also closes the shop order dialog if that dialog was showing this
			// cat or had already added money.
			TutorialController.CatByebye();
			ShopLineManager.sInstance.ByeBye(m_Island1CharaManager);
			MissionController.I.AddCount(MissionType.ORDER_CANCEL, 1);
			UIController.CloseDialog("DialogOrderLine", delegate
			{
				ShopOrderDialog dialog = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
				if (m_Island1CharaManager.transform.name == dialog.m_SelectCatName || (ShopOrderDialog.sInstance != null && ShopOrderDialog.sInstance.m_NormalOrderAddMoney.m_HasMoneyAlreadyAdded))
				{
					UIController.CloseDialog("DialogShopOrder");
				}
			});
			TutorialController.OnCancelOrder(m_Island1CharaManager);
			if (GameController.sInstance.m_OrderList.IsFishingOrder(m_Island1CharaManager.m_OrderId))
			{
				Tutorial_FishingOrderComplete.OnFinishFishingOrder();
			}
		}
		else if (iButton.name == "ShortageButton" && m_IsCountingTime)
		{
			UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, CautionDetailType.SKIPTIME, 0);
		}
	}

	/// <summary>
	/// Setting both the row's time and the wait-list entry to now makes the base Update see no time
	/// left on the next frame and switch to moving. The guard matters: m_WaitId is only valid after
	/// SetOrderLineWait, which is also what sets m_IsCountingTime.
	/// </summary>
	public void SkipTime()
	{
		if (m_IsCountingTime)
		{
			m_RevisitTime = GameController.GetNowTime();
			ShopLineManager.sInstance.m_CatWaitTimeList[m_WaitId] = GameController.GetNowTime();
		}
	}

	/// <summary>
	/// A single skip counts as one cat. A skip-all counts the rows under the dialog's scroll object
	/// that are counting and have a positive maximum wait.
	/// </summary>
	public override void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		int useCatCount = 0;
		if (isSkipAll)
		{
			Transform scrollObj = UIController.GetDialog<OrderLineDialog>("DialogOrderLine").transform.FindChild("StartPoint/ScrollObj");
			if (scrollObj != null)
			{
				foreach (Transform item in scrollObj)
				{
					OrderLineDialogBase component = item.GetComponent<OrderLineDialogBase>();
					if (component != null && component.m_IsCountingTime && component.m_RevisitMaxTime > 0)
					{
						useCatCount++;
					}
				}
			}
		}
		else
		{
			useCatCount = 1;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_visitor.ToString(), string.Empty, string.Empty, useCatCount, useRuby);
	}

	/// <summary>
	/// Resets the flags and lists, then copies each of Order_0 to Order_2 that is not NONE. Entries
	/// are packed, so if Order_0 is NONE, Order_1 ends up at index 0. Children whose names are not
	/// matched below are left as they were.
	/// </summary>
	public override void SetOrderLineMenu(OrderIsland1CatManager order)
	{
		m_Island1CharaManager = order;
		m_OrderId = m_Island1CharaManager.m_OrderId;
		m_MovingFlag = false;
		m_IsCountingTime = false;
		m_OrderItem.Clear();
		m_OrderItemCount.Clear();
		if (m_Param[m_OrderId].Order_0 != ItemList.NONE)
		{
			m_OrderItem.Add(m_Param[m_OrderId].Order_0);
			m_OrderItemCount.Add((int)m_Param[m_OrderId].OrderCount_0);
		}
		if (m_Param[m_OrderId].Order_1 != ItemList.NONE)
		{
			m_OrderItem.Add(m_Param[m_OrderId].Order_1);
			m_OrderItemCount.Add((int)m_Param[m_OrderId].OrderCount_1);
		}
		if (m_Param[m_OrderId].Order_2 != ItemList.NONE)
		{
			m_OrderItem.Add(m_Param[m_OrderId].Order_2);
			m_OrderItemCount.Add((int)m_Param[m_OrderId].OrderCount_2);
		}
		OrderIsland1CatManager component = order.GetComponent<OrderIsland1CatManager>();
		string moneyText = Util.Number2StringComma(ShopLineManager.sInstance.GetOrderMoney(m_OrderId));
		string bonusText = Util.Number2StringComma(ShopLineManager.sInstance.GetOrderMoneyEnhanceOnly(m_OrderId));
		string expText = Util.Number2StringComma(m_Param[m_OrderId].ExperiencePoint);
		bool isFishOrder = IsFishOrder(m_Param[m_OrderId].Order_0) || IsFishOrder(m_Param[m_OrderId].Order_1) || IsFishOrder(m_Param[m_OrderId].Order_2);
		SetUpBackgroundColor(isFishOrder);
		foreach (Transform item in base.transform)
		{
			string childName = item.name;
			if (childName != null)
			{
				switch (childName)
				{
				case "ButtonByeBye":
				case "ButtonOK":
				case "Lines":
					item.gameObject.SetActive(value: true);
					break;
				case "Money":
					item.gameObject.SetActive(value: true);
					SetUpMoney(moneyText, bonusText, expText);
					break;
				case "Exp":
					item.gameObject.SetActive(value: true);
					SetUpExp(moneyText, bonusText, expText);
					break;
				case "Item_0":
					SetUpItem(item, 0);
					break;
				case "Item_1":
					// Slots 1 and 2 are shown only when the packed list has an entry at that
					// index. For example, with two items, Item_2 is hidden.
					if (1 < m_OrderItem.Count)
					{
						SetUpItem(item, 1);
					}
					else
					{
						item.gameObject.SetActive(value: false);
					}
					break;
				case "Item_2":
					if (2 < m_OrderItem.Count)
					{
						SetUpItem(item, 2);
					}
					else
					{
						item.gameObject.SetActive(value: false);
					}
					break;
				case "Timer":
					item.gameObject.SetActive(value: false);
					break;
				case "Title":
				{
					item.gameObject.SetActive(value: true);
					TextMeshHelper memoTitle = item.GetComponent<TextMeshHelper>();
					if (isFishOrder)
					{
						memoTitle.Color = FISH_TITLE_COLOR;
					}
					else
					{
						memoTitle.Color = NORMAL_TITLE_COLOR;
					}
					memoTitle.SetTextByKeyString("NORMAL_MEMO_TITLE");
					break;
				}
				case "SpecialItems":
				{
					// Each special item of the cat is wrapped in a gift model before the shared
					// gift-slot filler runs.
					List<OrderSpecialPresentModel> list = new List<OrderSpecialPresentModel>();
					for (int i = 0; i < m_Island1CharaManager.m_SpecialItemList.Count; i++)
					{
						list.Add(new OrderSpecialPresentModel(m_Island1CharaManager.m_SpecialItemList[i]));
					}
					SetOrderLineMenuSpecialItem(list);
					break;
				}
				case "CatParent":
				{
					item.gameObject.SetActive(value: true);
					// The body takes the cat's colour. An option is shown only if the cat's option
					// list names it, and among the shown options, MABUTA copies the body colour
					// and FLOWER_BASE takes the flower colour.
					m_CatAnimation.GetComponent<exSprite>().color = order.m_CatLooks.m_Color;
					Transform options = m_CatAnimation.transform.FindChild("Option");
					foreach (Transform option in options)
					{
						if (order.m_CatLooks.m_OptionList.Contains(option.name))
						{
							option.gameObject.SetActive(value: true);
							if (option.name == "MABUTA")
							{
								option.GetComponent<exSprite>().color = order.m_CatLooks.m_Color;
							}
							else if (option.name == "FLOWER_BASE")
							{
								option.GetComponent<exSprite>().color = order.m_CatLooks.m_FlowerColor;
							}
						}
						else
						{
							option.gameObject.SetActive(value: false);
						}
					}
					break;
				}
				}
			}
		}
	}

	private void SetUpBackgroundColor(bool isFishOrder)
	{
		exSpriteBorder background = base.transform.GetComponent<exSpriteBorder>();
		if (isFishOrder)
		{
			background.color = FISH_PAPER_COLOR;
		}
		else
		{
			background.color = NORMAL_PAPER_COLOR;
		}
	}

	private void SetUpExp(string moneyText, string bonusText, string expText)
	{
		m_UI.m_Exp.gameObject.SetActive(value: true);
		// The exp colour switches to the increase colour while an exp event applies to this order.
		// The size uses the same money/exp rule as the money line, so both lines match.
		m_UI.m_Exp.SetColor((!OrderCoinExpController.I.IsExpEventEnable(m_OrderId, 1)) ? ColorTable.ORDERLINE.NORMAL_EXP : ColorTable.ORDERLINE.INCREASE_EXP);
		m_UI.m_Exp.OutlineColor = NORMAL_OUTLINE_COLOR;
		m_UI.m_Exp.SetCharacterSize(GetCharacterSize(moneyText, expText));
		m_UI.m_Exp.SetText(Util.Number2StringComma(m_Param[m_OrderId].ExperiencePoint));
	}

	private void SetUpMoney(string moneyText, string bonusText, string expText)
	{
		bool isCoinEvent = OrderCoinExpController.I.IsCoinEventEnable(m_OrderId, 1);
		m_UI.m_Money.OutlineColor = NORMAL_OUTLINE_COLOR;
		// The bonus check compares the formatted string. "0" means no bonus, so the total is shown
		// plainly and the up arrow is hidden.
		if (bonusText == "0")
		{
			m_UI.m_Money.SetColor((!isCoinEvent) ? ColorTable.ORDERLINE.NORMAL_MONEY : ColorTable.ORDERLINE.INCREASE_MONEY);
			m_UI.m_Money.SetCharacterSize(GetCharacterSize(moneyText, expText));
			m_UI.m_Money.SetText(moneyText);
			m_UI.m_MoneyUpArrow.SetActive(value: false);
		}
		else
		{
			// With a bonus, the line blinks between the total and "(+bonus)". For example, total
			// 1,200 with bonus 200 alternates "1,200" at size 9 and "(+200)" at size 8, and the
			// arrow is shown.
			List<TextMeshHelper.BlinkParam> list = new List<TextMeshHelper.BlinkParam>();
			list.Add(new TextMeshHelper.BlinkParam(moneyText, (!isCoinEvent) ? ColorTable.ORDERLINE.BONUS_MONEY : ColorTable.ORDERLINE.INCREASE_MONEY, GetCharacterSize(moneyText, expText)));
			list.Add(new TextMeshHelper.BlinkParam("(＋" + bonusText + ")", ColorTable.ORDERLINE.BONUS_MONEY, GetBonusCharacterSize(bonusText)));
			m_UI.m_Money.StartBlink(list);
			m_UI.m_MoneyUpArrow.SetActive(value: true);
		}
	}

	/// <summary>
	/// The id and times are stored before counting starts, so the base Update reads a complete
	/// state. ShowTimerUI then replaces the menu view with the timer view.
	/// </summary>
	public override void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime)
	{
		m_WaitId = id;
		m_RevisitTime = revisitTime;
		m_RevisitMaxTime = maxRevisitTime;
		m_IsCountingTime = true;
		m_MovingFlag = false;
		m_ShortageButton.SetActive(value: true);
		ShowTimerUI();
	}

	public override void SetOrderLineMove()
	{
		m_IsCountingTime = false;
		m_MovingFlag = true;
		m_ShortageButton.SetActive(value: false);
		ShowTimerUI();
		// The meter is set to full width here, because the base Update no longer runs once
		// counting has stopped.
		m_TimerMeter.scale = Vector2.one;
		m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE"));
	}

	private bool IsFishOrder(ItemList item)
	{
		return GameController.TryGetItemByName(item.ToString(), out var param) && param.ShopType == ShopType.FISH;
	}

	/// <summary>
	/// Skips every active island-1 row under the same parent, this one included. Each SkipTime
	/// still acts only if that row is counting.
	/// </summary>
	public override void SkipTimeAll()
	{
		foreach (Transform item in base.transform.parent)
		{
			OrderLineDialogIsland1Cat component = item.GetComponent<OrderLineDialogIsland1Cat>();
			if (component != null && item.gameObject.activeSelf)
			{
				component.SkipTime();
			}
		}
	}

	/// <summary>
	/// The timer view always uses the normal paper colour and shows only Lines, MemoTitle and
	/// Timer. Every other child is hidden, including the buttons, the items and the cat.
	/// </summary>
	protected override void ShowTimerUI()
	{
		SetUpBackgroundColor(isFishOrder: false);
		foreach (Transform item in base.transform)
		{
			string childName = item.name;
			if (childName != null && (childName == "Lines" || childName == "MemoTitle" || childName == "Timer"))
			{
				item.gameObject.SetActive(value: true);
			}
			else
			{
				item.gameObject.SetActive(value: false);
			}
		}
	}
}
