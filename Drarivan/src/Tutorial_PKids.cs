/*
 * Alternates waits for the PKids order event with GACHAPIN, MUKKU and cat speeches, then points at
 * the decoration shop and its PKIDSFLAG item. Each WAIT_ENABLE_EVENT step saves progress, and
 * Update moves it on with no delay as soon as EventController reports the event enabled. The
 * speech and shop steps have no case in Update.
 */
using UnityEngine;

public class Tutorial_PKids : TutorialBase2<Tutorial_PKids>
{
	public enum StateList
    {
        WAIT_ENABLE_EVENT1,
        GACHAPINSPEECH1,    
        WAIT_ENABLE_EVENT2,
        MUKKUSPEECH1,
        WAIT_ENABLE_EVENT3,
        SPEECH54,
        WAIT_ENABLE_EVENT4,
        MUKKUSPEECH2,
        WAIT_ENABLE_EVENT5,
        GACHAPINSPEECH2,
        WAIT_ENABLE_EVENT6,
        OPEN_SHOP0,
        OPEN_SHOP1,
        WAIT_ENABLE_EVENT7,
        WAIT_REPOSIT_PKIDSFLAG,
    }

    public void WAIT_ENABLE_EVENT1()
    {
        SaveProgress();
    }

    public void GACHAPINSPEECH1()
    {
        Speech( Tutorial.SpeechCatType.GACHAPIN, 1 );
    }
    
    public void WAIT_ENABLE_EVENT2()
    {
        SaveProgress();
    }
    
    public void MUKKUSPEECH1()
    {
        Speech( Tutorial.SpeechCatType.MUKKU, 1 );
    }
    
    public void WAIT_ENABLE_EVENT3()
    {
        SaveProgress();
    }
    
    public void SPEECH54()
    {
        Speech( Tutorial.SpeechCatType.CAT, 54 );
    }
    
    public void WAIT_ENABLE_EVENT4()
    {
        SaveProgress();
    }
    
    public void MUKKUSPEECH2()
    {
        Speech( Tutorial.SpeechCatType.MUKKU, 2 );
    }
    
    public void WAIT_ENABLE_EVENT5()
    {
        SaveProgress();
    }
    
    public void GACHAPINSPEECH2()
    {
        Speech( Tutorial.SpeechCatType.GACHAPIN, 2 );
    }
    
    public void WAIT_ENABLE_EVENT6()
    {
        SaveProgress();
    }

    public void OPEN_SHOP0()
    {
		SetArrowOnShopButtonAndWait(ShopType.DECORATION);
	}
	
	public void OPEN_SHOP1()
    {
		SetArrowOnShopItemAndWait("PKIDSFLAG", false, true, true, false);
	}
	
    public void WAIT_ENABLE_EVENT7()
    {
        SaveProgress();
    }

	/// <summary>
	/// This step has no case in Update.
	/// </summary>
	public void WAIT_REPOSIT_PKIDSFLAG()
    {
    }

	protected override void Update()
	{
		base.Update();

		switch( Progress )
		{
		// Each wait depends only on the event check, so if the event is already enabled the wait
		// passes on its first frame.
		case (int)StateList.WAIT_ENABLE_EVENT1:
			if ( EventController.IsPKidsOrderEventEnable() == true )
				NextTutorial(0);
			break;
		case (int)StateList.WAIT_ENABLE_EVENT2:
			if ( EventController.IsPKidsOrderEventEnable() == true )
				NextTutorial(0);
			break;
		case (int)StateList.WAIT_ENABLE_EVENT3:
			if ( EventController.IsPKidsOrderEventEnable() == true )
				NextTutorial(0);
			break;
		case (int)StateList.WAIT_ENABLE_EVENT4:
			if ( EventController.IsPKidsOrderEventEnable() == true )
				NextTutorial(0);
			break;
		case (int)StateList.WAIT_ENABLE_EVENT5:
			if ( EventController.IsPKidsOrderEventEnable() == true )
			{
				// Puts one PKIDSFLAG in the box before the shop steps that point at it. The InBox
				// check keeps a flag the player already holds from being doubled.
				if ( !PlayerController.InBox(ItemList.PKIDSFLAG) )
				{
					PlayerController.AddBoxItemList( ItemList.PKIDSFLAG, 1 );
				}
				NextTutorial(0);
			}
			break;
		case (int)StateList.WAIT_ENABLE_EVENT6:
			if ( EventController.IsPKidsOrderEventEnable() == true )
				NextTutorial(0);
			break;
        case (int)StateList.WAIT_ENABLE_EVENT7:
            if ( EventController.IsPKidsOrderEventEnable() == true )
                NextTutorial(0);
            break;
		}
	}
	
	public override void OnTutorialSkipFromServer()
	{
		base.OnTutorialSkipFromServer();
		
		// A server-side skip grants the same flag, again without adding a second copy.
		if ( !PlayerController.InBox(ItemList.PKIDSFLAG) )
		{
			PlayerController.AddBoxItemList( ItemList.PKIDSFLAG, 1 );
		}
	}
}
