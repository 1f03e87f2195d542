/*
 * Leads the player through cutting one tree and then breaking one rock, as a chain of states whose
 * int values Progress holds. Each public method is named after a StateList value and runs when
 * that state begins. The move steps turn the camera to the target and advance through
 * NextTutorial(1.0f). The popup steps show an arrow and wait for the ax or pickax popup. Update
 * leaves the two wait steps once the target object is gone.
 */
using UnityEngine;

/// <summary>
/// 斧とツルハシのチュートリアル: the tree at TreeCoord is cut with the ax, then the rock at RockCoord
/// is broken with the pickax. GameController places both on the first map for it.
/// </summary>
public class Tutorial_Ax : TutorialBase2<Tutorial_Ax>
{
	public static readonly Vector2Int RockCoord = new Vector2Int(23, 53);
	public static readonly Vector2Int TreeCoord = new Vector2Int(15, 30);

	/// <summary>
	/// Members are cast to int for the skip targets and for the Progress checks in Update, so their
	/// order is the state order.
	/// </summary>
	public enum StateList
	{
		SPEECH16,
		MOVE_TREE,
		WAIT_POPUP_AX,
		WAIT_CUT_TREE,
		SPEECH17,
		MOVE_ROCK,
		WAIT_POPUP_PICKAXE,
		WAIT_BREAK_ROCK,
	}

	public void SPEECH16()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 16);
	}

	public void MOVE_TREE()
	{
		// If the tree is already gone, the popup and cut steps are skipped and the tutorial goes
		// straight to SPEECH17.
		_Move(TutorialUtility.GetTree(), (int)StateList.SPEECH17);
	}

	public void WAIT_POPUP_AX()
	{
		_WaitPopup(TutorialUtility.GetTree(), PopupType.AX, (int)StateList.SPEECH17);
	}

	public void WAIT_CUT_TREE()
	{
		SaveProgress();
	}

	public void SPEECH17()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 17);
	}

	public void MOVE_ROCK()
	{
		// int.MaxValue is above every StateList value, so a missing rock skips the whole rock
		// part.
		_Move(TutorialUtility.GetRock(), int.MaxValue);
	}

	public void WAIT_POPUP_PICKAXE()
	{
		_WaitPopup(TutorialUtility.GetRock(), PopupType.PICKAXE, int.MaxValue);
	}

	public void WAIT_BREAK_ROCK()
	{
		SaveProgress();
	}

	// 対象がもう無ければその先へ
	private void _Move(Transform target, int skipTo)
	{
		if (target == null)
		{
			MoveTutorial(skipTo);
			return;
		}
		MoveCamera(target.position, NEAR_CAMERA_SIZE);
		NextTutorial(1.0f);
	}

	private void _WaitPopup(Transform target, PopupType type, int skipTo)
	{
		SaveProgress();
		if (target == null)
		{
			MoveTutorial(skipTo);
			return;
		}
		ActiveArrowAndWaitPopupOpen(type, target, Vector3.up);
	}

	protected override void Update()
	{
		base.Update();
		// 切り終わる(壊し終わる)と対象が消える
		if ((Progress == (int)StateList.WAIT_CUT_TREE && TutorialUtility.GetTree() == null)
		    || (Progress == (int)StateList.WAIT_BREAK_ROCK && TutorialUtility.GetRock() == null))
		{
			NextTutorial();
		}
	}
}
