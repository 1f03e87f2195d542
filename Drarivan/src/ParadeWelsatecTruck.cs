/*
 * Drives a truck parade vehicle. ClearBase gathers every exSprite under the front and back roots;
 * UpdateSprite mirrors them and shows the front or back root by direction, without moving the
 * roots. While moving, UpdateBase sounds the horn at random 5 to 10 second intervals, calls
 * SetDoor(false) on the parent vehicle, lights the lamp sprites and steps the tire frames with one
 * shared index. When stopped, it turns the lamps off and zeroes the horn timer.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Transform))]
public class ParadeWelsatecTruck : ParadeCarBase {
	//================================================================
	// variables 
	//================================================================
	static SoundManager.SE s_seNo = SoundManager.SE.CAR_HORN;							//!< 鳴らす音

	[SerializeField] GameObject m_frontObj;
	[SerializeField] GameObject m_backObj;
	/// <summary>
	/// Lamp sprites, switched on every moving frame and off when stopped.
	/// </summary>
	[SerializeField] List<exSprite> m_lights;
	[SerializeField] List<exSprite> m_frontTireUp, m_backTireUp;
	[SerializeField] List<exSprite> m_frontTireDown, m_backTireDown;
	[SerializeField] float      m_animeSec = 0.2f;

	float m_animeTime;
	/// <summary>
	/// One index shared by all four tire lists, wrapped by the size of m_frontTireUp.
	/// </summary>
	int m_tireIdx;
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
	public override void UpdateSprite() {
		Vector2 scale = new Vector2(0.0315f, 0.0315f);	// カーの大きさ

		// Back and Left keep a positive x scale; Right and BackRight negate it to mirror the art.
		if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Left)
		{
			scale.x = Mathf.Abs(scale.x);
		}

		if (nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right) 
		{
			scale.x = -Mathf.Abs(scale.x);
		}
		foreach (var sprite in m_frontSprites) {
			sprite.scale = scale;
		}
		foreach (var sprite in m_backSprites) {
			sprite.scale = scale;
		}
        
		// Back-facing directions show the back root and side directions show the front one; any
		// other direction leaves both unchanged.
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
		// Both branches pick Sit2; when not moving, charaAnime is left as it was.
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
			// A zero timer, as after stopping, makes the horn sound on the first moving frame.
			if (m_soundTimer <= 0) {
				SoundManager.GetInstance().Play(s_seNo, -1);
				// 次の鳴る時間
				m_soundTimer = Random.Range(5f, 10f);
			}

			((VehicleWelsatecTruck)parentDeco).SetDoor(false);
			// Just before this, SetDoor(false) runs on every moving frame; that cast requires
			// parentDeco to be a VehicleWelsatecTruck, otherwise it throws InvalidCastException.
			foreach(var sprite in m_lights) {
				sprite.enabled = true;
			}

			// Tires only animate while moveTime is below animeMax; past that they hold their last
			// frame.
			if (moveTime < animeMax) {
				m_animeTime += Time.deltaTime;
				if (m_animeTime >= m_animeSec) {
					// The overshoot is kept so frame timing does not drift with uneven frame
					// lengths.
					m_animeTime -= m_animeSec;
					for (int i = 0; i < m_frontTireUp.Count; i++) {
						m_frontTireUp[i].enabled = i == m_tireIdx;
					}
					for (int i = 0; i < m_backTireUp.Count; i++) {
						m_backTireUp[i].enabled = i == m_tireIdx;
					}
					for (int i = 0; i < m_frontTireDown.Count; i++) {
						m_frontTireDown[i].enabled = i == m_tireIdx;
					}
					for (int i = 0; i < m_backTireDown.Count; i++) {
						m_backTireDown[i].enabled = i == m_tireIdx;
					}
					// Wraps by the front-up count; with three frames the index goes 0, 1, 2, 0.
					m_tireIdx = (m_tireIdx + 1) % m_frontTireUp.Count;
				}
			}
		} else {
			foreach(var light in m_lights) {
				light.enabled = false;
			}
			// Zeroing the timer makes the horn sound as soon as movement resumes.
			m_soundTimer = 0;
		}
	}
}
