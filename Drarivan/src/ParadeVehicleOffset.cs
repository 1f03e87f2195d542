/*
 * Drives a parade vehicle's visuals each frame from the car base state. It mirrors front and back
 * sprite sets by facing direction and switches sprite animations and four dust particle effects
 * between moving and stopped. It also bobs the body through m_moveOffset and plays a sound effect
 * at random intervals. Awake records each sprite's starting local position and each effect's
 * position and rotation, so UpdateSprite rebuilds placements from these rest values rather than
 * from the last frame. ClearBase stops the dust and wipes its particles, while UpdateBase toggles
 * it each frame without clearing.
 */
using UnityEngine;
using System.Collections.Generic;

//=========================================================================
//	óVäÌ:ÉXÉPÅ[É^Å[(ñÐÇ´óu).
//=========================================================================
public class ParadeVehicleOffset : ParadeCarBase
{
    //------------------------------------------------
    public GameObject frontObj;
    public GameObject backObj;
    public SoundManager.SE seNo;
    /// <summary>
    /// Each entry needs at least two clips in its animations list: index 0 plays while moving and
    /// index 1 when stopped or finished.
    /// </summary>
    public exSpriteAnimation[] spriteAnim;

    public ParticleSystem effectStartDustFront1;
    public ParticleSystem effectStartDustFront2;
    public ParticleSystem effectStartDustBack1;
    public ParticleSystem effectStartDustBack2;

    public Animation paradeFrontAnim;
    public Animation paradeBackAnim;

    /// <summary>
    /// Bob phase in radians, kept in the range 0 to 2π by UpdateBase.
    /// </summary>
    private float m_moveTimer = 0.0f;
    private float m_soundTimer = 0f;

    List<SpriteData> m_frontSprites = new List<SpriteData>();
    List<SpriteData> m_backSprites = new List<SpriteData>();

    /// <summary>
    /// Rest local positions and rotations of the dust effects, captured in Awake; they stay zero
    /// for any effect left unassigned.
    /// </summary>
    Vector3 m_EffectStartDustFrontPos1 = Vector3.zero;
    Vector3 m_EffectStartDustFrontPos2 = Vector3.zero;
    Vector3 m_EffectStartDustBackPos1 = Vector3.zero;
    Vector3 m_EffectStartDustBackPos2 = Vector3.zero;

    Vector3 m_EffectStartDustFrontRot1 = Vector3.zero;
    Vector3 m_EffectStartDustFrontRot2 = Vector3.zero;
    Vector3 m_EffectStartDustBackRot1 = Vector3.zero;
    Vector3 m_EffectStartDustBackRot2 = Vector3.zero;

    /// <summary>
    /// Pairs a sprite with the local position it had when Awake collected it.
    /// </summary>
    public class SpriteData
    {
        public exSprite sprite;
        public Vector3 pos;
    }

    //------------------------------------------------
    /// <summary>
    /// èâä˙âª.
    /// </summary>
    public override void ClearBase()
    {
        base.ClearBase();

        // Passing true for clear wipes any particles already emitted, so the vehicle starts with
        // no dust shown.
        EffectStarDustFront( false , true );
        EffectStarDustBack(false, true);
    }

    // Use this for initialization
    void Awake()
    {
        // frontObj and backObj must be assigned here, and these lists must be filled before
        // UpdateSprite can mirror anything.
        GetSprites(frontObj.transform, ref m_frontSprites);
        GetSprites(backObj.transform, ref m_backSprites);

        if ( effectStartDustFront1 != null ) { 
            m_EffectStartDustFrontRot1 = effectStartDustFront1.transform.localRotation.eulerAngles;
            m_EffectStartDustFrontPos1 = effectStartDustFront1.transform.localPosition;
        }
        if ( effectStartDustFront2 != null ) { 
            m_EffectStartDustFrontRot2 = effectStartDustFront2.transform.localRotation.eulerAngles;
            m_EffectStartDustFrontPos2 = effectStartDustFront2.transform.localPosition;
        }
        if ( effectStartDustBack1 != null ) {
            m_EffectStartDustBackRot1 = effectStartDustBack1.transform.localRotation.eulerAngles;
            m_EffectStartDustBackPos1 = effectStartDustBack1.transform.localPosition;
        }
        if ( effectStartDustBack2 != null ) {
            m_EffectStartDustBackRot2 = effectStartDustBack2.transform.localRotation.eulerAngles;
            m_EffectStartDustBackPos2 = effectStartDustBack2.transform.localPosition;
        }
    }

    /// <summary>
    /// Depth-first, with the root before its children; each entry stores the sprite's local
    /// position at this moment as its rest position.
    /// </summary>
    void GetSprites(Transform _root, ref List<SpriteData > _list)
    {
        exSprite sprite = _root.GetComponent<exSprite>();
        if (sprite != null)
        {
            SpriteData data = new SpriteData();
            data.sprite = sprite;
            data.pos = sprite.transform.localPosition;
            _list.Add(data);
        }

        for (int i = 0; i < _root.childCount; ++i)
        {
            Transform child = _root.GetChild(i);
            GetSprites(child, ref _list);
        }
    }

    /// <summary>
    /// Acts only when emission differs from act, so a per-frame call changes nothing once the state
    /// is set; enabling also calls Play, and clear decides whether emitted particles are wiped.
    /// </summary>
    public void EffectStarDustFront(bool act, bool clear = true)
    {
        if (effectStartDustFront1 != null && effectStartDustFront1.enableEmission != act)
        {
            effectStartDustFront1.enableEmission = act;
            if (clear) { effectStartDustFront1.Clear(); }
            if (act) { effectStartDustFront1.Play(); }
        }
        if (effectStartDustFront2 != null && effectStartDustFront2.enableEmission != act)
        {
            effectStartDustFront2.enableEmission = act;
            if (clear) { effectStartDustFront2.Clear(); }
            if (act) { effectStartDustFront2.Play(); }
        }
    }
    public void EffectStarDustBack(bool act, bool clear = true)
    {
        if ( effectStartDustBack1 != null && effectStartDustBack1.enableEmission != act )
        {
            effectStartDustBack1.enableEmission = act;
            if (clear) { effectStartDustBack1.Clear(); }
            if (act) { effectStartDustBack1.Play(); }
        }
        if ( effectStartDustBack2 != null && effectStartDustBack2.enableEmission != act)
        {
            effectStartDustBack2.enableEmission = act;
            if (clear) { effectStartDustBack2.Clear(); }
            if (act) { effectStartDustBack2.Play(); }
        }
    }

    /// <summary>
    /// ë¿èÌèàóùÅi ìÆÇ¢ÇƒÇ≠ÇÈèÍçáÇ∆è∆ñæéûÇÃÇ›é¿çs : Update ÇÃç≈å„Ç≈é¿çs Åj.
    /// </summary>
    public override void RootSearchAction()
    {
        if (!CheckRideChara())
        {
            return;
        }
    }

    /// <summary>
    /// ÉXÉvÉâÉCÉgëÄçÏ.
    /// </summary>
    public override void UpdateSprite()
    {
        bool scaleXflag = false;
        Vector3 scale = new Vector3(1f, 1f, 1f);

        // Unlike the tuk-tuk, scaleXflag is not the scale's sign, but each part's position is still
        // mirrored with its scale: Right for the front parts, BackRight for the back parts.
        if ( nowDirection == Character.DIRECTION.Front )
        {
            scale.x = Mathf.Abs(scale.x);
            scaleXflag = true;
        }
        if ( nowDirection == Character.DIRECTION.Back )
        {
            scale.x = Mathf.Abs(scale.x);
            scaleXflag = false;
        }
        if ( nowDirection == Character.DIRECTION.Right )
        {
            scale.x = -Mathf.Abs(scale.x);
            scaleXflag = false;
        }
        if (nowDirection == Character.DIRECTION.BackRight)
        {
            scale.x = -Mathf.Abs(scale.x);
            scaleXflag = true;
        }

        foreach (var sp in m_frontSprites)
        {
            // Abs keeps each sprite's own scale size and applies only the sign, so a sprite at
            // scale 2 facing Right gets -2 and goes back to 2 for Front.
            sp.sprite.scale = new Vector2( Mathf.Abs( sp.sprite.scale.x ) * scale.x ,Mathf.Abs( sp.sprite.scale.y ) * scale.y );
            var v = sp.pos;
            // Front sprite positions use the opposite sign rule to the back ones below, so true
            // keeps x here but negates it there.
            sp.sprite.transform.localPosition = new Vector3(v.x * (scaleXflag ? 1 : -1), v.y, v.z);
        }
        foreach (var sp in m_backSprites)
        {
            sp.sprite.scale = new Vector2(Mathf.Abs(sp.sprite.scale.x) * scale.x, Mathf.Abs(sp.sprite.scale.y) * scale.y);
            var v = sp.pos;
            // With the flag true, a back sprite stored at x 0.3 moves to -0.3 (BackRight); Back
            // and Right keep it at 0.3.
            sp.sprite.transform.localPosition = new Vector3(v.x * (scaleXflag ? -1 : 1), v.y, v.z);
        }

        if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
        {
            frontObj.SetActive(false);
            backObj.SetActive(true);
        }
        else if (nowDirection == Character.DIRECTION.Front || nowDirection == Character.DIRECTION.Right)
        {
            frontObj.SetActive(true);
            backObj.SetActive(false);
        }

        // Each effect is rebuilt from its rest values: the z rotation gets an extra angle chosen
        // by the flag, and the x position takes the sign of scale.x, so a rest x of 0.5 becomes
        // -0.5 for Right and BackRight.
        Vector3 vec;
        if ( effectStartDustFront1 != null )
        {
            vec = m_EffectStartDustFrontRot1;
            effectStartDustFront1.transform.localRotation = Quaternion.Euler( vec.x, vec.y, vec.z + (scaleXflag ? 0f : 90f));
            vec = m_EffectStartDustFrontPos1;
            vec.x = scale.x * vec.x;
            effectStartDustFront1.transform.localPosition = vec;
        }
        if ( effectStartDustFront2 != null )
        {
            vec = m_EffectStartDustFrontRot2;
            effectStartDustFront2.transform.localRotation = Quaternion.Euler(vec.x, vec.y, vec.z + (scaleXflag ? 0f : 90f));
            vec = m_EffectStartDustFrontPos2;
            vec.x = scale.x * vec.x;
            effectStartDustFront2.transform.localPosition = vec;
        }
        if ( effectStartDustBack1 != null )
        {
            vec = m_EffectStartDustBackRot1;
            effectStartDustBack1.transform.localRotation = Quaternion.Euler(vec.x, vec.y, vec.z + (scaleXflag ? -180f : 0f));
            vec = m_EffectStartDustBackPos1;
            vec.x = scale.x * vec.x;
            effectStartDustBack1.transform.localPosition = vec;
        }
        if ( effectStartDustBack2 != null )
        {
            vec = m_EffectStartDustBackRot2;
            effectStartDustBack2.transform.localRotation = Quaternion.Euler(vec.x, vec.y, vec.z + (scaleXflag ? -50f : 0f));
            vec = m_EffectStartDustBackPos2;
            vec.x = scale.x * vec.x;
            effectStartDustBack2.transform.localPosition = vec;
        }
    }

    /// <summary>
    /// ÉLÉÉÉâÉAÉjÉÅÅñìÆÇ¢ÇƒÇ¢ÇÈèÍçáÇÕìÆÇ´ï˚ÇÃåXÇ´î€é²ÅÕ.
    /// </summary>
    public override void UpdateCharaAnime(bool force = false)
    {
        // While not moving, charaAnime is left as it was; while moving, both branches pick Sit2,
        // so direction does not change the result.
        if (IsMoving())
        {
            if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
            {
                charaAnime = CharaAnime.Sit2;
            }
            else
            {
                charaAnime = CharaAnime.Sit2;
            }
        }
    }

    /// <summary>
    /// ë¿èÌèàóù.
    /// </summary>
    public override void UpdateBase()
    {
        if (IsMoving())
        {
            // The offset is computed before the phase advances, so the first moving frame gives y
            // 0.1; adding 2π per second makes one full bob per second, with y swinging between
            // -0.1 and 0.1.
            m_moveOffset = new Vector3( 0.0f , Mathf.Cos( m_moveTimer ) * 0.1f , 0.0f );
            m_moveTimer += Time.deltaTime * Mathf.PI * 2.0f;
            if ( m_moveTimer >= Mathf.PI * 2.0f ) { m_moveTimer -= Mathf.PI * 2.0f; }

            // Once moveTime reaches 1 in the MOVE_COMPLETE state, the stopped clip plays and the
            // dust stops even though IsMoving still holds; passing false for clear keeps the dust
            // already emitted.
            if (moveTime >= 1f && IsState(STATE.MOVE_COMPLETE))
            {
                SpriteAnim(1);

                EffectStarDustFront(false, false);
                EffectStarDustBack(false, false);
            }
            else
            {
                SpriteAnim(0);
                EffectStarDustFront(true, false);
                EffectStarDustBack(true, false);
            }

            m_soundTimer -= Time.deltaTime;
            if (m_soundTimer <= 0f)
            {
                if (seNo != SoundManager.SE.None)
                {
   					SoundManager.GetInstance().Play(seNo);
				}

				// Waits a random 5 to 10 seconds before the next play; because the timer is reset
				// to zero when stopped, the sound plays on the first frame of the next move.
				m_soundTimer = UnityEngine.Random.Range(5f, 10f);
			}
		}
		else
		{
			SpriteAnim(1);
			EffectStarDustFront(false, false);
			EffectStarDustBack( false, false );
			m_soundTimer = 0f;
			// Restarting the phase at zero makes each move begin at the top of the bob.
			m_moveTimer = 0.0f;
		}
	}

    void SpriteAnim(int index)
    {
        for (int i = 0; i < spriteAnim.Length; i++)
        {
            var animName = spriteAnim[i].animations[ index ].name;
            // Plays only when the clip isn't already running, so calling this every frame does not
            // restart it.
            if (!spriteAnim[i].IsPlaying( animName ) ) spriteAnim[i].Play( animName );
        }
    }
}
