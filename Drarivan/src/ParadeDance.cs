/*
 * Decorates a dancing parade vehicle by mirroring its sprites and repositioning its dust effects
 * per direction. It switches sprite animations and dust emission depending on whether the car is
 * driving or has finished its move, and plays a sound at random intervals. While characters are
 * aboard, it re-emits a set of legacy particle emitters every 2 seconds. Awake records each
 * sprite's and each dust effect's original local transform, so UpdateSprite always derives
 * mirrored values from those originals rather than from already-mirrored ones. UpdateBase runs
 * each frame on IsMoving, and ClearBase turns the dust off and wipes the emitters.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// おしゃれ号の装飾
/// </summary>
public class ParadeDance : ParadeCarBase {

    /// <summary>
    /// Pairs a sprite with its local position captured in GetSprites, the unmirrored reference that
    /// UpdateSprite flips on every call.
    /// </summary>
    public class SpriteData
    {
        public exSprite sprite;
        public Vector3 pos;
    }

	public GameObject			frontObj;
	public GameObject			backObj;
	/// <summary>
	/// Sound played at random intervals while moving; SoundManager.SE.None silences it.
	/// </summary>
	public SoundManager.SE		seNo;
    /// <summary>
    /// Each animator must hold at least two animations: index 0 plays while driving, index 1 when
    /// stopped or once the move is complete.
    /// </summary>
    public exSpriteAnimation[]	spriteAnim;
	public ParticleSystem		effectStartDustFront1;
	public ParticleSystem		effectStartDustFront2;
	public ParticleSystem		effectStartDustBack1;
	public ParticleSystem		effectStartDustBack2;



    float					m_soundTimer;

	/// <summary>
	/// Original local positions and Euler rotations of the dust effects, cached in Awake; any
	/// effect left unassigned keeps zeros here.
	/// </summary>
	Vector3						m_EffectStartDustFrontPos1 = Vector3.zero;
	Vector3						m_EffectStartDustFrontPos2 = Vector3.zero;
	Vector3						m_EffectStartDustBackPos1 = Vector3.zero;
	Vector3						m_EffectStartDustBackPos2 = Vector3.zero;

	Vector3						m_EffectStartDustFrontRot1 = Vector3.zero;
	Vector3						m_EffectStartDustFrontRot2 = Vector3.zero;
	Vector3						m_EffectStartDustBackRot1 = Vector3.zero;
	Vector3						m_EffectStartDustBackRot2 = Vector3.zero;

	List<SpriteData> m_frontSprites   = new List<SpriteData>();
    List<SpriteData> m_backSprites    = new List<SpriteData>();

    /// <summary>
    /// Emitters found under the child named "Particle"; stays null when that child does not exist.
    /// </summary>
    ParticleEmitter[] m_ParticleArray;
    /// <summary>
    /// Countdown to the next re-emit: 2 seconds after Awake, and zeroed while stopped so a restart
    /// emits on the first frame with characters aboard.
    /// </summary>
    float m_ParticleTime = 0.0f;

    public override void ClearBase ()
    {
		base.ClearBase ();

		// With clear set, any dust system whose emission was on also drops its live particles, so
		// a reset leaves none on screen.
		EffectStarDustFront (false,true);
		EffectStarDustBack (false,true);

		if( m_ParticleArray != null ){
			for( int i = 0;i < m_ParticleArray.Length;i++ ){
				m_ParticleArray [i].ClearParticles ();
			}
		}
	}

	void Awake(){
		if (frontObj != null)
		{
			GetSprites(frontObj.transform, ref m_frontSprites);
		}
		if (backObj != null)
		{
			GetSprites(backObj.transform, ref m_backSprites);
		}

		if (effectStartDustFront1 != null) {
			m_EffectStartDustFrontRot1 = effectStartDustFront1.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos1 = effectStartDustFront1.transform.localPosition;
		}
		if (effectStartDustFront2 != null) {
			m_EffectStartDustFrontRot2 = effectStartDustFront2.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos2 = effectStartDustFront2.transform.localPosition;
		}

		if (effectStartDustBack1 != null) {
			m_EffectStartDustBackRot1 = effectStartDustBack1.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos1 = effectStartDustBack1.transform.localPosition;
		}
		if (effectStartDustBack2 != null) {
			m_EffectStartDustBackRot2 = effectStartDustBack2.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos2 = effectStartDustBack2.transform.localPosition;
		}

		// Looks up a child transform named "Particle"; without it, no emitters are collected and
		// the emit logic does nothing.
		Transform particle = base.transform.FindChild ("Particle");
		if (particle != null) {
			m_ParticleArray = particle.GetComponentsInChildren<ParticleEmitter> ();
		}

		m_ParticleTime = 2.0f;
	}

    //--------------------------------------------------------------------------------
    // Spriteリスト作成
    //--------------------------------------------------------------------------------
    void GetSprites(Transform _root, ref List<SpriteData> _list)
    {
        // Same depth-first walk as a plain sprite collector, but also stores each sprite's current
        // local position as its unmirrored original.
        exSprite sprite = _root.GetComponent<exSprite>();
        if (sprite != null)
        {
            SpriteData data = new SpriteData();
            data.sprite = sprite;
            data.pos    = sprite.transform.localPosition;
            _list.Add(data);
        }

        for (int i = 0; i < _root.childCount; ++i)
        {
            Transform child = _root.GetChild(i);
            GetSprites(child, ref _list);
        }
    }

	/// <summary>
	/// Acts only when a system's emission differs from act, so per-frame calls from UpdateBase do
	/// nothing until the state flips and Play is not restarted; turning off only disables emission,
	/// so with clear false existing particles live out their lifetime. Each system is handled
	/// independently and skipped when null.
	/// </summary>
	public void EffectStarDustFront( bool act , bool clear = true )
	{
		if (effectStartDustFront1 != null &&
		    effectStartDustFront1.enableEmission != act) {

			effectStartDustFront1.enableEmission = act;

			if( clear ){
				effectStartDustFront1.Clear();
			}

			if( act ){
				effectStartDustFront1.Play();
			}
		}
		if (effectStartDustFront2 != null &&
		    effectStartDustFront2.enableEmission != act) {
			
			effectStartDustFront2.enableEmission = act;
			
			if( clear ){
				effectStartDustFront2.Clear();
			}
		
			if( act ){
				effectStartDustFront2.Play();
			}
		}
	}

	/// <summary>
	/// Same change-only rule as EffectStarDustFront, applied to the two back dust systems.
	/// </summary>
	public void EffectStarDustBack( bool act , bool clear = true )
	{
		if (effectStartDustBack1 != null &&
		    effectStartDustBack1.enableEmission != act) {
			
			effectStartDustBack1.enableEmission = act;
			
			if( clear ){
				effectStartDustBack1.Clear();
			}

			if( act ){
				effectStartDustBack1.Play();
			}
		}
		if (effectStartDustBack2 != null &&
		    effectStartDustBack2.enableEmission != act) {
			
			effectStartDustBack2.enableEmission = act;
			
			if( clear ){
				effectStartDustBack2.Clear();
			}
			
			if( act ){
				effectStartDustBack2.Play();
			}
		}
	}

	public override void RootSearchAction()
	{
		if( CheckRideChara() == false)
		{
			return;
		}

	}
    
	public override void UpdateSprite()
    {
		// Direction table: Left gives sign +1 with isBack true, Back +1 with false, Right -1 with
		// false, BackRight -1 with true; any other direction keeps +1 and false.
		bool isBack = false;
        Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
        if (nowDirection == Character.DIRECTION.Left)
        {
            scale.x = Mathf.Abs(scale.x);
			isBack = true;
        }
		if (nowDirection == Character.DIRECTION.Back) {
			scale.x = Mathf.Abs(scale.x);
			isBack = false;
		}
		if (nowDirection == Character.DIRECTION.Right) {
			scale.x = -Mathf.Abs(scale.x);
			isBack = false;
		}
		if (nowDirection == Character.DIRECTION.BackRight) {
			scale.x = -Mathf.Abs(scale.x);
			isBack = true;
		}

        foreach (SpriteData data in m_frontSprites)
        {
            // Keeps each sprite's scale magnitude and replaces only its sign, so repeated calls
            // never accumulate; a sprite at 0.5 becomes -0.5 for Right and stays -0.5 on the next
            // Right call.
            data.sprite.scale = new Vector2(Mathf.Abs(data.sprite.scale.x)*scale.x,Mathf.Abs(data.sprite.scale.y)*scale.y);
            Vector3 pos    = data.pos;
            // Position comes from the cached original: front sprites keep x when isBack and negate
            // it otherwise, and back sprites do the opposite, so a front sprite cached at x = 2
            // sits at -2 for Right and at 2 for Left.
            data.sprite.transform.localPosition = new Vector3 (pos.x * (isBack ? 1:-1), pos.y, pos.z);
        }
        foreach (SpriteData data in m_backSprites)
        {
			data.sprite.scale = new Vector2(Mathf.Abs(data.sprite.scale.x)*scale.x,Mathf.Abs(data.sprite.scale.y)*scale.y);
			Vector3 pos    = data.pos;
			data.sprite.transform.localPosition = new Vector3 (pos.x * (isBack ? -1:1), pos.y, pos.z);
        }
        

        if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
        {
			if (frontObj != null) {
				frontObj.SetActive (false);
			}
			if (backObj != null) {
				backObj.SetActive (true);
			}
        }
        else if (nowDirection == Character.DIRECTION.Left || nowDirection == Character.DIRECTION.Right)
        {
			if (frontObj != null) {
				frontObj.SetActive (true);
			}
			if (backObj != null) {
				backObj.SetActive (false);
			}
        }

		// Dust transforms are rebuilt from cached values: front effects gain +90 degrees on z when
		// isBack is false, back effects gain -180 (first) or -50 (second) when isBack is true, and
		// each position's x takes the sign, so x = 1.5 becomes -1.5 for Right or BackRight.
		if( effectStartDustFront1 != null ){
			Vector3 rot = m_EffectStartDustFrontRot1;
			effectStartDustFront1.transform.localRotation = Quaternion.Euler( rot.x,rot.y,rot.z + (isBack ? 0.0f: 90.0f));
			rot = m_EffectStartDustFrontPos1;
			rot.x = scale.x * rot.x;
			effectStartDustFront1.transform.localPosition = rot;
		}
		if( effectStartDustFront2 != null ){
			Vector3 rot = m_EffectStartDustFrontRot2;
			effectStartDustFront2.transform.localRotation = Quaternion.Euler( rot.x,rot.y,rot.z + (isBack ? 0.0f: 90.0f));
			rot = m_EffectStartDustFrontPos2;
			rot.x = scale.x * rot.x;
			effectStartDustFront2.transform.localPosition = rot;
		}
		
		if( effectStartDustBack1 != null ){
			Vector3 rot = m_EffectStartDustBackRot1;
			effectStartDustBack1.transform.localRotation = Quaternion.Euler( rot.x,rot.y,rot.z + (isBack ? -180.0f: 0.0f));
			rot = m_EffectStartDustBackPos1;
			rot.x = scale.x * rot.x;
			effectStartDustBack1.transform.localPosition = rot;
		}
		if( effectStartDustBack2 != null ){
			Vector3 rot = m_EffectStartDustBackRot2;
			effectStartDustBack2.transform.localRotation = Quaternion.Euler( rot.x,rot.y,rot.z + (isBack ? -50.0f: 0.0f));
			rot = m_EffectStartDustBackPos2;
			rot.x = scale.x * rot.x;
			effectStartDustBack2.transform.localPosition = rot;
		}
    }

	public override void UpdateCharaAnime(bool force = false )
	{
		// While moving, every direction uses HipDance; when stopped, Wait.
		if (IsMoving())
		{
            if ((nowDirection == Character.DIRECTION.Back)
                || (nowDirection == Character.DIRECTION.BackRight))
            {
                charaAnime = CharaAnime.HipDance;
            }
            else
            {
                charaAnime = CharaAnime.HipDance;
            }
        }
        else
        {
            charaAnime = CharaAnime.Wait;
        }
	}

    private void SpriteAnim(int index)
    {
        // For each animator, plays the clip at the given index unless it is already playing, so
        // calls on every frame do not restart it.
        for (int i = 0; i < spriteAnim.Length; ++i )
        {
            string name = spriteAnim[i].animations[index].name;
            if (!spriteAnim[i].IsPlaying(name))
            {
                spriteAnim[i].Play(name);
            }
        }
    }

    public override void UpdateBase()
    {
        if (IsMoving() == true)
        {
            // Once moveTime reaches 1.0 in the MOVE_COMPLETE state, switches to animation 1 and
            // turns dust off without clearing; otherwise animation 0 plays with dust on.
            if (moveTime >= 1.0f && IsState(STATE.MOVE_COMPLETE))
            {
                SpriteAnim(1);
				EffectStarDustFront (false,false);
				EffectStarDustBack (false,false);
            }
            else {
                SpriteAnim(0);
				EffectStarDustFront (true,false);
				EffectStarDustBack (true,false);
            }

			{
				// 走行音
				m_soundTimer -= Time.deltaTime;
				// When the timer runs out, plays the sound unless seNo is None, then sets a random
				// 5 to 10 second wait either way.
				if( m_soundTimer <= 0.0f )
				{
                    if (seNo != SoundManager.SE.None)
                    {
                        // 鳴らす
                        EL_Singleton<SoundManager>.GetInstance().Play(seNo, -1);
                    }

					// 次を設定
					m_soundTimer = Random.Range(5.0f, 10.0f);
				}

			}


			// Only while CheckCharacterList is true: every 2 seconds each emitter is cleared and
			// emits a fresh burst.
			if( CheckCharacterList() ){
				m_ParticleTime -= Time.deltaTime;
				if (m_ParticleTime <= 0.0f) {
					m_ParticleTime = 2.0f;
					if (m_ParticleArray != null) {
						for (int i = 0; i < m_ParticleArray.Length; ++i) {
							m_ParticleArray [i].ClearParticles ();
							m_ParticleArray [i].Emit ();
						}
					}
				}
			}

        }
		else{
			// Stopped: animation 1, dust off without clearing, and both timers zeroed so sound and
			// particles fire as soon as movement resumes.
			SpriteAnim(1);
			EffectStarDustFront (false,false);
			EffectStarDustBack (false,false);

			m_soundTimer = 0.0f;

			m_ParticleTime = 0.0f;
		}
    }
}
