/*
 * Initialize must run first: it stores the model and shows the list menu with the mail view
 * hidden. Mails are found by id in the model's mailList on each call, so a missing model or an
 * unknown id makes OpenMailView and SetFavorite return without effect. Whether the mail view is
 * active decides if touch drags scroll the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// トラベニャーの手紙ボックス。一覧から手紙を開くと既読にして本文を見せる。
/// </summary>
public class TravelerMailBoxDialog : DialogBase
{
	[SerializeField] private TravelerDialogMailMenu m_mailMenu;
	[SerializeField] private TravelerDialogMailView m_mailView;

	private TravelerModel m_data;

	public void Initialize(Character _chara, TravelerModel _data)
	{
		m_data = _data;
		m_mailView.gameObject.SetActive(false);
		m_mailMenu.gameObject.SetActive(true);
		m_mailMenu.Initialize();
		m_mailMenu.Open();
	}

	public List<TravelerMailModel> GetMailData()
	{
		return m_data != null ? m_data.mailList : null;
	}

	public void OpenMailView(long id)
	{
		List<TravelerMailModel> mails = GetMailData();
		// FindIndex gives -1 when nothing matches, so a null list and an unknown id both take the
		// early return below.
		int idx = mails == null ? -1 : mails.FindIndex(m => m.id == id);
		if (idx < 0)
		{
			return;
		}
		TravelerController ctrl = EL_Singleton<TravelerController>.GetInstance();
		// SetReadMail is passed the mail's position in mailList, not its id.
		ctrl.SetReadMail(idx);
		ctrl.UpdateMailBox();

		m_mailView.gameObject.SetActive(true);
		m_mailView.SetData(mails[idx]);
		m_mailView.Open();
	}

	public void SetFavorite(long id, bool isFavorite)
	{
		List<TravelerMailModel> mails = GetMailData();
		TravelerMailModel mail = mails == null ? null : mails.Find(m => m.id == id);
		if (mail == null)
		{
			return;
		}
		mail.isFavorite = isFavorite;
		m_mailMenu.UpdateMailList(mail);
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void OnTouchMove(Vector3 pos, RaycastHit obj)
	{
		// 手紙を読んでいる間は一覧を動かさない
		if (!m_mailView.gameObject.activeSelf)
		{
			// The list scrolls opposite to the touch difference.
			m_mailMenu.AddScroll(-m_ScrollTouchDiffPos);
		}
	}

	protected override void FinishClose()
	{
		this.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.name == "CloseButton")
		{
			UIController.CloseDialog(name);
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
