/*
 * Decoration where a visiting character plays one of four animal activities: goat, duck, chick or
 * horse. When the character is near an entry point, IsUsable claims a free activity in the
 * m_useBit mask and hands over its turned route in a RoutineParam. Finish releases that bit and
 * switches off the activity's flags. The one shared EnvData object carries the live flags and
 * horse feed counts that the Play methods set.
 */
using UnityEngine;


public class FarmPetPark : DecopartsManager
{
	[SerializeField]
	public Vector3[]	m_entryPoints;
	[SerializeField]
	private Vector3[]	m_chickPoints;
	[SerializeField]
	private Vector3[]	m_duckPoints;
	[SerializeField]
	private Vector3[]	m_goatPoints;
	[SerializeField]
	private Vector3[]	m_horsePoints;
	[SerializeField]
	private Vector3[]	m_horseFeedPoints;

	/// <summary> 動物タイプ </summary>
	public enum ActionType
	{
		GOAT,
		DUCK,
		CHICK,
		HORSE,
		MAX,
		/// <summary>
		/// The values are GOAT 0, DUCK 1, CHICK 2, HORSE 3, MAX 4, then BIT_GOAT 1, BIT_DUCK 2,
		/// BIT_CHICK 4, BIT_HORSE 8 and BIT_ALL 15, so DUCK, CHICK and MAX equal BIT_GOAT, BIT_DUCK
		/// and BIT_CHICK.
		/// </summary>
		BIT_GOAT = 1 << ( GOAT - GOAT ),
		BIT_DUCK = 1 << ( DUCK - GOAT ),
		BIT_CHICK = 1 << ( CHICK - GOAT ),
		BIT_HORSE = 1 << ( HORSE - GOAT ),
		BIT_ALL = BIT_GOAT | BIT_DUCK | BIT_CHICK | BIT_HORSE,
	}

	/// <summary> モーションに渡すパラメータ </summary>
	public class RoutineParam
	{
		public ActionType					type;
		public Vector3						entryPoint;
		public Vector3[]					movePoints;
		public Vector3[]					subPoints;
	}
	/// <summary> 動物環境に渡すパラメータ </summary>
	public class EnvData
	{
		public bool							isGoatJump;
		public bool							isDuckSong;
		public bool							isChickPlay;
		/// <summary>
		/// Starts true, is cleared by PlayGoat and set again by StopGoatJump; Reset leaves it
		/// unchanged.
		/// </summary>
		public bool							isGoatJumpEnd = true;
		public int[]						horseFeed = new int[3];

		public void Reset()
		{
			this.isGoatJump = false;
			this.isDuckSong = false;
			this.isChickPlay = false;
			this.horseFeed[0] = 0;
			this.horseFeed[1] = 0;
			this.horseFeed[2] = 0;
		}
	}
	/// <summary>
	/// Holds the bit 1 &lt;&lt; ActionType for each activity in use, for example 8 while the horse
	/// is taken.
	/// </summary>
	private int m_useBit; // 使用中かどうか
	private EnvData m_envData = new EnvData();

	protected override void Awake()
	{
		base.Awake();
		m_useBit = 0;
	}
	public override bool IsBusy()
	{
		return ( m_useBit != 0 );
	}
	public override bool IsAllBusy()
	{
		return ( m_useBit & (int)ActionType.BIT_ALL ) == (int)ActionType.BIT_ALL;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Tests bit entryPointIndex of the same mask that holds the activity bits.
		int bit = (1 << entryPointIndex);
		return ( m_useBit & bit ) == bit;
	}
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_entryPoints );
	}
	public void StopGoatJump() // 山羊のジャンプ終了
	{
		m_envData.isGoatJumpEnd = true;
	}
	public void PlayGoat( bool _isPlay ) // 山羊の鳴き声
	{
		m_envData.isGoatJump = _isPlay;
		m_envData.isGoatJumpEnd = false; // ジャンプ終了の解除
	}
	public void PlayDuck( bool _isPlay ) // アヒルの歌
	{
		m_envData.isDuckSong = _isPlay;
	}
	public void PlayChick( bool _isPlay ) // ヒヨコが集まる
	{
		m_envData.isChickPlay = _isPlay;
	}
	public void PlayHorse( int no, int feed ) // 馬の餌やり
	{
		// Indexes at or past the array length are ignored.
		if ( m_envData.horseFeed.Length <= no ) {
			return;
		}
		// Counts never go below zero, so adding 2 and then -5 leaves 0.
		m_envData.horseFeed[no] += feed;
		if ( m_envData.horseFeed[no] < 0 ) {
			m_envData.horseFeed[no] = 0;
		}
	}
	public void ResetFeed( int no ) // 餌を捨てる
	{
		m_envData.horseFeed[no] = 0;
	}
	public EnvData GetEnvData()
	{
		// Returns the shared instance, so callers see later changes to its flags.
		return m_envData;
	}
	public void Finish( ActionType _type ) // このScriptの終了
	{
		// Clears the bit that IsUsable set; DUCK clears 1 << 1 = 2. The & 31 keeps the shift count
		// inside an int.
		m_useBit &= ~(1 << ((int)_type & 31));
		switch ( _type ) {
			case ActionType.CHICK:
				PlayChick( false );
				break;
			case ActionType.DUCK:
				PlayDuck( false );
				break;
			case ActionType.GOAT:
				PlayGoat( false );
				StopGoatJump();
				break;
			case ActionType.HORSE:
				break;
		}
	}
	protected override Param IsUsable( Character chara )
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		if ( IsAllBusy() ) {
			return null; // 全て使用中を無視
		}
		for ( int j = 0; j < m_entryPoints.Length; ++j ) {
			Vector3 entryPoint = RevisionTurn( m_entryPoints[j] );
			// Only x and y count toward the entry distance.
			Vector2 pos = new Vector2( entryPoint.x, entryPoint.y ) - new Vector2( charaPos.x, charaPos.y );
			if ( pos.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue; // 入口から遠いので無視
			}
			ActionType _type = GetFreeAction();
			if ( _type == ActionType.MAX ) {
				return null; // 使用可能アクションなし
			}
			Vector3[] routePoints = GetRoutePoints(_type);
			// A missing route skips this entry point without claiming a bit. Otherwise the bit is
			// set before the param is built, so later callers cannot get the same activity.
			if ( routePoints == null ) {
				continue; // ルートがないので何もしない
			}
			// 使用中に設定
			m_useBit |= ( 1 << ((int)_type & 31 ) );
			RoutineParam _param = new RoutineParam();
			_param.type = _type;
			_param.entryPoint = entryPoint;
			// ルートを補正する
			_param.movePoints = RevisionTurn( routePoints );
			// Only the horse also receives the feed points as sub points.
			if ( _type == ActionType.HORSE ) {
				_param.subPoints = RevisionTurn( m_horseFeedPoints );
			}
			return CreateParam( CharacterState.Decoparts_FarmPetPark, _param );
		}
		return null;
	}
	/// <summary> リスエストに対するルートを所得する </summary>
	/// <returns></returns>
	private Vector3[] GetRoutePoints( ActionType _type )
	{
		switch ( _type ) {
			case ActionType.CHICK:
				return m_chickPoints;
			case ActionType.DUCK:
				return m_duckPoints;
			case ActionType.GOAT:
				return m_goatPoints;
			case ActionType.HORSE:
				return m_horsePoints;
		}
		return null;
	}
	public ActionType GetFreeAction()
	{
		// The order of preference is horse, goat, duck, chick. The DUCK, CHICK and MAX arguments
		// test the goat, duck and chick bits, because their values equal BIT_GOAT, BIT_DUCK and
		// BIT_CHICK. For example, with only the horse bit set (8), IsFreeAction(DUCK) tests bit 1,
		// finds it clear and returns GOAT.
		if ( !IsFreeAction( ActionType.BIT_ALL ) ) {
			return ActionType.MAX;
		} else if ( IsFreeAction( ActionType.BIT_HORSE ) ) {
			return ActionType.HORSE;
		} else if ( IsFreeAction( ActionType.DUCK ) ) {
			return ActionType.GOAT;
		} else if ( IsFreeAction( ActionType.CHICK ) ) {
			return ActionType.DUCK;
		} else if ( IsFreeAction( ActionType.MAX ) ) {
			return ActionType.CHICK;
		} 
		return ActionType.MAX;
	}
	private bool IsFreeAction( ActionType _typeBit )
	{
		// True when at least one bit of _typeBit is clear; for a single bit, this means that
		// activity is free.
		return ( m_useBit & (int)_typeBit ) != (int)_typeBit;
	}
}
