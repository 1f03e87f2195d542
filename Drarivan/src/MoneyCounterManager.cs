/*
 * Shows the player's money as comma-separated text and can count the shown value toward a new
 * amount over about one second. Start reads PlayerController.GetMoney and draws it at once.
 * SetMoney later either jumps to PlayerController.GetDummyMoney or, with isAnimate, stores it as a
 * target that Update interpolates toward each frame. SetMoneyText picks character size and
 * vertical position from the digit count so longer amounts fit.
 */
using UnityEngine;

public class MoneyCounterManager : MonoBehaviour
{
	public static MoneyCounterManager sInstance = null;

	private Transform	m_Transform	= null;
	
	private TextMeshHelper	m_MoneyFont	= null;
	private TextMesh		m_MoneyMesh	= null;

	private bool		m_AnimationFlag	= false;									// アニメーションをするか
	
	private long	m_LastMoneyCount = 0;	// アニメーション開始時の額
	private long	m_TargetMoneyCount = 0;	// 到達予定額
	private float	m_Timer = 0.0f;			// アニメーションに使うタイマー

	/// 初期化
	void Awake()
	{
		sInstance = this;
	}

	/// 開始
	void Start() {
		m_Transform = base.transform;
		m_MoneyFont = base.GetComponent<TextMeshHelper>();
		m_MoneyMesh = base.GetComponent<TextMesh>();

		m_LastMoneyCount = PlayerController.GetMoney();

		SetMoneyText(m_LastMoneyCount);
	}
	
	void Update()
	{
		if ( true == m_AnimationFlag ) {	// アニメーションフラグがたっていたら
			Animate();		// アニメーション
		}
	}

	// アニメーション
	private void Animate() {
		// タイマー加算
		m_Timer += Time.deltaTime;

		// 今のお金表示を更新
		string now = Util.Number2StringComma(m_LastMoneyCount + (long)(((m_TargetMoneyCount - m_LastMoneyCount) * m_Timer)));
		// Only the text changes while animating; size and position stay as the last SetMoneyText
		// call left them until the final frame.
		m_MoneyFont.SetText(now);

		// Past one second the exact target replaces the interpolated text set above in the same
		// frame, so overshoot from a timer slightly above 1 is never left on screen.
		if ( 1.0f < m_Timer ) {	// アニメーションが終わったら
			SetMoneyText(m_TargetMoneyCount);			// 目的値に合わせる

			m_LastMoneyCount = m_TargetMoneyCount;	// 最後のお金を目的値に更新
			m_Timer = 0.0f;							// タイマーリセット
			m_AnimationFlag = false;				// アニメーションしない
		}
	}

	/// <summary>
	/// お金の更新
	/// ※お金の表示は日本語対応フォントを使用して表示した場合、重いです。
	/// ※お金の表示を日本語にしない方が良いです。
	/// </summary>
	/// <param name="isAnimate">アニメーションするか</param>
    public void SetMoney(bool isAnimate = false)
	{
        // When animating, m_LastMoneyCount keeps the start value and m_Timer is not reset, so a
        // second call mid-animation only changes the target.
        m_AnimationFlag = isAnimate;

		if ( true == m_AnimationFlag ) {	// アニメーションフラグがたっていたら
            m_TargetMoneyCount = PlayerController.GetDummyMoney();	// 目的値を設定
		}
		else {
            m_LastMoneyCount = PlayerController.GetDummyMoney();		// 現在の値を設定
			SetMoneyText(m_LastMoneyCount);		// テキストに設定
		}
	}

	/// お金のテキストを設定
	private void SetMoneyText(long _money)
	{
		string digits = _money.ToString();

		// Digit count comes from ToString, so a minus sign counts as a digit. Example:
		// 12,345,678,901 has 11 digits, giving size 6.0 - 1 * 0.5 = 5.5 at y -9.
		if (digits.Length > 10) {	// 10,000,000,000円以上の場合
			m_MoneyMesh.characterSize = 6.0f - (digits.Length - 10) * 0.5f;
			m_Transform.localPosition = new Vector3(m_Transform.localPosition.x, -9.0f, m_Transform.localPosition.z);
		}
		else if (digits.Length > 9) {	// 1,000,000,000円以上の場合
			m_MoneyMesh.characterSize = 6.0f;
			m_Transform.localPosition = new Vector3(m_Transform.localPosition.x, -10.0f, m_Transform.localPosition.z);
		}
		else if (digits.Length > 8) {	// 100,000,000円以上の場合
			m_MoneyMesh.characterSize = 6.5f;
			m_Transform.localPosition = new Vector3(m_Transform.localPosition.x, -11.0f, m_Transform.localPosition.z);
		}
		else if (digits.Length > 6) {	// 1,000,000円以上の場合
			m_MoneyMesh.characterSize = 7.5f;
			m_Transform.localPosition = new Vector3(m_Transform.localPosition.x, -13.0f, m_Transform.localPosition.z);
		}
		else {		// それ以外の場合
			m_MoneyMesh.characterSize = 10.0f;
			m_Transform.localPosition = new Vector3(m_Transform.localPosition.x, -15.0f, m_Transform.localPosition.z);
		}
		m_MoneyFont.SetText(Util.Number2StringComma(_money));
	}
}
