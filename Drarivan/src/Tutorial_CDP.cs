/*
 * Shows two how-to dialogs after the CDP dialog appears. Update waits for OnShowAkindoCDPDialog to
 * set a static flag, opens the first dialog, then waits until TutorialBg is no longer the front
 * dialog before opening the second.
 */
using System;

public class Tutorial_CDP : TutorialBase2<Tutorial_CDP>
{
	public enum StateList
	{
		WAIT_SHOW_CDP,
		HOW_TO_DIALOG1,
		WAIT_CLOSE_DIALOG,
		HOW_TO_DIALOG2
	}

	/// <summary>
	/// Static and never reset in this class, so once it is set, any later instance at WAIT_SHOW_CDP
	/// moves on immediately.
	/// </summary>
	private static bool m_IsShowAkindoCDPDialog;

	public void WAIT_SHOW_CDP()
	{
	}

	public void HOW_TO_DIALOG1()
	{
		this.OpenDialog("CDPTUTORIALTITLE1", "CDPTUTORIALCOMMENT1", "TutorialAnime_CDP1", "TutorialAnime_CDP1", false);
	}

	public void WAIT_CLOSE_DIALOG()
	{
	}

	public void HOW_TO_DIALOG2()
	{
		this.OpenDialog("CDPTUTORIALTITLE1", "CDPTUTORIALCOMMENT2", "TutorialAnime_CDP2", "TutorialAnime_CDP2", false);
	}

	protected override void Update()
	{
		base.Update();
		if (this.Progress == (int)StateList.WAIT_SHOW_CDP)
		{
			if (Tutorial_CDP.m_IsShowAkindoCDPDialog)
			{
				this.NextTutorial(0f);
			}
		}
		else if (this.Progress == (int)StateList.WAIT_CLOSE_DIALOG && !Singleton<DialogManager>.GetInstance().IsForefront("TutorialBg"))
		{
			this.NextTutorial(0f);
		}
	}

	public static void OnShowAkindoCDPDialog()
	{
		Tutorial_CDP.m_IsShowAkindoCDPDialog = true;
	}
}
