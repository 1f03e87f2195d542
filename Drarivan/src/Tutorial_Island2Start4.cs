/*
 * Tutorial that points the player at the customer book. The camera flies to the spawned book, and
 * an arrow marks it until its dialog is frontmost. The tutorial then waits until no dialog is
 * showing, and the final step unlocks the second order line and shows its button. Update polls
 * Progress for the two waiting states; WAIT_CLOSE_CUSTOMERBOOK does no work of its own on entry.
 */
using UnityEngine;

public class Tutorial_Island2Start4 : TutorialBase2<Tutorial_Island2Start4>
{
	public enum StateList
	{
		SPEECH62,
		FOCUS_CUSTOMERBOOK,
		WAIT_TAP_CUSTOMERBOOK,
		SPEECH63,
		WAIT_CLOSE_CUSTOMERBOOK,
		SPEECH64,
		UNLOCK_ORDER,
	};

	private static Vector3 m_GameCameraOffset = new Vector3( 0.25f, -1.0f, -1.0f );

	DialogBase	m_DialogCustomerBook = null;

	public	void	SPEECH62()	//［ネコ］お客様うれしそうだね！	
	{
		SaveProgress();				
		Speech(Tutorial.SpeechCatType.CAT, 62,0f,true);
	}
	public	void	FOCUS_CUSTOMERBOOK()	//［特になし］メニューロケーター周辺にクローズアップする。
	{
		SaveProgress();

		// 子持ち本取得
		Transform cruisShipBook = GameController.sInstance.m_Game.transform.FindChild("CustomerBook(Clone)");
		// A missing book logs an error and skips ahead so the tutorial does not stall on this
		// step.
		if(cruisShipBook == null)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return;
		}

		// 子持ち本へ移動
		GameCamera.MoveHighSpeed( cruisShipBook.position, -1.0f );
		NextTutorial( 1.5f );
	}
	public	void	WAIT_TAP_CUSTOMERBOOK()	//［特になし］子持ち本操作可能にして子持ち本の上に矢印。
	{
		SaveProgress();

		// 子持ち本取得
		Transform cruisShipBook = GameController.sInstance.m_Game.transform.FindChild("CustomerBook(Clone)");
		if(cruisShipBook == null)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return;
		}

		// ゲーム内の矢印を表示
		this.line.ActiveGameArrow( Tutorial_Island2Start4.m_GameCameraOffset, cruisShipBook.transform );
	}
	public	void	SPEECH63()	//［ネコ］子持ち図鑑を見てみよう
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 63,1f,false);
	}
	public	void	WAIT_CLOSE_CUSTOMERBOOK()	//［特になし］図鑑は開いて追い話状態にしておく
	{
	}

	public	void	SPEECH64()	//［ネコ］子持ちリストの確認が済んだら
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 64,0f,true);
	}
	public	void	UNLOCK_ORDER()	//［アンロックオーダー者］リストボタンをアンロック開放する。
	{
		// The manager flag, the controller lock and the button are all updated before the tutorial
		// advances.
		CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = true;
		TutorialController.IsOrderLineButtonLock = false;
		TutorialController.sInstance.m_OrderLineButton.SetActive(true);
		NextTutorial();
	}



	protected override	void	Update()
	{
		base.Update();

		switch(Progress)
		{
		case (int)StateList.WAIT_TAP_CUSTOMERBOOK:
			if(this.m_DialogCustomerBook==null)
			{
				this.m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<DialogBase>();
			}
			// Opening is detected by the book dialog becoming the frontmost dialog.
			if(this.m_DialogCustomerBook!=null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))	// 図鑑開き完了
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_CLOSE_CUSTOMERBOOK:
			if(this.m_DialogCustomerBook==null)
			{
				this.m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<DialogBase>();
			}
			// Closing is detected as no dialog showing at all, so any other open dialog also holds
			// this step.
			if(this.m_DialogCustomerBook!=null && (Singleton<DialogManager>.I.IsShowingDialog() == false) )
			{
				NextTutorial();
			}
			break;
		}
	}
}
