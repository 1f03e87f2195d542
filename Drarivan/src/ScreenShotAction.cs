/*
 * Button action that, when touched, plays the screenshot sound effect and then passes the touched
 * button to the capture component's Tap.
 */
using UnityEngine;

/// <summary>
/// スクリーンショット
/// </summary>
public class ScreenShotAction : CustomButtonAction
{
  // スクリーンショットボタンを押せるレベル
  public static readonly int TWEET_UNLOCK_LEVEL = 10;

  // キャプチャー動作処理
  [SerializeField] private TweetShare m_captureCtrl;

  /// <summary>
  /// ボタンを押したときのイベント
  /// </summary>
  public override void OnTouched(ButtonManager iButton)
  {
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Screenshot);
    this.m_captureCtrl.Tap(iButton);
  }
}
