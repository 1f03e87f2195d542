/*
 * Waits for an order cat whose special items include item id 34 on either island. The static
 * SetOrder overloads record such a cat or clear the record, and Update moves from WAIT to MSG,
 * where a visitor cat speech plays, once either is recorded.
 */
using UnityEngine;

/// <summary>
/// 島1・2で注文もち猫発生
/// </summary>
public class Tutorial_ExtendsOrder : TutorialBase2<Tutorial_ExtendsOrder>
{
	//--------------------------------------------------------------
	// State

	public enum StateList {
		WAIT = 0,
		MSG,
	}

	// 島1の注文猫
	private static OrderIsland1CharaManager m_Island1OrderCat;
	// 島2の注文猫
	private static OrderShopModel.CustomerData m_Island2OrderCat;
	//--------------------------------------------------------------
	// チュートリアル本体

	public void WAIT()
	{
	}

	public void MSG()
	{
		Speech(SpeechCatType.VISITOR_CAT, 21, 1.4f, delay:false);
	}

	protected override void Update()
	{
		base.Update();

		if (((m_Island1OrderCat != null) || (m_Island2OrderCat != null)) && (Progress == (int)StateList.WAIT))
		{
			MoveTutorial((int)StateList.MSG);
		}
	}

	/// <summary>
	/// 島1猫の注文処理
	/// </summary>
	public static void SetOrder(OrderIsland1CharaManager cat)
	{
		// On a friend's island the call is ignored and the stored cat kept.
		if (FriendIslandController.In()) {
			return;
		}

		foreach (var item in cat.m_SpecialItemList)
		{
			if (item.ItemId == 34) {
				m_Island1OrderCat = cat;
				return;
			}
		}
		// No matching item clears the island-1 cat, so only the latest order counts.
		m_Island1OrderCat = null;
	}

	/// <summary>
	/// 島2猫の注文処理
	/// </summary>
	public static void SetOrder(OrderShopModel.CustomerData cat)
	{
		if (FriendIslandController.In()) {
			return;
		}

		// A null item list counts as no match and clears the island-2 cat.
		if (cat.SpecialItems != null) {
			foreach (var item in cat.SpecialItems)
			{
				if (item.ItemId == 34) {
					m_Island2OrderCat = cat;
					return ;
				}
			}
		}
		m_Island2OrderCat = null;
	}
}
