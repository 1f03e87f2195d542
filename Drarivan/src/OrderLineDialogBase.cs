/*
 * Shared base for one row of the order-line dialog. It holds the row's ordered items, their counts
 * and the revisit timer, and it fills item slots and gift slots from them. Update counts down to
 * m_RevisitTime each frame while m_IsCountingTime is set, and when time runs out it puts the row
 * into the moving state. Subclasses fill the lists and call the timer setup through the virtual
 * hooks, which are empty here. m_OrderItem and m_OrderItemCount must be filled together so that
 * they stay index-aligned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderLineDialogBase : MonoBehaviour
{
	[Serializable]
	protected class UIParts
	{
		public Transform SpecialBase;

		public List<Transform> SpecialItems;
	}

	/// <summary>
	/// Parallel to m_OrderItemCount: entry i here is the item, and entry i there is how many of it
	/// the order asks for.
	/// </summary>
	protected List<ItemList> m_OrderItem = new List<ItemList>();

	protected List<int> m_OrderItemCount = new List<int>();

	public int m_OrderId;

	/// <summary>
	/// Full length of a wait. Update divides by it to turn the remaining time into the meter ratio.
	/// </summary>
	public long m_RevisitMaxTime = 300L;

	protected Color NORMAL_OUTLINE_COLOR = Color.clear;

	protected Color NORMAL_TITLE_COLOR = new Color(0.757f, 0.714f, 0.647f);

	protected Color NORMAL_PAPER_COLOR = Color.white;

	protected Color INCREASE_TEXT_COLOR = new Color(1f, 0.267f, 0.447f);

	protected Color DEFAULT_SHOP_LABEL_COLOR_BLUE = new Color(0.3019608f, 0.76862746f, 1f, 1f);

	protected Color DEFAULT_SHOP_LABEL_COLOR_RED = new Color(1f, 0.38431373f, 0.57254905f, 1f);

	protected Color EVENT_SHOP_LABEL_COLOR = new Color(1f, 0.5882353f, 0.28235295f, 1f);

	public Customer.RARITY m_Rarity;

	[SerializeField]
	protected TextMeshHelper m_TimerTextMesh;

	[SerializeField]
	protected exSpriteBorder m_TimerMeter;

	[SerializeField]
	protected GameObject m_ShortageButton;

	public exSpriteAnimation m_CatAnimation;

	public Transform m_CatOptionList;

	public bool m_IsCountingTime;

	/// <summary>
	/// Moment the wait ends. GetDiffTime measures the time left against it, and a skip sets it to
	/// the current time.
	/// </summary>
	public long m_RevisitTime;

	protected bool m_MovingFlag;

	/// <summary>
	/// Slot in ShopLineManager's wait list that this row is counting against. Update resets it to
	/// -1 once the countdown ends.
	/// </summary>
	protected int m_WaitId = -1;

	protected OrderIsland1CatManager m_Island1CharaManager;

	protected OrderShopModel.CustomerData m_Island2CharaManager;

	private bool m_FlashFlag;

	public exSpriteAnimation m_FlashAnimation;

	[SerializeField]
	protected UIParts m_UIParts;

	public virtual void ButtonReleased(ButtonManager iButton)
	{
	}

	/// <summary>
	/// While counting, the meter shows the elapsed fraction and the text shows the time left. For
	/// example, with max 300 and 120 left, the ratio is (300 - 120) / 300 = 0.6, so the meter's
	/// x-scale is 0.6.
	/// </summary>
	protected void Update()
	{
		if (m_IsCountingTime)
		{
			long diffTime = GetDiffTime();
			float elapsedRate = (float)(m_RevisitMaxTime - diffTime) / (float)m_RevisitMaxTime;
			// When no time is left the ratio reaches or passes 1. It is held at 1 so the meter
			// never grows past full width.
			m_TimerMeter.scale = new Vector2((!(elapsedRate < 1f)) ? 1 : elapsedRate, 1f);
			m_TimerTextMesh.SetText(GameController.sInstance.ConvertTimer((int)diffTime));
			// End of the wait: the row switches to the moving text, hides the shortage button and
			// stops counting. It ends in the same state that SetOrderLineMove sets in the
			// subclass.
			if (diffTime <= 0)
			{
				m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE"));
				m_ShortageButton.SetActive(false);
				m_IsCountingTime = false;
				m_MovingFlag = true;
				m_WaitId = -1;
			}
		}
	}

	/// <summary>
	/// Plays one flash after a random delay of 0.5 to 3 seconds, then hides it again after 0.4
	/// seconds. m_FlashFlag stays true for the whole run.
	/// </summary>
	private IEnumerator FlashAnimation()
	{
		m_FlashFlag = true;
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 3f));
		m_FlashAnimation.gameObject.SetActive(true);
		m_FlashAnimation.Play("FlashAnimation");
		yield return new WaitForSeconds(0.4f);
		m_FlashAnimation.gameObject.SetActive(false);
		m_FlashFlag = false;
	}

	/// <summary>
	/// Negates GameController's difference, so the result reads as time remaining: a positive value
	/// means the wait is still running, and zero or below means it is over.
	/// </summary>
	public long GetDiffTime()
	{
		return -GameController.GetDiffTime(m_RevisitTime);
	}

	public virtual void SkipTime()
	{
	}

	public virtual void SkipTimeAll()
	{
	}

	public virtual void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
	}

	public virtual void SetOrderLineMenu(OrderIsland1CatManager order)
	{
	}

	public virtual void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime)
	{
	}

	public virtual void SetOrderLineMove()
	{
	}

	protected virtual void ShowTimerUI()
	{
	}

	private bool IsFlowerBedOrder(ItemList item)
	{
		return GameController.TryGetItemByName(item.ToString(), out var param) && param.ShopType == ShopType.FLOWER;
	}

	/// <summary>
	/// Shows slot i with the icon and count of order entry i, so i must be valid in both lists. The
	/// check mark appears when the player holds at least the ordered count, for example 3 held
	/// against 2 ordered.
	/// </summary>
	protected void SetUpItem(Transform child, int i)
	{
		child.gameObject.SetActive(true);
		child.GetComponent<ItemIconSprite>().SetSprite(m_OrderItem[i]);
		child.FindChild("Count").GetComponent<TextMeshHelper>().SetText($"{m_OrderItemCount[i]}");
		child.FindChild("Check").gameObject.SetActive(PlayerController.GetItemCount(m_OrderItem[i]) >= m_OrderItemCount[i]);
	}

	/// <summary>
	/// Fills the gift slots from datas in order. giftIndex walks datas and i walks the slots, so skipped
	/// gifts do not use up a slot.
	/// </summary>
	protected void SetOrderLineMenuSpecialItem(List<OrderSpecialPresentModel> datas)
	{
		m_UIParts.SpecialBase.gameObject.SetActive(true);
		// Item table indexed directly by item id. Gift ids and the cast item enum are both used as
		// indices into it.
		ItemListParam.InnerClass[] param = GameController.sInstance.m_ItemList.Param;
		int giftIndex = 0;
		for (int i = 0; i < m_UIParts.SpecialItems.Count;)
		{
			Transform slot = m_UIParts.SpecialItems[i];
			// Gifts from the Xmas 2015 event are dropped while that event is off. Only giftIndex
			// advances here, so the same slot takes the next gift.
			if (giftIndex < datas.Count && ItemGetCountEventUtil.IsXmas2015Item(datas[giftIndex].m_ItemId) && !ItemGetCountEventUtil.IsXmas2015EventEnable())
			{
				giftIndex++;
				continue;
			}
			// Once the gifts run out, or a gift has id -1, the slot is hidden. Both indices still
			// advance below.
			if (datas.Count <= giftIndex || datas[giftIndex].m_ItemId == -1)
			{
				slot.gameObject.SetActive(false);
			}
			else
			{
				slot.gameObject.SetActive(true);
				OrderSpecialPresentModel orderSpecialPresentModel = datas[giftIndex];
				ItemList itemList = param[orderSpecialPresentModel.m_ItemId].ObjectName;
				Transform itemTrans = slot.FindChild("Item");
				ItemIconSprite icon = itemTrans.GetComponent<ItemIconSprite>();
				if (!orderSpecialPresentModel.m_IsHideIcon)
				{
					ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList);
					// For a puzzle piece the player already has enough of to complete its puzzle
					// (at least divCnt), the icon switches to the exchange piece.
					if (itemParam != null && itemParam.ShopType == ShopType.PUZZLE_PIECE)
					{
						PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
						foreach (PuzzleParam.Param param2 in puzzleParam.Params)
						{
							if (!(param2.pieceID != itemList) && PlayerController.GetItemCount(itemList) >= param2.divCnt)
							{
								itemList = ItemList.PUZZLE_EXCHANGE_PIECE;
								break;
							}
						}
					}
					icon.SetSprite(itemList, new Vector2(60f, 60f));
				}
				else
				{
					// Gifts flagged to hide their icon show a present box in place of the item.
					icon.SetImage("PresentBoxRed", new Vector2(50f, 50f));
				}
				icon.SetOffset(Vector2.zero);
				slot.FindChild("Item_Coin").gameObject.SetActive(value: false);
				// Looked up after any puzzle swap, so it reads the shown item's event id rather
				// than the gift's.
				int eventId = GameController.sInstance.m_ItemList.Param[(int)itemList].EventId;
				// Event items get the event label colour, with the "Item" child shown on the label.
				if (0 < eventId)
				{
					slot.GetComponent<exSprite>().color = EVENT_SHOP_LABEL_COLOR;
					icon.SetScale(new Vector2(57f, 57f));
					itemTrans.gameObject.SetActive(value: true);
				}
				else if (i == 0)
				{
					slot.GetComponent<exSprite>().color = DEFAULT_SHOP_LABEL_COLOR_BLUE;
				}
				else
				{
					slot.GetComponent<exSprite>().color = DEFAULT_SHOP_LABEL_COLOR_RED;
				}
			}
			giftIndex++;
			i++;
		}
	}
}
