/*
 * Drives a magic-broom parade vehicle's visuals. ClearBase stops all particles and gathers every
 * exSprite under the front and back roots, which UpdateSprite then mirrors by direction. While
 * stopped, only the waiting root is shown; while moving, the front or back root is shown depending
 * on direction. OnMoveStart and direction changes play one particle set, chosen by direction and
 * with left and right swapped when the parent decoration is turned. UpdateCharaAnime puts the
 * rider in the Sit2 pose while moving.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Transform))]
public class ParadeMagicBroom : ParadeCarBase {
	//================================================================
	// variables 
	//================================================================
	[SerializeField] GameObject m_frontObj;
	[SerializeField] GameObject m_backObj;
	[SerializeField] GameObject m_waitRootObj;
	[SerializeField] ParticleSystem[] m_frontLeftParticles;
	[SerializeField] ParticleSystem[] m_frontRightParticles;
	[SerializeField] ParticleSystem[] m_backLeftParticles;
	[SerializeField] ParticleSystem[] m_backRightParticles;


	List<exSprite> m_frontSprites = new List<exSprite>();
	List<exSprite> m_backSprites = new List<exSprite>();

	//================================================================
	// virtual functions
	//================================================================
	// 初期化
	public override void ClearBase()
	{
		base.ClearBase();
		StopAllParticle();

		// スプライトを取得
		GetSprites(m_frontObj.transform, ref m_frontSprites);
		GetSprites(m_backObj.transform, ref m_backSprites);
	}
	/// <summary>
	/// Depth-first walk that appends the exSprite on _root and then those of every descendant; it
	/// never clears _list.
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
		if(!CheckRideChara()) {
			return;
		}
	}

	// 見た目の方向更新
	public override void UpdateSprite()
	{

		bool turn = false;
		Vector2 scale = new Vector2(0.0315f, 0.0315f);	// カーの大きさ

		// The mirroring here is the reverse of the ghost ship's: Back and Left keep a positive x,
		// while Right and BackRight get a negative x and set turn.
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
			// The x offset is taken as an absolute value and then signed by turn. An x of 0.5
			// becomes -0.5 when turned and 0.5 otherwise, so repeated calls give the same result.
			m_frontObj.transform.localPosition = new Vector3(Mathf.Abs(pos.x) * (!turn ? 1 : -1), pos.y, pos.z);
		}

		{
			Vector3 pos = m_backObj.transform.localPosition;
			m_backObj.transform.localPosition = new Vector3(Mathf.Abs(pos.x) * (!turn ? 1 : -1), pos.y, pos.z);
		}

		// When not moving, the idle root replaces both travel views whatever the direction.
		if (!IsMoving()) {
			m_waitRootObj.SetActive(true);
			m_frontObj.SetActive(false);
			m_backObj.SetActive(false);
		} else {
			if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight) {
				m_waitRootObj.SetActive(false);
				m_frontObj.SetActive(false);
				m_backObj.SetActive(true);
			} else if (nowDirection == Character.DIRECTION.Left || nowDirection == Character.DIRECTION.Right) {
				m_waitRootObj.SetActive(false);
				m_frontObj.SetActive(true);
				m_backObj.SetActive(false);
			}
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
		}
	}

	// 移動開始処理
	public override void OnMoveStart() {
		OnDirectionChanged();
	}

	protected override void OnDirectionChanged() {
		StopAllParticle();

		// parts stays null for directions outside the four cases, so nothing plays for them.
		ParticleSystem[] parts = null;
		switch (nowDirection) {
			case Character.DIRECTION.Right:
				// When parentDeco reports it is turned, the left and right sets swap; for example,
				// Right while turned plays the front-left particles.
				parts = parentDeco.IsTurned() == false ? m_frontRightParticles : m_frontLeftParticles;
				break;
			case Character.DIRECTION.Left:
				parts = parentDeco.IsTurned() == false ? m_frontLeftParticles : m_frontRightParticles;
				break;
			case Character.DIRECTION.BackRight:
				parts = parentDeco.IsTurned() == false ? m_backRightParticles : m_backLeftParticles;
				break;
			case Character.DIRECTION.Back:
				parts = parentDeco.IsTurned() == false ? m_backLeftParticles : m_backRightParticles;
				break;
		}

		if (parts != null) {
			foreach (var particle in parts) {
				particle.Play();
			}
		}
	}

	void StopAllParticle() {
		foreach (var particle in m_frontRightParticles) {
			particle.Stop();
		}
		foreach (var particle in m_frontLeftParticles) {
			particle.Stop();
		}
		foreach (var particle in m_backRightParticles) {
			particle.Stop();
		}
		foreach (var particle in m_backLeftParticles) {
			particle.Stop();
		}
	}
}
