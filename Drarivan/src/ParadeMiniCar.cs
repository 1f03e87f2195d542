/*
 * Drives a mini-car parade vehicle. ClearBase gathers every exSprite under the front and back
 * roots so that UpdateSprite can mirror them, flip the roots' x offsets, and show the front or
 * back view by direction. While moving, UpdateBase sounds the horn at random intervals, turns the
 * light on and steps the tire frames; when stopped, it hides the light and zeroes the horn timer.
 * UpdateCharaAnime keeps the rider in Sit2 while moving.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Transform))]
public class ParadeMiniCar : ParadeCarBase {
	//================================================================
	// variables 
	//================================================================
	static SoundManager.SE s_seNo = SoundManager.SE.CAR_HORN;							//!< 鳴らす音

	[SerializeField] GameObject m_frontObj;
	[SerializeField] GameObject m_backObj;
	[SerializeField] GameObject m_lightObj;
	/// <summary>
	/// Tire frame lists that UpdateBase cycles together, all through the one shared index
	/// m_tireIdx.
	/// </summary>
	[SerializeField] List<exSprite> m_frontTireUp, m_backTireUp;
	[SerializeField] List<exSprite> m_frontTireDown, m_backTireDown;
	/// <summary>
	/// Seconds each tire frame stays visible.
	/// </summary>
	[SerializeField] float      m_animeSec = 0.2f;

	float m_animeTime;
	/// <summary>
	/// Shared frame index into all four tire lists, wrapped by the size of m_frontTireUp.
	/// </summary>
	int m_tireIdx;
	/// <summary>
	/// Seconds until the next horn; at 0, the horn sounds on the first moving frame.
	/// </summary>
	float m_soundTimer;
	List<exSprite> m_frontSprites = new List<exSprite>();
	List<exSprite> m_backSprites = new List<exSprite>();

	//================================================================
	// virtual functions
	//================================================================
	// 初期化
	public override void ClearBase()
	{
		base.ClearBase();

		// スプライトを取得
		GetSprites(m_frontObj.transform, ref m_frontSprites);
		GetSprites(m_backObj.transform, ref m_backSprites);
	}
	/// <summary>
	/// Depth-first walk that appends the exSprite on _root and then those of every descendant;
	/// _list is never cleared here.
	/// </summary>
	private void GetSprites(Transform _root, ref List<exSprite> _list) {
		var sprite = _root.GetComponent<exSprite>();
		if (sprite != null) {
			_list.Add(sprite);
		}
		for (int i = 0; i < _root.childCount; i++) {
			Transform child = _root.GetChild(i);
			GetSprites(child, ref _list);
		}
	}

	public override void RootSearchAction() {
		// 破壊される
		if (!CheckRideChara()) {
			return;
		}
	}

	// 見た目の方向更新
	public override void UpdateSprite()
	{
		bool turn = false;
		Vector2 scale = new Vector2(0.0315f, 0.0315f);	// カーの大きさ

		// Back and Left keep a positive x; Right and BackRight negate it and set turn, which also
		// flips the roots' x offsets below.
		if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Left)
		{
			scale.x = Mathf.Abs(scale.x);
			turn = false;
		}

		if (nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right) 
		{
			scale.x = -Mathf.Abs(scale.x);
			turn = true;
		}

		foreach (var sprite in m_frontSprites) {
			sprite.scale = scale;
		}
		foreach (var sprite in m_backSprites) {
			sprite.scale = scale;
		}

		{
			Vector3 pos = m_frontObj.transform.localPosition;
			// The absolute x is signed by turn, so repeated calls give the same position.
			m_frontObj.transform.localPosition = new Vector3(Mathf.Abs(pos.x) * (!turn ? 1 : -1), pos.y, pos.z);
		}

		{
			Vector3 pos = m_backObj.transform.localPosition;
			m_backObj.transform.localPosition = new Vector3(Mathf.Abs(pos.x) * (!turn ? 1 : -1), pos.y, pos.z);
		}

		if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
		{
			m_frontObj.SetActive(false);
			m_backObj.SetActive(true);
		}
		else if (nowDirection == Character.DIRECTION.Left || nowDirection == Character.DIRECTION.Right)
		{
			m_frontObj.SetActive(true);
			m_backObj.SetActive(false);
		}
	}

	// キャラのアニメ更新
	public override void UpdateCharaAnime(bool force = false){
		if (IsMoving()) {
			if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight) {
				charaAnime = CharaAnime.Sit2;
			} else {
				charaAnime = CharaAnime.Sit2;
			}
		}
	}

	// 移動中処理
	public override void UpdateBase() {
		if (IsMoving()) {
			m_soundTimer -= Time.deltaTime;
			// The horn sounds once the countdown reaches zero, then waits a random 5 to 10
			// seconds. Stopping resets the timer to 0, so every new move starts with a horn.
			if (m_soundTimer <= 0) {
				SoundManager.GetInstance().Play(s_seNo, -1);
				m_soundTimer = Random.Range(5f, 10f);
			}
			if (m_lightObj != null) 
			{
				m_lightObj.SetActive(true);
			}

            // Tire frames only step when all four lists hold at least one sprite.
            if (m_frontTireUp.Count > 0 && m_backTireUp.Count > 0 && m_frontTireDown.Count > 0 && m_backTireDown.Count > 0)
            {
                // Frames only step while moveTime is below animeMax, so the tires hold their last
                // frame after that point.
                if (moveTime < animeMax)
                {
                    m_animeTime += Time.deltaTime;
                    if (m_animeTime >= m_animeSec)
                    {
                        // Subtracting m_animeSec keeps the overshoot, so the frame rate does not
                        // drift.
                        m_animeTime -= m_animeSec;

                        if (m_frontTireUp.Count > 0)
                        {
                            for (int i = 0; i < m_frontTireUp.Count; i++)
                            {
                                // Each list shows only the sprite at m_tireIdx; a list with no
                                // entry at that index shows none on that tick.
                                m_frontTireUp[i].enabled = i == m_tireIdx;
                            }
                        }

                        if (m_backTireUp.Count > 0)
                        {
                            for (int i = 0; i < m_backTireUp.Count; i++)
                            {
                                m_backTireUp[i].enabled = i == m_tireIdx;
                            }
                        }

                        if (m_frontTireDown.Count > 0)
                        {
                            for (int i = 0; i < m_frontTireDown.Count; i++)
                            {
                                m_frontTireDown[i].enabled = i == m_tireIdx;
                            }
                        }

                        if (m_backTireDown.Count > 0)
                        {
                            for (int i = 0; i < m_backTireDown.Count; i++)
                            {
                                m_backTireDown[i].enabled = i == m_tireIdx;
                            }
                        }

                        if (m_frontTireUp.Count > 0)
                        {
                            // Advances and wraps by the front-up count; with two frames the index
                            // goes 0, 1, 0.
                            m_tireIdx = (m_tireIdx + 1) % m_frontTireUp.Count;
                        }
                        }
                }
            }
        } else {
			if (m_lightObj != null) {
				m_lightObj.SetActive(false);
			}
			// Zeroing the timer makes the horn sound at once when movement resumes.
			m_soundTimer = 0;
		}
	}
}
