/*
 * A car decoration with several seats, whose occupancy is tracked one bit per seat in busyBit.
 * IsUsable gives a character the first free seat whose turned entry point is within range and sets
 * its bit. It then passes the seat index to the Decoparts_NyankoCar state, which can fetch that
 * seat's points through the getters; Finish clears the bit. PlayParticles spawns the confetti
 * prefabs that match the current turn.
 */
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// ねこカー
/// </summary>
public class NyankoCar : DecopartsManager
{
	/// <summary>
	/// 遷移時ステートに渡すためのパラメータ
	/// </summary>
	[System.Serializable]
	public class RoutineParam
	{
		/// <summary>
		/// Seat number; the getters and Finish take it as their index.
		/// </summary>
		public int index = 0;
	}

	[System.Serializable]
	public class ConfettiOption
	{
		public bool isTurn = false;
		public GameObject Prefab = null;
		public Vector3 Position = Vector3.zero;
	}

	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] jumpPoints;
	[SerializeField]
	public Vector3[] sitStartPoints;
	[SerializeField]
	public Vector3[] sitEndPoints;

	[SerializeField]
	public Vector3 jumpLookPoint;
	[SerializeField]
	public Vector3 sitLookPoint;

	[SerializeField]
	public float minSitTime;

	[SerializeField]
	public float maxSitTime;

	[SerializeField]
	public float halfSittingTime;

	[SerializeField]
	private List<ConfettiOption> m_ConfettiOptions = null;

	private int busyBit;
	/// <summary>
	/// Mask with one bit per sit start point: 3 points give (1 &lt;&lt; 3) - 1 = 0b111.
	/// </summary>
	private int allBusy;

	public Vector3 GetEntryPoint( int index )
	{
		// The getters convert local seat points with TransformPoint, not RevisionTurn.
		return ( TransformPoint( this.entryPoints[ index ] ) );
	}

	public Vector3 GetJumpPoint( int index )
	{
		return ( TransformPoint( this.jumpPoints[ index ] ) );
	}

	public Vector3 GetSitStartPoint( int index )
	{
		return ( TransformPoint( this.sitStartPoints[ index ] ) );
	}

	public Vector3 GetSitEndPoint( int index )
	{
		return ( TransformPoint( this.sitEndPoints[ index ] ) );
	}

	public Vector3 GetJumpLookPoint()
	{
		return ( TransformPoint( this.jumpLookPoint ) );
	}

	public Vector3 GetSitLookPoint()
	{
		return ( TransformPoint( this.sitLookPoint ) );
	}

	/// <summary>
	/// 出入口のポイントを取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( this.entryPoints );
	}

	/// <summary>
	/// 使用中かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return ( this.busyBit != 0 );
	}

	public override bool IsAllBusy()
	{
		return ( this.busyBit == this.allBusy );
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( ( ( 1 << entryPointIndex ) & this.busyBit ) != 0 );
	}

	public override bool IsAnimationEnable()
	{
		// Idle animation is allowed only while every seat is empty.
		return ( !this.IsBusy() );
	}

	protected override void Awake()
	{
		base.Awake();
		this.allBusy = ( 1 << this.sitStartPoints.Length ) - 1;
	}

	public void PlayParticles()
	{
		for( int i = 0; i < this.m_ConfettiOptions.Count; i++ ) {
			// Only options whose isTurn matches the current turn are spawned, and their local
			// position is flipped with RevisionTurn.
			if( this.m_ConfettiOptions[i].isTurn == this.IsTurned() ) {
				GameObject confetti = GameObject.Instantiate<GameObject>( this.m_ConfettiOptions[i].Prefab );
				confetti.SetParent( this.transform );

				confetti.transform.localPosition = RevisionTurn( this.m_ConfettiOptions[i].Position );

				confetti.SetActive( true );
			}
		}
	}

	/// <summary>
	/// 使用可能かどうかを判定
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable( Character chara )
	{
		// 擬似的に現在の距離を計算
		Vector3 distance = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < this.entryPoints.Length; ++i ) {
			Vector3 entryPoint = RevisionTurn( this.entryPoints[ i ] );

			// 検査するポイントで使用できるかどうかを判定
			if( ( entryPoint - distance ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				continue;

			// Range is checked before occupancy, so a taken seat in range is skipped and the next
			// in-range free seat is used.
			int index = 1 << i;
			if( ( index & this.busyBit ) != 0 )
				continue;

			// Reserved before returning, so a later call cannot take the same seat.
			this.busyBit |= index;

			RoutineParam routineParam = new RoutineParam();
			routineParam.index = i;

			return ( CreateParam( CharacterState.Decoparts_NyankoCar, routineParam ) );
		}

		return ( null );
	}

	public void Finish( int index )
	{
		// The & 31 keeps the shift count in 0 to 31; for example, index 2 clears bit 0b100.
		busyBit &= ~( 1 << ( index & 31 ) );
	}
}
