/*
 * Plays merchant speech 12, then points at the animal shop button and waits on the EXTENDSHOP
 * item; IsAbort is true once the shop level reaches 1.
 */
using UnityEngine;

/// <summary>
/// 初回ショップ拡張チュートリアル
/// </summary>
public class Tutorial_ExtendShop : TutorialBase2<Tutorial_ExtendShop>
{
	//--------------------------------------------------------------
	// State

	enum StateList {
		MSG0 = 0,
		SHOP0,
		SHOP1,
	}

	//--------------------------------------------------------------
	// チュートリアル本体

	public void MSG0()
	{
		Speech(SpeechCatType.AKINDO, 12, 0.0f, true);
	}

	/// <summary>
	/// ショップを押す
	/// </summary>
	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.ANIMAL);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait("EXTENDSHOP", false, false, false, false);
	}

	public override bool IsAbort()
	{
		return ShopLevelController.GetShopLevel() >= 1;
	}

}
