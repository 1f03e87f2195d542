/*
 * Unlocks opening the player shop and leads the player into it. It idles in WAIT until the dummy
 * level reaches 3 or the "Seed2" tutorial has ended, then shows a cat speech, opens the shop and
 * waits. The opened flag is set on the first shop-open callback. It makes SPEECH0 and SHOPOPEN
 * jump straight to WAIT_ACTIVE_SHOPCAT.
 */
using System;


/// <summary>
/// ショップ解禁チュートリアル.
/// </summary>
public class Tutorial_ShopOpen : TutorialBase2<Tutorial_ShopOpen> {

	private enum StateList  {
		WAIT,
		SPEECH0, 
		SHOPOPEN,
		WAIT_ACTIVE_SHOPCAT,
	};

	private bool opened;


	public override void OnTutorialStart()
	{
		// Set on both start and resume so the unlock holds however the tutorial begins.
		line.Controller.UnlockedOpenPlayerShop = true;
	}

	public override void OnTutorialResume(int progress)
	{
		line.Controller.UnlockedOpenPlayerShop = true;
	}

	//======================================
	// State
	//======================================
	public void WAIT () {

	}


	protected override void Update()
	{
		base.Update();

		if( Progress == (int)StateList.WAIT ){

			// Either condition is enough to leave WAIT.
			if( PlayerController.GetDummyLevel() >= 3 || 
				TutorialController.IsTutorialEnd("Seed2") ){

				MoveTutorial((int)StateList.SPEECH0, 0f);
			}
		}
	}


	public void SPEECH0(){
		SaveProgress();

		// ショップを操作し終えていたら、待機状態に移動.
		if( opened ) {
			MoveTutorial((int)StateList.WAIT_ACTIVE_SHOPCAT, 0f);
			return;
		}else {
			Speech( SpeechCatType.CAT, 6 );
		}
	}


	public void SHOPOPEN(){

		// ショップを操作し終えていたら、待機状態に移動.
		if( opened ) {
			MoveTutorial((int)StateList.WAIT_ACTIVE_SHOPCAT, 0f);
			return;
		}

		ShopOrderManager.sInstance.OpenShop();

		NextTutorial(0.0f);
	}

	public void WAIT_ACTIVE_SHOPCAT(){

		SaveProgress();
	}



	public override void OnPreOpenPlayerShop()
	{
		ResetAdvertise();
	}

	public override void OnOpenPlayerShop()
	{
		// Only the first callback counts; later opens neither set the flag again nor advance the
		// step again.
		if( opened ) return;
		opened = true;

		NextTutorial(0.0f);
	}

	bool _IsShopCatActive(){
		return OrderShopPositionManager.sInstance.m_Cat.gameObject.activeSelf;
	}

	public override bool IsAbort()
	{
		// Aborts only when the saved shop-open data is true and the shop cat object is active.
		return TutorialSaveManager.GetShopOpenData() && _IsShopCatActive();
	}


	public static void DebugSkip() {
		TutorialController.sInstance.UnlockedOpenPlayerShop = true; 
	}
}
