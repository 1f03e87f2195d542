/*
 * Captures the screen once, on the first Space key press after the component starts, and hands the
 * PNG bytes with a date caption to the SystemTwitter component for posting. Start launches a
 * polling coroutine that stops after that press. The polling coroutine starts the capture
 * coroutine, which waits for the end of the frame before reading pixels.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class OnClickTweet : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// 以下のようにコルーチンを指定したメソッドでスクリーンショットを保存してみます。
		// なお、保存先はAssetsフォルダです。
		StartCoroutine("ObserveInput");
	}

	/// <summary>
	/// Opens the web tweet intent in a browser with the text URL-escaped.
	/// </summary>
	void Tweet(string str)
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text="+WWW.EscapeURL(str));
	}

	private IEnumerator ObserveInput()
	{
		bool Captured = false;
		// Polls once per frame; after one capture the loop ends, so later presses do nothing.
		while(!Captured)
		{
			// とりあえず、スペースキーが押下されたら、キャプチャーするようにしてみる
			if (Input.GetKeyDown(KeyCode.Space))
			{
				StartCoroutine(CaptureScreen(true));
				Captured=true;
			}

			yield return null;
		}
	}


	/// <summary>
	/// With willUpload false the PNG is written into the Assets folder instead of being posted.
	/// </summary>
	private	IEnumerator CaptureScreen(bool willUpload = false)
	{
		// 画面表示を待つ
		yield return new WaitForEndOfFrame();

		// ScareenショットをRawデータとする
		byte[] rawData = getScreenShotRawData();
		Debug.Log("Captured");
		// 見るやつなら、localpath保存する必要ある
		if (!willUpload)
		{
			// スクリーンショット画像の保存先ファイルパス.
			var path = "Assets/screenShot.png";
			// スクリーンショット画像をローカルにPNGファイルとして保存.
			File.WriteAllBytes(path, rawData);
		}
		else
		{
			string tweetText = SetDiaryMessage();
			// 画像添付でツイッターにpostする場合は、SystemTwitterを呼んで、Rawデータを送る
			GameObject.Find("SystemTwitter").GetComponent<SystemTwitter>().PostTweetMedia(tweetText,rawData);
		}
	}

	// RawDataを作る
	byte[] getScreenShotRawData()
	{
		// The full screen is read from the bottom-left corner into an RGB24 texture without
		// mipmaps, then encoded as PNG.
		int w	= Screen.width;
		int h	= Screen.height;
		Texture2D buff = new Texture2D( w, h, TextureFormat.RGB24, false );
		// スクリーンショットを読み込み.
		buff.ReadPixels(new Rect(0, 0, w, h), 0, 0);
		buff.Apply ();

		byte[] rawData = buff.EncodeToPNG ();
		return (rawData);
	}

	string SetDiaryMessage()
	{
		// Builds the caption from the local month and day without zero padding. For example, 5
		// March gives "3 がつ 5 にち  #" followed by the fixed tag; the double space comes from the
		// adjacent literals.
		System.DateTime date	= System.DateTime.Now;
		string str				= (date.Month	+ " がつ "
								+  date.Day		+ " にち "
								+ " #ほしの島のにゃんこ");
		return (str);
	}
}
