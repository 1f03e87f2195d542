/*
 * Runs an alpaca event tutorial in stages. Each stage sits behind a WAIT_ENABLE_EVENT step, which
 * Update releases once score event m_EventType is enabled and the player is level 10 or higher.
 * Between these gates the tutorial plays a cat speech and makes sure the player has the reward
 * item. It then points at the crop shop button, at a shop tab and at the reward item.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Tutorial_EventBreedAlpaca17 : TutorialBase2<Tutorial_EventBreedAlpaca17>
{
	public enum StateList
	{
		WAIT_ENABLE_EVENT1,
		SPEECH1,
		WAIT_ENABLE_EVENT2,
		PRESENT_ITEM,
		WAIT_ENABLE_EVENT3,
		SHOP0,
		WAIT_ENABLE_EVENT4,
		SHOP1,
		WAIT_ENABLE_EVENT5,
		SHOP2
	}

	private static int m_EventType = 12;

	private static ItemList m_EventItem = ItemList.ALPACA17EVENTREWARD;

	private static int m_SpeechTextid = 115;

	public void WAIT_ENABLE_EVENT1()
	{
		this.SaveProgress();
	}

	public void SPEECH1()
	{
		this.Speech(Tutorial.SpeechCatType.CAT, Tutorial_EventBreedAlpaca17.m_SpeechTextid, 0f, true);
	}

	public void WAIT_ENABLE_EVENT2()
	{
		this.SaveProgress();
	}

	public void PRESENT_ITEM()
	{
		// The reward is granted only if it is not in the box, not placed on the current map and
		// not in the saved object list of the other map; each of those cases just advances.
		if (PlayerController.InBox(Tutorial_EventBreedAlpaca17.m_EventItem))
		{
			this.NextTutorial(0f);
		}
		else if (MapController.sInstance.IsSetUp(Tutorial_EventBreedAlpaca17.m_EventItem))
		{
			this.NextTutorial(0f);
		}
		else
		{
			Dictionary<Vector2Int, int> dictionary = null;
			// Reads the saved objects of whichever map the player is not on. If neither map check
			// matches, dictionary stays null and the item is added.
			if (PlayerController.sInstance.IsFirstMap())
			{
				dictionary = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
			}
			else if (PlayerController.sInstance.IsSecondMap())
			{
				dictionary = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
			}
			if (dictionary != null && dictionary.ContainsValue((int)Tutorial_EventBreedAlpaca17.m_EventItem))
			{
				this.NextTutorial(0f);
			}
			else
			{
				PlayerController.AddItemCount(Tutorial_EventBreedAlpaca17.m_EventItem, 1);
				PlayerController.AddBoxItemList(Tutorial_EventBreedAlpaca17.m_EventItem, 1);
				this.NextTutorial(0f);
			}
		}
	}

	public void WAIT_ENABLE_EVENT3()
	{
		this.SaveProgress();
	}

	public void SHOP0()
	{
		this.SetArrowOnShopButtonAndWait(ShopType.CROP);
		this.SaveProgress();
	}

	public void WAIT_ENABLE_EVENT4()
	{
		this.SaveProgress();
	}

	public void SHOP1()
	{
		this.SetArrowOnShopTab();
	}

	public void WAIT_ENABLE_EVENT5()
	{
		this.SaveProgress();
	}

	public void SHOP2()
	{
		this.SetArrowOnShopItemAndWait(Tutorial_EventBreedAlpaca17.m_EventItem.ToString(), true, false, false, true);
	}

	protected override void Update()
	{
		base.Update();
		// All five gates share one condition, so a player who already meets it passes each gate on
		// the frame it becomes current. A level 9 player stays at the gate even while the event is
		// enabled.
		if (this.Progress == (int)StateList.WAIT_ENABLE_EVENT1 || this.Progress == (int)StateList.WAIT_ENABLE_EVENT2 || this.Progress == (int)StateList.WAIT_ENABLE_EVENT3 || this.Progress == (int)StateList.WAIT_ENABLE_EVENT4 || this.Progress == (int)StateList.WAIT_ENABLE_EVENT5)
		{
			if (ScoreEventUtil.IsScoreEventEnable(Tutorial_EventBreedAlpaca17.m_EventType) && 10 <= PlayerController.sInstance.m_Level)
			{
				this.NextTutorial(0f);
			}
		}
	}
}
