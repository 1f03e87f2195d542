/*
 * Shows an item's icon and price, records which button closed the dialog, and once closing
 * finishes hides it and runs the matching callback.
 */
using UnityEngine;

/// <summary>
/// 続けて買うかの確認。買うなら閉じ終わってから onPurchased、やめるなら onCancel を呼ぶ。
/// </summary>
public class SuccessionBuyDialog : DialogBase
{
	[SerializeField]
	private ItemIconSprite m_ItemIcon;
	[SerializeField]
	private TextMeshHelper m_PriceText;

	private bool m_IsPurchase;
	private System.Action m_OnPurchased;
	private System.Action m_OnCancel;

	public void SetUI(ItemList item, System.Action onPurchased, System.Action onCancel)
	{
		// Reset so that a close not started by BuyButton counts as a cancel.
		m_IsPurchase = false;
		m_OnPurchased = onPurchased;
		m_OnCancel = onCancel;
		m_ItemIcon.SetSprite(item);
		// コイン価格が -1 ならルビーで買う物
		int coinPrice = GameController.GetCoinPrice(item);
		m_PriceText.SetText(Util.Number2StringComma(coinPrice >= 0 ? coinPrice : GameController.GetRubyPrice(item)));
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Buttons are matched by GameObject name, and any other name does nothing.
		switch (iButton.name)
		{
			case "BuyButton":
				m_IsPurchase = true;
				UIController.CloseDialog(base.name, null);
				break;
			case "CloseButton":
				m_IsPurchase = false;
				UIController.CloseDialog(base.name, null);
				break;
		}
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		System.Action act = m_IsPurchase ? m_OnPurchased : m_OnCancel;
		// Both callbacks are cleared before the call, so each SetUI yields at most one callback,
		// and a later close with no new SetUI calls nothing.
		m_OnPurchased = null;
		m_OnCancel = null;
		if (act != null)
		{
			act();
		}
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
