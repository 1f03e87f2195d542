/*
 * Shows a captured screenshot and lets the player share it to Twitter. SetUp places the layout for
 * the UI camera, applies the texture to a normal and an enlarged photo, and sizes their frames. It
 * then shows the capture view, or the capture-failed view if the texture is null. SetView keeps
 * exactly one of five views active and stores it in m_curType, which decides what back and close
 * do. Tapping the photo swaps in an enlarged copy tweened to a set point, and tapping the copy
 * restores it.
 */
using System.Collections;
using UnityEngine;

public class ScreenShotDialog : DialogBase
{
	private enum ScreenShotDialogType
	{
		ViewCapture
		, Success
		, InstallFailed
		, CaptureFailed
		, TweetFailed
	}

	[SerializeField] private GameObject frame;
	[SerializeField] private GameObject enlargedFrame;
	[SerializeField] private Vector3 enlargedPhotoPoint;      //写真移動用変数
	[SerializeField] private Vector3 currentEnlargedPhotoPosition; //写真が最初にあるポジション
	
	/// <summary>
	/// Set when a share starts. It is cleared on open, on close, on each failure path, and when
	/// EndTweet receives the native result.
	/// </summary>
	private bool m_PressTweetButton;

	[SerializeField]
	private GameObject m_captureView;

	[SerializeField]
	private GameObject m_successView;

	[SerializeField]
	private GameObject m_installFailedView;

	[SerializeField]
	private GameObject m_captureFailedView;

	[SerializeField]
	private GameObject m_tweetFailedView;

	[SerializeField]
	private MeshRenderer m_ScreenShot;

	[SerializeField]
	private MeshRenderer m_enlargedScreenShot;

	[SerializeField]
	private exSpriteBorder m_ScreenShotFrame;
	
	[SerializeField]
	private exSpriteBorder m_enlargedScreenShotFrame;

	[SerializeField]
	private TextMeshHelper m_TweetTopText;

	[SerializeField]
	private ScreenPlacement m_catCtrl;

	[SerializeField]
	private ScreenPlacement m_uiCtrl;

	[SerializeField]
	private Transform m_speechTarget;

	[SerializeField]
	private Transform m_speechLeft;
	
	// キャプチャ画像
	private Texture2D m_capture;

	private ScreenShotDialogType m_curType;
	

	private readonly float SCREEN_SHOT_BASE_HEIGHT = 380f;
	private readonly float FRAME_WIDE = 20f;  //写真の周りの枠の大きさ

	private static readonly float SPEECH_LEFT_OFFSET_Y = 130;

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "ButtonBack":
		case "CloseButton":
			// From the tweet-failed and install-failed views, back and close return to the capture
			// view. From any other view they close the dialog without animation.
			if( m_curType == ScreenShotDialogType.TweetFailed ||
			    m_curType == ScreenShotDialogType.InstallFailed)
			{
				SetView(ScreenShotDialogType.ViewCapture);
			}
			else
			{
				UIController.CloseDialogNonAnimation(name);	
			}
			break;
		case "ButtonTweet":
			// シーン遷移時の ButtonReleased 凍結処理がシーン表記が更新される
			// 前に呼ばれてしまうようでタップして画面が遷移するときがあるので判別
			if( !m_PressTweetButton )
			{
				m_PressTweetButton = true;
				Tweet();
			}
			break;
		case "Frame":
			StartCoroutine("ScreenShotScaling");
			break;
		case "EnlargedFrame":
			ResetScaling();
			break;
		}
	}

	protected override void Open()
	{
		// ここで false にしてほしい
		m_PressTweetButton = false;
	}
	
	protected override void FinishOpen()
	{
	}
	
	protected override void Opened()
	{
		CheckTouch();
	}
	
	protected override void StartClose()
	{
	}
	
	protected override void Close()
	{

	}
	
	protected override void FinishClose()
	{
		// ここで false にしてほしい
		m_PressTweetButton = false;
		
		gameObject.SetActive(false);
		
		// GPU 開放
		m_capture = null;
		m_ScreenShot.material.mainTexture = null;
		// The enlarged renderer shares m_ScreenShot's material object, assigned in SetUp, so it is
		// detached here too.
		m_enlargedScreenShot.material = null;
		
		// ダイアログ抑止を解除
		UIController.sInstance.IsLockDialog = false;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	
	/// <summary>
	/// スクリーンショットをセットする。
	/// </summary>
	public void SetUp(Texture2D texture)
	{
		// 固定位置に対し相対位置を設定しているので先に呼ぶ
		Camera uiCamera = UICamera.Get();
		m_catCtrl.m_Camera = uiCamera;
		m_uiCtrl.m_Camera = uiCamera;
		m_catCtrl.Reposition();
		m_uiCtrl.Reposition();
		
		// Keeps the left speech element 130 units above the target while leaving its own x and z
		// unchanged.
		m_speechLeft.position = new Vector3(
			m_speechLeft.position.x
			, m_speechTarget.position.y + SPEECH_LEFT_OFFSET_Y
			, m_speechLeft.position.z
		);
		
		// With no texture the layout is still placed, but only the capture-failed view is shown
		// and m_capture is not updated.
		if( texture == null )
		{
			SetView(ScreenShotDialogType.CaptureFailed);
			return;
		}
		
		m_capture = texture;
		m_ScreenShot.material.mainTexture = texture;
		m_enlargedScreenShot.material = m_ScreenShot.material;
		float height = SCREEN_SHOT_BASE_HEIGHT;
		// Width follows the screen aspect. On a 1080 by 1920 screen it is 1080 / 1920 * 380 =
		// 213.75.
		float width = (float)Screen.width / (float)Screen.height * SCREEN_SHOT_BASE_HEIGHT;
		m_ScreenShot.transform.localScale = new Vector3(width, height, 1f);
		m_enlargedScreenShot.transform.localScale = new Vector3(width + 1.0f, height + 1.0f, 1.0f);

		// 枠もサイズに合わせて調整する
		// exSpriteの場合、widthとheightはscaleの値に依存するので一度取得
		float scale = m_ScreenShotFrame.scale.x;
		// Frame sizes are in the frame's unscaled units, and the normal frame's scale is used for
		// both frames. The photo size is divided by that scale before the 20-unit border is added.
		// With scale 2 and width 213.75, the frame is 106.875 + 20 = 126.875 wide.
		m_ScreenShotFrame.width = width / scale + FRAME_WIDE;
		m_ScreenShotFrame.height = height / scale + FRAME_WIDE;
		m_enlargedScreenShotFrame.width = width / scale + FRAME_WIDE;
		m_enlargedScreenShotFrame.height = height / scale + FRAME_WIDE;

		m_TweetTopText.SetTextByKeyString("TWITTER_CONFIRM_TOP_TEXT", true, string.Empty);

		SetView(ScreenShotDialogType.ViewCapture);
	}

	/// <summary>
	/// スクリーンショットを拡大するコルーチン
	/// </summary>
	/// <returns>The screen shot scaling.</returns>
	public IEnumerator ScreenShotScaling()
	{
		//描画の終了を待ってから処理
		yield return new WaitForEndOfFrame();
		
		//スクリーンショットの拡大率を決める
		float enlargedPhotoWidth = 2.0f;        //写真横の拡大率
		float enlargedPhotoHeight = 2.0f;       //写真縦の拡大率
		
		//拡大用オブジェクトをアクティブにして、最初に写真が表示されていた場所を隠す
		enlargedFrame.SetActive(true);
		frame.SetActive(false);
		
		//写真が移動してアクティブオブジェクトに隠れてしまうのを防ぐため、1フレーム待つ
		yield return new WaitForEndOfFrame();
		
		//拡大用オブジェクトが軸点を元に拡大できず、見づらいので移動処理
		iTween.MoveTo(enlargedFrame, iTween.Hash("x", enlargedPhotoPoint.x, "y", enlargedPhotoPoint.y, "time", 0.5f, "islocal", true));
		
		//拡大処理
		iTween.ScaleTo(enlargedFrame, iTween.Hash("x", enlargedPhotoWidth, "y", enlargedPhotoHeight, "time", 0.5f));
	}
	
	//拡大されたスクリーンショットを押したときに起動する関数
	/// <summary>
	/// スクリーンショットを縮小するメソッド
	/// </summary>
	public void ResetScaling()
	{
		frame.SetActive(true);
		
		//拡大中の処理が残らないようにiTweenを削除
		if (enlargedFrame.transform.GetComponent<iTween>() != null)
		{
			// Removes every iTween on the enlarged frame so a running move or scale cannot
			// overwrite the position and scale reset below.
			iTween[] masterObjects = enlargedFrame.transform.GetComponents<iTween>();
			foreach(iTween i in masterObjects)
			{
				Destroy(i);
			}
		}
		
		enlargedFrame.transform.localPosition = currentEnlargedPhotoPosition;            //移動した位置をもとに戻す
		enlargedFrame.transform.localScale = new Vector3(1.0f, 1.0f,  1.0f);  //拡大をもとに戻す
		enlargedFrame.SetActive(false);
	}
	
	/// <summary>
	/// Tweetのメソッドを呼び出します.
	/// </summary>
	public void Tweet()
	{
		// A UnityException thrown anywhere in this block ends in the capture-failed view with
		// sharing enabled again.
		try
		{

			// Tweetの文章を作る
			string text = SetTweetText();
			
			byte[] bytes = m_capture.EncodeToPNG();
			// The callback is set before the share starts so the native result reaches EndTweet.
			Singleton<NativeReceiver>.I.OnScreenShotShareSNS = EndTweet;
			Native.ErrorCode errorCode = Native.ShareTwitter(text, bytes);
			// A missing app shows the install-failed view without calling EndTweet. Any other
			// non-success code goes straight to EndTweet(false). On SUCCESS the button stays
			// blocked until the callback arrives.
			if(errorCode == Native.ErrorCode.NOT_INSTALL)
			{
				SetView(ScreenShotDialogType.InstallFailed);
				m_PressTweetButton = false;
			}
			else if (errorCode != Native.ErrorCode.SUCCESS)
			{
				EndTweet(false);
			}
		}
		catch(UnityException)
		{
			SetView(ScreenShotDialogType.CaptureFailed);
			m_PressTweetButton = false;
		}
	}
	
	/// <summary>
	/// Tweetの結果を処理するメソッドです.
	/// </summary>
	/// <param name="isSuccess">If set to <c>true</c> is success.</param>
	private void EndTweet(bool isSuccess)
	{
		// ボタンを活性にする
		m_PressTweetButton = false;
		if(!isSuccess)
		{
			// 失敗
			SetView(ScreenShotDialogType.TweetFailed);
		}
		else
		{
			//Tweet投稿成功時GoogleAnalytics送信
			Native.TrackPageView("/sns/TwitterDialy");
			SetView(ScreenShotDialogType.Success);
		}
	}

	private void SetView(ScreenShotDialogType type)
	{
		// Every view is set on each call, so exactly one is active afterwards.
		m_captureView.SetActive(type == ScreenShotDialogType.ViewCapture);
		m_successView.SetActive(type == ScreenShotDialogType.Success);
		m_installFailedView.SetActive(type == ScreenShotDialogType.InstallFailed);
		m_captureFailedView.SetActive(type == ScreenShotDialogType.CaptureFailed);
		m_tweetFailedView.SetActive(type == ScreenShotDialogType.TweetFailed);

		m_curType = type;
	}

	/// <summary>
	/// Tweetの文章を作成する
	/// </summary>
	private string SetTweetText()
	{
		// For Tweet
		return string.Format(GameString.GetString("TWITTERDAIRY_TEXT0", false, true),
		                     GameString.GetString("TWITTER_DEFAULT_TEXT", false, true));
	}
}
