/*
 * Fills the help dialog from the facility-furniture row looked up for an item. It shows the main
 * furniture, the product when the row has one, and as many sub icons as the row lists. Closing
 * comes through ButtonReleased, and FinishClose hides the object rather than destroying it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 施設デコのヘルプ。メインのデコ、一緒に置くと効くサブのデコ、作る物を並べて見せる。
/// </summary>
public class FacilityDecoHintDialog : DialogBase
{
	[SerializeField]
	private ItemIconSprite m_MainIcon;
	[SerializeField]
	private ItemIconSprite m_ProductIcon;
	[SerializeField]
	private List<ItemIconSprite> m_SubIcons = new List<ItemIconSprite>();

	public void SetHelp(ItemList item)
	{
		FacilityDecoCsv.InnerClass param = GameController.GetFacilityDecoParam(item);
		ItemList[] subs = param != null ? param.GetSubDeco() : new ItemList[0];
		// With no row, the item itself is shown as the main piece and the product is hidden. The
		// sub list is then empty, so every sub slot is hidden too.
		m_MainIcon.SetSprite(param != null ? param.MainDeco : item);
		m_ProductIcon.gameObject.SetActive(param != null && param.ProductItem != ItemList.NONE);
		if (param != null && param.ProductItem != ItemList.NONE)
		{
			m_ProductIcon.SetSprite(param.ProductItem);
		}
		// サブの数より枠が多ければ余りは隠す
		for (int i = 0; i < m_SubIcons.Count; i++)
		{
			m_SubIcons[i].gameObject.SetActive(i < subs.Length);
			if (i < subs.Length)
			{
				m_SubIcons[i].SetSprite(subs[i]);
			}
		}
	}

	protected override void Opened()
	{
		this.CheckTouch();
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
		// Only a button whose object name is CloseButton does anything; other buttons are ignored.
		if ("CloseButton" == iButton.name)
		{
			UIController.CloseDialog(base.name, null);
		}
	}
}
