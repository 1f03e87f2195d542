/*
 * Runs a house with three actions, climb, sing and sleep, and each action holds the bit (1 <<
 * (int)type) of m_useBit. IsUsable takes the first entry point in range on the XY plane and asks
 * GetFreeAction for the next unclaimed action. It then claims that action's bit and returns the
 * action's route points shifted into parent space, and Finish clears the bit again. Separately, a
 * coroutine started in Awake plays each blink animation at random intervals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
*	リス小屋.
*/
public class SquirrelHouse : DecopartsManager {

	public class RoutineParam
	{
		public ActionType		type;
		public Vector3			entryPoint;
		public Vector3[]		movePoints;
	};

	//! デコパーツのタイプ.
	public enum ActionType
	{
		/// <summary>
		/// Action indices and bit masks share this enum, so SONG equals BIT_CLIMB (1) and SLEEP
		/// equals BIT_SONG (2); GetFreeAction relies on this overlap.
		/// </summary>
		CLIMB = 0,
		SONG  = 1,
		SLEEP = 2,
		MAX   = 3,

		BIT_CLIMB 	= 1,
		BIT_SONG  	= 2,
		BIT_SLEEP 	= 4,
		BIT_ALL  	= 7,
	}

	[SerializeField]
	public	 Vector3[]				m_entryPoints;		//!< 入場ポイント

	[SerializeField]
	private	 Vector3[]				m_climbPoints;		//!< どんぐりを食べる
	[SerializeField]
	private	 Vector3[]				m_songPoints;		//!< 歌う
	[SerializeField]
	private	 Vector3[]				m_sleepPoints;		//!< 休む

	[SerializeField]
	private	 SequencialAnime[]		m_animeList;		//!< まばたき

	[SerializeField]
	private	 ParticleSystem[]		m_particles;

	[ SerializeField ]
	private	 SequencialAnime			m_treeAnime;		//!< デコパーツが揺れるアニメ.

	int								m_useBit;			//!< アクション状況

	protected override void Awake() {
		base.Awake();
		m_useBit				  = 0;		//!< 使用ビットフラグ.
		// Stopping by name first keeps a repeated Awake from running two copies of the loop.
		this.StopCoroutine( "OnUpdate" );
		this.StartCoroutine( "OnUpdate" );
	}

	public override void TapAction()
	{
		base.TapAction();

		foreach(ParticleSystem p in m_particles){
			p.Play();
		}


		//! Play the Decoparts' tree animation.
		if( m_treeAnime.IsPlaying() == false )
		{
			m_treeAnime.Play(0, false, null);
		}
	}


	public override bool	IsBusy() {
		return m_useBit != 0;
	}

	public override bool IsAllBusy() {
		return ( m_useBit & (int)ActionType.BIT_ALL ) == (int)ActionType.BIT_ALL;
	}

	public override bool	IsBusyByEntryPoint(int entryPointIndex) {
		int								bit				= 1 << entryPointIndex;

		return ( m_useBit & bit ) == bit;
	}

	public override Vector3[]	GetEntryPoints()
	{
		return RevisionTurn( m_entryPoints );
	}

	public void Finish( ActionType _type )
	{
		m_useBit			   &= ~( 1 << (int)_type );
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		Vector3					world_chara_position				= chara.transform.localPosition - this.transform.localPosition;
		if(IsAllBusy())return null; //!< 利用不可能なら何もしない.

		//! どのデコパーツに入れるか探す.
		for (int i = 0; i < m_entryPoints.Length; i++) {
			Vector3				world_entry_point				= RevisionTurn( m_entryPoints[ i ] );

			// Only X and Y count here, so any depth difference between character and point is
			// ignored.
			Vector2				diff							= new Vector2( world_entry_point.x, world_entry_point.y ) - new Vector2( world_chara_position.x, world_chara_position.y );

			float distanceSQR = diff.sqrMagnitude;

			if( distanceSQR > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			//! デコパーツで行うアクションを取得.
			ActionType			type				= GetFreeAction();

			//! もうデコパーツ内のアクションが全て使われている？返却.
			if( type == ActionType.MAX){
				// No action is free, so every later entry point would fail the same way; the
				// search stops.
				break;
			}

			//! デコパーツの各アクション別のルートデータ.
			Vector3[]			routes				= GetRoutePoints(type);
			if( routes == null ) {
				continue;
			}

			//! フラグをオンにする.
			m_useBit										|= (1 << (int)type);

			//! パラメータを設定.
			Vector3				currentPos			= this.transform.localPosition;
			RoutineParam		routine_param		= new RoutineParam( );
			routine_param.type						= type;
			// Entry and route points are offsets from this part; adding its localPosition places
			// them in the parent's space.
			routine_param.entryPoint				= world_entry_point + currentPos;
			routine_param.movePoints				= RevisionTurn( routes );
			for( int q=0; q<routine_param.movePoints.Length; q++ )
			{
				routine_param.movePoints[ q ] += currentPos;
			}

			return CreateParam( CharacterState.Decoparts_SquirrelHouse, routine_param );
		}

		return null;
	}

	private Vector3[]	GetRoutePoints( ActionType _type )
	{
		switch(_type)
		{
		case ActionType.CLIMB : return m_climbPoints;
		case ActionType.SONG  : return m_songPoints;
		case ActionType.SLEEP : return m_sleepPoints;
		}
		return null;
	}

	public ActionType GetFreeAction()
	{
		// SONG and SLEEP are numerically the climb and song masks, so the checks run climb, song,
		// sleep: with only climb taken (m_useBit 1), the SONG test fails and the SLEEP test (mask
		// 2) passes, returning SONG.
		if(IsFreeAction(ActionType.BIT_ALL) == false) return ActionType.MAX;
		if(IsFreeAction(ActionType.SONG) == true) return ActionType.CLIMB;
		if(IsFreeAction(ActionType.SLEEP) == true) return ActionType.SONG;
		if(IsFreeAction(ActionType.BIT_SLEEP) == true) return ActionType.SLEEP;
		return ActionType.MAX;
	}

	private bool IsFreeAction( ActionType _typeBit ){
		return (m_useBit & (int)_typeBit) == (int)_typeBit ? false : true;
	}

	private IEnumerator OnUpdate()
	{
		//! 時間をランダムに設定.
		float[] times = new float[m_animeList.Length];
		// Each blink animation gets its own countdown, starting at a random 3 to 10 seconds.
		for(int i=0; i<times.Length; i++)times[i] = Random.Range(3.0f, 10.0f);

		//! endless.
		while(true)
		{
			for (int i = 0; i < times.Length; i++) {

				//! 時間更新.
				times[i] -= Time.deltaTime;
				// When a countdown expires, that animation plays from index 0 and the countdown
				// restarts with a new random delay.
				if( times[i] <= 0.0f){
					if(m_animeList.Length > i)m_animeList[i].Play(0, false, null);
					times[i] = Random.Range(3.0f, 10.0f);
				}
			}

			yield return null;
		}
	}
}
