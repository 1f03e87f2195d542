/*
 * A hint dialog that Setup switches between a rod-box variant and a shop variant, each showing its
 * own icon and localized text. The close button closes it by name, and FinishClose deactivates the
 * object.
 */
using UnityEngine;

public class RodHintDialog : DialogBase {

	public TextMeshHelper Text;
	public GameObject m_ShopIcon;
	public GameObject m_RodBoxIcon;

	
	public override void ButtonReleased( ButtonManager iButton )
	{
		switch( iButton.name )
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		}
	}
	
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

	public void Setup(RodHintType type)
	{
		switch (type) 
		{
		case RodHintType.RODBOX:
			m_RodBoxIcon.SetActive (true);
			m_ShopIcon.SetActive(false);
			Text.SetTextByKeyString("HINT_ROD1", true, string.Empty);
			break;
		case RodHintType.SHOP:
			m_RodBoxIcon.SetActive (false);
			m_ShopIcon.SetActive(true);
			Text.SetTextByKeyString("HINT_ROD2", true, string.Empty);
			break;
		// Any other hint type leaves icons and text as they were, so a reused dialog keeps its
		// previous setup.
		default:
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
