/*
 * Drives an animal-shaped parade float built on ParadeCarBase. Awake records every exSprite under
 * the front and back objects with its authored local position, plus the authored position and
 * rotation of the four dust emitters. UpdateSprite uses nowDirection to mirror those sprites and
 * emitters from the stored values and to show either the front or the back object. UpdateBase
 * switches the sprite animations, toggles the dust and plays a sound at random intervals,
 * depending on whether the float is moving.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParadeAnimal : ParadeCarBase
{
	/// <summary>
	/// A sprite paired with its local position as found in Awake, so mirroring always starts from
	/// that position.
	/// </summary>
	public class SpriteData
	{
		public exSprite sprite;
		public Vector3 pos;
	};

	public GameObject frontObj;
	public GameObject backObj;
	public SoundManager.SE seNo;

	//--------------------------

	List<SpriteData> m_frontSprites = new List<SpriteData>();
	List<SpriteData> m_backSprites = new List<SpriteData>();

	public exSpriteAnimation[] spriteAnim;

	public ParticleSystem effectStartDustFront1;
	public ParticleSystem effectStartDustFront2;
	public ParticleSystem effectStartDustBack1;
	public ParticleSystem effectStartDustBack2;

	Vector3 m_EffectStartDustFrontPos1 = Vector3.zero;
	Vector3 m_EffectStartDustFrontPos2 = Vector3.zero;
	Vector3 m_EffectStartDustBackPos1 = Vector3.zero;
	Vector3 m_EffectStartDustBackPos2 = Vector3.zero;

	Vector3 m_EffectStartDustFrontRot1 = Vector3.zero;
	Vector3 m_EffectStartDustFrontRot2 = Vector3.zero;
	Vector3 m_EffectStartDustBackRot1 = Vector3.zero;
	Vector3 m_EffectStartDustBackRot2 = Vector3.zero;

	//--------------------------
	float m_soundTimer;

	/// <summary>
	/// Stops both dust pairs and clears their particles, since clear defaults to true.
	/// </summary>
	public override void ClearBase()
	{
		base.ClearBase();
		EffectStarDustFront(false);
		EffectStarDustBack(false);
	}

	//--------------------------
	void Awake()
	{
		if(frontObj != null) {
			GetSprites(frontObj.transform, ref m_frontSprites);
		}
		if(backObj != null) {
			GetSprites(backObj.transform, ref m_backSprites);
		}
		if(effectStartDustFront1 != null) {
			m_EffectStartDustFrontRot1 = effectStartDustFront1.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos1 = effectStartDustFront1.transform.localPosition;
		}
		if(effectStartDustFront2 != null) {
			m_EffectStartDustFrontRot2 = effectStartDustFront2.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos2 = effectStartDustFront2.transform.localPosition;
		}
		if(effectStartDustBack1 != null) {
			m_EffectStartDustBackRot1 = effectStartDustBack1.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos1 = effectStartDustBack1.transform.localPosition;
		}
		if(effectStartDustBack2 != null) {
			m_EffectStartDustBackRot2 = effectStartDustBack2.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos2 = effectStartDustBack2.transform.localPosition;
		}
	}

	/// <summary>
	/// Depth-first walk that adds the root and every descendant carrying an exSprite, in hierarchy
	/// order.
	/// </summary>
	void GetSprites(Transform _root, ref List<SpriteData> _list)
	{
		var sprite = _root.GetComponent<exSprite>();
		if(sprite != null) {
			var data = new SpriteData();
			data.sprite = sprite;
			data.pos = sprite.transform.localPosition;
			_list.Add(data);
		}
		for(int i = 0; i < _root.childCount; i++)
		{
			var child = _root.GetChild(i);
			GetSprites(child, ref _list);
		}
	}

	public void EffectStarDustFront(bool act, bool clear = true)
	{
		// An emitter is only touched when its emission state differs from act, so calling this
		// every frame does not restart Play. clear decides whether existing particles are wiped.
		if( (effectStartDustFront1 != null) && (effectStartDustFront1.enableEmission != act) ) {
			effectStartDustFront1.enableEmission = act;
			if(clear) {
				effectStartDustFront1.Clear();
			}
			if(act) {
				effectStartDustFront1.Play();
			}
		}
		if( (effectStartDustFront2 != null) && (effectStartDustFront2.enableEmission != act) ) {
			effectStartDustFront2.enableEmission = act;
			if(clear) {
				effectStartDustFront2.Clear();
			}
			if(act) {
				effectStartDustFront2.Play();
			}
		}
	}

	public void EffectStarDustBack(bool act, bool clear = true)
	{
		if( (effectStartDustBack1 != null) && (effectStartDustBack1.enableEmission != act) ) {
			effectStartDustBack1.enableEmission = act;
			if(clear) {
				effectStartDustBack1.Clear();
			}
			if(act) {
				effectStartDustBack1.Play();
			}
		}
		if( (effectStartDustBack2 != null) && (effectStartDustBack2.enableEmission != act) ) {
			effectStartDustBack2.enableEmission = act;
			if(clear) {
				effectStartDustBack2.Clear();
			}
			if(act) {
				effectStartDustBack2.Play();
			}
		}
	}

	public override void RootSearchAction()
	{
		//キャラクターが取れていない場合は終わらせる
		if(!CheckRideChara()) {
			return;
		}
		// 移動中のアクションなし
	}

	public override void UpdateSprite()
	{
		// Front: no flip, isFacingRight true. Back: no flip, false. Right: x flipped, false.
		// BackRight: x flipped, true. Any other direction keeps flip 1 and false.
		bool isFacingRight = false;

		Vector3 flip = new Vector3(1f, 1f, 1f);
		if (nowDirection == Character.DIRECTION.Front) {
			flip.x = Mathf.Abs(flip.x);
			isFacingRight = true;
		}
		if (nowDirection == Character.DIRECTION.Back) {
			flip.x = Mathf.Abs(flip.x);
			isFacingRight = false;
		}
		if (nowDirection == Character.DIRECTION.Right) {
			flip.x = -Mathf.Abs(flip.x);
			isFacingRight = false;
		}
		if (nowDirection == Character.DIRECTION.BackRight) {
			flip.x = -Mathf.Abs(flip.x);
			isFacingRight = true;
		}

		//--------------------------

		foreach(var data in m_frontSprites) {
			// Scale magnitude goes through Mathf.Abs before the sign is applied, so repeated calls
			// set the sign rather than toggling it. Front sprites have their x position negated
			// when not facing right.
			data.sprite.scale = new Vector2(Mathf.Abs(data.sprite.scale.x) * flip.x, Mathf.Abs(data.sprite.scale.y) * flip.y);
			var pos = data.pos;
			data.sprite.transform.localPosition = new Vector3(pos.x * (!isFacingRight ? -1f : 1f), pos.y, pos.z);
		}
		foreach(var data in m_backSprites) {
			data.sprite.scale = new Vector2(Mathf.Abs(data.sprite.scale.x) * flip.x, Mathf.Abs(data.sprite.scale.y) * flip.y);
			var pos = data.pos;
			// Back sprites use the opposite rule and are negated when facing right.
			data.sprite.transform.localPosition = new Vector3(pos.x * (isFacingRight ? -1f : 1f), pos.y, pos.z);
		}

		//--------------------------

		if(nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight) {
			if(frontObj != null) {
				frontObj.SetActive(false);
			}
			if(backObj != null) {
				backObj.SetActive(true);
			}
		}
		else if(nowDirection == Character.DIRECTION.Front || nowDirection == Character.DIRECTION.Right) {
			if(frontObj != null) {
				frontObj.SetActive(true);
			}
			if(backObj != null) {
				backObj.SetActive(false);
			}
		}

		//--------------------------

		if(effectStartDustFront1 != null) {
			Vector3 rot = m_EffectStartDustFrontRot1;
			// Rotations are rebuilt from the saved Euler angles, adding 90 degrees about z to the
			// front emitters when not facing right. Positions take the sign of flip.x.
			effectStartDustFront1.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (isFacingRight ? 0f : 90f));
			rot = m_EffectStartDustFrontPos1;
			rot.x = flip.x * rot.x;
			effectStartDustFront1.transform.localPosition = rot;
		}
		if(effectStartDustFront2 != null) {
			Vector3 rot = m_EffectStartDustFrontRot2;
			effectStartDustFront2.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (isFacingRight ? 0f : 90f));
			rot = m_EffectStartDustFrontPos2;
			rot.x = flip.x * rot.x;
			effectStartDustFront2.transform.localPosition = rot;
		}
		if(effectStartDustBack1 != null) {
			Vector3 rot = m_EffectStartDustBackRot1;
			// The back emitters turn only when facing right, by -180 degrees for the first and -50
			// for the second.
			effectStartDustBack1.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (isFacingRight ? -180f : 0f));
			rot = m_EffectStartDustBackPos1;
			rot.x = flip.x * rot.x;
			effectStartDustBack1.transform.localPosition = rot;
		}
		if(effectStartDustBack2 != null) {
			Vector3 rot = m_EffectStartDustBackRot2;
			effectStartDustBack2.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (isFacingRight ? -50f : 0f));
			rot = m_EffectStartDustBackPos2;
			rot.x = flip.x * rot.x;
			effectStartDustBack2.transform.localPosition = rot;
		}
	}

	public override void UpdateCharaAnime(bool force = false)
	{
		// While moving, the rider animation is Sit2 for every direction; otherwise charaAnime is
		// left as it is.
		if(IsMoving()) {
			if(nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight) {
				charaAnime = CharaAnime.Sit2;
			}
			else {
				charaAnime = CharaAnime.Sit2;
			}
		}
	}

	void SpriteAnim(int index)
	{
		// index picks the clip by position in each exSpriteAnimation, so each needs at least index
		// + 1 clips. A clip already playing is not restarted.
		for(int i = 0; i < spriteAnim.Length; i++)
		{
			var name = spriteAnim[i].animations[index].name;
			if(!spriteAnim[i].IsPlaying(name)) {
				spriteAnim[i].Play(name);
			}
		}
	}

	public override void UpdateBase()
	{
		if(IsMoving()) {
			// Once moveTime reaches 1 and the state is MOVE_COMPLETE, clip 1 plays and dust stops,
			// as when stopped. Otherwise clip 0 runs with dust on, passing clear false so live
			// particles stay.
			if(moveTime >= 1f && IsState(STATE.MOVE_COMPLETE)) {	//引いた直後はDRIVEになっているので、次のframeで判定する
				SpriteAnim(1);
				EffectStarDustFront(false, false);
				EffectStarDustBack(false, false);
			}
			else {
				SpriteAnim(0);
				EffectStarDustFront(true, false);
				EffectStarDustBack(true, false);
			}

			m_soundTimer -= Time.deltaTime;
			if(m_soundTimer <= 0f) {
				if(seNo != SoundManager.SE.None) {
					EL_Singleton<SoundManager>.GetInstance().Play(seNo, -1);
				}
				// Random.Range with floats schedules the next sound 5 to 10 seconds later.
				m_soundTimer = Random.Range(5f, 10f);
			}
		}
		else {
			SpriteAnim(1);
			EffectStarDustFront(false, false);
			EffectStarDustBack(false, false);
			// Zeroing the timer makes the sound play on the first frame the float moves again.
			m_soundTimer = 0f;
		}
	}
}
