/// <summary>
/// プロジェクト専用ボタンアクションクラス.
/// </summary>
public abstract class CustomButtonAction : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// ボタンがタッチされた時のイベント
	/// </summary>
	public abstract void OnTouched(ButtonManager iButton);
}
