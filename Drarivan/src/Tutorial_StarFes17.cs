/*
 * Waits until the exchange button's current model has exchange ID 5, then plays cat speeches 117
 * and 118 in order. Update polls the button manager every frame while in WAIT_ENABLE_EVENT.
 */
using System;
using UnityEngine;

/*
  スターフェスチュートリアル
*/
public class Tutorial_StarFes17 : TutorialBase2<Tutorial_StarFes17>
{
  public enum StateList
  {
    WAIT_ENABLE_EVENT,
    SPEECH_01, 
    SPEECH_02,
  };

  /// <summary>
  /// The exchange ID that starts this tutorial, compared with the exchangeId of the current button
  /// model.
  /// </summary>
  private static int EVENT_ID = 5;

  protected override void Update() 
  {
    base.Update();

    if (Progress == (int)StateList.WAIT_ENABLE_EVENT)
    {
      // The null checks keep the tutorial waiting while the manager or its model is absent.
      if(ExchangeButtonManager.sInstance != null &&
         ExchangeButtonManager.sInstance.GetExchangeUIButtonModel() != null && 
         ExchangeButtonManager.sInstance.GetExchangeUIButtonModel().exchangeId == EVENT_ID)
      {
        NextTutorial(0);             
      }
    }
  }

	//======================================
	// State
	//======================================
 
	public void WAIT_ENABLE_EVENT() 
  {
		SaveProgress();
	}

	public void SPEECH_01() 
  {
    Speech( SpeechCatType.CAT, 117 );
	}

  public void SPEECH_02() 
  {
    Speech( SpeechCatType.CAT, 118 );
  }
}
