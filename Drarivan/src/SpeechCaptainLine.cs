/*
 * Friend invite dialog. Start plays the open animation, shows the LINE and WhatsApp buttons only
 * if those apps are installed, and makes sure a user ID is known, fetching it if needed. Touch
 * input is enabled once the fetch succeeds or fails; failure shows a retry view. Each share button
 * formats the same invite text around an invitation URL built from that ID. Close plays the
 * closing clip, and Update destroys the object when it ends.
 */
using UnityEngine;

public class SpeechCaptainLine : MonoBehaviour {

	private bool m_IsPlayingCloseAnim;

	private int m_UserId;
	/// <summary>
	/// Gates CheckTouch. It stays false while a user-ID request is pending, including after Retry.
	/// </summary>
	private bool m_TouchOKFlag;
	
	public GameObject LineObjects;
	public GameObject RetryObjects;

	public GameObject m_LineButton;
	public GameObject m_WhatsappButton;

	/// <summary>
	/// The mouse position from the last press. Later frames compare against it to tell Stationary
	/// from Moved.
	/// </summary>
	Vector3 m_PrevInputPosition;
	
	void Start()
	{
		GetComponent<Animation>().Play( "OpenDialog" );

		CheckInstallLine ();
		CheckInstallWhatsApp ();

		m_UserId = PlayerController.GetUserId();

		// An ID of 0 or less means no local ID yet, so one is fetched from the server.
		if (m_UserId <= 0) {
			GetUserId ();
		} else {
			m_TouchOKFlag = true;
			LineObjectsUISet ();
		}
		Debug.Log(m_UserId);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_TouchOKFlag) 
		{
			CheckTouch ();
		}

		// Escape, which is the Android back key, closes the dialog just like the close button.
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			Close();
		}
		// 閉じるアニメが終った終ったら削除.
		if( m_IsPlayingCloseAnim && !GetComponent<Animation>().IsPlaying( "CloseDialog" ) )
		{
			Destroy( gameObject );
		}
	}

	//ユーザーID取得
	public void GetUserId()
	{
		WebRequest.sInstance.GetUserData(
			(result) => { SuccessAction( result ); },
			() => { FailedActtion(); }, false);
	}

	//通信成功
	public void SuccessAction(UserMyModel result)
	{
		m_UserId = result.my.id;

		//IDをローカルデータにセット
		if (PlayerController.GetUserId () <= 0) {
			PlayerController.SetUserId (m_UserId);
		}
		m_TouchOKFlag = true;
		LineObjectsUISet ();
	}

	//通信失敗
	public void FailedActtion()
	{
		// Touch is enabled even on failure so that the Retry button can be pressed.
		m_TouchOKFlag = true;
		//プレイヤーのUIDが存在しなかった場合ゲスト通信で通信エラーになる。
		RetryObjectsUISet ();
	}

	//各種ボタンの処理
	public void ButtonReleased( ButtonManager iButton )
	{
		switch( iButton.name )
		{
		case "LINEButton" :
			PostLine();
			break;
		case "FBButton" :
			PostFaceBook();
			break;
		case "MailButton" :
			PostMail();
			break;
		case "TwitterButton" :
			PostTwitter();
			break;
		case "WhatsAppButton":
			PostWhatsApp();
			break;
		case "CopyButton":
			Debug.Log ("copy");
			// This copies the same invite text that the share buttons post, then confirms with a
			// dialog.
			string text = string.Format (GameString.GetString ("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl (m_UserId.ToString ()), "http://share.example/r/h/");
			Native.CopyText (text);
			UIController.OpenOkDialogStartCoroutine ("", GameString.GetString ("FRIEND_INVITE_COPY_TEXT"), null);
			break;
		case "CloseButton":
			Close();
			break; 
		case "RetryButton":
			// Touch stays off until the new request answers, which blocks repeated retries.
			m_TouchOKFlag = false;
			GetUserId ();
			break;
		default :
			break;
		}
	}

	//タッチ入力でのボタン押下処理を追加。
	public void CheckTouch()
	{
		// Buttons are found by raycasting from the UI camera at the mouse position. When nothing
		// is hit, no phase is processed.
		Ray ray = TouchController.sInstance.m_UICamera.ScreenPointToRay( Input.mousePosition );
		RaycastHit hitInfo;
		if( Physics.Raycast(ray, out hitInfo))
		{
			// 初タッチ.
			TouchPhase touchPhase = TouchPhase.Canceled;
			Vector3  touchPosition = Vector3.zero;

			// A real touch takes priority. The mouse branches below emulate touch phases only when
			// there are no touches.
			if( Input.touchCount > 0 )
			{
				Touch touch = Input.GetTouch( 0 );
				touchPhase = touch.phase;
				touchPosition =  Input.GetTouch( 0 ).position;
			}
			// タッチなしでもシミュレートできるように.
			else if( Input.GetMouseButtonDown(0) )
			{
				touchPhase = TouchPhase.Began;
				// Moved is measured from this press point, which is not updated while the button
				// is held.
				m_PrevInputPosition = Input.mousePosition;
			}
			else if( m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0) )
			{
				touchPhase = TouchPhase.Stationary;
				touchPosition = Input.mousePosition;
			}
			else if( m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0) )
			{
				touchPhase = TouchPhase.Moved;
				touchPosition = Input.mousePosition;
			}
			else if( Input.GetMouseButtonUp(0) )
			{
				touchPhase = TouchPhase.Ended;
			}
			
			//ボタンを押したときの処理
			if( touchPhase == TouchPhase.Began )
			{
				ButtonCheck(hitInfo, "Began");
			}
			else if( touchPhase == TouchPhase.Moved )
			{
				ButtonCheck(hitInfo, "Moved");
			}
			else if( touchPhase == TouchPhase.Ended )
			{
				ButtonCheck(hitInfo, "Ended");
			}
		}
	}

	public void ButtonCheck( RaycastHit hitObj, string touchType )
	{
		//押したボタンの処理
		ButtonManager button = hitObj.transform.GetComponent<ButtonManager>();
		//ボタンを押した場合
		if( button != null )
		{
			//タッチを始めたとき
			if( touchType == "Began" )
			{
				// Each phase calls its callback only if the matching method field on the button is
				// set.
				if( button.MethodToInvoke != null )
				{
					button.OnTouchBeganCallBack();
				}
			}
			//タッチを移動中のとき
			else if( touchType == "Moved" )
			{
				if( button.MethodToMoved != null )
				{
					button.OnTouchMoveCallBack();
				}
			}
			//タッチを終了したとき
			else if( touchType == "Ended" )
			{
				if( button.MethodToEnded != null )
				{
					button.OnTouchEndCallBack();
				}
			}
		}
	}

	//招待画面のUI切り替え。
	public void LineObjectsUISet()
	{
		Debug.Log ("userId:" + m_UserId);
		LineObjects.SetActive (true);
		RetryObjects.SetActive (false);
	}

	//再トライ文字の切り替え
	public void RetryObjectsUISet()
	{
		LineObjects.SetActive (false);
		RetryObjects.SetActive (true);
	}

	/// <summary>
	/// LINEシェアボタン
	/// </summary>
	public void PostLine()
	{
		// Argument 0 is the invitation URL for this user's ID, and argument 1 is a fixed link. The
		// same two arguments are used by every share method.
		string text = string.Format (GameString.GetString ("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl (m_UserId.ToString ()), "http://share.example/r/h/");
		Native.PostLine (text);
	}

	/// <summary>
	/// メールシェアボタン
	/// </summary>
	public void PostMail()
	{
		string text = string.Format (GameString.GetString ("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl (m_UserId.ToString ()), "http://share.example/r/h/");
		Native.OpenMail( GameString.GetString( "FRIEND_ISLAND_INVATE_LINE_TITLE" ), text, string.Empty );	
	}

	/// <summary>
	/// Twitterシェアボタン
	/// </summary>
	public void PostTwitter()
	{
		string text = string.Format (GameString.GetString ("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl (m_UserId.ToString ()), "http://share.example/r/h/");
		Native.PostTwitter (text);
	}

	/// <summary>
	/// FBシェアボタン
	/// </summary>
	public void PostFaceBook()
	{
		string text = string.Format (GameString.GetString ("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl (m_UserId.ToString ()), "http://share.example/r/h/");
		Native.postFacebook( GameString.GetString( "REDIRECT_URL" ), GameString.GetString( "GAME_TITLE" ), text , "", GameString.GetString( "SHARE_ICON_URL" ) );
	}

	/// <summary>
	/// Whatsappシェアボタン
	/// </summary>
	public void PostWhatsApp()
	{
		string text = string.Format (GameString.GetString ("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl (m_UserId.ToString ()), "http://share.example/r/h/");
		Native.PostWhatsApp (text);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	void Close()
	{
		m_IsPlayingCloseAnim = true;
		GetComponent<Animation>().Play( "CloseDialog" );
	}

	//LINEがインストールされているかチェック
	void CheckInstallLine() {
		// The button is shown only if the platform reports that the package is installed.
		m_LineButton.SetActive (Native.checkInstallPackage ("jp.naver.line.android")); 
	}

	//WhatsAppがインストールされているかチェック
	void CheckInstallWhatsApp() {
		m_WhatsappButton.SetActive (Native.checkInstallPackage ("com.whatsapp")); 
	}
}
