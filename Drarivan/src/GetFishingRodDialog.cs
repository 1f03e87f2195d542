/*
 * Dialog for a fishing rod: SetUp stores the rod and fills the icon, name and count fields, and
 * the equip button hands the stored rod to FishingController before closing. Closing clears the
 * stored rod and hides the object, so SetUp has to run again before each showing.
 */
using UnityEngine;

/// <summary>
/// 釣竿を買ったときのダイアログ（その場で装備できる）
/// </summary>
public class GetFishingRodDialog : DialogBase
{
	[SerializeField] private ItemIconSprite	m_RodIcon;
	[SerializeField] private TextMeshHelper	m_RodName;
	[SerializeField] private TextMeshHelper	m_CountText;

	/// <summary>
	/// NONE means SetUp has not run since the last close, and the equip button then closes without
	/// equipping.
	/// </summary>
	private ItemList m_Rod = ItemList.NONE;

	protected override void StartOpen() {}
	protected override void Open() {}
	protected override void FinishOpen() {}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void StartClose() {}
	protected override void Close() {}

	protected override void FinishClose()
	{
		m_Rod = ItemList.NONE;
		this.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			// その場で装備
			case "EquipButton":
				if (m_Rod != ItemList.NONE)
				{
					FishingController.EquipRod(m_Rod);
				}
				UIController.CloseDialog(this.name);
				break;
			case "CloseButton":
				UIController.CloseDialog(this.name);
				break;
		}
	}

	public void SetUp(ItemList rod)
	{
		m_Rod = rod;
		// Each display field is optional; any field left unassigned is skipped.
		if (m_RodIcon != null)
		{
			m_RodIcon.SetSprite(rod);
		}
		if (m_RodName != null)
		{
			m_RodName.SetTextByKeyString(rod.ToString());
		}
		if (m_CountText != null)
		{
			string counter = GameString.GetString("FISHINGROD_COUNTER");
			// The rod count is wrapped in a red color tag and put into the {0} slot of the
			// localized counter format.
			m_CountText.SetText(string.Format(counter, "<color='#ff0000'>" + FishingController.GetRodCount(rod.ToString()) + "</color>"));
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
