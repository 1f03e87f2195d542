/*
 * Introduces the fishery upgrade: it waits for the fishery to be ready, plays AKINDO speech 42,
 * then points at the fish shop and at its next boat. Static flags, set by the static OnTap and
 * OnTutorialSkip callbacks, drive Update. Once IsTutorialSkip is set, each step passes straight on
 * with no delay instead of saving and showing UI.
 */
using UnityEngine;

public class Tutorial_LevelUpFishery : TutorialBase2<Tutorial_LevelUpFishery>
{
	public enum StateList
	{
		WAIT_NEW_BOAT,
		AKINDOSPEECH42,
		SHOP0,
		SHOP1,
	}
	
	/// <summary>
	/// These flags are static so the static callbacks can set them without an instance, and this
	/// class never clears them.
	/// </summary>
	private static bool HasTappedShopButton;
    private static bool HasTappedNewBoat;
	private static bool IsTutorialSkip;
	private ItemList BuyableBoat = ItemList.NONE;

	public void WAIT_NEW_BOAT() {
	}
    
	public void AKINDOSPEECH42()
	{
		if( IsTutorialSkip )
		{
			NextTutorial(0.0f);
		}
		else
		{
			SaveProgress();
			Speech( Tutorial.SpeechCatType.AKINDO, 42 );
		}
	}
	
	public void SHOP0() {
		if( IsTutorialSkip )
		{
			NextTutorial(0.0f);
		}
		else
		{
			SaveProgress();
			SetArrowOnShopButtonAndWait( ShopType.FISH );		
		}
	}
	
	public void SHOP1() {
		if( IsTutorialSkip )
		{
			NextTutorial(0.0f);
		}
		else
		{
			SaveProgress();
			
			// The same lookup returning NONE in Update means no boat is left to buy, which ends
			// the SHOP1 wait.
			BuyableBoat = FisheryController.sInstance.GetNextBoatInShop();
			SetArrowOnShopItemAndWait( BuyableBoat.ToString(), false, false, false, false );
		}
	}
	
	////////////////////////////////////////////////////////////////////////////
	
    protected override void Update()
    {
        base.Update();

		switch( Progress )
		{
		case (int)StateList.WAIT_NEW_BOAT:
			// All three conditions must hold, and the fishing level must be at least 11; at level
			// 10 the step keeps waiting.
			if( FunctionController.I.IsFunctionUnlocked(FunctionType.FISHERY) &&
			    FisheryController.sInstance.m_HasExtended && 
			    FishingController.sInstance.m_FishingLevel >= 11 )
			{
				NextTutorial(0.0f);
			}
			break;
		// SHOP1 ends on a tap of the new boat, on an empty boat list, or on a skip, all with no
		// delay.
		case (int)StateList.SHOP1:
			if( HasTappedNewBoat )
			{
				NextTutorial(0.0f);
			}
			else if( FisheryController.sInstance.GetNextBoatInShop() == ItemList.NONE )
			{
				NextTutorial(0.0f);
			}
			else if( IsTutorialSkip )
			{
				NextTutorial(0.0f);
			}
			break;
		}
    }

	////////////////////////////////////////////////////////////////////////////

	public static void OnTapShopButton()
	{
		HasTappedShopButton = true;
	}
	
	public static void OnTapNewBoat()
	{
		HasTappedNewBoat = true;
	}

	public static void OnTutorialSkip()
	{
		IsTutorialSkip = true;
	}
	
	public override void OnTutorialSkipFromServer()
	{
		base.OnTutorialSkipFromServer();
	}
}
