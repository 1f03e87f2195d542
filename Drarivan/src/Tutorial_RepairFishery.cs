/*
 * Walks the player through repairing a broken fishery boat. Static flags set through the public
 * On... methods tell Update when to advance. The first gate requires the fishery to be unlocked
 * and extended, the boat in use to be broken, and the fishery state to be NONE. Once
 * IsTutorialSkip is set, the speech and tap steps advance at once without speech or arrows.
 * ADD_ITEM_MATERIAL gives two EXPLORERTIMBER either way, and a server skip grants the same two.
 */
using UnityEngine;
using System;

public class Tutorial_RepairFishery : TutorialBase2<Tutorial_RepairFishery>
{
	public enum StateList
	{
		WAIT_BROKEN_BOAT,
		WAIT_CLOSE_DIALOG,
		AKINDOSPEECH40,
		AKINDOSPEECH41,
		ADD_ITEM_MATERIAL,
		WAIT_TAP_BROKEN_BOAT,
		WAIT_TAP_REPAIR_BUTTON,
	}
	
	/// <summary>
	/// These flags are static, so every instance shares them, and nothing in this class clears them
	/// once set.
	/// </summary>
	private static bool	HasBrokenBoat;
	private static bool	HasCloseDialog;
	private static bool	HasTalkAkindo;
	private static bool	HasTappedBrokenBoat;
	private static bool	HasTappedRepairButton;
	private static bool	IsTutorialSkip;

	/// <summary>
	/// Only logs. It neither saves progress nor checks the skip flag, and only Update moves it on.
	/// </summary>
	public void WAIT_BROKEN_BOAT()
	{
		Debug.Log("@@ WAIT BROKEN BOAT");
	}
	
	public void AKINDOSPEECH40()
	{
		if (IsTutorialSkip)
		{
			NextTutorial();
		}
		else
		{
			SaveProgress();
			Speech(Tutorial.SpeechCatType.AKINDO, 40);//釣り小屋を手に入れるた。釣り小屋はここから船を借りることができる、いわば船のレンタル屋だニャ。
		}
	}

	public void AKINDOSPEECH41()
	{
		if (IsTutorialSkip)
		{
			NextTutorial();
		}
		else
		{
			SaveProgress();
			// Set only on the non-skip path, so a skipped run leaves it false.
			HasTalkAkindo = true;
			Speech(Tutorial.SpeechCatType.AKINDO, 41);//（吹き出し）：よく見ると、船が壊れているニャ。あの船を直すと、宝が見つかるかもしれないニャよ。
		}
	}

	public void WAIT_CLOSE_DIALOG()
	{
		if (IsTutorialSkip)
		{
			NextTutorial();
		}
		else
		{
			SaveProgress();
		}
	}

	/// <summary>
	/// Ignores IsTutorialSkip, so the timber is added on both paths, and it advances without
	/// saving.
	/// </summary>
	public void ADD_ITEM_MATERIAL()
	{
		PlayerController.AddItemCount(ItemList.EXPLORERTIMBER, 2);
		NextTutorial();
	}

	public void WAIT_TAP_BROKEN_BOAT()
	{
		if (IsTutorialSkip)
		{
			NextTutorial();
		}
		else
		{
			SaveProgress();
			// 説明矢印
			Transform	trfBaseObj = FisheryController.GetUsingBoatObject().transform;
			Vector3		vecOffset = new Vector3(0, 3, -2);
			line.ActiveGameArrow(vecOffset, trfBaseObj);
		}
	 }

	public void WAIT_TAP_REPAIR_BUTTON()
	{
		if (IsTutorialSkip)
		{
			NextTutorial();
		}
		else
		{
			SaveProgress();
			GameObject	goButton = GameObject.Find("UI").transform.FindChild("FisheryPopup/Info/RepairButton").gameObject;
			// The arrow appears only if the repair button is active when this step runs, and this
			// method makes no second attempt.
			if (goButton.activeSelf)
			{
				// 説明矢印
				Vector3	vecOffset = new Vector3(0, 150, -5);
				line.ActiveUIArrow(vecOffset, GameObject.Find("UI").transform.FindChild("FisheryPopup/Info/RepairButton"));
			}
		}
	 }	
	
	//-----------------------------------------------------	
	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
		case (int)StateList.WAIT_BROKEN_BOAT:
			if (FunctionController.I.IsFunctionUnlocked(FunctionType.FISHERY) &&
			    FisheryController.sInstance.m_HasExtended && FisheryManager.IsBrokenUsingBoat() &&
			    FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.NONE)
			{
				NextTutorial();
			}
			break;
		
		case (int)StateList.WAIT_CLOSE_DIALOG:
			// Either the dialog flag or the skip flag advances this step; the two tap waits below
			// follow the same pattern.
			if (HasCloseDialog)
			{
				NextTutorial();
			}
			else if (IsTutorialSkip)
			{
				NextTutorial();
			}
			break;
		
		case (int)StateList.WAIT_TAP_BROKEN_BOAT:
			if (HasTappedBrokenBoat)
			{
				NextTutorial();
			}
			else if (IsTutorialSkip)
			{
				NextTutorial();
			}
			break;
		
		case (int)StateList.WAIT_TAP_REPAIR_BUTTON:
			if (HasTappedRepairButton)
			{
				NextTutorial();
			}
			else if (IsTutorialSkip)
			{
				NextTutorial();
			}
			break;
		}
	}
	
	//-----------------------------------------------------	
	public static void OnBrokenBoat()
	{
		HasBrokenBoat = true;
	}
	
	public static bool IsBrokenBoat()
	{
		return HasBrokenBoat;
	}
	
	public static void OnCloseDialog()
	{
		HasCloseDialog = true;
	}
	
	public static bool IsCloseDialog()
	{
		return HasCloseDialog;
	}
	
	public static void OnTapBrokenBoat()
	{
		HasTappedBrokenBoat = true;
	}

	public static void OnTapRepairButton()
	{
		HasTappedRepairButton = true;
	}

	public static void OnTutorialSkip()
	{
		IsTutorialSkip = true;
	}
	
	public override void OnTutorialSkipFromServer()
	{
		// After the base skip handling, grants the two EXPLORERTIMBER that ADD_ITEM_MATERIAL gives
		// in a normal run.
		base.OnTutorialSkipFromServer();
		
		// ボートの素材を増やす
		PlayerController.AddItemCount(ItemList.EXPLORERTIMBER, 2);
	}
}
