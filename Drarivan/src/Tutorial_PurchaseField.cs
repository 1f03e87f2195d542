/*
 * Guides two rounds of buying fields. Each round is a speech, an arrow on the crop shop button, an
 * arrow on the FIELD item, then a wait step that saves and advances after a delay. IsAbort reports
 * true while move mode is active, and whenever at least two of the fields with IDs 4 to 7 exist,
 * except at the final wait step.
 */
using UnityEngine;
using System;

/* <summary>
 * 畑購入チュートリアル
 * </summary>
 */
public class Tutorial_PurchaseField : TutorialBase2<Tutorial_PurchaseField> {
	public enum StateList {
		MSG0,
		SHOP0,
		SHOP2,
		WAIT_SHOP2,

		MSG1,
		SHOP_B1,
		SHOP_B3,
		WAIT_SHOPB3,
		}

	//-----------------------------------------------------

	private int _GetNewFields()
	{
		FieldManager[] fields=TutorialUtility.GetFieldsByID(new int[]{4,5,6,7});
		
		int cnt=0;
		foreach( var f in fields )
		{
			if(f!=null)
			{
				cnt+=1;
			}
		}
		
		return cnt;
	}

	public void MSG0() {
		Speech (Tutorial.SpeechCatType.AKINDO, 1); // 畑をふやして、おいしい作物をたくさん作ってみるニャ。アキンドおじさんを見つけたら、ふやしてみるニャ。
		SaveProgress();
	}
	
	public void SHOP0() {
		// 説明矢印
		SetArrowOnShopButtonAndWait (ShopType.CROP);
	}
	
	public void SHOP2() {

		SetArrowOnShopItemAndWait (ItemList.FIELD.ToString());
	}

	public void WAIT_SHOP2() {
		SaveProgress();
		// The first round waits one second before advancing; WAIT_SHOPB3 waits two.
		NextTutorial( waitTime: 1.0f );
	}
	
	public void MSG1() {
		
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 2); //（吹き出し）：畑をふやしてみよう！
	}

	
	public void SHOP_B1() {
		// 説明矢印
		SetArrowOnShopButtonAndWait (ShopType.CROP);
		SaveProgress();
	}

	public void SHOP_B3() {
		SetArrowOnShopItemAndWait (ItemList.FIELD.ToString());
	}

	public void WAIT_SHOPB3() {
		SaveProgress();
		NextTutorial( waitTime: 2.0f );
	}

	public override bool IsAbort()
	{
		// Two or more of these fields trigger the abort at any step except WAIT_SHOPB3, where this
		// check is skipped.
		if(_GetNewFields()>=2 && Progress!=(int)StateList.WAIT_SHOPB3)
		{
			return true;
		}

		if( PlayerController.IsMoveModeActived() )
		{
			return true;
		}

		
		return false;
	}
}
