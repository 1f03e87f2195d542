/*
 * Alternates five wait steps with a cat speech, a gift of one RASCALEVENTHOUSE item, and three
 * shop arrow steps. Every wait step saves progress, and Update gives all five the same gate: score
 * event 1 enabled and player level at least 10.
 */
using UnityEngine;
using System;

public class Tutorial_Rascal : TutorialBase2<Tutorial_Rascal> {
	public enum StateList {
		WAIT_ENABLE_EVENT1,
		SPEECH1,
		WAIT_ENABLE_EVENT2,
		PRESENT_ITEM,
		WAIT_ENABLE_EVENT3,
		SHOP0,
		WAIT_ENABLE_EVENT4,
		SHOP1,
		WAIT_ENABLE_EVENT5,
		SHOP2,
		}
	
	public void WAIT_ENABLE_EVENT1()
	{
		SaveProgress();
	}
	
	public void SPEECH1()
	{
		Speech(Tutorial.SpeechCatType.CAT, 74, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT2()
	{
		SaveProgress();
	}
	
	public void PRESENT_ITEM()
	{
		// Adds the item both to the item count and to the box list, then advances at once without
		// saving progress.
		PlayerController.AddItemCount(ItemList.RASCALEVENTHOUSE, 1); 
		PlayerController.AddBoxItemList (ItemList.RASCALEVENTHOUSE, 1);
		NextTutorial();
	}
	
	public void WAIT_ENABLE_EVENT3()
	{
		SaveProgress();
	}
	
	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.CROP);
		SaveProgress();
	}
	
	public void WAIT_ENABLE_EVENT4()
	{
		SaveProgress();
	}
	
	public void SHOP1()
	{
		SetArrowOnShopTab ();
	}
	
	
	public void WAIT_ENABLE_EVENT5()
	{
		SaveProgress();
	}
	
	public void SHOP2()
	{
		SetArrowOnShopItemAndWait (ItemList.RASCALEVENTHOUSE.ToString(), autoTab:true);
	}
	
	
	protected override void Update() {
		base.Update();
		switch(Progress)
		{
		case (int)StateList.WAIT_ENABLE_EVENT1:
		case (int)StateList.WAIT_ENABLE_EVENT2:
		case (int)StateList.WAIT_ENABLE_EVENT3:
		case (int)StateList.WAIT_ENABLE_EVENT4:
		case (int)StateList.WAIT_ENABLE_EVENT5:
			
			// Once both conditions hold, each later wait step passes on its first Update. The
			// waits therefore only hold the player while score event 1 is off or the level is
			// below 10.
			if( ScoreEventUtil.IsScoreEventEnable(1) && 10 <= PlayerController.sInstance.m_Level ) {
				NextTutorial();
			}
			
			break;
		}
	}
}
