/*
 * Confirms buying an event facility ticket with ruby. SetDialog must run first to bind the
 * facility and fill in the price and description. OK then closes the dialog, and the close
 * callback starts the ruby check, whose result arrives in OnPurchaseFinished.
 */
using System;
using UnityEngine;

public class BuyEventFacilityTicketDialog : DialogBase
{
    public TextMesh ticketPriceTextMesh;

    public TextMeshHelper descriptionText;

    private SaveDataModel_2 m_SaveData;

    /// <summary>
    /// Stops repeated OK presses from starting a second purchase; Clear sets it back to false in
    /// FinishOpen.
    /// </summary>
    private bool m_IsPushOkButton;

    private EventFacilityUI m_EventFacilityUI;

    private EventFacilityManager m_EventFacility;

    public override void ButtonReleased(ButtonManager iButton)
    {
        string name = iButton.name;
        switch (name)
        {
            case "ButtonOK":
                // Does nothing until SetDialog has bound a facility and the ticket item has
                // parameters. The request starts only after the dialog has finished closing.
                if (!this.m_IsPushOkButton && this.m_EventFacility != null)
                {
                    ItemListParam.InnerClass itemParam = GameController.GetItemParam(this.m_EventFacility.ticketItem);
                    if (itemParam != null)
                    {
                        this.m_IsPushOkButton = true;
                        UIController.CloseDialog(base.name, delegate
                        {
                            WebRequest.sInstance.CheckRuby(UseRubyType.buy_doubleup_ticket.ToString(), itemParam.Ruby.ToString(), this.m_EventFacility.ticketItem, false, new Action<bool>(this.OnPurchaseFinished));
                        });
                    }
                }
                break;

            case "CloseButton":
                UIController.CloseDialog(base.name, null);
                break;
        }
    }

    private void Clear()
    {
        this.m_IsPushOkButton = false;
    }

    protected override void StartOpen()
    {
        this.m_SaveData = SaveDataManager.GetSaveData();
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
        this.Clear();
    }

    protected override void Opened()
    {
        this.CheckTouch();
    }

    protected override void StartClose()
    {
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        base.gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    /// <summary>
    /// Returns early when manager is null, keeping the previous facility, or when manager has no
    /// EventFacilityManager, leaving the facility null. The price shown comes from item, while OK
    /// charges for m_EventFacility.ticketItem.
    /// </summary>
    public void SetDialog(EventFacilityUI ui, GameObject manager, ItemList item)
    {
        if (manager == null)
        {
            return;
        }
        this.m_EventFacility = manager.GetComponent<EventFacilityManager>();
        if (this.m_EventFacility == null)
        {
            return;
        }
        this.m_EventFacilityUI = ui;
        ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
        if (itemParam != null)
        {
            if (this.ticketPriceTextMesh != null)
            {
                this.ticketPriceTextMesh.text = string.Empty + itemParam.Ruby;
            }
            if (this.descriptionText != null)
            {
                string descriptionFormat = GameString.GetString("EVENT_FACILITY_TICKET_BUY", false, true);
                // For example, with Ruby 30, argument 0 is "30" and argument 1 is the localized
                // string looked up by the item's enum name.
                string description = string.Format(descriptionFormat, string.Empty + itemParam.Ruby, GameString.GetString(item.ToString(), false, true));
                this.descriptionText.SetText(description);
            }
        }
    }

    /// <summary>
    /// On failure nothing happens. On success, a blank wait item, if one exists, becomes a fever
    /// item after the tutorial hook runs, and the reserve frame is refreshed even when no blank
    /// item was found.
    /// </summary>
    private void OnPurchaseFinished(bool isSuccess)
    {
        if (isSuccess)
        {
            EventFacilityWaitItem blankWaitItem = this.m_EventFacility.GetBlankWaitItem();
            if (blankWaitItem != null)
            {
                TutorialController.OnTapEventFacilityTicketUse(base.gameObject);
                blankWaitItem.isFeverItem = true;
            }
            if (this.m_EventFacilityUI != null)
            {
                this.m_EventFacilityUI.UpdateReserveFrame();
            }
        }
    }
}
