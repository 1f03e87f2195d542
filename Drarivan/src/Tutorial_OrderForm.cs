/*
 * Brings two visiting cats to the shop, then points at the order-line button and explains the
 * order form through a speech and a dialog. Update drives the waits. The first wait ends two
 * seconds after the shop opens, WAIT1 ends once any cat stands on the mat, and the last wait ends
 * once no dialog is showing. IsAbort stops the tutorial at step 0 when the saved cat-byebye flag
 * is set.
 */
using UnityEngine;

// 注文書解析
public class Tutorial_OrderForm : TutorialBase2<Tutorial_OrderForm>
{
    enum StateList
    {
        WAIT_SHOPOPEN,          //!< ショップ開店を待つ
		ADDCAT0,
        WAIT0,
		ADDCAT1,
        WAIT1,
        MSG0,
        BUTTON,
        MSG1,
        DIALOG0,
		WAIT_CLOSE_DIALOG
    }

	public void WAIT_SHOPOPEN()
	{
	}

	public void ADDCAT0()
	{
		_AddCat();
	}

	public void WAIT0()
	{
		SaveProgress();
		NextTutorial(2.0f);
	}

	public void ADDCAT1()
	{
		_AddCat();
	}

	public void WAIT1()
	{
		SaveProgress();
	}

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT, 14);
	}

	public void BUTTON()
	{
		Transform target = line.Controller.m_OrderLineButton.transform;
		// Places the arrow 100 units above the order-line button.
		Vector3 offset = new Vector3( 0, 100, 0 );
		ActiveUIArrow(offset, target);
		WaitFinishOpenDialog("DialogOrderLine");
	}
	public void MSG1()
	{
		Speech(Tutorial.SpeechCatType.CAT, 15, 0.1f, false);
	}
	public void DIALOG0()
	{
		OpenDialog("PARTINGTUTORIALTITLE1", "PARTINGTUTORIALCOMMENT1", "Tutorial_OrderForm", string.Empty);
	}

	public void WAIT_CLOSE_DIALOG()
	{
	}

	////////

	void _AddCat()
	{
		SaveProgress();
		ShopLineManager.sInstance.SetVisitor();
		NextTutorial(0.0f);
	}

	////////////////////////////////////////////////////////////////////////////

	protected override void Update()
    {
        base.Update();
		if (Progress == (int)StateList.WAIT_CLOSE_DIALOG && !Singleton<DialogManager>.I.IsShowingDialog())
		{
			NextTutorial();
		}

		if (Progress == (int)StateList.WAIT1 && _IsAdjustedShop())
		{
			NextTutorial();
		}

		// This check is the reverse of IsAbort. At step 0 an open shop advances the tutorial only
		// while the byebye flag is unset.
		if (Progress == 0 && IsShopOpend() && !TutorialSaveManager.GetCatByebye())
		{
			NextTutorial(2.0f);
		}
    }
	
	private bool _IsAdjustedShop()
	{
		Vector2 matPosition = OrderShopPositionManager.sInstance.m_Mat.transform.position;
		foreach (OrderIsland1CatManager cat in ShopLineManager.sInstance.m_VisitCats)
		{
			Vector2 catPosition = cat.transform.position;
			// Comparing squared distance avoids a square root. A cat 0.6 right and 0.7 up of the
			// mat gives 0.36 + 0.49 = 0.85, which is under 1.0, so it counts as on the mat.
			if ((catPosition - matPosition).sqrMagnitude < 1.0f)
			{
				return true;
			}
		}
		return false;
	}

	public override bool IsAbort()
    {
		if (Progress == 0 && TutorialSaveManager.GetCatByebye())
		{
			return true;
		}
        return false;
    }
}
