/*
 * Whack-a-mole decoration for one visiting character: small moles pop up on a timer, and a big
 * mole can join once the score is high enough. IsUsable claims the game and calls SetupGame, which
 * picks a 30, 60 or 90 s length and starts the UpdateGamePlay coroutine. The coroutine waits in
 * READY until RequestStartGame, spawns moles while time remains, sends them down, then waits for
 * CompleteGame before a drumroll and the score display. Moles report through OnMoleExit, which
 * removes them from the active lists and adds score for kills. Finish also stops the coroutine and
 * frees the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FarmWhackAMole : DecopartsManager
{
	[SerializeField]
	public Vector3[]				m_entryPoints;
	[SerializeField]
	private List<FarmSmallMole>		m_smallMoleList;
	[SerializeField]
	private FarmBigMole				m_bigMole;
	[SerializeField]
	private List<TransNode>			m_pathNodes;
	[SerializeField]
	private TextMeshHelper			m_scoreText;

	private bool					m_isUsed;
	private enum State
	{
		IDLE,
		READY,
		PLAYING,
		TIME_OVER,
		COMPLETE,
	}
	/// <summary>
	/// Multiplied by 1, 2 or 3 in SetupGame to give the game length.
	/// </summary>
	private readonly float PLAY_TIME_BASE = 30f;
	public class GameParameter
	{
		public int					maxMoleCount;
		public float				moleInterval;
		public float				moleWaitTime;
		public int					tumbleProb;
		public float				moveSpeed;

		public GameParameter()
		{ }
		public GameParameter( int _max, float _interval, float _waitTime, int _tumble, float _speed )
		{
			this.maxMoleCount   = _max;
			this.moleInterval   = _interval;
			this.moleWaitTime   = _waitTime;
			this.tumbleProb     = _tumble;
			this.moveSpeed      = _speed;
		}
	}
	/// <summary>
	/// GetParameter uses entry 2 in the first third of play and entry 0 in the last third, so more
	/// moles come out at once, with shorter intervals and waits, as time runs down.
	/// </summary>
	private static readonly GameParameter[] s_gameParameters = new[] {
		new GameParameter( 3, 0.5f, 3f, 1, 1.2f ),	// のんびり
		new GameParameter( 2, 1f, 4f, 3, 1.1f ),	// 普通
		new GameParameter( 1, 2f, 5f, 5, 1.0f ),	// まあまあ速い
	};
	private State					m_state;
	private float					m_totalTime;
	private float					m_timer;
	private int						m_score;
	/// <summary>
	/// Ids of the small moles currently out; the big mole is tracked separately.
	/// </summary>
	private List<int>				m_appearMoles = new List<int>();
	private List<FarmBigMole> m_appearBigMoles = new List<FarmBigMole>();
	private static readonly float BIG_MOLE_WAIT_TIME = 10f;
	private static readonly int BIG_MOLE_SCORE = 5;
	private static readonly int SMALL_MOLE_SCORE = 1;
	private static readonly int BIG_MOLE_SPAWN_SCORE = 10;
	private static readonly int BIG_MOLE_SPAWN_SCORE_LONG = 15;
	/// <summary>
	/// Lets the big mole spawn at most once per game; FinishGame clears it.
	/// </summary>
	private bool					m_isSpawnBigMole;
	/// <summary>
	/// True from the start of play until 0.5 s after the final score is shown.
	/// </summary>
	private bool					m_isScoreWait;
	/// <summary>
	/// Countdown to the next small-mole spawn; a value of zero or less means no spawn is armed.
	/// </summary>
	private float					m_spawnTimer;

	/// <summary> モーションに渡すパラメータ </summary>
	public class RoutineParam
	{
		public Vector3					entryPoint;
		public List<TransNode> pathNodes;
		public bool						isTurn;
	}

	protected override void Awake()
	{
		base.Awake();
		m_isUsed = false;
		for ( int i = 0; i < m_smallMoleList.Count; ++i ) {
			// Ids are list indices so that m_smallMoleList[id] works; -1 marks the big mole in
			// OnMoleExit.
			m_smallMoleList[i].Initialize( i, this, this.OnMoleExit );
		}
		m_bigMole.Initialize( -1, this, this.OnMoleExit );
		m_scoreText.SetText( string.Empty );
	}
	public override bool IsBusy()
	{
		return m_isUsed;
	}
	public override bool IsAllBusy()
	{
		return m_isUsed;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        return IsAllBusy();
    }
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( m_entryPoints );
    }
	public void Finish()
	{
		// Stops the coroutine by name, matching the string form used by StartCoroutine.
		StopCoroutine( "UpdateGamePlay" );
		StopBGM();
		FinishGame();
		m_isUsed = false;
	}
	public List<TransNode> GetNodeList()
	{
		return m_pathNodes;
	}
	public void RequestStartGame()
	{
		if ( m_state == State.READY ) {
			m_state = State.PLAYING;
		}
	}
	public bool IsGamePlaying()
	{
		return ( m_state == State.PLAYING );
	}
	public List<FarmMoleBase> GetMoles()
	{
		// Returns null when no mole is out; otherwise returns only the moles in WAIT, which may be
		// an empty list.
		if ( m_appearMoles.Count <= 0 ) {
			return null;
		}
		List<FarmMoleBase> moleList = new List<FarmMoleBase>();
		foreach ( int id in m_appearMoles ) {
			if ( m_smallMoleList[id].IsWait() ) {
				moleList.Add( m_smallMoleList[id] );
			}
		}
		return moleList;
	}
	public List<FarmBigMole> GetBigMoles()
	{
		if ( m_appearBigMoles.Count <= 0 ) {
			return null;
		}
		// Returns the internal list itself.
		return m_appearBigMoles;
	}
	public int GetTumbleProb()
	{
		return GetParameter( m_timer ).tumbleProb;
	}
	public float GetMoveSpeed()
	{
		return GetParameter( m_timer ).moveSpeed;
	}
	public bool IsWaitScore()
	{
		return m_isScoreWait;
	}
	public int GetScore()
	{
		return m_score;
	}

	protected override Param IsUsable( Character chara )
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		if ( IsAllBusy() ) {
			return null; // 全て使用中を無視
		}
		for ( int j = 0; j < m_entryPoints.Length; ++j ) {
			Vector3 entryPoint = RevisionTurn( m_entryPoints[j] );
			// Unlike the pet park, this check uses the full 3D distance.
			if ( ( entryPoint - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue; // 入口から遠いので無視
			}
			m_isUsed = true;
			foreach ( var node in m_pathNodes ) {
				// Gives each node the difference between its turned and raw position.
				var offset = RevisionTurn( node.transform.localPosition ) - node.transform.localPosition;
				node.SetOffset( offset );
			}
			RoutineParam _param = new RoutineParam();
			_param.entryPoint = entryPoint;
			_param.pathNodes = m_pathNodes;
			_param.isTurn = IsTurned();
			SetupGame();
			return CreateParam( CharacterState.Decoparts_FarmWhackAMole, _param );
		}
		return null;
	}
	private void SetupGame()
	{
		m_state = State.READY;
		m_score = 0;
		m_appearMoles.Clear();
		// A value in 0..255: below 64 (25%) gives 30 s, 64..191 (50%) gives 60 s, and anything
		// else gives 90 s.
		int rand = UnityEngine.Random.Range( 0, 256 );
		if ( rand < 64 ) {
			m_totalTime = PLAY_TIME_BASE * 1f;
		} else if ( rand < 192 ) {
			m_totalTime = PLAY_TIME_BASE * 2f;
		} else {
			m_totalTime = PLAY_TIME_BASE * 3f;
		}
		m_timer = m_totalTime;
		// Restarts the coroutine so that a previous run does not keep going.
		StopCoroutine( "UpdateGamePlay" );
		StartCoroutine( "UpdateGamePlay" );
	}
	private IEnumerator UpdateGamePlay()
	{
		while ( m_state == State.READY ) {
			yield return null;
		}
		PlayBGM( true );
		SoundManager.GetInstance().DefaultVolumeSE( bgm );
		m_scoreText.SetText( string.Empty );
		m_isScoreWait = true;
		while ( m_timer > 0f ) {
			var param = GetParameter( m_timer );
			SpawnUpdate( param );
			m_timer -= Time.deltaTime;
			yield return null;
		}
		// Only moles in APPEAR or WAIT leave here; moles being hit exit through their own routine.
		foreach ( var mole in m_smallMoleList ) {
			mole.Disappear();
		}
		m_bigMole.Disappear();
		m_state = State.TIME_OVER;
		// Waits until CompleteGame is called from outside.
		while ( m_state != State.COMPLETE ) {
			yield return null;
		}
		SoundManager.GetInstance().MuteSE( bgm );
		SoundManager.GetInstance().Play( SoundManager.SE.DRUMROLL );
		yield return new WaitForSeconds( 0.5f );
		// About 5 s of random two-digit numbers are shown before the real score.
		for ( float timer = 5f; timer >= 0f; timer -= Time.deltaTime ) {
			int tempScore = UnityEngine.Random.Range( 0, 100 );
			m_scoreText.SetText( string.Format( "{0:00}", tempScore ) );
			yield return null;
		}
		// "{0:00}" pads to two digits, so 7 shows as 07.
		m_scoreText.SetText( string.Format( "{0:00}", m_score ) );
		yield return new WaitForSeconds( 0.5f );
		m_isScoreWait = false;
		yield return new WaitForSeconds( 3f );
		FinishGame();
	}
	private void FinishGame()
	{
		// Reset on each mole calls OnExit(false), so OnMoleExit removes every id from
		// m_appearMoles and empties the big mole list.
		m_state = State.IDLE;
		foreach ( var mole in m_smallMoleList ) {
			mole.Reset();
		}
		m_bigMole.Reset();
		m_isSpawnBigMole = false;
	}
	public void CompleteGame()
	{
		m_state = State.COMPLETE;
	}
	private GameParameter GetParameter( float _restTime )
	{
		// Splits the remaining time into thirds of m_totalTime, clamped to 0..2. With 60 s: 50 s
		// left gives 50/20 = 2.5, so 2; 30 s gives 1; 10 s gives 0; the full 60 s gives 3, which
		// clamps to 2.
		int point = Mathf.Min( 2, Mathf.Max( (int)(_restTime / (m_totalTime/3f)), 0 ) );
		return s_gameParameters[point];
	}
	private void SpawnUpdate( GameParameter _param )
	{
		// Works in two phases: an armed timer counts down and spawns when it expires, and an
		// unarmed one is armed with moleInterval while fewer than maxMoleCount moles are out. With
		// a 0.5 s interval, one frame arms the timer and a mole spawns about 0.5 s later.
		if ( m_spawnTimer > 0f ) {
			m_spawnTimer -= Time.deltaTime;
			if ( m_spawnTimer <= 0f ) {
				SpawnSmallMole( _param );
			}
		} else if ( m_appearMoles.Count < _param.maxMoleCount ) {
			m_spawnTimer = _param.moleInterval;
		}
	}
	private void SpawnSmallMole( GameParameter _param )
	{
		// Picks at random among the moles that are IDLE.
		List<FarmMoleBase> waitMoleList = new List<FarmMoleBase>();
		foreach ( var mole in m_smallMoleList ) {
			if ( !mole.IsAppear() ) {
				waitMoleList.Add( mole );
			}
		}
		int idx = UnityEngine.Random.Range( 0, waitMoleList.Count );
		waitMoleList[idx].Appear( _param.moleWaitTime );
		m_appearMoles.Add( waitMoleList[idx].GetID() );
	}
	private void SpawnBigMole( GameParameter _param )
	{
		m_bigMole.Appear( BIG_MOLE_WAIT_TIME );
		m_appearBigMoles.Add( m_bigMole );
	}
	private void OnMoleExit( FarmMoleBase _mole, bool isDie )
	{
		int id = _mole.GetID();
		// The big mole has no entry in m_appearMoles; its list is cleared whenever it exits.
		if ( id == -1 ) {
			if ( isDie ) {
				m_score += BIG_MOLE_SCORE;
			}
			m_appearBigMoles.Clear();
		} else if ( m_appearMoles.Contains( id ) ) {
			m_appearMoles.Remove( id );
			if ( isDie ) {
				m_score += SMALL_MOLE_SCORE;
				int spawnScore = BIG_MOLE_SPAWN_SCORE;
				// The threshold is 15 in a 90 s game and 10 otherwise.
				if ( m_totalTime >= (PLAY_TIME_BASE * 3f) ) {
					spawnScore = BIG_MOLE_SPAWN_SCORE_LONG;
				}
				// Checked only on a small-mole kill, so the big mole appears the first time the
				// score reaches the threshold while time remains, at most once per game.
				if ( m_score >= spawnScore && !m_isSpawnBigMole && m_timer > 0f ) {
					SpawnBigMole( GetParameter( m_timer ) );
					m_isSpawnBigMole = true;
				}
			}
		}
	}
}
