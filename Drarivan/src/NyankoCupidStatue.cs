/*
 * A statue with paired seats, whose seat reservations are held as bits in m_UseBit. IsUsable
 * reserves the first free seat in range and builds a RoutineParam with world points from
 * TransformPoint and copied timings. The character state records itself per seat through Assign
 * and Release. Update plays the heart animation while seats 0 and 1 are both occupied and stops it
 * when either empties. GetPartner returns the occupant of the other seat; Finish frees both the
 * bit and the seat record.
 */
using UnityEngine;

public class NyankoCupidStatue : DecopartsManager
{

	/// <summary>
	/// 遷移時ステートに渡すためのパラメータ
	/// </summary>
	[System.Serializable]
	public class RoutineParam
	{
		/// <summary>
		/// useMask is the seat's single bit, which Finish clears; characterIndex is the seat
		/// number.
		/// </summary>
		public int useMask;
		public int characterIndex;
		public Vector3 entryPoint;
		public Vector3 sitFromPoint;
		public Vector3 sitToPoint;
		public Vector3 exitPoint;
		public float maxWaitTimeSec;
		public float waitActionInterval;
		public int minSittingTime;
		public int maxSittingTime;
		public float toSitTime;
		public float fromSitTime;
	}

	[SerializeField]
	public Vector3[] m_EntryPoints;
	[SerializeField]
	public Vector3[] m_SitFromPoints;
	[SerializeField]
	public Vector3[] m_SitToPoints;

	[SerializeField]
	public Vector3[] m_ExitPoints;

	[SerializeField]
	public float m_MaxWaitTimeSec;
	[SerializeField]
	public float m_WaitActionInterval;
	[SerializeField]
	public int m_MinSittingTime;
	[SerializeField]
	public int m_MaxSittingTime;
	[SerializeField]
	public float m_ToSitTime;
	[SerializeField]
	public float m_FromSitTime;
	private int m_UseBit;
	/// <summary>
	/// One bit per entry point: 2 entries give 0b11.
	/// </summary>
	private int m_AllUseBit;

	[SerializeField]
	private Animation m_HeartAnimation;

	/// <summary>
	/// Sized to the entry count in Awake; Update and GetPartner read slots 0 and 1, so at least two
	/// entries are needed.
	/// </summary>
	private CharacterState_Decoparts_NyankoCupidStatue[] m_AssignedCharacter;

	/// <summary>
	/// 出入口のポイントを取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( this.m_EntryPoints );
	}

	/// <summary>
	/// 使用中かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return this.m_UseBit != 0;
	}

	/// <summary>
	/// 全ての出入り口が埋まっているかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy()
	{
		return this.m_UseBit == this.m_AllUseBit;
	}

	public override bool IsPlayingAnimation()
	{
		return this.m_UseBit == this.m_AllUseBit;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( ( ( 1 << entryPointIndex ) & this.m_UseBit ) != 0 );
	}

	public override bool IsAnimationEnable()
	{
		return this.m_UseBit == 0;
	}

	protected override void Awake()
	{
		base.Awake();
		this.m_AssignedCharacter = new CharacterState_Decoparts_NyankoCupidStatue[ m_EntryPoints.Length ];

		this.m_AllUseBit = ( 1 << this.m_EntryPoints.Length ) - 1;
	}

	protected override void Update()
	{
		base.Update();

		// The IsPlaying check keeps the animation from restarting every frame while both seats
		// stay occupied.
		if( ( this.m_AssignedCharacter[ 0 ] != null ) && ( this.m_AssignedCharacter[ 1 ] != null ) && ( this.m_HeartAnimation.IsPlaying( "NyankoCupidStatueHeart" ) == false ) ) {
			this.m_HeartAnimation.gameObject.SetActive( true );
			this.m_HeartAnimation.Play();
		}

		if( ( this.m_AssignedCharacter[ 0 ] == null ) || ( this.m_AssignedCharacter[ 1 ] == null ) ) {
			if( this.m_HeartAnimation.IsPlaying( "NyankoCupidStatueHeart" ) == true ) {
				this.m_HeartAnimation.Stop();
				this.m_HeartAnimation.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// 後片付けの処理を記述する
	/// </summary>
	/// <param name="param"></param>
	public void Finish( RoutineParam param )
	{
		// Clears the bit and the seat record unconditionally, unlike Release, which only clears a
		// seat that still holds the same character.
		this.m_UseBit &= ~( param.useMask );
		m_AssignedCharacter[ param.characterIndex ] = null;		
	}

	/// <summary>
	/// 使用可能かどうかを判定
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable( Character chara )
	{
		// 全ての出入り口が埋まっているかどうか
		if( IsAllBusy() )
			return ( null );

		// 擬似的に現在の距離を計算
		Vector3 distance = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < this.m_EntryPoints.Length; i++ ) {
			int index = 1 << i;
			// Occupancy is tested before the distance, so taken seats are skipped without
			// computing a range.
			if( ( index & this.m_UseBit ) != 0 ) {
				continue;
			}

			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);

			// 入場できるかどうか
			if( ( entryPoint - distance ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				continue;

			// 遷移パラメータ作成
			RoutineParam routineParam = new RoutineParam();
			routineParam.characterIndex = i;
			routineParam.entryPoint = TransformPoint(m_EntryPoints[i]);
			routineParam.sitFromPoint = TransformPoint(m_SitFromPoints[i]);
			routineParam.sitToPoint = TransformPoint(m_SitToPoints[i]);
			routineParam.exitPoint = TransformPoint(m_ExitPoints[i]);
			routineParam.waitActionInterval = m_WaitActionInterval;
			routineParam.maxWaitTimeSec = m_MaxWaitTimeSec;
			routineParam.minSittingTime = m_MinSittingTime;
			routineParam.maxSittingTime = m_MaxSittingTime;
			routineParam.toSitTime = m_ToSitTime;
			routineParam.fromSitTime = m_FromSitTime;

			routineParam.useMask = index;
			// Sets the same bit as index; the & 31 only bounds the shift count.
			this.m_UseBit |= 1 << ( i & 31 );

			return( CreateParam( CharacterState.Decoparts_NyankoCupidStatue, routineParam ) );
		}
		return ( null );
	}


	public void Assign( CharacterState_Decoparts_NyankoCupidStatue chara, RoutineParam param )
	{
		this.m_AssignedCharacter[ param.characterIndex ] = chara;
	}

	public void Release( CharacterState_Decoparts_NyankoCupidStatue chara, RoutineParam param )
	{
		// The comparison keeps a character from clearing a seat that another character has since
		// taken.
		if( this.m_AssignedCharacter[ param.characterIndex ] == chara )
			this.m_AssignedCharacter[ param.characterIndex ] = null;
	}

	public CharacterState_Decoparts_NyankoCupidStatue GetPartner( RoutineParam param )
	{
		// Seats pair as 0 and 1: characterIndex 1 returns seat 0's occupant, or null when it is
		// empty.
		return ( this.m_AssignedCharacter[ 1 - param.characterIndex ] );
	}
}
