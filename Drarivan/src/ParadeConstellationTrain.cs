/*
 * Decorates a parade vehicle built from two sprite hierarchies, one shown for side views and one
 * for back views. Per direction it mirrors and swaps those hierarchies, fires a matching particle
 * set, cycles its wheel and shaft sprite frames, and plays a whistle at random intervals while
 * moving. ClearBase returns everything to a still state and gathers the sprites that UpdateSprite
 * rescales. OnMoveStart raises m_isMoving and restarts the TireAnime coroutine, which keeps
 * running and steps frames only while that flag is set. UpdateBase drives the whistle timer and
 * light each frame from IsMoving, while particle choice follows nowDirection through
 * OnDirectionChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パレード用星座號の装飾
/// </summary>
public class ParadeConstellationTrain : ParadeCarBase
{
    [SerializeField] GameObject m_frontObj;
    [SerializeField] GameObject m_backObj;
    [SerializeField] GameObject m_lightObj;
    /// <summary>
    /// Seconds each wheel and shaft frame stays visible before TireAnime advances to the next one.
    /// </summary>
    [SerializeField] float m_animeSec = 0.3f;

    /// <summary>
    /// Each frame list below shows one sprite at a time and must hold at least one entry, since
    /// ClearBase reads element 0 of the front lists and TireAnime wraps every index with a modulo
    /// by the list's count.
    /// </summary>
    [SerializeField]
    List<exSprite>  m_shaftFront;
    [SerializeField]
    List<exSprite>  m_shaftBack;
    [SerializeField]
    List<exSprite>  m_tireFront;
    [SerializeField]
    List<exSprite>  m_tireBack1;
    [SerializeField]
    List<exSprite>  m_tireBack2;
    /// <summary>
    /// Particle sets keyed by direction; OnDirectionChanged plays at most one set and
    /// StopAllParticle halts all four.
    /// </summary>
    [SerializeField]
    ParticleSystem[]    m_frontRightParticles;
    [SerializeField]
    ParticleSystem[]    m_frontLeftParticles;
    [SerializeField]
    ParticleSystem[]    m_backRightParticles;
    [SerializeField]
    ParticleSystem[]    m_backLeftParticles;

    float  m_animeTime  = 0.0f;
    /// <summary>
    /// Next frame to show in each list; TireAnime enables that frame, then advances the index and
    /// wraps it by the list's count.
    /// </summary>
    int     m_shaftFrontIdx  = 0;
    int     m_shaftBackIdx  = 0;
    int     m_tireFrontIdx   = 0;
    int     m_tireBack1Idx   = 0;
    int     m_tireBack2Idx   = 0;

    List<exSprite> m_frontSprites   = new List<exSprite>();
    List<exSprite> m_backSprites    = new List<exSprite>();

    float m_moveTimer   = 0.0f;
    bool  m_isMoving    = false;

    static SoundManager.SE s_seNo = SoundManager.SE.STEAM_WHISTLE;

    /// <summary>
    /// Seconds until the next whistle; zeroed while stopped so the whistle sounds on the first
    /// moving frame.
    /// </summary>
    float    m_soundTimer;


    /// <summary>
    /// Returns to the stopped state: collects the sprites of both hierarchies, lowers m_isMoving so
    /// TireAnime stops stepping, stops every particle, hides all frames and then shows only the
    /// first front shaft and front tire frame, restarting those two indices at 0; the back-wheel
    /// and back-shaft indices keep their values.
    /// </summary>
    public override void ClearBase()
    {
        base.ClearBase();

        SetAnimeTime(2.0f);

        GetSprites(m_frontObj.transform, ref m_frontSprites);
        GetSprites(m_backObj.transform, ref m_backSprites);

        m_isMoving  = false;

        StopAllParticle();
        foreach(var item in m_shaftFront)
            item.enabled    = false;
        foreach(var item in m_tireFront)
            item.enabled    = false;
        foreach(var item in m_shaftBack)
            item.enabled    = false;
        foreach(var item in m_tireBack1)
            item.enabled    = false;
        foreach(var item in m_tireBack2)
            item.enabled    = false;
        m_shaftFront[0].enabled = true;
        m_tireFront[0].enabled  = true;

        m_shaftFrontIdx  = 0;
        m_tireFrontIdx   = 0;
    }



    //--------------------------------------------------------------------------------
    // Spriteリスト作成
    //--------------------------------------------------------------------------------
    void GetSprites(Transform _root, ref List<exSprite> _list)
    {
        // Depth-first walk that checks the node itself, then recurses into each child in order,
        // appending every exSprite found; the list is only appended to here.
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

    public override void RootSearchAction()
    {
    
        if( CheckRideChara() == false)
        {
            return;
        }


    }

    public override void UpdateSprite()
    {
        // Base sprite scale, of which only the sign of x changes: Right and BackRight get -0.0315
        // to mirror, Back and Left +0.0315, and any other direction keeps the positive value.
        Vector2 scale = new Vector2(0.0315f, 0.0315f);
        if ((nowDirection == Character.DIRECTION.BackRight)
            || (nowDirection == Character.DIRECTION.Right))
        {
            scale.x = -Mathf.Abs(scale.x);
        }
        if ((nowDirection == Character.DIRECTION.Back)
            || (nowDirection == Character.DIRECTION.Left))
        {
            scale.x = Mathf.Abs(scale.x);
        }

        foreach (exSprite sprite in m_frontSprites)
        {
            sprite.scale = scale;
        }
        foreach (exSprite sprite in m_backSprites)
        {
            sprite.scale = scale;
        }

        Vector3 pos = m_frontObj.transform.localPosition;
        m_frontObj.transform.localPosition = pos;

        pos = m_backObj.transform.localPosition;
        m_backObj.transform.localPosition = pos;

        // Back and BackRight show the back hierarchy, Left and Right the front one; any other
        // direction leaves both active states as they were.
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

    public override void UpdateBase()
    {
        // While moving, counts the whistle timer down and plays the whistle when it reaches zero,
        // then waits a random 10 to 20 seconds.
        if (IsMoving() == true)
        {
            {
                // 走行音
                m_soundTimer -= Time.deltaTime;
                if( m_soundTimer <= 0.0f )
                {
                    // 鳴らす
                    EL_Singleton<SoundManager>.GetInstance().Play(s_seNo,-1);

                    // 次を設定
                    m_soundTimer = Random.Range(10.0f, 20.0f);
                }
            }
            if( m_lightObj != null )
                m_lightObj.SetActive(true);
        }
        else
        {
            m_soundTimer = 0.0f;
            if( m_lightObj != null )
                m_lightObj.SetActive(false);
        }
    }


    public override void OnMoveStart()
    {
        m_isMoving  = true;


        // Stopping by name first ensures only one TireAnime loop runs, even if movement starts
        // again while the previous loop is still alive.
        StopCoroutine("TireAnime");
        StartCoroutine("TireAnime");

        // Starts the particles for the current direction as soon as movement begins.
        OnDirectionChanged();
    }

    IEnumerator TireAnime()
    {
        // Time since the last frame step; m_animeSec is subtracted rather than zeroed so the
        // cadence holds, e.g. with 0.3 s a time of 0.35 fires a step and 0.05 carries over, and at
        // most one step happens per frame.
        float   time    = 0.0f;
        // The loop never ends by itself; pausing happens only through m_isMoving.
        while( true )
        {
            if( m_isMoving )
            {
                time    += Time.deltaTime;
                if( time >= m_animeSec )
                {
                    time    -= m_animeSec;
                    // Shows the frame at each list's current index and hides the rest, so with
                    // three tire frames the visible one goes 0, 1, 2, 0.
                    for(int i=0; i<m_tireFront.Count; i++ )
                    {
                        m_tireFront[i].enabled  = (i == m_tireFrontIdx);
                    }
                    for (int i = 0; i < m_tireBack1.Count; i++)
                    {
                        m_tireBack1[i].enabled = (i == m_tireBack1Idx);
                    }
                    for (int i = 0; i < m_tireBack2.Count; i++)
                    {
                        m_tireBack2[i].enabled = (i == m_tireBack2Idx);
                    }
                    for (int i = 0; i < m_shaftFront.Count; i++)
                    {
                        m_shaftFront[i].enabled = (i == m_shaftFrontIdx);
                    }
                    for (int i = 0; i < m_shaftBack.Count; i++)
                    {
                        m_shaftBack[i].enabled = (i == m_shaftBackIdx);
                    }

                    // Indices advance after display, so the values left here are the frames shown
                    // at the next step.
                    m_tireFrontIdx  = (m_tireFrontIdx + 1) % m_tireFront.Count;
                    m_tireBack1Idx  = (m_tireBack1Idx + 1) % m_tireBack1.Count;
                    m_tireBack2Idx  = (m_tireBack2Idx + 1) % m_tireBack2.Count;

                    m_shaftFrontIdx  = (m_shaftFrontIdx + 1) % m_shaftFront.Count;
                    m_shaftBackIdx  = (m_shaftBackIdx + 1) % m_shaftBack.Count;
                }
            }

            yield return null;
        }
    }


    protected override void OnDirectionChanged()
    {
        // Stops all four sets first, then plays only the set for the current direction; Back plays
        // the back-left set, and any other direction leaves all of them stopped.
        StopAllParticle();
        switch( nowDirection)
        {
        case Character.DIRECTION.Right:
            foreach(var item in m_frontRightParticles)
                item.Play();
            break;

        case Character.DIRECTION.Left:
            foreach (var item in m_frontLeftParticles)
                item.Play();
            break;
        case Character.DIRECTION.BackRight:
            foreach (var item in m_backRightParticles)
                item.Play();
            break;
        case Character.DIRECTION.Back:
            foreach (var item in m_backLeftParticles)
                item.Play();
            break;
        }
    }

    void StopAllParticle()
    {
        foreach(var item in m_frontLeftParticles)
            item.Stop();
        foreach(var item in m_frontRightParticles)
            item.Stop();
        foreach(var item in m_backLeftParticles)
            item.Stop();
        foreach(var item in m_backRightParticles)
            item.Stop();

    }
}
