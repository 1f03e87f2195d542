/*
 * Walks the player through buying and building the donut shop, then making an old-fashioned donut.
 * Each public method is named after a StateList value and sets up that step with SaveProgress, a
 * speech, an arrow or a wait helper. Update looks up and caches the shop's
 * ProcessingFacilityManager, which WAIT_OPEN_POPUP and WAIT_END_BUILD both use. It also polls the
 * two steps that wait on game conditions: the shop opening and a donut being owned.
 */
using UnityEngine;

public class Tutorial_Island2Start2 : TutorialBase2<Tutorial_Island2Start2>
{
	public enum StateList
	{
		WAIT_PURCHASE_DONUTSHOP1,
		WAIT_PURCHASE_DONUTSHOP2,
		WAIT_PURCHASE_DONUTSHOP3,
		WAIT_END_BUILD,
		SPEECH59,
		WAIT_OPEN_POPUP,
		WAIT_CREATE1,
		WAIT_CREATE2,
		WAIT_CREATE_END_DONUT,
	};
	
	// オブジェクト
	private ProcessingFacilityManager	m_DonutShop = null;
	

	public	void	WAIT_PURCHASE_DONUTSHOP1()	//［特になし］ショップのビルディングボタンに下矢印表示。矢印が付いているためビルディングボタンをタッチしないとダイアログ表示はできないはず。タッチしたら次へ。
	{
		SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}
	public	void	WAIT_PURCHASE_DONUTSHOP2()	//［特になし］ドーナツ前の矢印ダイアログ表示。矢印が付いているためドーナツをタッチしないとダイアログ閉じることはできないはず。タッチしたら次へ。
	{
		SetArrowOnShopItemAndWait(FACILITY_ID.DONUTSHOP.ToString(), true, false, false, false);
	}
	//ｅヘルプより、非強制から強制へ表記されるはずだからこのまま操作可能にしておく
	public	void	WAIT_PURCHASE_DONUTSHOP3()
	{
		WaitPurchaseObjectIfEndForceDisposition(FACILITY_ID.DONUTSHOP.ToString());
	}
	
	/// <summary>
	/// This step only saves progress; Update advances it once the shop reports IsOpening.
	/// </summary>
	public	void	WAIT_END_BUILD()	//［特になし］ドーナツショップが完成されるのを待つ。
	{
		SaveProgress();
	}
	
	public	void	SPEECH59()	//［ネコ］ドーナツショップでドーナツを作ってみよう
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 59,0f,true);
	}
	
	public	void	WAIT_OPEN_POPUP()	//［特になし］ドーナツショップの上に矢印を表示し、ドーナツショップをタップされるのを待つ。
	{
		SaveProgress();
		//ドーナツをオールドファッションにしているのでドーナツ作り終わって購入直後のここで生産待ち状態になっている事があり得る
		if(m_DonutShop.IsCreatingItem(ItemList.DONUTOLDFASHIONED))
		{
			//既に作っているのでスキップ
			MoveTutorial((int)StateList.WAIT_CREATE_END_DONUT);
		}
		else
		{
			ActiveArrowAndWaitPopupOpen(
				Tutorial.PopupType.FACILITY,
				m_DonutShop.transform,
			    new Vector3(0, 3.5f, 4),
			    FACILITY_ID.DONUTSHOP.ToString()
			);
		}
	}
	public	void	WAIT_CREATE1()	//［特になし］作れる3種類が表示されている中からオールドファッションドーナツを作る。
	{
		// Going back from this step returns one state, to the popup-open wait.
		PrevTutorialOffset = 1;
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.FACILITY, "Button_0");
	}
	public	void	WAIT_CREATE2()	//［特になし］作っているオールドファッションドーナツの上に矢印を表示し、作業中のドーナツをタップさせる。
	{
		ActiveArrowAndWaitTapButton(Tutorial.ButtonType.FACILITY_COOK);
	}
	/// <summary>
	/// This step only saves progress; Update advances it once the player owns at least one
	/// old-fashioned donut.
	/// </summary>
	public	void	WAIT_CREATE_END_DONUT()	//［特になし］ドーナツができるのを待つ。
	{
		SaveProgress();
	}
	
		void  Update ()
	{
		base.Update();
		
		//ドーナツ工房取得
		if(m_DonutShop == null)
		{
			// The lookup is retried every frame until the shop is found, then the cached reference
			// is kept for later frames.
			Transform trans = TutorialUtility.GetDonutShop();
			if(trans != null)
				m_DonutShop = trans.GetComponent<ProcessingFacilityManager>();
		}
		
		// Only these two states are polled here; every other step is set up by its own method.
		switch(Progress)
		{
		case (int)StateList.WAIT_END_BUILD:
			if(m_DonutShop.IsOpening)	//ドーナツ工房が操作可能
			{
				NextTutorial();
			}
			break;
		//オールドファッションドーナツ生産が終わっていたら次へ
		case (int)StateList.WAIT_CREATE_END_DONUT:
			// The step advances as soon as at least one old-fashioned donut is owned.
			if( 0 < PlayerController.GetItemCount(ItemList.DONUTOLDFASHIONED) )
			{
				NextTutorial();
			}
			break;
		}
	}
}
