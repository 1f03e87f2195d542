/*
 * Point event notice that closes on its close button; once closed, it hides itself and runs a
 * callback supplied by the caller.
 */
using UnityEngine;

public class ExplorerPointEventDialog : DialogBase
{
    public System.Action m_OnClose;


    public void SetCallback(System.Action onClose)
    {
        m_OnClose = onClose;
    }

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);	
			break;
		}
	}

    protected override void Open() { }
    protected override void FinishOpen() { }

    protected override void Opened()
    {
        CheckTouch();
    }

    protected override void StartClose() { }
    protected override void Close() { }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);

        // The callback runs at most once per SetCallback; clearing it stops a later close from
        // firing it again.
        if (m_OnClose != null)
        {
            m_OnClose();
            m_OnClose = null;
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
