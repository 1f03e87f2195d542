/*
 * Runs a UFO decoration that characters can board in up to three slots. IsUsable claims a free
 * slot bit in m_useBit for a character near an entry point and hands back route data, SetReady
 * marks that slot in m_readyBit, and Finish clears both. One OnUpdate coroutine runs one step of
 * the current state each frame, going IDLE → FLY → CATLE → WAIT → RELEASE → DOWN → IDLE, with
 * m_rno as the sub-step counter and m_timer as a countdown. StartDeco moves IDLE to FLY, and the
 * flight leaves its final hold only once every claimed slot has reported ready. When the last slot
 * finishes, ResetAll puts the visuals and state back to rest.
 */
using System.Collections;
using UnityEngine;
public class DecoUFO : DecopartsManager {
	/// <summary>
	/// Values 0–2 name the slots. BIT_* are their masks 1, 2 and 4, and BIT_ALL is 7. MAX follows
	/// implicitly as 8, and GetFreeAction returns it to mean no slot is free.
	/// </summary>
	public enum ActionType {
		CATLE00		= 0,
		CATLE01,
		CATLE02,

		BIT_CATLE00	= (1 << CATLE00),
		BIT_CATLE01	= (1 << CATLE01),
		BIT_CATLE02	= (1 << CATLE02),
		BIT_ALL		= (BIT_CATLE00 | BIT_CATLE01 | BIT_CATLE02),
		MAX
	}
	/// <summary>
	/// Per-boarding data handed to the character through CreateParam; IsUsable fills type,
	/// entryPoint and movePoints.
	/// </summary>
	public class RoutineParam {
		public ActionType		type;
		public Vector3			entryPoint;
		public Vector3[]		movePoints;
		public Vector3[]		subPoints;
	}
	private enum State {
		IDLE,
		FLY,
		CATLE,
		WAIT,
		RELEASE,
		DOWN
	}

	[SerializeField]
	private Transform		m_root;
	[SerializeField]
	private GameObject		m_baseSprite;
	[SerializeField]
	private exSprite		m_shadow;
	[SerializeField]
	private exSprite		m_spotLight;
	[SerializeField]
	SequencialAnime			m_animeRoot;
	[SerializeField]
	public Vector3[]		m_entryPoints;
	[SerializeField]
	private Vector3[]		m_movePoints;

	private State			m_state;
	/// <summary>
	/// One bit per ActionType for slots claimed by IsUsable and released by Finish. It is cleared
	/// only in Awake, so disabling and re-enabling the object keeps claimed slots.
	/// </summary>
	private int				m_useBit;
	/// <summary>
	/// Bits set by SetReady; the last FLY sub-step waits until this equals m_useBit exactly.
	/// </summary>
	private int				m_readyBit;
	/// <summary>
	/// Sub-step within the current state; each Action method sets it back to 0 whenever it changes
	/// m_state.
	/// </summary>
	private int				m_rno;
	private float			m_timer;
	/// <summary>
	/// Offset of m_root at the top of the ascent; ActionFly scales toward it and ActionDown scales
	/// back to zero.
	/// </summary>
	private readonly Vector3	FLYING_POS		= new Vector3(0.0f, 4.8f, 0.0f);
	private readonly float		SPOT_LIGHT_TIME	= 0.5f;

	// ---------------------------------------

	protected override void Awake () {
		base.Awake();
		m_useBit = 0;
		InitState();
	}
	void OnEnable () {
		InitState();
	}

	/// <summary>
	/// Restarts the state machine at IDLE with no ready bits. Stopping by name first means that
	/// when OnEnable follows Awake, the second call replaces the loop instead of starting a second
	/// one.
	/// </summary>
	void InitState () {
		m_state	= State.IDLE;
		m_readyBit	= 0;
		m_rno		= 0;
		m_timer		= 0.0f;
		StopCoroutine("OnUpdate");
		StartCoroutine("OnUpdate");
	}

	// ---------------------------------------

	public override bool IsBusy () {
		return 0 != m_useBit;
	}
	public override bool IsAllBusy () {
		return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
	}
	public override bool IsBusyByEntryPoint ( int entryPointIndex ) {
		// Outside IDLE, IsFlyEnd is true from FLY sub-step 2 onward and in every later state, so
		// once the ascent is over every entry point reports busy whatever its bit.
		if( m_state != State.IDLE && IsFlyEnd() ) {
			// 飛行開始後は使用中とみなす.
			return true;
		}
		// Otherwise the entry point index is read as a slot bit; for example, index 2 tests mask
		// 4.
		int		bit	= (1 << entryPointIndex);
		return (m_useBit & bit) == bit;
	}

	public override Vector3[] GetEntryPoints () {
		return	RevisionTurn( m_entryPoints );
	}

	// ---------------------------------------

	public void StartDeco () {
		if( m_state == State.IDLE ) {
			m_state	= State.FLY;
		}
	}

	public bool IsFlyEnd () {
		// False only during FLY sub-steps 0 and 1, that is, before the 2-second ascent has reached
		// FLYING_POS.
		return ( m_state == State.FLY && 2 <= m_rno ) || m_state != State.FLY;
	}

	public bool IsStateRelease () {
		return m_state == State.RELEASE;
	}

	public bool IsCatleReady () {
		return m_state == State.CATLE;
	}

	// 準備OKの設定
	public void SetReady ( ActionType _type ) {
		m_readyBit |= (1 << (int)_type);
	}

	public void Finish ( ActionType _type ) {
		// Clearing both masks keeps m_readyBit within m_useBit for the FLY equality check.
		// Releasing the last slot returns the UFO to rest at once, even mid-sequence.
		m_useBit	&= ~(1 << (int)_type);
		m_readyBit	&= ~(1 << (int)_type);
		if( 0 == m_useBit ) {
			ResetAll();
		}
	}

	// -------------------------------------------------------

	void ResetAll () {
		// Undoes what the flight and spotlight steps changed: stops music and animation, shows the
		// static sprite and an opaque shadow, hides the spotlight and puts m_root back at zero.
		m_state	= State.IDLE;
		m_rno	= 0;
		StopBGM();
		m_animeRoot.Stop(true);
		m_animeRoot.gameObject.SetActive(false);
		m_baseSprite.SetActive(true);
		m_shadow.gameObject.SetActive(true);
		m_shadow.color	= Color.white;
		m_spotLight.gameObject.SetActive(false);
		m_root.localPosition	= Vector3.zero;
	}


	// ---------------------------------------
	// Interface : DecopartsManager
	// ---------------------------------------
	protected override Param IsUsable ( Character chara ) {
		// 移動中 or 射出中かどうか
		if( IsAllBusy() ) {
			return null;
		}
		// Boarding is accepted only while IDLE or FLY, so characters can still join during takeoff
		// but not once the spotlight states begin.
		if( m_state != State.IDLE && m_state != State.FLY ) {
			return null;
		}

		// Position relative to the decoration. The loop compares only x and y against the squared
		// limit, and the first entry point in range decides the outcome.
		Vector3		charaPos	= chara.transform.localPosition - transform.localPosition;

		// 入り口から近いか
		for( int i = 0; i < m_entryPoints.Length; i++ ) {
			Vector3	entry	= RevisionTurn( m_entryPoints[i] );
			Vector2		_diff	= new Vector2( entry.x, entry.y ) - new Vector2( charaPos.x, charaPos.y );
			if( ENTRY_DISTANCE_LIMIT_SQR < _diff.sqrMagnitude ) {
				continue;
			}
			// 使えるアクションの取得
			ActionType	actionType	= GetFreeAction();
			// If there is no free slot or no route, the search ends and null is returned.
			if( actionType == ActionType.MAX ) {
				break;	// 未使用アクションがなければ終了.
			}
			Vector3[]	routePoints	= GetRoutePoints( actionType );
			if( routePoints == null ) {
				break;
			}
			// アクション使用
			m_useBit	|= (1 << (int)actionType);
			var		uparam	= new RoutineParam();
			uparam.type			= actionType;
			uparam.entryPoint	= RevisionTurn( m_entryPoints[(int)actionType] );
			uparam.movePoints	= RevisionTurn( routePoints );
			return CreateParam( (CharacterState.Decoparts_SpaceUFO), uparam );
		}
		return null;
	}

	// ---------------------------------------
	// アクションルート取得
	// ---------------------------------------
	Vector3[] GetRoutePoints( ActionType _type )
	{
		// All three slots share m_movePoints as their route; any other value gets null.
		switch( _type ) {
		case ActionType.CATLE00:
		case ActionType.CATLE01:
		case ActionType.CATLE02:
			return	m_movePoints;
		}
		return	null;
	}

	// ---------------------------------------
	// 使っていないActionタイプをゲットする
	// ---------------------------------------
	public ActionType GetFreeAction()
	{
		// MAX (8) comes back at once when all three slot bits are set, and IsUsable treats that as
		// no room.
		if( !IsFreeAction( ActionType.BIT_ALL ) ) {
			return	ActionType.MAX;
		}
		if( IsFreeAction( ActionType.CATLE01 ) ) {
			return	ActionType.CATLE00;
		}
		if( IsFreeAction( ActionType.CATLE02 ) ) {
			return	ActionType.CATLE01;
		}
		if( IsFreeAction( ActionType.BIT_CATLE02 ) ) {
			return	ActionType.CATLE02;
		}
		return	ActionType.MAX;
	}

	// ---------------------------------------
	// 対象のActionが使われているかどうか
	// ---------------------------------------
	private bool IsFreeAction( ActionType _typeBit )
	{
		// True unless every bit of the given mask is set. For example, with m_useBit 3, BIT_ALL
		// (7) counts as free but BIT_CATLE00 (1) does not.
		return !((m_useBit & (int)_typeBit) == (int)_typeBit);
	}


	// *******************************************
	// 動作ルーチン
	// *******************************************
	IEnumerator OnUpdate () {
		// Loops for as long as the coroutine runs, with one state step per frame; IDLE does
		// nothing until StartDeco.
		while( true ) {
			switch( m_state ) {
			case State.IDLE:	break;
			case State.FLY:		ActionFly();	break;
			case State.CATLE:	ActionCatle();	break;
			case State.WAIT:	ActionWait();	break;
			case State.RELEASE:	ActionRelease();break;
			case State.DOWN:	ActionDown();	break;
			}
			yield return null;
		}
	}

	void ActionFly () {
		switch( m_rno ) {
		case 0:
			// Swaps the static sprite for the sequence animation, starts music and begins a
			// 2-second ascent.
			m_baseSprite.SetActive(false);
			m_animeRoot.gameObject.SetActive(true);
			m_animeRoot.Play(0);
			PlayBGM();
			m_timer	= 2.0f;
			m_rno++;
			break;
		case 1:
			m_timer	-= Time.deltaTime;
			// Progress runs from 0 to 1 as the timer falls. At timer 1.0 the root is at half of
			// FLYING_POS (y 2.4) and shadow alpha is 0.75, ending at 0.5.
			m_root.localPosition	= FLYING_POS * ((2.0f - m_timer) / 2.0f);
			m_shadow.color			= new Color( 1.0f, 1.0f, 1.0f, m_timer / 2.0f * 0.5f + 0.5f );
			if( m_timer <= 0.0f ) {
				// Snaps to the exact height because the last frame's timer can go below zero.
				m_root.localPosition	= FLYING_POS;
				m_rno++;
			}
			break;
		case 2:
			// One-second hover before waiting on riders.
			m_timer	= 1.0f;
			m_rno++;
			break;
		case 3:
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_rno++;
			}
			break;
		case 4:
			// Holds until every claimed slot has called SetReady. With no slots claimed, both
			// masks are 0 and it moves on at once.
			if( m_readyBit == m_useBit ) {
				m_rno	= 0;
				m_state	= State.CATLE;	// キャトルルーチンへ
			}
			break;
		}
	}

	void ActionCatle () {
		switch( m_rno ) {
		case 0:
			// The spotlight opens over SPOT_LIGHT_TIME (0.5 s), holds for 4.5 s, then shrinks
			// while the timer runs from 0.5 down to 0 before WAIT.
			m_spotLight.gameObject.SetActive(true);
			SpotLightAnime( 0.0f );
			m_timer	= SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 1:
			SpotLightAnime( (SPOT_LIGHT_TIME - m_timer) / SPOT_LIGHT_TIME );
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_rno++;
			}
			break;
		case 2:
			m_timer	= 4.5f;
			m_rno++;
			break;
		case 3:
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_rno++;
			}
			break;
		case 4:
			m_timer	= SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 5:
			SpotLightAnime( m_timer );
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_spotLight.gameObject.SetActive(false);
				m_state		= State.WAIT;
				m_rno		= 0;
			}
			break;
		}
	}

	void ActionWait () {
		switch( m_rno ) {
		case 0:
			// Three-second pause between the CATLE and RELEASE sequences.
			m_timer	= 3.0f;
			m_rno++;
			break;
		case 1:
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_state		= State.RELEASE;
				m_rno		= 0;
			}
			break;
		}
	}
	void ActionRelease () {
		switch( m_rno ) {
		case 0:
			// Repeats the spotlight open, hold and close of ActionCatle, then waits a further 7
			// seconds before descending.
			m_spotLight.gameObject.SetActive(true);
			SpotLightAnime( 0.0f );
			m_timer	= SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 1:
			SpotLightAnime( (SPOT_LIGHT_TIME - m_timer) / SPOT_LIGHT_TIME );
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_rno++;
			}
			break;
		case 2:
			m_timer	= 4.5f;
			m_rno++;
			break;
		case 3:
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_rno++;
			}
			break;
		case 4:
			m_timer	= SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 5:
			SpotLightAnime( m_timer );
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_rno++;
			}
			break;
		case 6:
			m_timer	= 7.0f;
			m_rno++;
			break;
		case 7:
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				m_state		= State.DOWN;
				m_rno		= 0;
			}
			break;
		}
	}

	void ActionDown () {
		switch( m_rno ) {
		case 0:
			m_timer	= 2.0f;
			m_rno++;
			break;
		case 1:
			m_timer	-= Time.deltaTime;
			// Mirror of the ascent: at timer 1.0 the root is at half height with shadow alpha
			// 0.75, and it ends at zero with alpha 1.0.
			m_root.localPosition	= FLYING_POS * (m_timer / 2.0f);
			m_shadow.color			= new Color( 1.0f, 1.0f, 1.0f, (2.0f - m_timer) / 2.0f * 0.5f + 0.5f );
			if( m_timer <= 0.0f ) {
				m_root.localPosition	= Vector3.zero;
				m_rno++;
			}
			break;
		case 2:
			m_timer	= 0.5f;
			m_rno++;
			break;
		case 3:
			m_timer	-= Time.deltaTime;
			if( m_timer <= 0.0f ) {
				// Unlike ResetAll, this leaves m_useBit as it is, so slots stay claimed until
				// their characters call Finish.
				m_animeRoot.Stop(true);
				StopBGM();
				m_baseSprite.SetActive( true );
				m_animeRoot.gameObject.SetActive(false);
				m_state		= State.IDLE;
				m_rno		= 0;
			}
			break;
		}
	}

	void SpotLightAnime ( float t )
	{
		// Height fills first, and width grows only once t passes ENTRY_DISTANCE_LIMIT_SQR; both
		// are lerped up to 0.03. Width starts from 0.0002 because xt is clamped at zero.
		float	xt	= Mathf.Max( (t - ENTRY_DISTANCE_LIMIT_SQR), 0.0f ) / 0.8f;
		float	yt	= Mathf.Min( t / ENTRY_DISTANCE_LIMIT_SQR, 1.0f );

		float	x	= Mathf.Lerp( 0.0002f, 0.03f, xt );
		float	y	= Mathf.Lerp( 0.0000f, 0.03f, yt );
		m_spotLight.scale	= new Vector2( x, y );
	}
}
