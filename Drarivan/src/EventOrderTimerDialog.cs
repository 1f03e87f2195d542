/*
 * A minimal dialog with one button: CloseButton closes it by name. When closing finishes, the
 * dialog deactivates itself and then invokes m_onComplete if it is set. Money display is off, and
 * Setup and the remaining open and close hooks do nothing.
 */
using UnityEngine;

public class EventOrderTimerDialog : DialogBase
{
    private System.Action m_onComplete;

    //======================================================
    // Public
    //======================================================

    public override bool IsMoneyEnable()
    {
        return false;
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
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
        gameObject.SetActive(false);

        if (m_onComplete != null)
        {
            // The callback runs after the object has been deactivated.
            m_onComplete();
        }
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(name, null);
                break;
        }
    }

    public void Setup()
    {

    }
}
