/*
 * Shows a newly bloomed flower's icon and name, closes through UIController when either button is
 * released, and once the close finishes, hides itself and runs the stored callback a single time.
 */
using UnityEngine;

/// <summary>
/// 新しい花が咲いたお知らせ。閉じ終わったらコールバック(次の新しい花の確認)を呼ぶ。
/// </summary>
public class NewFlowerDialog : DialogBase
{
	[SerializeField]
	private ItemIconSprite m_FlowerIcon;
	[SerializeField]
	private TextMeshHelper m_FlowerName;

	private System.Action m_OnClose;

	public void SetItem(ItemList item)
	{
		m_FlowerIcon.SetSprite(item);
		m_FlowerName.SetTextByKeyString(ItemNameCache.ToStringCache(item), false);
	}

	public void SetCallback(System.Action onClose)
	{
		m_OnClose = onClose;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
			case "OKButton":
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
		// The callback is cleared before it runs, so a callback that sets a new callback on this
		// dialog keeps the new one.
		System.Action onClose = m_OnClose;
		m_OnClose = null;
		if (onClose != null)
		{
			onClose();
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
