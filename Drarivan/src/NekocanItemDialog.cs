/*
 * Shows what a cat food can gave. It copies the can's sprites from the map can, then fills in the
 * item icon, count and message. Coins are credited at once, while any other item triggers a
 * refresh of the present list. Once closing finishes, the completion callback runs once.
 */
using UnityEngine;

/// <summary>
/// ねこ缶を開けた結果。マップ上の缶と同じ見た目の缶を開けて中身を見せ、閉じたら缶を片付けさせる。
/// </summary>
public class NekocanItemDialog : DialogBase
{
	[SerializeField]
	private exSprite m_BaseSprite;
	[SerializeField]
	private exSprite m_LidSprite;
	[SerializeField]
	private ItemIconSprite m_ItemIcon;
	[SerializeField]
	private TextMeshHelper m_ItemCountText;
	[SerializeField]
	private TextMeshHelper m_MessageText;

	private System.Action m_OnComplete;

	public void SetItemInfo(CatfoodGetItemModel result, exSprite _base, exSprite _lid, System.Action _onComplete)
	{
		m_OnComplete = _onComplete;
		// 缶の見た目はマップの缶から写す
		m_BaseSprite.SetSprite(_base.atlas, _base.index);
		m_LidSprite.SetSprite(_lid.atlas, _lid.index);

		ItemList item = result.GetItemType();
		m_ItemIcon.SetSprite(item);
		m_ItemCountText.SetText(Util.Number2StringComma(result.count));
		m_MessageText.SetText(result.text ?? string.Empty);

		// コインはその場で足す(友達の島にいる間は自分の島へ)。ルビーとアイテムはサーバー側で付くのでプレゼントを取り直す
		if (item == ItemList.COIN)
		{
			PlayerController.AddMoney(result.count, true, "Nekocan");
		}
		else
		{
			// No callbacks are passed, so this dialog does nothing with the refreshed list.
			WebRequest.sInstance.GetPresentList(null, null);
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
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
		// Cleared before it runs, so the callback set by SetItemInfo fires once even if the dialog
		// closes again.
		System.Action onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
