/*
 * Runs a fish tank decoration with several entry points that characters claim one at a time, plus
 * fish that swim between two points on their own. Claims are bits in m_Used: IsUsable tries the
 * points in shuffled order and takes the first free one within reach, and Finish clears the bit
 * again. Each fish has a timer in Update that replays its move clip, and a looping coroutine that
 * carries it out and back with clip and facing changes. Clear resets claims, timers, coroutines,
 * fish positions and facings; it runs in Awake, on a position or turn change, and every frame
 * while the tank is not fixed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class AquariumBigTank : DecopartsManager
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
	public Vector3[]		fishEndPosition;
	public int[]			fishKind;	//	0になると炎、1になるとハート魚
	/// <summary>
	/// One bit per entry point index, so bit n set means entry point n is claimed; for example, 5
	/// (binary 101) means points 0 and 2 are taken.
	/// </summary>
	private int				m_Used;
	private int				m_PrevUsed;
	private	float			m_WaitTime = 0;
	private	float			m_WaitTimeMax = 0;
	private List<Character>	m_CharaList = new List<Character>();
	private float[]			m_FishWaitTime;
	private Coroutine[]		m_FishCoroutine;
	/// <summary>
	/// Home local positions captured in Awake before any movement; Clear and the coroutines turn
	/// these with RevisionTurn instead of reading the fish's current position.
	/// </summary>
	private Vector3[]		m_FishPosition;
	private GameObject[]	m_FishObject;
	private	bool[]			m_FishDirection;
	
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
				fishAnimation[i].Play( "AQUARIUMBIGTANK_Wait" );
			}
		}
		
		m_FishWaitTime = new float[fishAnimation.Length];
		for( int i=0; i<m_FishWaitTime.Length; i++ )
		{
			m_FishWaitTime[i] = Random.Range( 2.0f, 5.0f );
		}
		
		// Running swims are stopped and the array is refilled with nulls, so Update starts fresh
		// coroutines from the newly turned positions on its next fixed frame.
		if( m_FishCoroutine != null )
		{
			for( int i=0; i<m_FishCoroutine.Length; i++ )
			{
				if( m_FishCoroutine[i] != null )
				{
					StopCoroutine( m_FishCoroutine[i] );
					m_FishCoroutine[i] = null;
				}
			}
		}
		
		m_FishCoroutine = new Coroutine[m_FishWaitTime.Length];
		for( int i=0; i<m_FishObject.Length; i++ )
		{
			// Puts each fish back at home and sets its facing. When the layout is not turned, a
			// flipped sprite gets a negative x scale, and a turned layout reverses the sign. This
			// is the same facing FishCoroutine restores after each return trip.
			m_FishObject[i].transform.localPosition = RevisionTurn( m_FishPosition[i] );
			
			exSprite	sp = fishAnimation[i].GetComponent<exSprite>();
			if( sp != null )
			{
				Vector2	scale = sp.scale;
				
				if( IsTurned() == false )
				{
					if( m_FishDirection[i] == true )
					{
						scale.x	= -Mathf.Abs( scale.x );
					}
					else
					{
						scale.x	=  Mathf.Abs( scale.x );
					}
				}
				else
				{
					if( m_FishDirection[i] == true )
					{
						scale.x	=  Mathf.Abs( scale.x );
					}
					else
					{
						scale.x	= -Mathf.Abs( scale.x );
					}
				}
				
				sp.scale = scale;
			}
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
		// Each fish object is the parent of its Animation's object, and all three per-fish arrays
		// must exist before Clear runs at the end of Awake.
		m_FishObject	= new GameObject[fishAnimation.Length];
		for( int i=0; i<m_FishObject.Length; i++ )
		{
			m_FishObject[i]	= fishAnimation[i].transform.parent.gameObject;
		}
		
		m_FishPosition	= new Vector3[m_FishObject.Length];
		for( int i=0; i<m_FishObject.Length; i++ )
		{
			m_FishPosition[i]	= m_FishObject[i].transform.localPosition ;
		}
		
		m_FishDirection	= new bool[m_FishObject.Length];
		for( int i=0; i<fishAnimation.Length; i++ )
		{
			exSprite	sp = fishAnimation[i].GetComponent<exSprite>();
			if( sp != null )
			{
				m_FishDirection[i]	= sp.isHFlipped;
			}
		}
		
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
	
	/// <summary>
	/// Clears every bit set in useFlag, normally the single bit IsUsable handed out, and drops the
	/// character from the list.
	/// </summary>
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
		// Swaps each slot with a random one, so free points are tried in a random order rather
		// than always starting from index 0.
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
			
			// Distance is measured in x and y only, and the check compares squared lengths against
			// 2.0f * 2.0f: a point 2 units away still qualifies, but one 2.1 units away does not.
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
			// routeParam is read with the same entry index, so it must be at least as long as
			// entryPoints.
			p.actionType	= routeParam[ind].type;
			p.index			= ind;
			p.useFlag		= flag;
			p.entryPoint	= TransformPoint( entryPoints[ind] );
			p.param			= routeParam[ind];
			
			if( !m_CharaList.Contains( chara ) ) { m_CharaList.Add( chara ); }
			
			return( CreateParam( CharacterState.Decoparts_AquariumBigTank, p ) );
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
		
		// While the tank is being placed it is reset every frame, so the fish stay at home and no
		// claim survives.
		if( objManager.IsFixed() == false )
		{
			Clear();
			return;
		}
		
		for( int i=0; i<m_FishWaitTime.Length; i++ )
		{
			m_FishWaitTime[i] -= Time.deltaTime;
			if( m_FishWaitTime[i] <= 0.0f )
			{
				fishAnimation[i].gameObject.SetActive( false );
				fishAnimation[i].Stop( "AQUARIUMBIGTANK_Move" );
				fishAnimation[i].Stop( "AQUARIUMBIGTANK_Wait" );
				fishAnimation[i].gameObject.SetActive( true  );
				fishAnimation[i].Play( "AQUARIUMBIGTANK_Move" );
				m_FishWaitTime[i] = Random.Range( 2.0f, 5.0f );
			}
		}
		
		for( int i=0; i<m_FishCoroutine.Length; i++ )
		{
			if( m_FishCoroutine[i] == null )
			{
				// A fishKind of 0 or less picks the first clip pair and anything higher picks the
				// second; fishKind and fishEndPosition are indexed per fish, like fishAnimation.
				if( fishKind[i] <= 0 )
				{
					m_FishCoroutine[i] = StartCoroutine( FishCoroutine( m_FishObject[i], fishAnimation[i], RevisionTurn(m_FishPosition[i]), RevisionTurn(fishEndPosition[i]), m_FishDirection[i],
					                                                   "AQUARIUMBIGTANK_Fish1_1", "AQUARIUMBIGTANK_Fish1_2" ) );
				}
				else
				{
					m_FishCoroutine[i] = StartCoroutine( FishCoroutine( m_FishObject[i], fishAnimation[i], RevisionTurn(m_FishPosition[i]), RevisionTurn(fishEndPosition[i]), m_FishDirection[i],
					                                                   "AQUARIUMBIGTANK_Fish2_1", "AQUARIUMBIGTANK_Fish2_2" ) );
				}
			}
		}
	}
	
	private IEnumerator FishCoroutine( GameObject obj, Animation anim, Vector3 start, Vector3 end, bool flip, string anim1Name, string anim2Name )
	{
		exSprite	sprite		= anim.GetComponent<exSprite>();
		exSpriteAnimation	spriteAnim	= anim.GetComponent<exSpriteAnimation>();
		
		start.z	= obj.transform.localPosition.z;
		end.z	= obj.transform.localPosition.z;
		
		//	反転を使っている場合、こっちも反転する
		if( IsTurned() == true )
		{
			// In a turned layout the facing is inverted once here, to match the sign choice Clear
			// makes.
			if( flip == true )
			{
				flip = false;
			}
			else
			{
				flip = true;
			}
		}
		while( true )
		{
			bool	isLoop	= true;
			float	time	= 0.0f;
			float	max;
			
			// Travel takes 2 seconds per unit of x-y distance in each direction; for example,
			// points 1.5 apart give 3 seconds out and 3 back.
			max = Vector2.Distance(start, end) * 2.0f;
			
			if( spriteAnim != null )
			{
				// The first clip is chosen when the coming leg moves downward (start above end),
				// and the second clip otherwise.
				spriteAnim.Stop();
				if( start.y - end.y > 0.0f )
					spriteAnim.Play(anim1Name);
				else
					spriteAnim.Play(anim2Name);
			}
			
			//	待機時間
			time	= Random.Range( 3.0f, 5.0f );
			
			while( time > 0.0f )
			{
				time -= Time.deltaTime;
				yield return( null );
			}
			
			if( spriteAnim != null )
			{
				spriteAnim.Stop();
				if( start.y - end.y > 0.0f )
					spriteAnim.Play(anim1Name);
				else
					spriteAnim.Play(anim2Name);
			}
			
			time	= 0.0f;
			while( isLoop == true )
			{
				time += Time.deltaTime;
				
				if( time >= max )
				{
					time = max;
					isLoop = false;
				}
				
				// Vector3.Slerp interpolates the positions as vectors from the parent's origin, so
				// when start and end point in different directions the fish moves along an arc
				// rather than a straight line.
				obj.transform.localPosition = Vector3.Slerp( start, end, time/max );
				
				yield return( null );
			}
			
			if( spriteAnim != null )
			{
				spriteAnim.Stop();
				if( start.y - end.y > 0.0f )
					spriteAnim.Play(anim1Name);
				else
					spriteAnim.Play(anim2Name);
			}
			
			//	待機時間
			time	= Random.Range( 3.0f, 5.0f );
			
			while( time > 0.0f )
			{
				time -= Time.deltaTime;
				yield return( null );
			}
			
			//	鑑賞用
			if( sprite != null )
			{
				Vector2	scale = sprite.scale;
				// The facing for the return leg has the opposite sign to the home facing that
				// Clear sets.
				if( flip == true )
				{
					scale.x	 =  Mathf.Abs( scale.x );
				}
				else
				{
					scale.x	 = -Mathf.Abs( scale.x );
				}
				sprite.scale = scale;
			}
			
			if( spriteAnim != null )
			{
				spriteAnim.Stop();
				// The return leg runs from end to start, so this test also picks the first clip
				// for downward motion.
				if( end.y - start.y > 0.0f )
					spriteAnim.Play(anim1Name);
				else
					spriteAnim.Play(anim2Name);
			}
			
			isLoop	= true;
			time	= max;
			while( isLoop == true )
			{
				time -= Time.deltaTime;
				
				if( time <= 0.0f )
				{
					time = 0.0f;
					isLoop = false;
				}
				
				obj.transform.localPosition = Vector3.Slerp( start, end, time/max );
				
				yield return( null );
			}
			
			//	鑑賞用
			if( sprite != null )
			{
				Vector2	scale = sprite.scale;
				// Restores the home facing that Clear sets before the next cycle begins.
				if( flip == true )
				{
					scale.x	 = -Mathf.Abs( scale.x );
				}
				else
				{
					scale.x	 =  Mathf.Abs( scale.x );
				}
				sprite.scale = scale;
			}
			yield return( null );
		}
	}
}
