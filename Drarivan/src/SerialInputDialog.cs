using UnityEngine;

#region InputDialog
/// <summary>
/// Dialog to enter a serial code ("DialogSerialInput", opened from the settings): the code goes to the server with
/// the campaign it belongs to, and what the code grants waits in the present box.
/// </summary>
public class SerialInputDialog : DialogBase {
	/// <summary>
	/// The campaign the codes entered here belong to, as set on the prefab.
	/// </summary>
	public int m_CampaignId = 1;

	public Keyboard m_SerialInputButton;

	private Keyboard m_CurrentKeyboard;

	protected override void StartOpen()
	{
		m_SerialInputButton.Clear();
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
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

	public override void ButtonReleased( ButtonManager iButton )
	{
		switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialog (name, null);
			break;
		case "SerialInputButton":
			m_CurrentKeyboard = m_SerialInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(
				(result, text) =>
			{
				m_CurrentKeyboard = null;
			} );
			break;
		case "SendButton":
			SendCode();
			break;
		}
	}

	/// <summary>
	/// A taken code closes the dialog and fetches the present list, so the box and its mark show the new presents;
	/// a refused one keeps the dialog open for another try.
	/// </summary>
	public void SendCode()
	{
		WebRequest.sInstance.InputSerialCode(m_CampaignId, m_SerialInputButton.GetText(), () => {
			UIController.CloseDialog (name, null);
			WebRequest.sInstance.GetPresentList();
		}, () => {
			m_SerialInputButton.Clear();
		});
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
#endregion InputDialog
