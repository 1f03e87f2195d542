/*
 * Shared order tutorial whose subclasses choose the visitor's order id through _GetOrderId. It
 * spawns a visiting cat with that id, tracks it with the camera until it settles at the shop,
 * points at the shop and waits for the order to clear. If the order dialog closes before a clear,
 * the tutorial goes back to CAT0 so the player can try again.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_OrderBase : TutorialBase2<Tutorial_OrderBase>
{
	enum StateList
	{
		WAIT0,
		WAIT1,
		MOVECAMERA0,
		VISITOR0,
		CAT0,
		CLEAR_ORDER_WAIT,
		WAIT_AND_QUIT,
	}

	private bool cleared;
	private Transform visitorCatTransform;

	/// <summary>
	/// Unless a subclass overrides it, this base value of -1 is what SetVisitor receives.
	/// </summary>
	protected virtual int _GetOrderId()
	{
		return -1;
	}

	public override void OnTutorialResume(int progress)
	{
		// ターゲットトランスフォームを復元
		if (1 <= progress)
		{
			List<OrderIsland1CatManager> visitCats = ShopLineManager.sInstance.m_VisitCats;
			if (visitCats.Count > 0)
			{
				visitorCatTransform = (visitCats[0]).transform;
			}
		}
	}

	////////

	public void WAIT0()
	{
		ShopLineManager manager = ShopLineManager.sInstance;
		OrderIsland1CharaManager catManager = manager.SetVisitor(manager.TutorialSpawnPos, _GetOrderId(), true);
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
		NextTutorial(0.1f);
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

	public void CLEAR_ORDER_WAIT()
	{
		WaitClearOrder();
	}

	public void WAIT_AND_QUIT()
	{
		SaveProgress();
		NextTutorial(3);
	}

	////////

	public override void OnClearOrder(OrderIsland1CharaManager cat)
	{
		base.OnClearOrder(null);
		cleared = true;
	}

	public override void OnCloseShopOrderDialog()
	{
		base.OnCloseShopOrderDialog();

		// OnClearOrder sets cleared, so closing the dialog after a clear leaves the current step
		// alone.
		if (!cleared)
		{
			MoveTutorial((int)StateList.CAT0);
		}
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
				StopCameraTracking();
				TouchController.m_TouchableFlag = true;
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
		// A clear before WAIT_AND_QUIT aborts the tutorial. At a dummy level of 5 or more, touch
		// is turned back on if MOVECAMERA0 had disabled it.
		if (cleared && Progress != (int)StateList.WAIT_AND_QUIT)
		{
			return true;
		}
        if( 5 <= PlayerController.GetDummyLevel() )
        {
			if (Progress == (int)StateList.VISITOR0 || Progress == (int)StateList.MOVECAMERA0)
			{
				TouchController.m_TouchableFlag = true;
			}
            return true;         // 強制終了
        }
        return false;
    }
}
