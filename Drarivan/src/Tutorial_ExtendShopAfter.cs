/*
 * Waits through a delayed advance, then saves progress and shows merchant speech 15.
 */
using UnityEngine;

/// <summary>
/// チュートリアル中にショップ拡張した後
/// </summary>
public class Tutorial_ExtendShopAfter : TutorialBase2<Tutorial_ExtendShopAfter>
{
	//--------------------------------------------------------------
	// State

	enum StateList {
		DELAY = 0,
		MSG0,
	}

	//--------------------------------------------------------------
	// チュートリアル本体
	public void DELAY()
	{
		NextTutorial(1f);
	}

	public void MSG0()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 15, 0.0f, true);
	}
}
