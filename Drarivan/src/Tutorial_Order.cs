/*
 * Teaches the order flow. It spawns a visiting cat with order id 0 and follows it with the camera
 * until it reaches the shop, then points at the shop and at an item and waits for the order to be
 * cleared. The visitor's transform lives in a field that OnTutorialResume rebuilds from the first
 * visiting cat. MOVECAMERA0, VISITOR0 and CAT0 each quit the tutorial if that transform is
 * missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_Order : TutorialBase2<Tutorial_Order>
{
	public enum StateList
	{
		MSG0,
		WAIT0,
		WAIT1,
		MOVECAMERA0,
		VISITOR0,
		CAT0,
		SHOP_OPEN_WAIT,
		MSG1,
		DIALOG0,
		SHOP0,
		CLEAR_ORDER_WAIT,
		WAIT_AND_QUIT,
	}

	private Transform visitorCatTransform;
	private bool cleared;

	public override void OnTutorialResume(int progress)
	{
		// ターゲットトランスフォームを復元
		if (2 <= progress)
		{
			List<OrderIsland1CatManager> visitCats = ShopLineManager.sInstance.m_VisitCats;
			if (visitCats.Count > 0)
			{
				visitorCatTransform = (visitCats[0]).transform;
			}
		}
	}

	////////

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT, 7);
	}

	public void WAIT0()
	{
		OrderIsland1CharaManager catManager = ShopLineManager.sInstance.SetVisitor(ShopLineManager.sInstance.TutorialSpawnPos, 0, true);
		if (catManager == null)
		{
			QuitTutorial();
			return;
		}
		visitorCatTransform = catManager.GetCharaTrans();
		NextTutorial();
	}

	public void WAIT1()
	{
		SaveProgress();
		NextTutorial(1.0f);
	}

	public void MOVECAMERA0()
	{
		if (_IfQuitFromVisitorCat())
		{
			return;
		}

		StartCameraTracking(visitorCatTransform, new Vector2(0, 1.5f), true);
		TouchController.m_TouchableFlag = false;
		NextTutorial(2.0f);
	}

	public void VISITOR0()
	{
		if (_IfQuitFromVisitorCat())
		{
			return;
		}
		SaveProgress();
	}

	public void CAT0()
	{
		if (_IfQuitFromVisitorCat())
		{
			return;
		}
		SaveProgress();
		SetArrowOnShop();
	}
	
	public void SHOP_OPEN_WAIT()
	{
		WaitOrderShopOpened();
	}

	public override void OnOrderShopFinishOpen(OrderIsland1CharaManager cat)
	{
		base.OnOrderShopFinishOpen(cat);
		
		// If the shop opens before SHOP_OPEN_WAIT, for example during CAT0 (index 5), the tutorial
		// jumps straight to MSG1 (index 7) after half a second.
		if (Progress < (int)StateList.SHOP_OPEN_WAIT)
		{
			MoveTutorial((int)StateList.MSG1, 0.5f);
		}
	}

	public void MSG1()
	{
		Speech(Tutorial.SpeechCatType.VISITOR_CAT, 8, 1.4f, false);
	}

	public void DIALOG0()
	{
		OpenDialog("ORDERTUTORIALTITLE1", "ORDERTUTORIALCOMMENT1", "TutorialAnime_Order", "Tutorial_Order");
	}

	public void SHOP0()
	{
		// The two offsets line up: 9 − 4 here and 10 − 5 in CLEAR_ORDER_WAIT both give 5, the
		// index of CAT0.
		PrevTutorialOffset = 4;
		ActiveArrowOnPlayerShopItemAndWait("Item");
	}

	public void CLEAR_ORDER_WAIT()
	{
		PrevTutorialOffset = 5;
		WaitClearOrder();
	}

	public void WAIT_AND_QUIT()
	{
		SaveProgress();
		NextTutorial(3);
	}

	////////

	protected override void Update()
	{
		base.Update();

		if (Progress == (int)StateList.VISITOR0)
		{
			// 指定した猫が居なくなっている場合は、空ならばなにもしない
			if (visitorCatTransform != null &&
			    TutorialUtility.IsAdjustShop(visitorCatTransform))
			{
				// MOVECAMERA0 turned touch off, and it comes back only here, once the tracked cat
				// has settled at the shop.
				TouchController.m_TouchableFlag = true;
				StopCameraTracking();
				NextTutorial();
			}
		}
	}

	private bool _IfQuitFromVisitorCat()
	{
		if (visitorCatTransform == null)
		{
			QuitTutorial();
			return true;
		}
		return false;
	}

    public override bool IsAbort()
    {
		// A clear before WAIT_AND_QUIT aborts the tutorial. When GetDummyLevel reaches 5, touch is
		// restored if a camera step had turned it off.
		if (cleared && Progress != (int)StateList.WAIT_AND_QUIT)
		{
			return true;
		}
        if( 5 <= PlayerController.GetDummyLevel() )
        {
			// カメラ操作チュートリアルの途中だったらタッチ入力を有効にしておく
			if( Progress == (int)StateList.VISITOR0 || Progress == (int)StateList.MOVECAMERA0 )
			{
				TouchController.m_TouchableFlag = true;
			}
            return true;         // 強制終了
        }
        return false;
    }

	public override void OnClearOrder(OrderIsland1CharaManager cat)
	{
		base.OnClearOrder(cat);
		cleared = true;
	}
}
