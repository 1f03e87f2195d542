/*
 * Runs a parade decoration that characters board and that then drives its cars. A character who
 * reaches a free entry point claims bit i of `used`. SetSitDown then sets the same bit in
 * `sitChair` and registers the character with a car. Update steps a state machine from READY
 * through SITWAIT, BGMSTART and BGMPLAYING to FINISH. During play the lead car searches routes
 * while the other cars trace its position stack. A tap, or 10 seconds without progress, requests
 * finish, and once every car reports VISIBLE_FINISH, Clear resets everything to READY.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>	パレード	</summary>
public class ParadeBase : DecopartsManager
{
	public enum State
	{
		INIT,			// イニシャライズ中
		READY,			// 待機中
		SITWAIT,		// 席への着席待ち
		BGMSTART,		// BGM開始
		BGMPLAYING,		// BGM
		FINISH,			// 終了
		NUM
	}
	/// <summary>
	/// Values index texture-name arrays by (int)kind; NONE is -1 so that NUM equals the ten real
	/// kinds.
	/// </summary>
	public enum TEXTURE_KIND
	{
		NONE = -1,
		BACK_LEFT_D,
		BACK_LEFT,
		BACK_LEFT_U,
		BACK_UP,
		BACK_DOWN,
		FRONT_LEFT_D,
		FRONT_LEFT,
		FRONT_LEFT_U,
		FRONT_UP,
		FRONT_DOWN,
		NUM
	}

	/// <summary>	[座標:xy] 未設定で後ろから前 [左向き規定]	</summary>
	[SerializeField]	public Vector3[]		entryPoints;
	/// <summary>
	/// Read in parallel with entryPoints by IsUsable, so it needs at least as many elements.
	/// </summary>
	[SerializeField]	public Vector3[]		actionPoints;
	/// <summary>
	/// Index 0 is the lead car that searches routes; the others follow its position stack.
	/// </summary>
	[SerializeField]	public ParadeCarBase[]	paradeCars;
	[SerializeField]	protected bool			m_isEntranceReverse;

	/// <summary>
	/// Passed to CreateParam for every character accepted by IsUsable.
	/// </summary>
	protected CharacterState characterState;
	protected ObjectManager objEasterManager;
	protected State state;
	/// <summary>
	/// Set when seating closes; IsUsable then rejects everyone until Clear.
	/// </summary>
	protected bool lockFlag;

	/// <summary>
	/// Bit i set means entry point i is claimed; Finish clears bits.
	/// </summary>
	protected int used = 0;
	protected float waitTime;
	/// <summary>
	/// Highest seated count seen in READY; a rise restarts the 5-second wait.
	/// </summary>
	protected int catCount;		// 入猫数
	/// <summary>
	/// Same bit numbering as used; SITWAIT compares the two masks for equality.
	/// </summary>
	protected int sitChair;		// 着席数
	/// <summary>
	/// Captured once in Awake so Clear can put each car back on every reset.
	/// </summary>
	protected Vector3[] startPos;
	protected int lockCount = 0;

	/// <summary>
	/// Built lazily by AllGo and dropped to null by Clear, so it is rebuilt after a move or turn.
	/// </summary>
	protected List<Vector2Int> ignoreList;
	/// <summary>
	/// Counts AllGo calls while a follower waits; at 3 the lead searches anyway.
	/// </summary>
	protected int waitCount;
	/// <summary>
	/// Seconds without progress during play; 10 triggers ReqFinish.
	/// </summary>
	protected float dontMoveTime;

	/// <summary>
	/// useFlag is always 1 &lt;&lt; index, the bit Finish later clears.
	/// </summary>
	public class RoutineParam
	{
		public GameObject		catObj;
		public Vector3			entryPoint;
		public Vector3			actionPoint;
		public Vector3[]		sleepPoint;
		public int				index;
		public int				useFlag;
	}

	public bool IsEntranceReverse() { return m_isEntranceReverse; }

	public void SetGridSize( int size )
	{
		for( int i = 0; i < paradeCars.Length; ++i )
		{
			paradeCars[i].SetGridSize( size );
		}
	}

	public void SetAnimeTime( float time )
	{
		for( int i = 0; i < paradeCars.Length; ++i )
		{
			paradeCars[i].SetAnimeTime( time );
		}
	}

	public void SetCharacterState( CharacterState state ) { characterState = state; }

	/// <summary>	状態クリア	</summary>
	private void Clear( bool colorFlag )
	{
		state = State.READY;
		lockFlag = false;

		used = 0;
		waitTime = 0;
		catCount = 0;
		sitChair = 0;
		lockCount = 0;
		waitCount = 0;
		dontMoveTime = 0.0f;
		ignoreList = null;

		for( int i = 0; i < startPos.Length; ++i )
		{
			if( IsTurned() )	{ paradeCars[i].Init( i, Character.DIRECTION.Right, RevisionTurn( startPos[i] ), colorFlag );	}
			else				{ paradeCars[i].Init( i, Character.DIRECTION.Left, RevisionTurn( startPos[i] ), colorFlag );	}
		}

		StopBGM();
	}

	/// <summary>	動的用情報更新	</summary>
	public override void UpdateDynamicHit()
	{
		if( !dynamicHit )	{ return; }
		if( paradeCars == null )	{ return; }

		for( int i = 0; i < paradeCars.Length; ++i )
		{
			paradeCars[i].UpdateDynamicHit( false );
		}
	}

	/// <summary>	リクエスト終了	</summary>
	public bool ReqFinish()
	{
		// Only acts during play, so TapAction falls through to the base action in every other
		// state.
		if( state != State.BGMPLAYING )	{ return false; }

		if( paradeCars != null )
		{
			for( int i = 0; i < paradeCars.Length; ++i )
			{
				paradeCars[i].ReqHide( false );
			}
		}

		state = State.FINISH;
		return true;
	}

	/// <summary>	タップ時アクション	</summary>
	public override void TapAction()
	{
		if( ReqFinish() )	{ return; }										// 終了

		base.TapAction();
	}

	/// <summary>
	/// Returns true if any car started moving this call. The ignore list covers size×size cells
	/// from m_Coord, stepping −x and +y; for example, edge 2 and coord (5,5) give (5,5), (5,6),
	/// (4,5), (4,6).
	/// </summary>
	private bool AllGo()
	{
		bool check = false;

		if( ignoreList == null )
		{
			ignoreList = new List<Vector2Int>();
			int size = objEasterManager.EdgeLength();

			Vector2Int pos = Vector2Int.zero;
			for( int i = 0; i < size; ++i )
			{
				for( int j = 0; j < size; ++j )
				{
					pos = new Vector2Int( objEasterManager.m_Coord.x - i, objEasterManager.m_Coord.y + j );
					ignoreList.Add( pos );
				}
			}
		}

		if( paradeCars != null )
		{
			bool wait = CheckWait();
			if( wait ) { waitCount++; }

			if( paradeCars[0] != null )
			{
				// The lead holds back while a follower waits, unless three waiting calls have
				// passed.
				if( !wait || 3 <= waitCount )
				{
					if( paradeCars[0].ReqRootSearch() )
					{
						check = true;

						for( int i = 1; i < paradeCars.Length; ++i )
						{
							// Each follower gets one more delay step per lead search, and sheds
							// one per successful trace below.
							paradeCars[i].AddDelayCount();
						}
					}
				}
			}

			// Followers trace in order and stop at the first one that cannot move, so later cars
			// are not asked this call.
			for( int i = 1; i < paradeCars.Length; ++i )
			{
				if( paradeCars[i].ReqTraceMove( paradeCars[0].GetPositionStack() ) )
				{
					check = true;
					waitCount = 0;

					paradeCars[i].DecDelayCount();
				}
				else
				{
					break;
				}
			}
		}

		return check;
	}

	/// <summary>
	/// Only followers are checked; the lead's own wait state is ignored.
	/// </summary>
	private bool CheckWait()
	{
		for( int i = 1; i < paradeCars.Length; ++i )
		{
			if( paradeCars[i].CheckWait() )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>	入場ポイント取得	</summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	/// <summary>	利用中確認	</summary>
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( ( used & ( 1 << entryPointIndex ) ) != 0 );
	}

	/// <summary>	初期化	</summary>
	protected override void Awake()
	{
		base.Awake();

		// May be null; GetBasePos and GetEntrancePos fall back to Vector2Int.zero.
		objEasterManager = transform.GetComponent<ObjectManager>();
		dynamicHit = true;

		// A null car slot leaves Vector3.zero as its start position.
		startPos = new Vector3[paradeCars.Length];
		for( int i = 0; i < paradeCars.Length; ++i )
		{
			if( paradeCars[i] != null )
			{
				startPos[i] = paradeCars[i].transform.localPosition;
			}
		}
	}

	/// <summary>	位置更新	</summary>
	protected override void OnChangePosition()
	{
		Clear( true );
	}

	/// <summary>	ターン更新	</summary>
	protected override void OnChangeTurn()
	{
		Clear( true );
	}

	/// <summary>	終了	</summary>
	public void Finish( int useFlag )
	{
		// Example: used 0b101 with useFlag 0b100 leaves 0b001.
		used &= ~useFlag;
	}

	public Vector2Int GetBasePos()
	{
		if( objEasterManager != null )
		{
			return objEasterManager.m_Coord;
		}

		return Vector2Int.zero;
	}

	public Vector2Int GetEntrancePos( int length = 1 )
	{
		if( objEasterManager != null )
		{
			// Turned state, flipped by m_isEntranceReverse, picks the side: coord (3,4) with
			// length 2 gives (5,4) when true, or (3,2) when false.
			bool check = ( !m_isEntranceReverse ) ? IsTurned() : !IsTurned();
			if( check )
			{
				return objEasterManager.m_Coord + new Vector2Int( 1, 0 ) * length;
			}
			else
			{
				return objEasterManager.m_Coord + new Vector2Int( 0, -1 ) * length;
			}
		}

		return Vector2Int.zero;
	}

	/// <summary>	利用中の数	</summary>
	private int GetUseTotal()
	{
		int ret = 0;
		// Counts bits 0–30 only; the sign bit is never counted.
		for( int i = 0; i < 31; ++i )
		{
			int flag = 1 << i;
			if( ( flag & used ) != 0 )
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>	着席数	</summary>
	private int GetSitTotal()
	{
		int ret = 0;
		for( int i = 0; i < 31; ++i )
		{
			int flag = 1 << i;
			if( ( flag & sitChair ) != 0 )
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>	着席設定	</summary>
	public void SetSitDown( int useBit, bool flag, Character chara )
	{
		if( flag )
		{
			// Masking keeps the shift within 0–31; the car registration happens only when sitting
			// down.
			sitChair |= ( 1 << ( useBit & 31 ) );

			ParadeCarBase.RideCharacter car = GetRideCar( useBit );
			if( car != null && car.car != null )
			{
				car.car.SetCharacterList( chara, useBit );
			}
		}
		else
		{
			// Standing up clears only the seat bit; the car's character list is not touched here.
			sitChair &= ~( 1 << ( useBit & 31 ) );
		}
	}

	public bool IsState( State check )
	{
		if( state == check )	{ return true; }
		return false;
	}

	/// <summary>	判定 [入場有効なEPを抽出]	</summary>
	protected override Param IsUsable( Character chara )
	{
		// Accepts only in READY with seating open; the first free entry point within range wins.
		if( lockFlag )	{ return null; }

		if( state != State.READY ) { return null; }

		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < entryPoints.Length; ++i )
		{
			// The entry point is turned into the same local space as pos, the character's offset
			// from this object.
			Vector3 epnt = RevisionTurn( entryPoints[i] );					// [Local空間:ターンを戻す]
			int bit = ( 1 << i );
			if( ( bit & used ) != 0 ) { continue; }							// [既に利用中]

			Vector3 vec = epnt - pos;										// [Local空間:点位置差取得]
			float chk = new Vector2( vec.x, ( epnt - pos ).y ).sqrMagnitude;// [xy平面の長さ取得]

			// A squared xy distance of at most 0.05 passes; an offset of (0.1, 0.2) gives exactly
			// 0.05 and is accepted.
			const float dist_sqr_max = 0.05f;
			if( dist_sqr_max < chk ) { continue; }							// [範囲外]

			// The bit is claimed before the param is built, so a second character cannot take the
			// same point.
			used |= bit;													// [利用宣言]

			RoutineParam routineParam = new RoutineParam();
			routineParam.catObj = chara.gameObject;
			routineParam.index = i;											// [利用EPインデックスをBIT番号として指定]
			routineParam.useFlag = bit;
			routineParam.entryPoint = TransformPoint( entryPoints[i] );
			routineParam.actionPoint = TransformPoint( actionPoints[i] );

			return CreateParam( characterState, routineParam );
		}

		return null;
	}

	/// <summary>	状態処理 [待機中]	</summary>
	private void ExecReady()
	{
		// Despite its name, this runs during BGMPLAYING. The timer grows both while any car is
		// mid-move and when AllGo moves nothing; only a call where AllGo moves something resets
		// it.
		for( int i = 0; i < paradeCars.Length; ++i )
		{
			if( !paradeCars[i].IsState( ParadeCarBase.STATE.MOVE_COMPLETE ) &&
				!paradeCars[i].IsState( ParadeCarBase.STATE.WAIT ) &&
				!paradeCars[i].IsState( ParadeCarBase.STATE.READY ) )
			{
				dontMoveTime += Time.deltaTime;
				if( 10f <= dontMoveTime ) { ReqFinish(); }

				return;
			}
		}

		if( !AllGo() )
		{
			dontMoveTime += Time.deltaTime;
			if( 10f <= dontMoveTime ) { ReqFinish(); }
		}
		else
		{
			dontMoveTime = 0f;
		}
	}

	/// <summary>
	/// Returns the rider record from the first car that knows userIndex, or null.
	/// </summary>
	public ParadeCarBase.RideCharacter GetRideCar( int userIndex )
	{
		ParadeCarBase.RideCharacter ret = null;

		for( int i = 0; i < paradeCars.Length; ++i )
		{
			ret = paradeCars[i].CheckRideChara( userIndex );
			if( ret != null )
			{
				return ret;
			}
		}

		return null;
	}

	/// <summary>	更新	</summary>
	protected override void Update()
	{
		base.Update();

		// While the object is not fixed, it is reset every frame and no state runs.
		if( ( objManager != null ) && ( !objManager.IsFixed() ) )
		{
			Clear( true );
			return;
		}

		switch( state )
		{
		case State.INIT:		ExecInit();				break;
		case State.READY:		ExecStateReady();		break;	// 待機中
		case State.SITWAIT:		ExecStateSitWait();		break;	// 席への着席待ち
		case State.BGMSTART:	ExecStateBGMStart();	break;	// BGM開始
		case State.BGMPLAYING:	ExecStateBGMPlaying();	break;	// パフォ中
		case State.FINISH:		ExecStateFinish();		break;	// 終了
		}
	}

	/// <summary>	完了確認	</summary>
	private bool GetReady()
	{
		// True once the number of seated bits reaches the number of entry points.
		if( GetSitTotal() >= entryPoints.Length )
		{
			return true;
		}

		return false;
	}

	/// <summary>	状態処理 [初期化中]	</summary>
	private void ExecInit()
	{
		Clear( true );
	}

	/// <summary>	状態処理 [待機中]	</summary>
	protected virtual void ExecStateReady()
	{
		// Example: 3 of 4 seated raises catCount to 3 and restarts the timer; if nobody else sits
		// within 5 seconds, seating closes with 3.
		if( GetReady() )
		{
			waitTime = 0.0f;
			lockFlag = true;
			state = State.SITWAIT;
		}
		else if( GetSitTotal() >= 1 )
		{
			if( catCount < GetSitTotal() )
			{
				catCount = GetSitTotal();
				waitTime = 0;
			}

			waitTime += Time.deltaTime;
			if( 5.0f <= waitTime )
			{
				waitTime = 0;
				lockFlag = true;
				state = State.SITWAIT;
			}
		}
		else
		{
			waitTime = 0;
		}
	}

	/// <summary>	状態処理 [席への着席待ち]	</summary>
	protected virtual void ExecStateSitWait()
	{
		// Waits until every claimed entry point has a seated character.
		if( sitChair == used )
		{
			waitTime = 0.0f;
			state = State.BGMSTART;
		}
	}

	/// <summary>	状態処理 [BGM開始]	</summary>
	private void ExecStateBGMStart()
	{
		// Music is optional, but cars always start moving.
		if( bgm != SoundManager.SE.None )	{ PlayBGM( true ); }

		waitTime = 0.0f;
		state = State.BGMPLAYING;

		if( paradeCars != null )
		{
			for (int i = 0; i < paradeCars.Length; ++i)
			{
				paradeCars[i].OnMoveStart();
			}
		}
	}

	/// <summary>	状態処理 [BGM再生中]	</summary>
	private void ExecStateBGMPlaying()
	{
		ExecReady();										// 待機中
	}

	/// <summary>	状態処理 [終了]	</summary>
	protected virtual void ExecStateFinish()
	{
		// Stays in FINISH until every car reports VISIBLE_FINISH.
		if( paradeCars != null )
		{
			for( int i = 0; i < paradeCars.Length; ++i )
			{
				if( !paradeCars[i].IsState( ParadeCarBase.STATE.VISIBLE_FINISH ) ) { return; }
			}
		}

		Clear( true );
	}

	public void AddLockCount() { lockCount++; }

	public void ClearLockCount() { lockCount = 0; }

	public List<Vector2Int> GetIgnoreList() { return ignoreList; }

	/// <summary>	モーション別テクスチャ情報取得	</summary>
	public virtual string GetCarTextureName( int _idx, int _kind ) { return string.Empty; }

	/// <summary>	情報取得	</summary>
	protected virtual Vector3 GetCarsPosition( ParadeCarBase parade, Vector3 pos )
	{
		// Mirrors the rider's x offset when the car is horizontally turned.
		if( parade.IsHTurn() ) { pos.x = -pos.x; }
		return pos;
	}

	/// <summary>	位置更新	</summary>
	public Vector3 UpdatePosition( GameObject obj, int userIndex )
	{
		// obj is only null-checked; the result adds the rider offset, the car's local position and
		// this object's local position.
		if( obj == null || userIndex < 0 )	{ return Vector3.zero; }

		ParadeCarBase.RideCharacter chara = null;
		chara = GetRideCar( userIndex );
		if( chara == null )	{ return Vector3.zero; }

		ParadeCarBase parade = chara.car;
		if( parade == null )								{ return Vector3.zero; }

		Vector3 pos = GetCarsPosition( parade, chara.GetNyankoPos() ) + parade.transform.localPosition;
		return transform.localPosition + pos;
	}
}
