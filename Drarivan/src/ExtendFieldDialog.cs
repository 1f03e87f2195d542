/*
 * Confirmation dialog for extending a field through an ExtendFieldManager. SetManager stores the
 * manager, picks the description, button texts and icon by the kind of extension, and shows its
 * price. The consume button starts the extension when money covers the price; otherwise it opens a
 * money shortage caution and stays open. Either close path drops the manager reference.
 */
using UnityEngine;

public class ExtendFieldDialog : DialogBase
{
	#region members

	/// <summary>
	/// Set by SetManager and cleared on close or after a successful request; while it is null the
	/// consume button does nothing.
	/// </summary>
	private ExtendFieldManager m_ExtendFieldManager;
	// Priceを表示するだけのダイアログ
	// 購入はしない
	public TextMeshHelper m_PriceFont;
	public TextMeshHelper m_TitleFont;
	public TextMeshHelper m_DescriptionFont;
	public TextMeshHelper m_OKButtonFont;
	public TextMeshHelper m_NGButtonFont;
	public exSprite	m_ItemIcon;
	#endregion members



	protected override void StartOpen()
	{
		m_TitleFont.SetTextByKeyString("EXTENDTITLE");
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

	public override void ButtonReleased(ButtonManager iButton)
	{
		// 閉じるボタン
		switch(iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			m_ExtendFieldManager	= null;
			break;
		case "ConsumeButton":
			if(m_ExtendFieldManager != null)
			{
				// A shortage is reported as the missing amount, e.g. a price of 800 with 500 money
				// gives LostMoney 300.
				if(PlayerController.GetMoney() < m_ExtendFieldManager.GetPrice())
				{
					var noMoney = new System.Collections.Generic.Dictionary<string, int>();
					noMoney.Add( "LostMoney", m_ExtendFieldManager.GetPrice() - (int)PlayerController.GetMoney());
					var Money = noMoney;
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, Money);
				}
				else
				{
					// The request comes before closing, and clearing the reference means a
					// repeated tap cannot request twice.
					m_ExtendFieldManager.RequestStartExtend();
					UIController.CloseDialog(name);
					m_ExtendFieldManager	= null;
				}
			}
			break;
		}
	}

	public void SetManager(ExtendFieldManager mng)
	{
		m_ExtendFieldManager = mng;

		// Checks run in the order bridge, staircase, sandy beach, so the first match wins;
		// anything else gets the default texts and icon.
		if(m_ExtendFieldManager.IsBridge())
		{
			m_DescriptionFont.SetTextByKeyString("BRIDGESCRIPTION");
			m_OKButtonFont.SetTextByKeyString("EXTEND_BUILDING_YES");
			m_NGButtonFont.SetTextByKeyString("EXTEND_BUILDING_NO");
			SpriteUtility.SetSpriteFromName(m_ItemIcon, "kanban", ItemMaterialType.Default);
		}
		else if(m_ExtendFieldManager.IsStaircase())
		{
			m_DescriptionFont.SetTextByKeyString("STEPSSCRIOTION");
			m_OKButtonFont.SetTextByKeyString("EXTEND_BUILDING2_YES");
			m_NGButtonFont.SetTextByKeyString("EXTEND_BUILDING_NO");
			SpriteUtility.SetSpriteFromName(m_ItemIcon, "kanban", ItemMaterialType.Default);
		}
		else if(m_ExtendFieldManager.IsSandyBeach())
		{	// 砂だけの海岸
			m_DescriptionFont.SetTextByKeyString("EXTENDDESCRIPTION2");
			m_OKButtonFont.SetTextByKeyString("EXTEND_FIELD_OK");
			m_NGButtonFont.SetTextByKeyString("EXTEND_FIELD_NG");
			SpriteUtility.SetSpriteFromName(m_ItemIcon, "kanban_beach", ItemMaterialType.Default);
		}
		else
		{
			m_DescriptionFont.SetTextByKeyString("EXTENDDESCRIPTION");
			m_OKButtonFont.SetTextByKeyString("EXTEND_FIELD_OK");
			m_NGButtonFont.SetTextByKeyString("EXTEND_FIELD_NG");
			SpriteUtility.SetSpriteFromName(m_ItemIcon, "kanban", ItemMaterialType.Default);
		}

		// The price is shown comma-formatted and is read again from the manager when consuming.
		m_PriceFont.SetText(Util.Number2StringComma(m_ExtendFieldManager.GetPrice()));
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
