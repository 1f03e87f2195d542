using System.Collections;
using UnityEngine;

/// <summary>
/// Screenshot button: captures the screen at the end of the frame and opens the screenshot dialog,
/// whose tweet goes through Native.ShareTwitter.
/// </summary>
public class TweetShare : MonoBehaviour
{
	public void Tap(ButtonManager iButton)
	{
		StartCoroutine(Capture());
	}

	private IEnumerator Capture()
	{
		// 画面描画を待つ
		yield return new WaitForEndOfFrame();
		Texture2D capture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		capture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		capture.Apply();
		UIController.OpenScreenShotDialog(capture);
	}
}
