/*
 * Minimal dialog with no open or close work: it checks touch while open, deactivates itself when
 * closed, reports money as disabled, and closes on "CloseButton".
 */
using UnityEngine;

public class FacilityEnhanceHintDialog : DialogBase
{
	protected override void StartOpen()
	{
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
		base.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if ("CloseButton" == iButton.name)
		{
			UIController.CloseDialog(base.name, null);
		}
	}
}
