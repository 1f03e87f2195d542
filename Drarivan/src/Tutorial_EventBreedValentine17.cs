/*
 * Runs the same breeding-event flow for score event 11, step by step in StateList order. Every
 * WAIT_ENABLE step saves progress, and Update advances from it once the event is enabled and the
 * player has reached level 10. The active steps show cat speech 111, hand out the event reward if
 * no copy exists, and lead with arrows from the crop shop button to its tab and on to the reward
 * item.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベント繁殖チュートリアル
/// </summary>
public class Tutorial_EventBreedValentine17 : TutorialBase2<Tutorial_EventBreedValentine17>
{
	//--------------------------------------------------------------
	// State

	public enum StateList {
		WAIT_ENABLE_EVENT1 = 0,
		SPEECH1,
		WAIT_ENABLE_EVENT2,
		PRESENT_ITEM,
		WAIT_ENABLE_EVENT3,
		SHOP0,
		WAIT_ENABLE_EVENT4,
		SHOP1,
		WAIT_ENABLE_EVENT5,
		SHOP2,
	}

	static readonly int m_EventType = 11;
	// イベント動物名
	static readonly ItemList m_EventItem = ItemList.VALENTINE17EVENTREWARD;
	// 後続のチュートリアルと発言が被らないいようにする為
	static readonly int m_SpeechTextid = 111;


	//--------------------------------------------------------------
	// チュートリアル本体

	public void WAIT_ENABLE_EVENT1()
	{
		SaveProgress();
	}

	public void SPEECH1()
	{
		Speech(SpeechCatType.CAT, m_SpeechTextid, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT2()
	{
		SaveProgress();
	}

	public void PRESENT_ITEM()
	{
		// Each early return advances without a gift: the reward is in the box, set on this map, or
		// saved on the other map.
		if (PlayerController.InBox(m_EventItem))
		{
			NextTutorial();
			return;
		}

		// 既に配置済み
		if (MapController.sInstance.IsSetUp(m_EventItem))
		{
			NextTutorial();
			return;
		}

		// 対応するマップの配置数を取得
		Dictionary<Vector2Int,int> objectList = null;
		// Looks at the other map's saved objects, whose values are item ids; when the player is on
		// neither map no list is read.
		if (PlayerController.sInstance.IsFirstMap()) {
			objectList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		}
		else if (PlayerController.sInstance.IsSecondMap()) {
			objectList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		}

		if (objectList != null)
		{
			if (objectList.ContainsValue((int)m_EventItem))
			{
				NextTutorial();
				return;
			}
		}

		// アイテムを配布
		PlayerController.AddItemCount( m_EventItem, 1);
		PlayerController.AddBoxItemList( m_EventItem, 1);
		NextTutorial();
	}

	public void WAIT_ENABLE_EVENT3()
	{
		SaveProgress();
	}

	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.CROP);

		SaveProgress();
	}

	public void WAIT_ENABLE_EVENT4()
	{
		SaveProgress();
	}
	
	public void SHOP1()
	{
		SetArrowOnShopTab();
	}
	
	public void WAIT_ENABLE_EVENT5()
	{
		SaveProgress();
	}
	
	public void SHOP2()
	{
		SetArrowOnShopItemAndWait(m_EventItem.ToString(), true, false, false, true);
	}

	//--------------------------------------------------------------
	// 処理

	protected override void Update()
	{
		// Event 11 being enabled and level 10 are both needed before any WAIT_ENABLE step moves
		// on.
		base.Update();

		// 起動直後
		if (Progress == (int)StateList.WAIT_ENABLE_EVENT1 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT2 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT3 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT4 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT5)
		{
			// イベント条件を満たしたら次へ進む
			if (ScoreEventUtil.IsScoreEventEnable(m_EventType) && (10 <= PlayerController.sInstance.m_Level))
			{
				NextTutorial();
			}
		}
	}
}
