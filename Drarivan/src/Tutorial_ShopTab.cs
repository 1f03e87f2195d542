/*
 * Shows an AKINDO speech the first time the shop dialog displays its shop while the player is at
 * level 30 or below. It then points an arrow at the standard shop tab. Above level 30, the
 * tutorial quits from WAIT_ENABLE_EVENT.
 */
using System;
using UnityEngine;

/// <summary>
/// ショップタブ解禁チュートリアル.
/// </summary>
public class Tutorial_ShopTab : TutorialBase2<Tutorial_ShopTab> {

	public enum StateList {
		WAIT_ENABLE_EVENT,
		SPEECH_01, 
		END,
	};

	protected override void Update() {
		
		base.Update();

		if (Progress == (int)StateList.WAIT_ENABLE_EVENT) {

			if (PlayerController.GetLevel() <= 30) {
				// All three checks must hold; a missing or hidden dialog keeps the tutorial
				// waiting.
				if (ShopDialog.sInstance != null && 
					ShopDialog.sInstance.gameObject.activeSelf &&
					ShopDialog.sInstance.IsShowShop())
				{
					NextTutorial(0);             
				}
			} else {
				QuitTutorial();
			}
		}
	}

	//======================================
	// State
	//======================================

	public void WAIT_ENABLE_EVENT(){

		SaveProgress();
	}
        

	public void SPEECH_01() {
		// Passes 0f and false as the extra speech arguments.
		Speech( SpeechCatType.AKINDO, 76, 0f, false );
	}

	public void END() {

		SetArrowOnShopStandartTab();

		SaveProgress();
	}
}
