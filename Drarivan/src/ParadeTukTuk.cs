/*
 * Drives a parade vehicle's visuals each frame from the car base state. It flips the front or back
 * sprite set by facing direction, cycles tire sprites while moving, and toggles the front light
 * and the moving-only animations and objects. It also plays a sound effect at random intervals.
 * ClearBase has to run before UpdateSprite, because it fills the sprite lists that UpdateSprite
 * mirrors. UpdateBase branches on IsMoving each frame, and its not-moving branch resets the sound
 * timer and switches the moving-only parts off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//=========================================================================
//	ÉpÉåÅ[Éh: TukTuk.
//=========================================================================
public class ParadeTukTuk : ParadeCarBase
{
    //------------------------------------------------
    [SerializeField]
    GameObject m_frontObj;
    [SerializeField]
    GameObject m_backObj;
    [SerializeField]
    List<exSprite> m_frontTireUp;
    [SerializeField]
    List<exSprite> m_backTireUp;
    [SerializeField]
    List<exSprite> m_frontTireDown;
    [SerializeField]
    List<exSprite> m_backTireDown;
    [SerializeField]
    GameObject m_frontLight;

    /// <summary>
    /// Seconds each tire frame stays shown; m_animeTime adds up frame time toward it, and m_tireIdx
    /// is the frame index shared by all four tire lists.
    /// </summary>
    [SerializeField]
    private float m_animeSec = 0.2f;
    private float m_animeTime = 0.0f;
    private int m_tireIdx = 0;

    /// <summary>
    /// Every exSprite under m_frontObj and m_backObj, filled by ClearBase and mirrored by
    /// UpdateSprite.
    /// </summary>
    List<exSprite> m_frontSprites = new List<exSprite>();
    List<exSprite> m_backSprites = new List<exSprite>();

    /// <summary>
    /// Seconds until the next sound play; zero makes the sound play on the first moving frame.
    /// </summary>
    private float m_soundTimer = 0f;
    [SerializeField]
    SoundManager.SE m_seNo = SoundManager.SE.None;
    // Tireògóp.
    [SerializeField]
    private List<exSpriteAnimation> m_activeAnimationWhenMoving;
    // é‘ÇÃïz.
    [SerializeField]
    private List<GameObject> m_activeObjectWhenMoving;

    //------------------------------------------------
    /// <summary>
	/// èâä˙âª.
	/// </summary>
	public override void ClearBase()
    {
        base.ClearBase();

        // The lists are appended to, not cleared, so each ClearBase call adds the found sprites
        // again.
        GetSprites(m_frontObj.transform, ref m_frontSprites);
        GetSprites(m_backObj.transform, ref m_backSprites);
    }

    /// <summary>
    /// Walks the hierarchy depth-first, adding the root's own exSprite before those of its
    /// children, in child order.
    /// </summary>
    void GetSprites(Transform _root, ref List<exSprite> _list)
    {
        exSprite sprite = _root.GetComponent<exSprite>();
        if (sprite != null)
        {
            _list.Add(sprite);
        }

        for (int i = 0; i < _root.childCount; ++i)
        {
            Transform child = _root.GetChild(i);
            GetSprites(child, ref _list);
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
        // Fixed sprite scale where only the x sign changes with direction; directions other than
        // the four tested below keep it positive and leave positions unflipped.
        Vector2 scale = new Vector2(0.0315f, 0.0315f);

        if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Front)
        {
            scale.x = Mathf.Abs(scale.x);
            scaleXflag = false;
        }
        // Right and BackRight mirror the vehicle: the x scale turns negative and every sprite's x
        // position moves to the negative side.
        if (nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right)
        {
            scale.x = -Mathf.Abs(scale.x);
            scaleXflag = true;
        }

        foreach(var sp in m_frontSprites)
        {
            sp.scale = scale;
            var v = sp.transform.localPosition;
            // Taking Mathf.Abs first makes the result depend only on the flag, so repeated calls
            // give the same position; a sprite at x 0.2 or -0.2 lands at -0.2 when flipped.
            sp.transform.localPosition = new Vector3(Mathf.Abs(v.x) * (scaleXflag ? -1 : 1), v.y, v.z);
        }
        foreach(var sp in m_backSprites)
        {
            sp.scale = scale;
            var v = sp.transform.localPosition;
            sp.transform.localPosition = new Vector3(Mathf.Abs(v.x) * (scaleXflag ? -1 : 1), v.y, v.z);
        }

        // Directions other than these four leave both objects' active state as it was.
        if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
        {
            m_frontObj.SetActive(false);
            m_backObj.SetActive(true);

        }
        else if (nowDirection == Character.DIRECTION.Front || nowDirection == Character.DIRECTION.Right)
        {
            m_frontObj.SetActive(true);
            m_backObj.SetActive(false);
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
    /// Shows only the sprite at m_tireIdx; in a list where m_tireIdx is at or past the end, every
    /// sprite is disabled.
    /// </summary>
    void SetTireSprite(IList<exSprite> sprites)
    {
        if (sprites != null)
        {
            for (int i = 0, cnt = sprites.Count; i < cnt; i++)
            {
                sprites[i].enabled = (i == m_tireIdx);
            }
        }
    }
    // Tire ÉAÉjÉÅÅ[ÉVÉáÉìê›íË
    void SetAnimationEnabled(bool enabled)
    {
        // Writes enabled only where it differs, so calling this every frame sets nothing once the
        // state matches.
        if (m_activeAnimationWhenMoving == null)
            return;
        var anims = m_activeAnimationWhenMoving;
        for (int i = 0, cnt = anims.Count; i < cnt; i++)
        {
            var anim = anims[i];
            if (enabled != anim.enabled)
                anim.enabled = enabled;
        }
    }

    // ÉQÅ[ÉÄÉIÉuÉWÉFÉNÉgê›íË
    void SetGameObjectEnabled(bool enabled)
    {
        // ÉLÉÉÉìÉZÉãéûìÆçÏÑ°í«â¡
        if (m_activeObjectWhenMoving == null || m_activeObjectWhenMoving.Count == 0)
            return;
        // As in SetAnimationEnabled, SetActive is called only when the state actually changes.
        for (int i = 0; i < m_activeObjectWhenMoving.Count; ++i )
        {
            if( m_activeObjectWhenMoving[i].activeSelf != enabled )
                m_activeObjectWhenMoving[i].SetActive(enabled);
        }
    }
    
    /// <summary>
    /// ë¿èÌèàóù.
    /// </summary>
    public override void UpdateBase()
    {
        if (IsMoving())
        {
            m_soundTimer -= Time.deltaTime;
            if (m_soundTimer <= 0f)
            {
                if (m_seNo != SoundManager.SE.None)
                {
                    SoundManager.GetInstance().Play(m_seNo);
                }

                // Waits a random 5 to 10 seconds of moving before the next play.
                m_soundTimer = UnityEngine.Random.Range(5f, 10f);
            }

            if (m_frontLight != null)
            {
                m_frontLight.SetActive(true);
            }

            // TireÇãlçÑÇ≥ÇπÇÈ
            if (moveTime < animeMax)
            {
                // Subtracting m_animeSec keeps the leftover time, so frames change on a steady
                // beat; at most one step happens per frame, even after a long frame.
                m_animeTime += Time.deltaTime;
                if (m_animeTime >= m_animeSec)
                {
                    m_animeTime -= m_animeSec;
                    // The current index is shown first and advanced afterwards, so with three tire
                    // sprites the frames go 0, 1, 2, 0; m_frontTireUp's count sets the cycle for
                    // all four lists.
                    SetTireSprite(m_frontTireUp);
                    SetTireSprite(m_backTireUp);
                    SetTireSprite(m_frontTireDown);
                    SetTireSprite(m_backTireDown);
                    if (m_frontTireUp.Count > 0)
                    {
                        m_tireIdx = (m_tireIdx + 1) % m_frontTireUp.Count;
                    }
                    else
                    {
                        m_tireIdx = 0;
                    }
                }
            }
            SetAnimationEnabled(true);
            SetGameObjectEnabled( true );
        }
        else
        {
            if (m_frontLight != null)
            {
                m_frontLight.SetActive(false);
            }

            // Zero makes the sound play on the first frame the vehicle moves again.
            m_soundTimer = 0f;
            SetAnimationEnabled( false );
            SetGameObjectEnabled( false );
        }
    }
}
