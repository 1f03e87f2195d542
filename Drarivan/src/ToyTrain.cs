/*
 * A toy train decoration with several seats, tracked as one bit per entry point in m_Used.
 * IsUsable claims the first free seat whose entry point is near the character in X and Y. Finish
 * frees a seat and stops the animation and BGM once the last seat is empty. Moving or turning the
 * train clears every seat.
 */
using UnityEngine;

public class ToyTrain : DecopartsManager {

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 movePoint;
		public Vector3 endPoint;
		public int index;
		public int useFlag;
	}

	// 出入りで可能な場所(前提にワールド座標なら腰を下す、ローカルならそこから座標へ)
	[SerializeField]private Vector3[] m_entryPoints;
	[SerializeField]private Vector3[] m_movePoints;
	[SerializeField]private Vector3[] m_endPoints;
	[SerializeField]private SequencialAnime m_anime;

	/// <summary>
	/// Bit i is set while seat i is taken.
	/// </summary>
	private int		m_Used;
	private int		m_PrevUsed;

	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_entryPoints );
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
	public void Finish( int index )
	{
		// index % 32 keeps the shift within an int; for example, index 2 clears bit value 4.
		m_Used &= ~( 1 << ( index % 32 ) );
		if( m_Used == 0 ) {
			m_anime.Stop( true );
			StopBGM();
		}
	}
	public void PlayAnime()
	{
		if( m_anime.IsPlaying() == false ) {
			m_anime.Play( 0, true, null );
		}
	}
	public int GetAnimeNo()
	{
		if( m_anime.IsPlaying() == true ) {
			return m_anime.GetCurrentNo();
		}
		return -1;
	}

	public void playBGM()
	{
		PlayBGM( true );
	}

	/// <summary>
	/// Z is ignored, and the squared limit 0.3 allows about 0.55 units; seats are tried in index
	/// order.
	/// </summary>
	protected override Param IsUsable( Character chara )
	{
		Vector3 diff = chara.transform.localPosition - this.transform.localPosition;
		for( int  i = 0; i < m_entryPoints.Length; i++) {
			Vector3 entryPos = RevisionTurn( m_entryPoints[i] );
			int useFlag = ( 1 << i );
			if( ( useFlag & m_Used ) != 0 ) {
				continue;
			}
			Vector3 sub = entryPos - diff;
			float sqrMag = new Vector2( sub.x, sub.y ).sqrMagnitude;
			if( sqrMag > 0.3f ) {
				continue;
			}
			m_Used |= useFlag;
			RoutineParam prm = new RoutineParam();
			prm.index = i;
			prm.useFlag = useFlag;
			// Route points are converted with TransformPoint from the stored points rather than
			// the turn-adjusted ones used in the distance check.
			prm.entryPoint	= TransformPoint( m_entryPoints[i] );
			prm.movePoint	= TransformPoint( m_movePoints[i] );
			prm.endPoint	= TransformPoint( m_endPoints[i] );
			return CreateParam( CharacterState.Decoparts_ToyTrain, prm );
		}
		return null;
	}
}
