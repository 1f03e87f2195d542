/*
 * Dialog that shows the player's current fishing boat in its broken state. SetUp fills the boat
 * sprite and the hint icon from FisheryController's boat in use. The close button closes the
 * dialog through UIController and notifies the RepairFishery tutorial if it has not ended.
 * FinishClose clears the stored item and hides the object.
 */
using UnityEngine;

public class DialogFisheryBoatBroken : DialogBase
{
	[SerializeField] private exSprite				m_BoatIcon;
	[SerializeField] private TextMeshHelper			m_Price;
	[SerializeField] private SoundManager.SE		m_OpenSE;
	[SerializeField] private exAtlas				m_Atlas;

	private ItemList								m_BoatItem		= ItemList.NONE;

	// ----------------------------------------------
	// protected method

	protected override void StartOpen() {}
	protected override void Open() {}
	protected override void FinishOpen() {}

	/// <summary>
	/// CheckTouch runs once the open sequence has finished.
	/// </summary>
	protected override void Opened()
	{
		// 閉じる
		this.CheckTouch();
	}

	protected override void StartClose() {}
	protected override void Close() {}

	protected override void FinishClose()
	{
		// Clearing the item means a reopened dialog does not keep the previous boat.
		m_BoatItem		= ItemList.NONE;

		this.gameObject.SetActive(false);
	}

	// ----------------------------------------------
	// public method

    public override void ButtonReleased(ButtonManager iButton)
    {
		switch(iButton.name)
		{
			// Only the button named CloseButton is handled; every other button name is ignored.
			case "CloseButton":
			{
				UIController.CloseDialog(this.name);

				if (TutorialController.IsTutorialEnd("RepairFishery") == false)
	            {
	                Tutorial_RepairFishery.OnCloseDialog();
	            }
			}
			break;
		}
    }

	public	void		SetUp()
	{
		// 手持ちの漁船を表示する

		ItemList usingBoat = FisheryController.sInstance.m_UsingBoat;

		// With no boat in use, both icons keep whatever they showed before.
		if (usingBoat != ItemList.NONE)
		{
			// 漁船
			ItemIconSprite boatIcon = this.transform.FindChild("BoatSprite").GetComponent<ItemIconSprite>();
			// The broken image name is the enum name plus "_BROKEN".
			boatIcon.SetImage(usingBoat.ToString() + "_BROKEN");
			boatIcon.SetColor(new Color32(255, 255, 255, 255));

			// 右下召喚アイコン
			ItemIconSprite callIcon = this.transform.FindChild("Hint/Sprite").GetComponent<ItemIconSprite>();
			callIcon.SetSprite(usingBoat);
			callIcon.SetColor(new Color32(255, 255, 255 ,255));
		}
	}

	/// <summary>
	/// Reads the repair time of the boat now in use, not the item argument, and writes it formatted
	/// into Info/Time/CounterFont.
	/// </summary>
	private	void		SetTimer(ItemList item)
	{
		Transform info						= this.transform.FindChild("Info");
		FisheryBoatParam.Param boatParam	= FisheryController.sInstance.GetUsingBoatParamByName();
		string time							= UIUtility.ConvertTime(boatParam.RepairTime, true);
		TextMeshHelper infoTimer			= info.FindChild("Time/CounterFont").GetComponent<TextMeshHelper>();
		infoTimer.SetText(time);
	}

	public	SoundManager.SE		GetSE()
	{
		return	m_OpenSE;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
