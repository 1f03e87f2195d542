/*
 * Tracks which of three base colors have been added to a paint sprite. It tints the sprite with
 * the single color or with the mixed color of two, and fades and then hides it when its lifetime
 * runs out.
 */
using UnityEngine;

// ペイントのエフェクトはDecopartsから分離して、
// PaletteSeatで管理する
public class PaletteSeat_paint : MonoBehaviour {

	[SerializeField]
	private float MAX_LIFETIME = 20f;       // 最大寿命
	private float LifeTime;     // 時刻

	private exSprite sprite;

	[SerializeField] public Color[] m_MyColor;
	[SerializeField] public Color m_MixedColorbyRED_YELLOW;
	[SerializeField] public Color m_MixedColorbyRED_BLUE;
	[SerializeField] public Color m_MixedColorbyYELLOW_BLUE;

	// BitFlugをColorに変換するときに使用
	// index0:RED
	// index1:YELLOW
	// index2:BLUE
	private bool[] m_ColorFlag = new bool[3];

	/// <summary>
	/// 混ぜた色の成分数参照
	/// </summary>
	public int GetMixedColorCount() {
		int count = 0;
		for(int i = 0;i < m_ColorFlag.Length;i++) {
			if( m_ColorFlag[i] != false) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// 表示されている色の再生時間を最初の値より長くしてから消すのに使用
	/// </summary>
	private void ExtendLifeTime() {
		LifeTime = MAX_LIFETIME;
	}

	/// <summary>
	/// 色を設定する
	/// </summary>
	public void SetFlagAndColor(int index) {
		Debug.Log(index);
		m_ColorFlag[index] = true;

		int colorAvairable = GetMixedColorCount();

		// 色が1種類のとき(赤・青・黄だけ)
		if(colorAvairable == 1) {
			sprite.color = m_MyColor[index];
		}
		// 色が2種類のとき(混ぜた色のみ)
		else if(colorAvairable == 2) {
			if(m_ColorFlag[0] && m_ColorFlag[1]) {
				sprite.color = m_MixedColorbyRED_YELLOW;
			} else if(m_ColorFlag[0] && m_ColorFlag[2]) {
				sprite.color = m_MixedColorbyRED_BLUE;
			} else {
				sprite.color = m_MixedColorbyYELLOW_BLUE;
			}
		}

		ExtendLifeTime();
	}

	void Awake() {
		sprite = gameObject.GetComponent<exSprite>();
		for(int i = 0;i < m_ColorFlag.Length;i++) {
			m_ColorFlag[i] = false;
		}
	}

	void Update() {
		//時間を経過させる
		LifeTime -= Time.deltaTime;

		//寿命が尽きたら画像を消す
		if(LifeTime < 0f) {
			// Clearing the flags lets the next SetFlagAndColor start a fresh mix.
			for(int i = 0;i < m_ColorFlag.Length;i++) {
				m_ColorFlag[i] = false;
			}

			gameObject.SetActive(false);
		} else {
			//設定しているとおり徐々に透明にする
			Color col = sprite.color;
			// Alpha runs from 1.0 at full life down toward 0.7, e.g. 10 of 20 seconds left gives
			// 0.3 * 0.5 + 0.7 = 0.85.
			col.a = 0.3f * Mathf.Clamp01(LifeTime / MAX_LIFETIME) + 0.7f;
			sprite.color = col;
		}
	}
}
