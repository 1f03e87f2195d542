/// <summary>
/// The own island's menu, opened from its island on the island map: its island decoration shop and island name buttons
/// open their dialogs as the HUD's buttons do ("Dialog" + the button's name); its close button closes it.
/// </summary>
public class MyIslandMenuDialog : DialogBase
{
	protected override void Update()
	{
		base.Update();
		this.CheckTouch();
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.name == "CloseButton")
		{
			UIController.CloseDialog(base.name, null);
			return;
		}
		UIController.sInstance.Open(iButton);
	}
}
