/*
 * Runs a smaller fish tank decoration with the same claim scheme as the big tank. IsUsable tries
 * entry points in shuffled order and claims the first free one within 2 units as a bit in m_Used,
 * and Finish clears that bit. The fish here only replay a move clip each time their randomized
 * timer runs out. Clear resets claims and timers in Awake, on a position or turn change, and every
 * frame while the tank is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;
public class AquariumSmallTank : DecopartsManager
{

	public	enum	ActionType
	{
		BACK_LEFT	= 0,
		BACK_RIGHT	,
		FRONT_LEFT	,
		FRONT_RIGHT	,
		NUM			,
	};


	[System.Serializable]
	public class	RouteParam
	{
		public	ActionType		type;
		public Vector3[]		path;
		public int				index;
	}

	public class	RoutineParam
	{
		public	Vector3		entryPoint;			//	構え状態の位置
		public Vector3		actionPoint;		//	活動位置
		public ActionType	actionType;
		public	int			index;				//	オブジェクトインデックス
		public	int			useFlag;			//	使用中フラグ
		public RouteParam	param;
	}


	public Vector3[]		entryPoints;
	public RouteParam[]		routeParam;
	public Animation[]		fishAnimation;
	/// <summary>
	/// Bit n set means entry point n is claimed; IsUsable sets the bit and Finish clears it.
	/// </summary>
	private int				m_Used;
	private int				m_PrevUsed;
	private	float			m_WaitTime = 0;
	private	float			m_WaitTimeMax = 0;
	private List<Character>	m_CharaList = new List<Character>();
	private float[]			m_FishWaitTime;

	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
		m_CharaList.Clear();

		for( int i=0; i<fishAnimation.Length; i++ )
		{
			if( fishAnimation[i] != null )
			{
				fishAnimation[i].Play( "AQUARIUMSMALLTANK_Wait" );
			}
		}

		// A new array is allocated on every reset, holding one timer of 2 to 5 seconds per fish.
		m_FishWaitTime = new float[fishAnimation.Length];
		for( int i=0; i<m_FishWaitTime.Length; i++ )
		{
			m_FishWaitTime[i] = Random.Range( 2.0f, 5.0f );
		}
	}

	public RouteParam GetRouteParam( ActionType type )
	{
		for( int i=0; i<routeParam.Length; i++ )
		{
			if( routeParam[i].type == type )
				return( routeParam[i] );
		}
		return( null );
	}

	/// <summary>
	/// Tests the claim bit for an entry index; for example, index 3 checks the bit with value 8.
	/// </summary>
	public bool	IsActive( int index )
	{
		if( ( m_Used & ( 1 << index ) ) != 0 )
			return( true );
		
		return( false );
	}
	public override UnityEngine.Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	protected override void Awake ()
	{
		base.Awake();
		Clear();
	}

	protected override void OnChangePosition ()
	{
		Clear();
	}

	protected override void OnChangeTurn ()
	{
		Clear();
	}

	public void	Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;
		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}
	}

	protected override Param IsUsable( Character chara )
	{
		int[]	index = new int[entryPoints.Length];
		int i;
		for( i=0; i<entryPoints.Length; i++ )
		{
			index[i] = i;
		}

		int	n;
		int	j,k;
		for( n=0; n<entryPoints.Length; n++ )
		{
			j = Random.Range( 0, entryPoints.Length );
			k = index[n];	index[n] = index[j];	index[j] = k;
		}

		//	キャラからのベクトル
		Vector3	charaVector = chara.transform.localPosition - this.transform.localPosition;

		for( int ii=0; ii<entryPoints.Length; ii++ )
		{
			int	ind = index[ii];

			Vector3	entry = RevisionTurn( entryPoints[ind] );

			// Each entry owns one bit. Reach is then measured in x and y only, and a squared limit
			// of 4 means a point within 2 units qualifies.
			int	flag	= 1 << ind;

			//	使用中
			if( ( flag & m_Used ) != 0 )	continue;

		    //    入口までの距離
		    float distance = (new Vector2( (entry - charaVector).x, (entry - charaVector).y )).sqrMagnitude;
				
		    //	遠すぎる
		    if( distance > 2.0f * 2.0f )
		    {
		    	continue;
		    }

			m_Used |= flag;
			
			//	使用情報の作成
			RoutineParam	p = new RoutineParam();
			// routeParam must line up with entryPoints by index.
			p.actionType	= routeParam[ind].type;
			p.index			= ind;
			p.useFlag		= flag;
			p.entryPoint	= TransformPoint( entryPoints[ind] );
			p.param			= routeParam[ind];

			if( !m_CharaList.Contains( chara ) ) { m_CharaList.Add( chara ); }

			return( CreateParam( CharacterState.Decoparts_AquariumSmallTank, p ) );
		}

		return	null;
	}

	public override void TapAction()
	{
		base.TapAction();
	}
	
	protected override void Update()
	{
		base.Update();

		// Every claim is dropped each frame while the tank is not fixed.
		if( objManager.IsFixed() == false )
		{
			Clear();
			return;
		}

		for( int i=0; i<m_FishWaitTime.Length; i++ )
		{
			m_FishWaitTime[i] -= Time.deltaTime;
			// When a fish's timer expires, both clips are stopped with the object briefly
			// disabled, the move clip is replayed, and a new 2 to 5 second delay is drawn.
			if( m_FishWaitTime[i] <= 0.0f )
			{
				fishAnimation[i].gameObject.SetActive( false );
				fishAnimation[i].Stop( "AQUARIUMSMALLTANK_Move" );
				fishAnimation[i].Stop( "AQUARIUMSMALLTANK_Wait" );
				fishAnimation[i].gameObject.SetActive( true  );
				fishAnimation[i].Play( "AQUARIUMSMALLTANK_Move" );
				m_FishWaitTime[i] = Random.Range( 2.0f, 5.0f );
			}
		}
	}
}
