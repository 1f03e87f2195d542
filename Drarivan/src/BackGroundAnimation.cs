/*
 * Keeps one dimming sprite whose alpha eases toward a target. SetBg picks the target (0.6 when
 * dark, 0 when light) and turns the sprite on when darkening. Each frame, Update moves the alpha
 * by 3 per second and hides the sprite once it is clear and not dark. Reposition changes only z,
 * putting the sprite 1 unit behind a dialog, and ResetPosition restores the position saved in
 * Awake.
 */
using UnityEngine;

/// <summary>
/// ダイアログの後ろに敷く暗幕。SetBg で暗くしたり明るくしたりし、Reposition で前面ダイアログのすぐ後ろに置く
/// </summary>
public class BackGroundAnimation : MonoBehaviour
{
	public static BackGroundAnimation sInstance;

	private const float DARK_ALPHA = 0.6f;		// 暗い時のアルファ
	private const float FADE_SPEED = 3.0f;		// 1秒あたりのアルファ変化量
	private const float BEHIND_Z = 1.0f;		// ダイアログとの奥行き差

	[SerializeField]
	private exSprite m_BgSprite;

	private Vector3 m_DefaultPosition;
	private float m_TargetAlpha = 0f;

	// 暗くなっている(暗くなる途中を含む)
	public bool IsDark { get; private set; }
	// ダイアログ側の指定で暗くなっている
	public bool SetBgFlag { get; private set; }

	void Awake()
	{
		sInstance = this;
		m_DefaultPosition = transform.position;
		ClearColor();
	}

	void OnDestroy()
	{
		if (sInstance == this) {
			sInstance = null;
		}
	}

	public void SetBg(bool dark, bool flag = false)
	{
		IsDark = dark;
		// SetBgFlag can only be true while dark, and any call that clears the dimming also clears
		// the flag.
		SetBgFlag = dark && flag;
		m_TargetAlpha = dark ? DARK_ALPHA : 0f;
		if (m_BgSprite != null && dark) {
			m_BgSprite.gameObject.SetActive(true);
		}
	}

	public void ClearColor()
	{
		if (m_BgSprite != null) {
			Color col = m_BgSprite.color;
			col.a = 0f;
			m_BgSprite.color = col;
		}
	}

	public void Reposition(DialogBase dialog)
	{
		if (dialog == null) {
			return;
		}
		Vector3 pos = transform.position;
		pos.z = dialog.transform.position.z + BEHIND_Z;
		transform.position = pos;
	}

	public void ResetPosition()
	{
		transform.position = m_DefaultPosition;
	}

	void Update()
	{
		if (m_BgSprite == null) {
			return;
		}
		Color col = m_BgSprite.color;
		float step = FADE_SPEED * Time.deltaTime;
		// Example: from alpha 0 with deltaTime 0.1 the step is 0.3, so the alpha goes to 0.3, then
		// to 0.6, where the Min call caps it.
		col.a = (col.a < m_TargetAlpha) ? Mathf.Min(col.a + step, m_TargetAlpha) : Mathf.Max(col.a - step, m_TargetAlpha);
		m_BgSprite.color = col;
		if (col.a <= 0f && !IsDark) {
			m_BgSprite.gameObject.SetActive(false);
		}
	}
}
