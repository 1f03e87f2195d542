/*
 * Drives a ghost-ship parade vehicle's visuals. ClearBase gathers every exSprite under the front
 * and back roots, hides the ghost frames and stops the particles; UpdateSprite later mirrors the
 * gathered sprites and switches between the front and back views by direction. OnMoveStart sets
 * m_isMoving, restarts the GhostAnime coroutine that cycles the ghost frames, and calls
 * OnDirectionChanged to play the particle set for the current direction. While moving, UpdateBase
 * turns the light on and writes a vertical bob into m_moveOffset; when stopped it resets the
 * timers. ClearBase must run before UpdateSprite so the sprite lists are filled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Transform))]
public class ParadeGhostShip : ParadeCarBase {
	//================================================================
	// variables 
	//================================================================
	static SoundManager.SE s_seNo = SoundManager.SE.CAR_HORN;							//!< 鳴らす音

	[SerializeField] GameObject m_frontObj;
	[SerializeField] GameObject m_backObj;
	[SerializeField] GameObject m_lightObj;
	/// <summary>
	/// Ghost frames that GhostAnime shows one at a time; UpdateSprite leaves these out when it
	/// applies the mirrored scale.
	/// </summary>
	[SerializeField] List<exSprite> m_ghostFront;
	[SerializeField] List<exSprite> m_ghostBack;
	/// <summary>
	/// Seconds each ghost frame stays visible before GhostAnime moves to the next one.
	/// </summary>
	[SerializeField] float      m_animeSec = 0.3f;
	[SerializeField] ParticleSystem[] m_frontRightParticles;
	[SerializeField] ParticleSystem[] m_frontLeftParticles;
	[SerializeField] ParticleSystem[] m_backRightParticles;
	[SerializeField] ParticleSystem[] m_backLeftParticles;

	float m_animeTime;
	int m_ghostFrontIdx;
	int m_ghostBackIdx;
	float m_soundTimer;
	/// <summary>
	/// Phase of the bob in UpdateBase, in radians, kept within 0 to 2π.
	/// </summary>
	float m_moveTimer;
	/// <summary>
	/// Set by OnMoveStart and cleared by ClearBase; GhostAnime only advances frames while this is
	/// true.
	/// </summary>
	bool m_isMoving;
	List<exSprite> m_frontSprites = new List<exSprite>();
	List<exSprite> m_backSprites = new List<exSprite>();

	//================================================================
	// virtual functions
	//================================================================
	// 初期化
	public override void ClearBase()
	{
		base.ClearBase();

		// 時短を初期化
		SetAnimeTime(2);

		// スプライトを取得
		GetSprites(m_frontObj.transform, ref m_frontSprites);
		GetSprites(m_backObj.transform, ref m_backSprites);

		m_isMoving = false;
		StopAllParticle();

		// 透明に戻す
		foreach (var sprite in m_ghostFront)
			sprite.enabled = false;
		foreach (var sprite in m_ghostBack)
			sprite.enabled = false;
	}
	/// <summary>
	/// Depth-first walk: appends the exSprite on _root, if there is one, then those of each
	/// descendant in child order. It adds to _list without clearing it first.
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

	/// <summary>
	/// Whatever CheckRideChara returns, nothing follows the check, so only the call itself has any
	/// effect.
	/// </summary>
	public override void RootSearchAction() {
		// 破壊される
		if(!CheckRideChara()) {
			return;
		}
	}

	// 見た目の方向更新
	public override void UpdateSprite()
	{

		bool turn = false;
		Vector2 scale = new Vector2(0.0315f, 0.0315f);	// カーの大きさ

		// Right and BackRight keep a positive x scale, while Back and Left negate it to mirror the
		// art. A direction matching neither keeps the positive default.
		if (nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right) 
		{
			scale.x = Mathf.Abs(scale.x);
			turn = false;
		}

		if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Left) 
		{
			scale.x = -Mathf.Abs(scale.x);
			turn = true;
		}
		// Ghost frames are skipped, so their own scale stays as set in the scene.
		foreach (var sprite in m_frontSprites) {
			if (m_ghostFront.Contains(sprite)) { continue; }
			sprite.scale = scale;
		}
		foreach (var sprite in m_backSprites) {
			if (m_ghostBack.Contains(sprite)) { continue; }
			sprite.scale = scale;
		}

		{
			Vector3 pos = m_frontObj.transform.localPosition;
            m_frontObj.transform.localPosition = pos;
        }

        {
			Vector3 pos = m_backObj.transform.localPosition;
            m_backObj.transform.localPosition = pos;
        }

        // Back-facing directions show only the back object and side directions show only the front
        // one; any other direction leaves both as they were.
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

	// 移動中処理
	public override void UpdateBase() {
		if (IsMoving()) {
			if (m_lightObj != null) 
			{
				m_lightObj.SetActive(true);
			}

			// 動かす
			m_moveOffset = new Vector3(0, Mathf.Cos(m_moveTimer) * 0.1f, 0);
			m_moveTimer += Time.deltaTime * Mathf.PI * 2;
			// Subtracting 2π instead of zeroing keeps the leftover phase, so 6.4 becomes about
			// 0.117.
			if (m_moveTimer >= Mathf.PI * 2) {
				m_moveTimer -= Mathf.PI * 2;
			}
		} else {
			if (m_lightObj != null) {
				m_lightObj.SetActive(false);
			}
			// Zeroing the phase makes the next move start at the top of the bob, with an offset of
			// +0.1.
			m_soundTimer = 0;
			m_moveTimer = 0;
		}
	}

	// 移動開始処理
	public override void OnMoveStart() {
		m_isMoving = true;
		// Stopping by name before starting keeps a single GhostAnime loop even when OnMoveStart is
		// called again. The string overload of StopCoroutine only stops coroutines that were
		// started by name, so both calls use the name.
		StopCoroutine("GhostAnime");
		StartCoroutine("GhostAnime");
		OnDirectionChanged();
	}

	IEnumerator GhostAnime() {
		float time = 0f;
		while(true) {
			if (m_isMoving) {
				time += Time.deltaTime;
				// Subtracting m_animeSec keeps the overshoot, so frame timing does not drift when
				// frame lengths are uneven.
				if(time >= m_animeSec) {
					time -= m_animeSec;
					// Only the frame at the current index is shown. With three frames, the visible
					// one goes 0, 1, 2, 0 across ticks.
					for (int i = 0; i < m_ghostFront.Count; i++) {
						m_ghostFront[i].enabled = i == m_ghostFrontIdx;
					}
					for (int i = 0; i < m_ghostBack.Count; i++) {
						m_ghostBack[i].enabled = i == m_ghostBackIdx;
					}

					// The front and back indices advance on their own, each wrapping by the size
					// of its own list.
					m_ghostFrontIdx = (m_ghostFrontIdx + 1) % m_ghostFront.Count;
					m_ghostBackIdx = (m_ghostBackIdx + 1) % m_ghostBack.Count;
				}
			}

			yield return null;
		}
	}

	protected override void OnDirectionChanged() {
		// All sets are stopped first so only the set for the new direction plays. Back uses the
		// back-left set, and directions outside these four cases play nothing.
		StopAllParticle();

		switch(nowDirection) {
			case Character.DIRECTION.Right:
				foreach(var particle in m_frontRightParticles) {
					particle.Play();
				}
				break;
			case Character.DIRECTION.Left:
				foreach (var particle in m_frontLeftParticles) {
					particle.Play();
				}
				break;
			case Character.DIRECTION.BackRight:
				foreach (var particle in m_backRightParticles) {
					particle.Play();
				}
				break;
			case Character.DIRECTION.Back:
				foreach (var particle in m_backLeftParticles) {
					particle.Play();
				}
				break;
		}
	}

	void StopAllParticle() {
		foreach (var particle in m_frontLeftParticles) {
			particle.Stop();
		}
		foreach (var particle in m_frontRightParticles) {
			particle.Stop();
		}
		foreach (var particle in m_backLeftParticles) {
			particle.Stop();
		}
		foreach (var particle in m_backRightParticles) {
			particle.Stop();
		}
	}
}
