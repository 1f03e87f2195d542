/*
 * Dialog asking whether to spend one event-facility ticket to flag a free reservation slot as a
 * fever item. SetDialog must run first: it finds the facility manager, stores the ticket item and
 * fills the count, title and description. On OK with a blank slot and a held ticket, one ticket is
 * removed, the slot flagged, the reserve frame refreshed and the dialog closed; otherwise the
 * dialog closes and, if no tickets remain, the buy-ticket dialog opens.
 */
using UnityEngine;

public class UseEventFacilityTicketDialog : DialogBase
{
	public TextMesh ticketTextMesh;
	public TextMeshHelper titleText;
	public TextMeshHelper decsriptionText;

	public Transform	useButton;

	private SaveDataModel_2 m_SaveData = null;
	/// <summary>
	/// Blocks a second ticket from being spent if OK is released again while the dialog closes;
	/// Clear resets it when the dialog finishes opening.
	/// </summary>
	private bool m_IsPushOkButton = false;

	private EventFacilityUI m_EventFacilityUI = null;
	private EventFacilityManager m_EventFacility = null;

	private ItemList	m_TicketItem = ItemList.NONE;

	private void Clear()
	{
		m_IsPushOkButton = false;
	}

	protected override void StartOpen()
	{
		m_SaveData = SaveDataManager.GetSaveData();
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		Clear();
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return	false;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// ボタン名で分岐
		switch(iButton.name)
		{
		case "ButtonOK":
			if(m_IsPushOkButton == false)
			{
				var waitItem = m_EventFacility.GetBlankWaitItem();
				// With tickets held but no blank slot, this falls to the else branch, which just
				// closes the dialog because the buy dialog opens only at zero tickets.
				if(waitItem != null && PlayerController.GetItemCount(m_TicketItem) > 0)
				{
					// ここでチケット消費して
					if(PlayerController.AddItemCount(m_TicketItem, -1))
					{
						TutorialController.OnTapEventFacilityTicketUse(gameObject);

						m_IsPushOkButton = true;

						// The slot is flagged only after the ticket removal reports success.
						waitItem.isFeverItem = true;

						if(m_EventFacilityUI != null)
						{
							m_EventFacilityUI.UpdateReserveFrame();
						}

						UIController.CloseDialog(name, delegate()
						                         {
							TutorialController.OnTapPopupItem("Reserve/Ticket");

						});
					}
				}
				else
				{
					UIController.CloseDialog(name, delegate()
					{
					    // チケット足りなければチケット購入ダイアログ
						if(PlayerController.GetItemCount(m_TicketItem) <= 0)
						{
							UIController.OpenBuyEventFacilityTicketDialog(m_EventFacilityUI, m_EventFacility.gameObject, m_TicketItem);
						}
					});
				}
			}
			break;

		case "CloseButton":
			UIController.CloseDialog(name);

			TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_USE_CLOSE);
			break;
		}
	}

	public void SetDialog(EventFacilityUI ui, GameObject manager, ItemList item)
	{
		// On either early return the earlier fields stay as they were, and pressing OK later
		// relies on m_EventFacility having been set here.
		if(manager == null)
		{
			return;
		}

		m_EventFacility = manager.GetComponent<EventFacilityManager>();

		if(m_EventFacility == null)
		{
			return;
		}

		m_EventFacilityUI = ui;

		m_TicketItem = item;

		// チケットの所持数
		int haveTicketCount = PlayerController.GetItemCount(m_TicketItem);

		// 表示
		if(ticketTextMesh != null)
		{
			// Concatenating with an empty string yields the decimal count, e.g. 3 becomes "3".
			ticketTextMesh.text = string.Empty + haveTicketCount;
		}

		// アイテム名挿入
		if(titleText != null)
		{
			// The localized format string receives the item's localized name, looked up by the
			// enum name.
			string titleAfterText = string.Format(GameString.GetString("EVENT_FACILITY_TICKET_USE"),
                                                  GameString.GetString(item.ToString()));

			titleText.SetText(titleAfterText);
		}

		if(decsriptionText != null)
		{
            string titleAfterText = string.Format(GameString.GetString("EVENT_FACILITY_TICKET_USE_DESC"),
                                                  GameString.GetString(item.ToString()));

			decsriptionText.SetText(titleAfterText);
		}
	}


}
