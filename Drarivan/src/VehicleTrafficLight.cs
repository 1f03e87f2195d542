/*
 * Manages a traffic light whose coroutine cycles the red, green and yellow signal objects while
 * characters cross. IsUsable counts each character it admits. All the busy checks report occupied
 * while that count is nonzero. Finish clears the count for everyone at once.
 */
using UnityEngine;
using System.Collections;

public class VehicleTrafficLight : DecopartsManager
{
	// 描画情報
	public class RoutineParam
	{
		public Vector3 entryPoint;		// 入場地点
		public Vector3 endPoint;		// 退場地点
	};

	[SerializeField]
	Vector3[] m_entryPoints;
	[SerializeField]
	Vector3[] m_endPoints;
	[SerializeField]
	GameObject m_signalRed;
	[SerializeField]
	GameObject m_signalYellow;
	[SerializeField]
	GameObject m_signalGreen;

	int m_useCnt;
	/// <summary>
	/// Index into the signal order red, green, yellow; it starts at 0, so the light opens on red.
	/// </summary>
	int m_stateNo;

	public bool IsGreen()
	{
		return m_stateNo == 1;
	}

	protected override void Awake()
	{
		base.Awake();

		m_useCnt = 0;
		// The coroutine is started by its name string, so renaming UpdateTraffic breaks this call
		// without a compile error.
		StartCoroutine( "UpdateTraffic" );
	}


	/// <summary>
	/// 使用中ならtrue
	/// </summary>
	/// <returns>The busy.</returns>
	public override bool IsBusy()
	{
		return m_useCnt != 0;
	}
	/// <summary>
	/// 全ての敷物の状態を見て、全て使用中ならtrue
	/// </summary>
	/// <returns>The all busy.</returns>
	public override bool IsAllBusy()
	{
		return m_useCnt != 0;
	}
	/// <summary>
	/// 指定番地にあるエントリーポイントが使用中か否か
	/// </summary>
	/// <returns>The busy.</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// While anyone is crossing the whole light is occupied, so every entry point is busy.
		return m_useCnt != 0;
	}
	/// <summary>
	/// エントリーポイントを取得
	/// </summary>
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn( m_entryPoints );
	}
	/// <summary>
	/// 終了
	/// </summary>
	public void Finish(){
		// Resets the whole count rather than decrementing it, so one call frees the light for
		// every crosser.
		m_useCnt = 0;
	}

	protected override Param IsUsable( Character chara )
	{
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		if( IsAllBusy() )
		{
			return null;
		}
		// 距離比較
		for( int i = 0; i < m_entryPoints.Length; i++ )
		{
			Vector3 entryPos = RevisionTurn( m_entryPoints[ i ] );
			// Only x and y are compared, so any z difference between the character and the entry
			// point is ignored.
			Vector2 distance = new Vector2( entryPos.x, entryPos.y ) - new Vector2( pos.x, pos.y );
			if( distance.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			m_useCnt++;

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPos;
			// End points pair with entry points by index, so m_endPoints needs at least as many
			// entries as m_entryPoints.
			param.endPoint = RevisionTurn( m_endPoints[ i ] );
			return CreateParam( CharacterState.Decoparts_VehicleTrafficLight, param );
		}
		return null;
	}

	private IEnumerator UpdateTraffic() {
		float[] times = new float[] { 15f, 15f, 3f }; //信号の点灯時間
		GameObject[] signals = {m_signalRed, m_signalGreen, m_signalYellow };

		float time = times[0];
		signals[ m_stateNo ].SetActive( true );

		while(true)
		{
			if (time <= 0) {
				signals[ m_stateNo ].SetActive( false );

				// Steps from 0 red for 15s to 1 green for 15s to 2 yellow for 3s, then wraps back
				// to red; IsGreen tests for state 1.
				m_stateNo = ( m_stateNo + 1 ) % 3;
				time = times[ m_stateNo ];

				signals[ m_stateNo ].SetActive( true );
			}

			yield return null;
			// Time is reduced after the frame yield, so a switch happens on the first frame where
			// the remaining time has reached zero or below.
			time -= Time.deltaTime;
		}
	}
}
