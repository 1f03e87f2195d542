/*
 * Drives one row of the island-2 cat order line: SetOrderLineMenu fills the row from an order
 * record, while SetOrderLineWait and SetOrderLineMove switch it into a countdown or moving state
 * that ShowTimerUI lays out. Children of m_NormalObjects are matched by name, and each one is
 * shown, hidden or filled in; a customer still waiting for a welcome gets m_HideObjects instead.
 * ButtonReleased routes taps by button name: it opens the order dialog, dismisses the cat, or
 * spends rubies to skip the wait. SkipTime and SkipTimeAll apply a skip by moving the revisit time
 * to now. m_IsCountingTime and m_MovingFlag, set by the state methods, decide which tap path runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class OrderLineDialogIsland2Cat : OrderLineDialogBase {

	/// <summary>
	/// Character size for the coin total; the bonus suffix uses the smaller BONUS_TEXT_SIZE so the
	/// two read as main value and extra.
	/// </summary>
	private static int MONEY_TEXT_SIZE = 9;

	private static int BONUS_TEXT_SIZE = 8;

	/// <summary>
	/// Parent of the row's regular children; SetOrderLineMenu and ShowTimerUI toggle each child by
	/// its GameObject name, so renaming a child in the scene silently drops it from the layout.
	/// </summary>
	[SerializeField] private Transform m_NormalObjects;

	/// <summary>
	/// Shown in place of m_NormalObjects while the customer is waiting for a welcome.
	/// </summary>
	[SerializeField] private Transform m_HideObjects;

	[SerializeField] private UI m_UI;

	/// <summary>
	/// UI character built for the CatParent slot; any previous one is destroyed before a new one is
	/// created, so each row holds at most one.
	/// </summary>
	private Customer m_Customer;

	/// <summary>
	/// Stays LOCK until the CatParent branch reads the book rank, and IsNewCommer treats LOCK as
	/// not yet registered.
	/// </summary>
	private CustomerCatBookSetting.RANK m_Rank = CustomerCatBookSetting.RANK.LOCK;

	private Customer.CUSTOMER_ID m_CustomerId;

	/// <summary>
	/// Refreshes the coin text each time the row is re-enabled, so bonus or event changes made
	/// while it was hidden show up; rows with no order, or with a welcome-waiting customer, are
	/// left alone.
	/// </summary>
	protected void OnEnable() {
		if (m_Island2CharaManager == null) {
			return;
		}
		if (CustomerManager.sInstance.IsCustomerWaitingWelcome(m_Island2CharaManager.CustomerId)) {
			return;
		}
		SetUpMoney(m_Island2CharaManager.NyanCoinCount);
	}

	public void ButtonReleased(ButtonManager iButton) {
		// A tap on the row itself (the button carries this component) is treated the same as
		// ButtonOK.
		if (iButton.GetComponent<OrderLineDialogIsland2Cat>() != null || iButton.name == "ButtonOK") {
			if (ShopOrderIsland2Dialog.sInstance != null) {
				ShopOrderIsland2Dialog.sInstance.NormalOrderAddMoney.ResetAnimation();
			}
			// During a countdown, the tap offers to skip it: GetDiffTime to the revisit time is
			// negated, so the remaining wait becomes a positive duration priced in rubies.
			if (m_IsCountingTime) {
				int pRubyCount = GameController.getShortageRubyCount(-1 * GameController.GetDiffTime(m_RevisitTime));
				UIController.OpenUseRubyDialog(pRubyCount, base.gameObject, CautionDetailType.SKIPTIME, 0, 1);
			} else if (!m_MovingFlag) {
				// On the first map, a customer awaiting a welcome can only be served after
				// switching islands; a confirmed switch saves first and then loads the
				// SwitchFriendIsland scene with map 1 selected.
				if (PlayerController.sInstance.IsFirstMap() && CustomerManager.sInstance.IsCustomerWaitingWelcome(m_CustomerId)) {
					Action<bool> response = (bool isOK)=> {
	                    if (isOK) {
		                    MapController.I.UpdateLeaveTime();
		                    GameController.SaveAll();
		                    SaveDataManager.LoadFinishFlag = false;
		                    GameController.LoadMapNo = 1;
		                    GameController.TouchCruiseShip = true;
		                    Application.LoadLevel("SwitchFriendIsland");
	                    }
	                };
					UIController.OpenMapChangeDialog(response);
					return;
				}
				UIController.sInstance.CloseShopLineDialogNonAnimation();
                // If the shop order dialog is already open, it is brought to the front and closed,
                // and only then reopened with this order, so two copies are never stacked;
                // otherwise the dialog stack is cleared before opening.
                if (Singleton<DialogManager>.I.HasOpenedDialog(UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>())) {
                    Singleton<DialogManager>.I.ForefrontPanel = UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>();
                    UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>().CloseDialog(delegate {
                        UIController.OpenShopOrderDialog(m_Island2CharaManager);
                    });
				} else {
					Singleton<DialogManager>.I.ClearStack();
					UIController.OpenShopOrderDialog(m_Island2CharaManager);
				}
			}
		} else if (iButton.name == "ButtonByeBye") {
			TutorialController.CatByebye();
			// Dismissing the cat also counts toward the ORDER_CANCEL mission.
			CustomerManager.sInstance.ByeBye(m_Island2CharaManager);
			MissionController.I.AddCount(MissionType.ORDER_CANCEL, 1);
			UIController.CloseDialog("DialogOrderLine", delegate {
				ShopOrderIsland2Dialog shopOrderIsland2Dialog = UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
				// After the line dialog closes, the island-2 order dialog is also closed when it
				// was showing this cat or had already added money.
				if (m_Island2CharaManager.CustomerId.ToString() == shopOrderIsland2Dialog.m_SelectCatName || (ShopOrderIsland2Dialog.sInstance != null && ShopOrderIsland2Dialog.sInstance.NormalOrderAddMoney.m_HasMoneyAlreadyAdded)) {
					UIController.CloseDialog("DialogShopOrderIsland2", null);
				}
			});
		} else if (iButton.name == "ShortageButton" && m_IsCountingTime) {
			int pRubyCount2 = GameController.getShortageRubyCount(-1 * GameController.GetDiffTime(m_RevisitTime));
			UIController.OpenUseRubyDialog(pRubyCount2, base.gameObject, CautionDetailType.SKIPTIME, 0, 1);
		}
	}

	/// <summary>
	/// Ends the wait by setting the revisit time to now both here and in CustomerManager's wait
	/// list at m_WaitId, so the countdown and the stored wait agree; rows that are not counting are
	/// ignored.
	/// </summary>
	public void SkipTime() {
		if (!m_IsCountingTime) {
			return;
		}
		m_RevisitTime = GameController.GetNowTime();
		CustomerManager.sInstance.m_CustomerWaitTimeList[m_WaitId] = GameController.GetNowTime();
	}

	/// <summary>
	/// For a skip-all, the logged count is the number of rows under StartPoint/ScrollObj that are
	/// counting down with a positive max time; a single skip logs 1.
	/// </summary>
	public override void SendSkipTimeActionLog(bool isSkipAll, string useRuby) {
		int waitingCustomerNum = 0;
		if (isSkipAll) {
			Transform parent = UIController.GetDialog<OrderLineDialog>("DialogOrderLine").transform.FindChild("StartPoint/ScrollObj");
			if (parent != null) {
				foreach (Transform target in parent) {
					var controller = target.GetComponent<OrderLineDialogBase>();
					if (controller != null && controller.m_IsCountingTime && controller.m_RevisitMaxTime > 0L) {
						waitingCustomerNum++;
					}
				}
			}
		} else {
			waitingCustomerNum = 1;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_visitor.ToString(), string.Empty, string.Empty, waitingCustomerNum, useRuby);
	}

	public Customer.CUSTOMER_ID GetCustomerId() {
		if (m_Customer == null) {
			return Customer.CUSTOMER_ID.NONE;
		}
		return m_Customer.CustomerId;
	}

	/// <summary>
	/// Negative order ids are ignored and leave the row unchanged; otherwise the order's fields,
	/// rarity and up to two order items are loaded before the children are laid out.
	/// </summary>
	public void SetOrderLineMenu(OrderShopModel.CustomerData order)	{
		if (order.OrderId < 0) {
			return;
		}
		CustomerCatSetting.InnerClass customerCatSetting = GameController.sInstance.CustomerCatSetting.GetParam(order.CustomerId);
		m_Island2CharaManager = order;
		m_OrderId = order.OrderId;
		m_CustomerId = order.CustomerId;
		m_Rarity = customerCatSetting.Rarity;
		m_MovingFlag = false;
		m_IsCountingTime = false;
		OrderListIsland2 sOrderListIsland = GameController.sInstance.OrderListIsland2;
		m_OrderItem.Clear();
		m_OrderItemCount.Clear();
		OrderListIsland2.InnerClass inner = sOrderListIsland.Param[m_OrderId];
		// Each order has two item slots; empty slots (ItemList.NONE) are skipped, so m_OrderItem
		// ends up with 0, 1 or 2 entries.
		for (int orderItemIndex = 0; orderItemIndex < 2; orderItemIndex++) {
			ItemList item = inner.GetOrderItem(orderItemIndex);
			if (item != ItemList.NONE) {
				m_OrderItem.Add(item);
				m_OrderItemCount.Add(inner.GetOrderItemCount(orderItemIndex));
			}
		}
		SetUpBackgroundColor();
		if (CustomerManager.sInstance.IsCustomerWaitingWelcome(order.CustomerId)) {
			m_HideObjects.gameObject.SetActive(true);
			m_NormalObjects.gameObject.SetActive(false);
		} else {
			m_HideObjects.gameObject.SetActive(false);
			m_NormalObjects.gameObject.SetActive(true);
			// The nested name checks act as a switch: each known name falls through to its own
			// block after the inner ifs close, and unknown names hit the innermost continue and
			// are left as they are.
			foreach (Transform ts in m_NormalObjects) {
				string childName = ts.name;
				if (!(childName == "ButtonByeBye")) {
					if (!(childName == "ButtonOK")) {
						if (!(childName == "Exp")) {
							if (!(childName == "NyanCoin")) {
								if (!(childName == "Item_0")) {
									if (!(childName == "Item_1")) {
										if (!(childName == "Timer")) {
											if (!(childName == "Title")) {
												if (!(childName == "MainLight")) {
													if (!(childName == "CatParent")) {
														if (!(childName == "New")) {
															if (!(childName == "SpecialItems")) {
																continue;
															}
															// SpecialItems: each raw special item is wrapped in
															// an OrderSpecialPresentModel before being handed to
															// the base setup.
															List<OrderSpecialPresentModel> specials = new List<OrderSpecialPresentModel>();
															for (int j = 0; j < order.SpecialItems.Count; j++) {
																specials.Add(new OrderSpecialPresentModel(order.SpecialItems[j]));
															}
															SetOrderLineMenuSpecialItem(specials);
															continue;
														}
														// New: the badge shows only while the cat has a
														// welcome message key and that message has not been
														// shown yet.
														if (CustomerBookManager.sInstance.HasWelcomeMessaged(order.CustomerId) || string.IsNullOrEmpty(GameController.sInstance.CustomerCatSetting.GetParam(order.CustomerId).WelcomeMessageKey)) {
															ts.gameObject.SetActive(false);
														} else {
															ts.gameObject.SetActive(true);
														}
														continue;
													}
													// CatParent: the rank is read here, so
													// IsRareNewCommer only works after this child has
													// been set up.
													if (m_Customer != null) {
														UnityEngine.Object.Destroy(m_Customer.gameObject);
														m_Customer = null;
													}
													if (m_Customer == null){
														m_Rank = CustomerBookManager.sInstance.GetRank(order.CustomerId);
														if (CustomerManager.sInstance.IsCustomerWaitingWelcome(order.CustomerId)){
															m_Customer = Customer.CreateUI(order.CustomerId, true);
														}else{
															m_Customer = Customer.CreateUI(order.CustomerId, false);
														}
														m_Customer.transform.parent = ts;
														m_Customer.transform.localPosition = new Vector3(0f, 0f, 0f);
														// The negative x scale mirrors the character
														// horizontally at 85 times size.
														m_Customer.transform.localScale = new Vector3(-85f, 85f, 1f);
														ts.gameObject.SetActive(true);
													}
													continue;
												}
												// MainLight appears only for CELEB cats.
												switch (m_Rarity) {
												case Customer.RARITY.CELEB:
													ts.gameObject.SetActive(true);
													break;
												default:
													ts.gameObject.SetActive(false);
													break;
												}
												continue;
											}
											// Title: a missing serif key falls back to
											// SAMPLE_SERIOUS, and CELEB cats get a darker text
											// colour than the rest.
											ts.gameObject.SetActive(true);
											TextMeshHelper helper = ts.GetComponent<TextMeshHelper>();
											if (string.IsNullOrEmpty(order.SerifKey)) {
												helper.SetTextByKeyString("SAMPLE_SERIOUS", true);
											} else {
												helper.SetTextByKeyString(order.SerifKey, true);
											}
											switch (m_Rarity) {
											case Customer.RARITY.CELEB:
												helper.SetColor(new Color32(192,129,66,255));
												break;
											default:
												helper.SetColor(new Color32(213,156,100,255));
												break;
											}
											continue;
										}
										// Timer is hidden in the order view; ShowTimerUI turns it
										// back on for waiting and moving rows.
										ts.gameObject.SetActive(false);
										continue;
									}
									// Item_1 is filled only when a second item exists, for example
									// when the order has both slots set.
									if (1 < m_OrderItem.Count) {
										SetUpItem(ts, 1);
									}else{
										ts.gameObject.SetActive(false);
									}
									continue;
								}
								SetUpItem(ts, 0);
								continue;
							}
							ts.gameObject.SetActive(true);
							SetUpMoney(m_Island2CharaManager.NyanCoinCount);
							continue;
						}
						ts.gameObject.SetActive(true);
						SetUpExp(sOrderListIsland.Param[m_OrderId].ExperiencePoint);
						continue;
					}
					ts.gameObject.SetActive(true);
					continue;
				}
				if (CustomerManager.sInstance.IsCustomerWaitingWelcome(order.CustomerId)) {
					ts.gameObject.SetActive(false);
				} else {
					ts.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// The bonus is the facility magnification times the coin count, rounded up: 120 coins at 0.25
	/// gives a bonus of 30 and a total of 150, shown as a blink between "150" and "(＋30)". With no
	/// bonus, the total is shown as static text, in the event colour if a coin event is active.
	/// </summary>
	private void SetUpMoney(int money) {
		bool isCoinEventActive = OrderCoinExpController.I.IsCoinEventEnable(m_OrderId, 2);
		int bonus = Mathf.CeilToInt(FacilityEnhanceUtil.GetIsland2OrderMagnification(m_OrderId) * (float)money);
		int totalMoney = money + bonus;
		// The up arrow is shown exactly when a non-zero bonus is shown.
		m_UI.m_MoneyUpArrow.SetActive(bonus != 0 ? true : false);
		m_UI.m_NyanCoin.OutlineColor = NORMAL_OUTLINE_COLOR;
		if (bonus == 0) {
			m_UI.m_NyanCoin.SetColor(!isCoinEventActive ? ColorTable.ORDERLINE.NORMAL_MONEY : ColorTable.ORDERLINE.INCREASE_MONEY);
			m_UI.m_NyanCoin.SetText(Util.Number2StringComma(totalMoney));
			m_UI.m_NyanCoin.SetCharacterSize(MONEY_TEXT_SIZE);
		} else {
			List<TextMeshHelper.BlinkParam> list = new List<TextMeshHelper.BlinkParam>();
			list.Add(new TextMeshHelper.BlinkParam(Util.Number2StringComma(totalMoney), !isCoinEventActive ? ColorTable.ORDERLINE.BONUS_MONEY : ColorTable.ORDERLINE.INCREASE_MONEY, MONEY_TEXT_SIZE));
			list.Add(new TextMeshHelper.BlinkParam("(＋" + Util.Number2StringComma(bonus) + ")", ColorTable.ORDERLINE.BONUS_MONEY, BONUS_TEXT_SIZE));
			m_UI.m_NyanCoin.StartBlink(list);
		}
	}

	private void SetUpExp(int exp) {
		m_UI.m_Exp.OutlineColor = NORMAL_OUTLINE_COLOR;
		m_UI.m_Exp.SetColor(!OrderCoinExpController.I.IsExpEventEnable(m_OrderId, 2) ? ColorTable.ORDERLINE.NORMAL_EXP : ColorTable.ORDERLINE.INCREASE_EXP);
		m_UI.m_Exp.SetText(Util.Number2StringComma(exp));
	}

	/// <summary>
	/// Puts the row into countdown: ButtonReleased and ShortageButton then offer the ruby skip, and
	/// rarity is reset so the background uses the default colour.
	/// </summary>
	public override void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime) {
		m_WaitId = id;
		m_RevisitTime = revisitTime;
		m_RevisitMaxTime = maxRevisitTime;
		m_IsCountingTime = true;
		m_MovingFlag = false;
		m_ShortageButton.SetActive(true);
		m_Rarity = Customer.RARITY.NONE;
		SetUpBackgroundColor();
		ShowTimerUI();
	}

	/// <summary>
	/// Puts the row into the moving state with a full meter and the ORDERLINEMOVE text; the
	/// shortage button is hidden because there is no wait to skip.
	/// </summary>
	public override void SetOrderLineMove() {
		m_IsCountingTime = false;
		m_MovingFlag = true;
		m_ShortageButton.SetActive(false);
		m_Rarity = Customer.RARITY.NONE;
		SetUpBackgroundColor();
		ShowTimerUI();
		m_TimerMeter.scale = Vector2.one;
		m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE", false, true));
	}

	/// <summary>
	/// RARE and the default case use the same colour, so only CELEB rows stand out.
	/// </summary>
	private void SetUpBackgroundColor() {
		exSpriteBorder background = transform.GetComponent<exSpriteBorder>();
		switch (m_Rarity) {
		case Customer.RARITY.RARE:
			background.color = new Color32(255, 251, 227, 255);
			break;
		case Customer.RARITY.CELEB:
			background.color = new Color32(255, 226, 31, 255);
			break;
		default:
			background.color = new Color32(255, 251, 227, 255);
			break;
		}
	}

	/// <summary>
	/// Skips every active row of this type under the same parent, this one included; each SkipTime
	/// still ignores rows that are not counting.
	/// </summary>
	public override void SkipTimeAll() {
		foreach (Transform child in base.transform.parent) {
			OrderLineDialogIsland2Cat component = child.GetComponent<OrderLineDialogIsland2Cat>();
			if (component != null && child.gameObject.activeSelf) {
				component.SkipTime();
			}
		}
	}

	/// <summary>
	/// True only for a cat whose book rank is still LOCK and whose rarity is RARE or CELEB; false
	/// when no character has been created.
	/// </summary>
	public bool IsRareNewCommer() {
		if (IsNewCommer() && m_Customer != null) {
			CustomerCatSetting.InnerClass innerClass = GameController.sInstance.CustomerCatSetting.GetParam(m_Customer.CustomerId);
			if (innerClass.Rarity == Customer.RARITY.RARE || innerClass.Rarity == Customer.RARITY.CELEB) {
				return true;
			}
		}
		return false;
	}

	private bool IsNewCommer() {
		return m_Rank == CustomerCatBookSetting.RANK.LOCK;
	}

	/// <summary>
	/// Timer layout: only Lines, MemoTitle and Timer stay visible, and every other child is hidden.
	/// </summary>
	protected override void ShowTimerUI() {
		SetUpBackgroundColor();
		m_HideObjects.gameObject.SetActive(false);
		m_NormalObjects.gameObject.SetActive(true);
		foreach (Transform ts in m_NormalObjects) {
			string childName = ts.name;
			if (!(childName == "Lines")) {
				if (!(childName == "MemoTitle")) {
					if (!(childName == "Timer")) {
						ts.gameObject.SetActive(false);
						continue;
					}
				}
			}
			ts.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Inspector-assigned text and arrow used by SetUpMoney and SetUpExp.
	/// </summary>
	[Serializable]
	public class UI {
		public TextMeshHelper m_NyanCoin;

		public TextMeshHelper m_Exp;

        public GameObject m_MoneyUpArrow;
	}
}
