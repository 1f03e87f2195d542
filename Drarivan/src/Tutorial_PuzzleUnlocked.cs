/*
 * Waits until the puzzle event function is unlocked and the player is at least level 10. It then
 * plays two Akindo speeches, points at the crop shop button and at the EASEL_WOOD item, and waits
 * for that item to be bought. ITEM_NAME holds the item's enum name, which the arrow and purchase
 * steps both use.
 */
using UnityEngine;

public class Tutorial_PuzzleUnlocked : TutorialBase2<Tutorial_PuzzleUnlocked> {
	public enum StateList {
		WAIT_ENABLE_EVENT,
		SPEECH_01,
		SPEECH_02,
		ARROW_SHOP,
		ARROW_ITEM,
		WAIT_PURCHASE,
		}
	
	// アイテム名
	private readonly string ITEM_NAME = ItemList.EASEL_WOOD.ToString();
	
	//-----------------------------------------------------
	
	public void WAIT_ENABLE_EVENT() {
		SaveProgress();
	}
	
	// 戦友が生まれました
	public void SPEECH_01() {
		Speech(Tutorial.SpeechCatType.AKINDO, 62, 0.0f, true);
	}
	
	// 戦友と一緒に訓練して技を覚えましょう。（複数あります）パズルベースで訓練をするとき、既に覚えている技を戦友が使ってくれます。
	public void SPEECH_02() {
		Speech(Tutorial.SpeechCatType.AKINDO, 63, 0.0f, true);
	}

	public void ARROW_SHOP() {
		SetArrowOnShopButtonAndWait(ShopType.CROP);
		// Progress is saved after the shop arrow is set, so this is the last saved point before
		// the item arrow and purchase steps.
		SaveProgress();
	}
	
	public void ARROW_ITEM() {
		SetArrowOnShopItemAndWait (ITEM_NAME, autoTab:true);
	}
	
	// 一個購入するまで待つ
	public void WAIT_PURCHASE()	{
		// 購入待ち(未購入になったら強制で戻す)
		WaitPurchaseObjectIfEndForceDisposition(ITEM_NAME);
	}
	
	protected override void Update() {
		
		base.Update();
		
		switch (Progress) {
			
		case (int)StateList.WAIT_ENABLE_EVENT:
			if( FunctionController.I.IsFunctionUnlocked(FunctionType.PUZZLE_EVENT) &&
			    10 <= PlayerController.sInstance.m_Level ) {
				NextTutorial();
			}
			break;
		}
	}
}
