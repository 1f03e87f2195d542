/*
 * Fills the mailbox screen from the parent's mail data, showing an empty-state message and a count
 * against TravelerController.LETTER_MAX, and forwards scrolling and mail opening to the mail
 * controller and parent. m_scrollPosY keeps its value between Initialize calls, so a rebuilt list
 * returns to the last scroll offset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// トラベラー 手紙ボックス画面
/// </summary>
public class TravelerDialogMailMenu : TravelerDialogBase
{
	#region SerializeField
	[SerializeField]
	private TravelerMailBoxDialog m_parent;

	[SerializeField]
	private TravelerMailController m_mailController;

	[SerializeField]
	private GameObject m_hintDialog;

	[SerializeField]
	private GameObject m_noMessage;

	[SerializeField]
	private TextMeshHelper m_countText;
	#endregion

	#region Fields
	private float m_scrollPosY;
	#endregion


	#region PublicMethods
	public override void Initialize()
	{
		m_mailController.Initialize(this);

		List<TravelerMailModel> mailData = m_parent.GetMailData();
		// The list is cleared before it is refilled so that calling Initialize again does not
		// duplicate entries.
		m_mailController.ResetMailList();

		// A null or empty list shows the no-message panel and a count of "0/" followed by
		// LETTER_MAX; with 3 letters the text is "3/" followed by LETTER_MAX.
		if(mailData == null || mailData.Count <= 0)
		{
			m_noMessage.SetActive(true);
			m_countText.SetText("0/" + TravelerController.LETTER_MAX);
		}
		else
		{
			m_noMessage.SetActive(false);

			foreach(TravelerMailModel _data in mailData)
			{
				m_mailController.AddMailList(_data);
			}

			m_mailController.UpdateScrollPos(m_scrollPosY, true);
			m_countText.SetText(mailData.Count + "/" + TravelerController.LETTER_MAX);
		}
	}

	public void UpdateMailList(TravelerMailModel _data)
	{
		m_mailController.UpdateShelf(_data);
	}
	#endregion


	#region ButtonMethods
	/// <summary>
	/// ボタンが押された時
	/// </summary>
	protected override void OnPressed(ButtonManager btn)
	{
		// Button 1 shows the hint panel and button 2 hides it; other button numbers do nothing.
		if(btn.ButtonNo == 1)
		{
			m_hintDialog.SetActive(true);
		}
		else if(btn.ButtonNo == 2)
		{
			m_hintDialog.SetActive(false);
		}

	}
	#endregion

	#region ScrollController
	public override void AddScroll(Vector3 v)
	{
		// Scrolling is clamped at zero here, and the controller's return value becomes the stored
		// offset, so the controller sets any upper bound.
		if (m_scrollPosY +  v.y < 0f)
		{
			m_scrollPosY = 0f;
		}
		else
		{
			m_scrollPosY += v.y;
		}

		m_scrollPosY = m_mailController.UpdateScrollPos(m_scrollPosY, false);
	}
	#endregion

	#region MoveMenuMethods
	public void OpenMail(long id)
	{
		this.m_parent.OpenMailView(id);
	}
	#endregion

}
