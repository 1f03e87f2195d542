/*
 * Lets up to m_MaxEnteringCount characters ride through a single entry point, counting riders
 * instead of tracking points. IsUsable admits a character within ENTRY_DISTANCE_LIMIT_SQR of the
 * turned entry point, raises the count and passes the jump and exit points plus the animation
 * component to CreateParam. Finish lowers the count, so each admitted rider needs exactly one
 * Finish call.
 */
using UnityEngine;

/**
*	スプリング　Decoparts				
*/
public class Spring16RideFlower : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	jumpPoint;
		public Vector3	exitPoint;
		public Animation swingAnimation;
		public int					jumpRate;
	}

	[ SerializeField ]
	private int					m_MaxEnteringCount	= 1;		//!< 同時に利用できる人数

	[ SerializeField ]
	private Vector3				m_EntryPoint;					//!< 進入ポイント
	[ SerializeField ]
	private Vector3				m_JumpPoint;					//!< ジャンプポイント
	[ SerializeField ]
	private Vector3				m_ExitPoint;					//!< 退場位置

	[    SerializeField ]
	private Animation			LideAnimation;					//!< デコパーツのアニメーションコンポーネント.

	private Vector3				LidDefaultLocalPosition = new Vector3( 0.0f, 1.5f, -0.08f );// Default Local Position.

	private int					m_EnteringCount		= 0;		//!< 入場確定回数
	private int					m_LockRequestCount	= 0;		//!< lock要求回数（lockされてなくても加算）
	private float				m_LastExitTime		= 0.0f;		//!< 最後に退場した時刻

	public override Vector3[ ] GetEntryPoints( )
	{
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );
	}

	public override bool IsBusy( )
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy( )
	{
		// With m_MaxEnteringCount at 0 this is true from the start, so IsUsable never admits
		// anyone.
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint( int i ) {
		return IsAllBusy( );
	}

	//! 再生中判定.
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish( )
	{
		m_EnteringCount--;
	}

	protected override void Awake( )
	{
		base.Awake( );

		m_EnteringCount		= 0;
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{

		Vector3 world_chara_position				= chara.transform.localPosition - this.transform.localPosition;

		if( IsAllBusy( ) ) {
			return null;
		} else {
			Vector3				world_entry_point				= RevisionTurn( m_EntryPoint );

			//! ポイントの近さを判定します
			if( 0 < m_MaxEnteringCount ) {
				if( (world_entry_point - world_chara_position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
					return null;
				}

				// Counted before the param is returned, so IsAllBusy sees the new rider at once;
				// with the default limit of 1 the next caller gets null.
				m_EnteringCount++;

				RoutineParam		routine_param				= new RoutineParam( );

				routine_param.entryPoint					= world_entry_point;
				routine_param.jumpPoint						= RevisionTurn( m_JumpPoint );
				routine_param.exitPoint						= RevisionTurn( m_ExitPoint );
				// The rider receives the serialized LideAnimation, while IsAnimating looks up the
				// Animation component on this GameObject instead.
				routine_param.swingAnimation				= LideAnimation;

				return CreateParam( CharacterState.Decoparts_Spring16RideFlower, routine_param );
			}
		}
		return null;
	}


	/**
	* アニメーション中？就航判定
	*/
	public bool IsAnimating()
	{
		// Unity's overloaded equality makes a destroyed object compare equal to null; a destroyed
		// part, or one with no Animation, reports true as if still playing.
		if( this == null ) return true;
		
		Animation anim = GetComponent<Animation>();
		if( anim == null ) return true;
		
		return anim.isPlaying;
	}

}
