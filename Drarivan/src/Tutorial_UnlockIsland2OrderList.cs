/*
 * Has five steps. It waits for the second map to open and plays a speech. Next it points at the
 * order line button until DialogOrderLine finishes opening. Then it points at that dialog's island
 * 2 header until OnTapIsland2ListPanel sets an instance flag. The dialog code reaches the tutorial
 * through sInstance, which is set on the first Update.
 */
using UnityEngine;

/// <summary>
/// 島2の注文リスト: on the first island, once the second island is open, points through the
/// order line dialog to the second island's list panel.
/// </summary>
public class Tutorial_UnlockIsland2OrderList : TutorialBase2<Tutorial_UnlockIsland2OrderList>
{
	public enum StateList
	{
		WAIT_UNLOCK,
		SPEECH56,
		WAIT_OPEN_ORDERLINE,
		WAIT_TAP_ISLAND2_PANEL,
		SPEECH66,
	}

	public static Tutorial_UnlockIsland2OrderList sInstance;

	/// <summary>
	/// An instance field rather than a static one, so only the tutorial held in sInstance sees the
	/// tap.
	/// </summary>
	private bool m_TappedPanel;

	public void WAIT_UNLOCK()
	{
		SaveProgress();
	}

	public void SPEECH56()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 56);
	}

	public void WAIT_OPEN_ORDERLINE()
	{
		ActiveUIArrow(new Vector3(0, 100, 0), line.Controller.m_OrderLineButton.transform);
		// The order line button is pointed at first, and this step waits for the dialog to finish
		// opening before the header arrow is placed.
		WaitFinishOpenDialog("DialogOrderLine");
	}

	public void WAIT_TAP_ISLAND2_PANEL()
	{
		// Cleared before pointing at the header, so only a tap during this step counts.
		m_TappedPanel = false;
		Transform header = UIController._GetDialog("DialogOrderLine").GetComponent<OrderLineDialog>().GetIsland2Header();
		ActiveUIArrow(new Vector3(0, 100, -5f), header);
	}

	public void SPEECH66()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 66);
	}

	public void OnTapIsland2ListPanel()
	{
		m_TappedPanel = true;
	}

	protected override void Update()
	{
		base.Update();
		if (sInstance == null)
		{
			sInstance = this;
		}
		if (Progress == (int)StateList.WAIT_UNLOCK && PlayerController.sInstance.IsSecondMapOpened())
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.WAIT_TAP_ISLAND2_PANEL && m_TappedPanel)
		{
			// This tutorial uses the UI arrow rather than the game arrow, so the UI arrow is the
			// one hidden here.
			DeactiveUIArrow();
			NextTutorial();
		}
	}
}
