/*
 * Walks the player through buying a MISSIONBOARD and then plays AKINDO speeches 57 to 59. The step
 * methods named after the StateList values set up each step, and Update moves the waits on.
 * WAIT_RELEASE ends once the MISSION function unlocks. The three shop steps end once move mode is
 * off, the shop dialog is closed and the mission-board box holds at least one child.
 */
using System;
using UnityEngine;

public class Tutorial_LetsMission : TutorialBase2<Tutorial_LetsMission>
{
	public enum StateList
    {
		WAIT_RELEASE,
		SPEECH56,
		SHOP,
		SHOP0,
		WAIT_BUY,
		SPEECH57,
		SPEECH58,
		SPEECH59,
	}

	public void WAIT_RELEASE()
	{
	}

	public void SPEECH56()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 56);
	}

	public void SHOP()
	{
		SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}

	public void SHOP0()
	{
		SaveProgress();
		// IsBuy looks for a mission-board transform named after MISSIONBOARD. If one exists, the
		// item arrow is skipped and the step passes on with no delay.
		if (!IsBuy())
		{
			SetArrowOnShopItemAndWait(ItemList.MISSIONBOARD.ToString());
		}
		else
		{
			// 購入している場合はショップを開かない
			NextTutorial(0f);
		}
	}

	public void WAIT_BUY()
	{
		SaveProgress();
		WaitPurchaseObjectIfEndForceDisposition("MISSIONBOARD");
	}

	public void SPEECH57()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 57);
	}

	public void SPEECH58()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 58);
	}
	
	public void SPEECH59()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 59);
	}
	
	protected override void Update()
	{
		base.Update();

		if (Progress == (int)StateList.WAIT_RELEASE)
		{
			if (FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
			{
				NextTutorial();
			}
		}
		else if (Progress == (int)StateList.SHOP || Progress == (int)StateList.SHOP0 || Progress == (int)StateList.WAIT_BUY)
		{
			if (!TouchController.sInstance.MovingModeFlag && !UIController.IsDialogOpened("DialogSHOP") &&
			    GameController.sInstance.MissionBoardBox.transform.childCount >= 1)
			{
				NextTutorial();
			}
		}
	}

	private bool IsBuy()
	{
		string itemName = ItemList.MISSIONBOARD.ToString();
		foreach (Transform t in GameController.GetMissionBoardTransforms())
		{
			if (t.name == itemName)
			{
				return true;
			}
		}

		return false;
	}
}
