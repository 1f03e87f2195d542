/*
 * Lets characters claim free entry points on this part when they stand within 2 units of one, and
 * records each claim as a bit in m_Used. Claiming characters report waiting through AddWaitChara
 * and release their point through Finish. Update moves a state machine from READY through WAIT
 * into alternating RUN and RUN_WAIT, locking out new claims and rerolling direction and count each
 * time every claiming character is waiting. Clear resets all state on a position or turn change,
 * whenever the object manager is not fixed, and once the last claim is released.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeviceStairs : DecopartsManager
{
	public enum ActionType
	{
		ROOF1			= 0,
		ROOF2			,
		NUM				,
	};

	public enum STATE
	{
		READY		= 0,
		WAIT		,
		RUN			,
		RUN_WAIT	,
		NUM			,
	};

	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
	}

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	private List<Character> m_CharaList = new List<Character>();
	private List<Character> m_WaitList = new List<Character>();
	/// <summary>
	/// Bit i is set while entry point i is claimed.
	/// </summary>
	private int m_Used;
	private int m_PrevUsed;
	private float m_WaitTime;
	private float m_WaitTimeMax;
	private STATE m_State;
	/// <summary>
	/// Set on entering RUN and cleared only by Clear, so IsUsable refuses every character until a
	/// full reset.
	/// </summary>
	private bool m_LockFlag;
	private bool m_DirFlag;
	private int m_DirCount;

	void Clear()
	{
		m_Used				= 0;
		m_PrevUsed			= 0;
		m_WaitTime			= 0.0f;
		m_WaitTimeMax		= 0.0f;
		m_CharaList.Clear();
		m_State				= STATE.READY;
		m_LockFlag			= false;
		m_DirFlag			= false;
		m_DirCount			= 0;
		m_WaitList.Clear();
	}

	public bool GetDirFlag(){ return( m_DirFlag ); }
	public int GetDirCount(){ return( m_DirCount ); }
	/// <summary>
	/// Clearing the wait list first makes the next round count its waiting characters from zero;
	/// Random.Range on ints excludes the maximum, giving a flag from 0..1 and a count from 1..3.
	/// </summary>
	public void UpdateDir()
	{
		m_WaitList.Clear();
		m_DirFlag  = ( Random.Range( 0, 2 ) > 0 );		//次に敵が向かう方向
		m_DirCount = Random.Range( 1, 4 );				//次に敵が発生する数
	}

	/// <summary>
	/// Returns the first entry whose type matches, or null if none does.
	/// </summary>
	public RouteParam GetRouteParam( ActionType type )
	{
		for( int i = 0; i < routeParam.Length; ++i ){
			if( routeParam[i].type == type ){
				return( routeParam[i] );
			}
		}

		return( null );
	}

	public bool IsActive( int index )
	{
		if( ( m_Used & ( 1 << index ) ) != 0 ){ return( true ); }
		return( false );
	}

	public override Vector3[] GetEntryPoints()
	{
		return( RevisionTurn( entryPoints ) );
	}

	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	public void Finish( int useFlag, Character chara, int index )
	{
		// For example, m_Used 0b101 with useFlag 0b001 leaves 0b100.
		m_Used &= ~useFlag;
		if( m_CharaList.Contains( chara ) == true ){
			m_CharaList.Remove( chara );
		}
		m_WaitList.Remove( chara );

		//終了したら初期化
		if( m_Used == 0 ){ Clear(); }
	}

	protected override Param IsUsable( Character chara )
	{
		//--- 外部からのロック ---
		if( m_LockFlag == true ){ return null; }

		//--- 処理の開始処理 ---
		int[] entryOrder = new int[entryPoints.Length];
		for( int i = 0; i < entryPoints.Length; ++i ){
			entryOrder[i] = i;
		}

		// Randomizes the try order so that nearby characters do not always take the
		// lowest-numbered point.
		for( int i = 0; i < entryPoints.Length; ++i ){
			int r   = Random.Range( 0, entryPoints.Length );
			int tmp = entryOrder[i];
			entryOrder[i] = entryOrder[r];
			entryOrder[r] = tmp;
		}

		// The character's offset from this part, compared against the turn-corrected entry points.
		Vector3 marginPos = chara.transform.localPosition - this.transform.localPosition;

		//--- 処理判定 ---
		for( int i = 0; i < entryPoints.Length; ++i ){
			int no          = entryOrder[i];
			Vector3 pos     = RevisionTurn( entryPoints[no] );
			int useFlag     = ( 1 << no );
			if( ( useFlag & m_Used ) != 0 ){ continue; }

			float	diff;
			Vector2 v;
			v    = pos - marginPos;
			// Only x and y count toward the distance; z is dropped.
			v	 = new Vector2( v.x, ( pos - marginPos ).y );
			diff = v.sqrMagnitude;
			// Entry points are tried in shuffled order; a free point that lies more than 2 units
			// away (squared distance 4) is skipped and the remaining points are tried.
			if( diff > 4.0f ){ continue; }

			m_Used |= useFlag;

			RoutineParam param	= new RoutineParam();
			// routeParam is indexed in step with entryPoints, so it needs at least as many
			// entries.
			param.actionType	= routeParam[no].type;
			param.index			= no;
			param.useFlag		= useFlag;
			param.entryPoint	= TransformPoint( entryPoints[no] );
			param.param			= routeParam[no];

			// A character is listed once even if it holds several points.
			if( m_CharaList.Contains( chara ) == false ){ 
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_DeviceStairs, param );
		}

		return( null );
	}

	public override void TapAction()
	{
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();

		if( objManager.IsFixed() == false ){
			Clear();
			return;
		}

		switch( m_State ){
		case STATE.READY:
			if( m_WaitList.Count > 0 ){
				m_State = STATE.WAIT;
			}
			break;

		case STATE.WAIT:
			m_WaitTime += Time.deltaTime;
			// Leaves WAIT after 5 seconds or once the waiters reach the entry point count, but
			// only when every claiming character is waiting.
			if( m_WaitTime >= 5.0f || m_WaitList.Count >= entryPoints.Length ){
				if( m_WaitList.Count == m_CharaList.Count ){
					UpdateDir();
					m_WaitTime = 0.0f;
					m_LockFlag = true;
					m_State    = STATE.RUN;
				}
			}
			break;

		case STATE.RUN :
			// Rerolling here empties the wait list, so RUN_WAIT then waits for every character to
			// report again.
			if( m_WaitList.Count == m_CharaList.Count ){
				UpdateDir();
				m_State = STATE.RUN_WAIT;
			}
			break;

		case STATE.RUN_WAIT :
			if( m_WaitList.Count == m_CharaList.Count ){
				m_WaitList.Clear();
				m_State = STATE.RUN;
			}
			break;
		}
	}

	public void AddWaitChara( Character chara )
	{
		if( m_WaitList.Contains( chara ) == false ){
			m_WaitList.Add( chara );
		}
	}

	public bool CheckState( STATE state )
	{
		if( m_State == state ){ return( true ); }
		return( false );
	}
}
