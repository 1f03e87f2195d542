/*
 * A three-step shop walkthrough: a speech, an arrow on the crop shop button, then an arrow on the
 * ASTRAGALUS item, run in StateList order through same-named methods, with no step saving
 * progress.
 */
using UnityEngine;
/* <summary>
 * 作物キット購入チュートリアル
 * </summary>
 */
public class Tutorial_PurchaseAstragalus : TutorialBase2<Tutorial_PurchaseAstragalus> {
	public enum StateList {
		MSG0,
		SHOP0,
		SHOP1,
		}

	//-----------------------------------------------------
	public void MSG0() {
		Speech (Tutorial.SpeechCatType.AKINDO, 4); //（吹き出し）：アクセサリーはお店の「きっと」タブで販売しています。
	}
	
	public void SHOP0() {
		// 説明矢印
		SetArrowOnShopButtonAndWait (ShopType.CROP);
	}
	
	public void SHOP1() {
		// 説明矢印
		SetArrowOnShopItemAndWait (ItemList.ASTRAGALUS.ToString());
	}
}
