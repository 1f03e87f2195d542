/*
 * Dialog for a broken fishing rod. SetUp stores a callback and fills in the rod's icon and name.
 * The close button asks UIController to close the dialog. FinishClose then hides the object and
 * runs the stored callback once. The open hooks are empty, and Opened only calls CheckTouch.
 */
using UnityEngine;

/// <summary>
/// 釣竿が壊れたことを知らせるダイアログ
/// </summary>
public class FishingBrokenDialog : DialogBase
{
	[SerializeField] private ItemIconSprite		m_RodIcon;
	[SerializeField] private TextMeshHelper		m_RodName;
	[SerializeField] private SoundManager.SE	m_OpenSE;

	private System.Action m_Callback;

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
		this.gameObject.SetActive(false);
		// 閉じ終わってから呼び出し元へ戻す
		if (m_Callback != null)
		{
			// The field is cleared before the call, so a callback that calls SetUp again keeps its
			// new callback.
			System.Action callback = m_Callback;
			m_Callback = null;
			callback();
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(this.name);
				break;
		}
	}

	/// <summary>
	/// 壊れた竿の絵と名前を出す
	/// </summary>
	public void SetUp(ItemList rodItem, System.Action callback)
	{
		m_Callback = callback;
		FishingRodParam.Param rodParam = FishingController.GetRodParam(rodItem);
		if (m_RodIcon != null)
		{
			// Uses the broken-rod image when the rod table gives one; otherwise it falls back to
			// the rod's ordinary item sprite.
			if (rodParam != null && !string.IsNullOrEmpty(rodParam.BreakImageKey))
			{
				m_RodIcon.SetImage(rodParam.BreakImageKey);
			}
			else
			{
				m_RodIcon.SetSprite(rodItem);
			}
		}
		if (m_RodName != null)
		{
			m_RodName.SetTextByKeyString(rodItem.ToString());
		}
	}

	public SoundManager.SE GetSE()
	{
		return m_OpenSE;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
