/*
 * Fades a full-screen sprite from its current color to translucent white (open) or to fully
 * transparent (close), one step per frame in Update. SetOpenAnima or SetCloseAnima picks the
 * direction and records the starting color, so a fade begun mid-way blends on from wherever the
 * sprite is.
 */
using UnityEngine;

public class TutorialBlackBackGround: MonoBehaviour 
{
	public exSprite m_BackGround;
	private Color m_NowBgColor;
	private bool m_IsDark = false;
	private bool m_OpenFlag = false;
	private bool m_CloseFlag = false;
	private float m_AlphaTimer = 0f;
	private float m_SpeedRate = 2.0f;

 	private void Update()
 	{
		if(m_OpenFlag)
		{
			OpenAnimate();
		}
		else if(m_CloseFlag)
		{
			CloseAnimate();
		}
	}

	public void SetOpenAnima()
	{
		m_OpenFlag = true;
		m_CloseFlag = false;
		//開始時点の色を取っておく
		m_NowBgColor = m_BackGround.color;
		// Activated here because Update does not run on an inactive object; CloseAnimate
		// deactivates it again when its fade finishes.
		this.gameObject.SetActive(true);
	}

	public void SetCloseAnima()
	{
		m_OpenFlag = false;
		m_CloseFlag = true;
		//開始時点の色を取っておく
		m_NowBgColor = m_BackGround.color;
	}

	//暗くする
	private void OpenAnimate()
	{
		//アニメーション終了を判定するためのカウント
		m_AlphaTimer += Time.deltaTime * m_SpeedRate;
		//最初の色のアルファを
		Color FromColor = m_NowBgColor;
		Color EndColor = new Color(1.0f, 1.0f, 1.0f, 0.8f);
		// With m_SpeedRate 2 the lerp factor reaches 1 after about 0.5 s, e.g. after 30 frames at
		// 60 fps.
		m_BackGround.color = Color.Lerp(FromColor, EndColor, m_AlphaTimer);
		if(m_AlphaTimer >= 1.0f)
		{
			m_OpenFlag = false;
			m_AlphaTimer = 0f;
		}
	}

	//明るくする
	private void CloseAnimate()
	{
		//アニメーション終了を判定するためのカウント
		m_AlphaTimer += Time.deltaTime * m_SpeedRate;
		//最初の色のアルファを
		Color FromColor = m_NowBgColor;
		//色なし
		Color EndColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		m_BackGround.color = Color.Lerp(FromColor, EndColor, m_AlphaTimer);
		if(m_AlphaTimer >= 1.0f)
		{
			m_CloseFlag = false;
			m_AlphaTimer = 0f;
			this.gameObject.SetActive(false);
		}
	}

}
