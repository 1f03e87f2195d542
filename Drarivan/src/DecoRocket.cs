/*
 * Drives a rocket decoration that several characters can board at once. IsUsable gives each nearby
 * character a free action slot and its route, and records that slot as a bit in m_useBit; Finish
 * clears the bit again. A coroutine started by InitState checks m_state every frame. After
 * StartDeco switches the state to SHOT, OnShot and OnParachute step through their m_rno sub-steps
 * to shake, launch, drop and land the rocket, and then hold it in END. Characters can board only
 * while the state is IDLE, and the rocket returns to IDLE through ResetAll only when the last
 * user's Finish clears m_useBit.
 */
using UnityEngine;
using System.Collections;

public class DecoRocket : DecopartsManager
{
	/// <summary>
	/// Top-level phase. OnUpdate runs a handler each frame for SHOT and PARACHUTE, and does nothing
	/// for IDLE and END.
	/// </summary>
	private enum State {
        IDLE,
        SHOT,
        PARACHUTE,
        END
    }
    /// <summary>
    /// The first six members are slot indices 0 to 5, and the BIT_ members are their masks 1, 2, 4,
    /// 8, 16 and 32. BIT_ALL is 63, and MAX, which follows it, is 64. The values overlap:
    /// CUSTOMER_00 and BIT_PILOT are both 1, so casting to int gives the same number whichever name
    /// is used.
    /// </summary>
    public enum ActionType {
		    PILOT,
        CUSTOMER_00,
        CUSTOMER_01,
        CUSTOMER_02,
        CUSTOMER_03,
        CUSTOMER_04,
        BIT_PILOT         = 1 << PILOT,
        BIT_CUSTOMER_00   = 1 << CUSTOMER_00,
        BIT_CUSTOMER_01   = 1 << CUSTOMER_01,
        BIT_CUSTOMER_02   = 1 << CUSTOMER_02,
        BIT_CUSTOMER_03   = 1 << CUSTOMER_03,
        BIT_CUSTOMER_04   = 1 << CUSTOMER_04,
        BIT_ALL           = BIT_PILOT | BIT_CUSTOMER_00 | BIT_CUSTOMER_01 | BIT_CUSTOMER_02 | BIT_CUSTOMER_03 | BIT_CUSTOMER_04,
        MAX,
    }
    /// <summary>
    /// Passed to the character through CreateParam. Both entryPoint and movePoints are already
    /// turned with RevisionTurn.
    /// </summary>
    public class RoutineParam {
        public ActionType  type;
        public Vector3     entryPoint;
        public Vector3[]   movePoints;
    }
    [SerializeField]
    private Transform       m_rocket;
    [SerializeField]
    private exSprite        m_shadow;
    [SerializeField]
    private GameObject      m_light;
    [SerializeField]
    public Vector3[]        m_entryPoints;
    [SerializeField]
    private Vector3[]       m_movePoints;
    [SerializeField]
    private Vector3[]       m_customerPoints;
    [SerializeField]
    private ParticleSystem[]m_readyParticles;
    [SerializeField]
    private ParticleSystem[]m_shotParticles;
    [SerializeField]
    private ParticleSystem  m_landParticle;

    /// <summary>
    /// m_rno is the sub-step within the current State. OnShot and OnParachute advance it and set it
    /// back to 0 when they change State.
    /// </summary>
    private State           m_state;
    /// <summary>
    /// One bit for each occupied ActionType slot, set by IsUsable and cleared by Finish. For
    /// example, a pilot plus CUSTOMER_00 gives 1 | 2 = 3.
    /// </summary>
    private int             m_useBit;
    private int             m_rno;
    /// <summary>
    /// Its meaning changes with the sub-step. In the shaking and waiting steps it is a countdown in
    /// seconds; during the ascent it is the climb speed per frame.
    /// </summary>
    private float           m_timer;
    /// <summary>
    /// Local height at which the ascent counts as off screen and the shot particles are turned off.
    /// </summary>
    private readonly float  SCREEN_OUT_POS_Y = 120f;

    //====================================================================
    //  MonoBehavior
    //====================================================================
    protected override void Awake() {
        base.Awake();
        // Occupancy is cleared only here, not in InitState, so disabling and re-enabling the
        // object keeps boarded slots marked.
        m_useBit = 0;
        InitState();
    }

    private void OnEnable() {
        InitState();
    }

    private void InitState() {
        m_state = State.IDLE;
        m_rno   = 0;
        m_timer = 0.0f;
        // Stopping by name first keeps a single OnUpdate loop running when InitState is called
        // more than once, as it is from both Awake and OnEnable.
        StopCoroutine("OnUpdate");
        StartCoroutine("OnUpdate");
    }

    //====================================================================
    //  DecopartsManager
    //====================================================================
    public override bool IsBusy() {
        return m_useBit != 0;
    }

    public override bool IsAllBusy() {
        // True only when all six slot bits 0 to 5 are set, giving the mask 63.
        return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
    }

    public override bool IsBusyByEntryPoint( int entryPointIndex ) {
        // Tests bit entryPointIndex of m_useBit, which is indexed by ActionType slot. For example,
        // entry index 1 reports whether CUSTOMER_00 is taken.
        int bit = 1 << entryPointIndex;
        return (m_useBit & bit) == bit;
    }

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(m_entryPoints);
    }

    public void StartDeco() {
        m_state = State.SHOT;
    }

    public bool IsStateEnd() {
        return m_state == State.END;
    }

    public bool IsShot() {
        // True from m_rno 2 of SHOT, when the shaking ends and the shot particles start, through
        // the whole parachute descent. It is false again in END.
        return (m_state == State.SHOT && m_rno >= 2) || m_state == State.PARACHUTE;
    }

    public Vector3 GetRocketPos() {
        return m_rocket.localPosition;
    }

    public void Finish( ActionType _type ) {
        // Masking with 0x1f keeps the slot index before shifting. Finish(CUSTOMER_02) therefore
        // clears bit 8, the same bit IsUsable set. It expects a slot member, not a BIT_ member.
        m_useBit &= ~(1 << (int)(_type & (ActionType)0x1f));
        // Only the last user leaving resets the rocket to IDLE, which lets new characters board
        // again.
        if( m_useBit == 0 ) { ResetAll();}
    }

    private void ResetAll() {
        m_state = State.IDLE;
        m_rno   = 0;
	      // Returns the rocket to its resting origin and keeps its z depth.
	      m_rocket.localPosition = new Vector3( 0.0f, 0.0f, m_rocket.localPosition.z );
        m_shadow.gameObject.SetActive( true );
        m_shadow.color = Color.white;
        m_light.SetActive( false );

	      foreach( ParticleSystem p in m_readyParticles ) { p.gameObject.SetActive( false ); }
	      foreach( ParticleSystem p in m_shotParticles )  { p.gameObject.SetActive( false ); }
    }

    protected override Param IsUsable( Character chara ) {
        // Character position relative to the decoration, in the same local frame as the entry
        // points.
        Vector3 characterPos = chara.transform.localPosition - transform.localPosition;
        if( IsAllBusy()                 ) { return null; }
        // Characters can board only before launch. Once StartDeco moves the state to SHOT, every
        // request is refused until ResetAll runs.
        if( m_state != State.IDLE      ) { return null; }   // 使用中はダメ
			
		    // 入口距離取得
		    for( int i=0; i < m_entryPoints.Length; ++i ) {
			      Vector3   entry = RevisionTurn( m_entryPoints[i] );
            Vector2   dir   = new Vector2( entry.x, entry.y ) - new Vector2(characterPos.x, characterPos.y);
			      // Only x and y count toward this distance; z is ignored.
			      if( dir.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) { continue; }  // 入口に近づいていない

            ActionType actionType = GetFreeAction();
            // With no free slot, break ends the search and the method returns null without trying
            // the other entries.
            if( actionType == ActionType.MAX    ) { break; }
            Vector3[]  points     = GetRoutePoints( actionType );
            if( points == null                  ) { break; }

            // The slot is claimed now, before the character starts moving, so the next request
            // gets a different slot.
            m_useBit |= 1 << (int)(actionType & (ActionType)0x1f);
            RoutineParam routineParam = new RoutineParam();
            routineParam.type       = actionType;
            routineParam.entryPoint = entry;
            routineParam.movePoints = RevisionTurn(points);
			
            return CreateParam(CharacterState.Decoparts_SpaceRocket, routineParam);
        }
        return null;
    }

    /// <summary>
    /// PILOT follows m_movePoints and every customer shares m_customerPoints. Any other value, such
    /// as MAX or a BIT_ member, gives null.
    /// </summary>
    private Vector3[] GetRoutePoints( ActionType _type ) {
        switch( _type ) {
          case ActionType.PILOT:
              return m_movePoints;
          case ActionType.CUSTOMER_00:
          case ActionType.CUSTOMER_01:
          case ActionType.CUSTOMER_02:
          case ActionType.CUSTOMER_03:
          case ActionType.CUSTOMER_04:
              return m_customerPoints;
        }
        return null;
    }

    /// <summary>
    /// Returns the lowest free slot from PILOT to CUSTOMER_02, or MAX if none is free. The tests
    /// compare numeric values: CUSTOMER_00 (1) checks the pilot's bit, CUSTOMER_01 (2) checks
    /// CUSTOMER_00's bit, CUSTOMER_03 (4) checks CUSTOMER_01's bit, and BIT_CUSTOMER_02 (8) checks
    /// CUSTOMER_02's bit. Example: with m_useBit at 3, the first two tests fail and CUSTOMER_01 is
    /// returned because bit 4 is clear. CUSTOMER_03 and CUSTOMER_04 are never returned.
    /// </summary>
    public ActionType GetFreeAction() {
        if( IsFreeAction( ActionType.BIT_ALL ) == false ) { return ActionType.MAX; }
        if( IsFreeAction( ActionType.CUSTOMER_00 ) == true ) { return ActionType.PILOT; }
        if( IsFreeAction( ActionType.CUSTOMER_01 ) == true ) { return ActionType.CUSTOMER_00; }
        if( IsFreeAction( ActionType.CUSTOMER_03 ) == true ) { return ActionType.CUSTOMER_01; }
        if( IsFreeAction( ActionType.BIT_CUSTOMER_02 ) == true ) { return ActionType.CUSTOMER_02; }
        return ActionType.MAX;
    }

    /// <summary>
    /// A mask counts as free unless every one of its bits is set, so BIT_ALL counts as free while
    /// any single slot is open.
    /// </summary>
    private bool IsFreeAction( ActionType _typeBit ) {
        return (m_useBit & (int)_typeBit) != (int)_typeBit;
    }

    //====================================================================
    //  Update/Routine
    //====================================================================
    IEnumerator OnUpdate() {
        // Runs one switch per frame; yielding null resumes the loop on the next frame.
        while( true ) {
            switch( m_state ) {
              case State.IDLE:       break;
              case State.SHOT:       OnShot();       break;
              case State.PARACHUTE:  OnParachute();  break;
            }
            yield return null;
        }
    }

    private void OnShot() {
        switch( m_rno ) {
          case 0:
              // Starts a three-second shaking countdown. The rocket is nudged 0.0125 to the right
              // so that the next step can flip it.
              m_timer = 3f;
              m_rocket.localPosition = new Vector3( 0.0125f, 0f, m_rocket.localPosition.z );
              m_light.SetActive( true );
              m_shadow.gameObject.SetActive( false );
	            foreach( ParticleSystem p in m_readyParticles ) { p.gameObject.SetActive( true ); p.Play(); }
              m_rno++;
              break;
          case 1:
              m_timer -= Time.deltaTime;
              // Negating x every frame makes the rocket jitter between +0.0125 and -0.0125 until
              // the countdown ends, and then it is centred.
              m_rocket.localPosition = new Vector3( m_rocket.localPosition.x * -1f, 0f, m_rocket.localPosition.z );
              if( m_timer <= 0.0f ) { m_rocket.localPosition = new Vector3( 0.0f, 0f, m_rocket.localPosition.z ); m_rno++; }
              break;
          case 2:
              // From this step m_timer holds the climb speed, starting at 0.
              m_timer = 0f;
	            foreach( ParticleSystem p in m_readyParticles ) { p.gameObject.SetActive( false ); }
	            foreach( ParticleSystem p in m_shotParticles ) { p.gameObject.SetActive( true ); p.Play(); }
              m_rno++;
              break;
          case 3:
              // The speed grows by 0.02 per frame and is not scaled by Time.deltaTime. The first
              // rises are 0.02, 0.04 and 0.06, and the cap of 0.75 is reached after about 38
              // frames; the rocket then climbs 0.75 per frame until y reaches 120.
              m_timer = Mathf.Min( m_timer + 0.02f, 0.75f );
              m_rocket.localPosition = new Vector3( 0f, m_rocket.localPosition.y + m_timer, m_rocket.localPosition.z );
              if( m_rocket.localPosition.y >= SCREEN_OUT_POS_Y ) {
	                foreach( ParticleSystem p in m_shotParticles ) { p.gameObject.SetActive( false ); }
                  m_rno++;
              }
              break;
          case 4:
              // Sets a 3-second off-screen wait once; the next step counts it down before the
              // parachute phase.
              m_timer = 3f;
              m_rno++;
              break;
         case 5:
              m_timer -= Time.deltaTime;
              if( m_timer <= 0.0f ) { m_state = State.PARACHUTE; m_rno = 0; }
              break;
        }
    }

    private void OnParachute() {
        switch( m_rno ) {
          case 0:
              // Runs on every frame of the fall and keeps the landing particle off until
              // touchdown.
              m_landParticle.Stop();
              m_landParticle.gameObject.SetActive( false );
              // The rocket falls 0.25 per frame from about 120, which takes roughly 468 frames to
              // reach 3, where it is clamped.
              m_rocket.localPosition = new Vector3( 0f, m_rocket.localPosition.y - 0.25f, m_rocket.localPosition.z );
              if( m_rocket.localPosition.y <= 3f ) { m_rocket.localPosition = new Vector3( 0f, 3f, m_rocket.localPosition.z ); m_rno++; }
              break;
          case 1:
              m_timer = 2f;
              m_landParticle.gameObject.SetActive( true );
              m_landParticle.Play();
              m_shadow.gameObject.SetActive( true );
              // The shadow comes back fully transparent and fades in during the final 2-second
              // approach.
              m_shadow.color = new Color( 1f, 1f, 1f, 0f );
              m_rno++;
              break;
          case 2: {
              float y;
              m_timer -= Time.deltaTime;
              // Progress runs from 0 at the start to 1 after 2 seconds; for example, it is 0.5
              // when 1 second remains. It is passed to Util.EasingCubicOut with 3 and 0, and the
              // same progress drives the shadow's alpha.
              y = Util.EasingCubicOut( (2f - m_timer) / 2f, 3f, 0f );
              m_rocket.localPosition = new Vector3( 0f, y, m_rocket.localPosition.z );
              m_shadow.color = new Color( 1f, 1f, 1f, (2f - m_timer) / 2f );
              // On the last frame the progress can go past 1, so the position is snapped to the
              // ground and the shadow to full white.
              if( m_timer <= 0.0f ) { m_rocket.localPosition = new Vector3( 0f, 0.0f, m_rocket.localPosition.z ); m_shadow.color = Color.white; m_rno++; }
              break;
            }
          case 3:
              m_light.SetActive( false );
              // END is held until every user calls Finish, which then triggers ResetAll.
              m_state = State.END;
              m_rno   = 0;
              break;
        }
    }
}
