/*
 * Manages a table where characters eat, wait for food or sulk, with each entry point a seat
 * tracked as one bit in sits. IsUsable gives the first free seat near the character and sets its
 * bit; the seat index chooses the mode, ChangeUseMask later moves a waiting character onto its
 * food seat, and Finish frees a seat. Indices 0 and 1 are eating seats with food, 2 and 3 waiting
 * seats, 4 and 5 angry seats.
 */
using UnityEngine;
using System.Collections.Generic;

// チャーシュー用
public class EatBesideTable : DecopartsManager
{
	[System.Serializable]
	public class Food
	{
		public Animation animation;
		public string AppearAnimName;		// アピールアニメ（出現～アイドル）
		public string VanishAnimName;
		public string[] EatAnimNames;		// 咀嚼アニメ名
		public GameObject shadow;
	}

	public class RoutineParam
	{
		public int useMask;

		public int nextUseMask;

		public int index;						// 下の３つのポイントの種類
		public int nextIndex;					// 下の３つのポイントの種類

		public Vector3 entryPoint;				// 入り口座標
		public Vector3 eatPoint;				// 食事座標
		public Vector3 stayPoint;				// 食べ終わった後の座標

		public Food food;						// 食べ物データへの参照

		public bool isEatMode;					// 食事モード
		public bool isWaitAndEatMode;			// 食いしん坊が自分の分を食べ終わって物欲しそうにスタンバイしてた後既に他の奴が食事してる時はここに来ます
		public bool isAngryMode;				// 物欲しそうにしてる時に既に食事してる奴が居たらここに来ます

		public ObjectManager objManager;

		public float minEatInterval;
		public float maxEatInterval;
	}

	public Vector3[]	EntryPoints;
	public Vector3[]	EatPoints;				// 食事座標
	public Vector3[]	EnvyPoints;				// 物欲しそうな座標

	[SerializeField]	public Food[]	m_Foods;	// 食い物
	
	[SerializeField]	private float	m_MinEatInterval;
	[SerializeField]	private float	m_MaxEatInterval;

	// これで↓１つの座席分
	private int	sits	= 0;

	private static readonly List<int>	EAT_MODE_INDEX	= new List<int> { 0, 1 };
	private static readonly List<int>	WAIT_AND_EAT_MODE_INDEX	= new List<int> { 2, 3 };
	private static readonly List<int>	ANGRY_MODE_INDEX	= new List<int> { 4, 5 };

	// たべまーす以外の子に対応するたべまーすの値
	private static readonly Dictionary<int, int>	TO_EAT_MODE_INDEX = new Dictionary<int, int>()
	{
		{ WAIT_AND_EAT_MODE_INDEX[0],	EAT_MODE_INDEX[0] },
		{ WAIT_AND_EAT_MODE_INDEX[1],	EAT_MODE_INDEX[1] },
		{ ANGRY_MODE_INDEX[0],	EAT_MODE_INDEX[0] },
		{ ANGRY_MODE_INDEX[1],	EAT_MODE_INDEX[1] }
	};


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( EntryPoints );
	}
	
	public override bool IsBusy () // 食事中
	{
		return ( sits != 0 );
	}

	public override bool IsAllBusy () // 全ての席が埋まってるか
	{
		// For n entry points the mask has the low n bits set; six points give 63, so all six seats
		// must be taken.
		int	all = ( 1 << EntryPoints.Length ) - 1;

		return (sits & all) == all;
	}

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return ( sits & (1 << entryPointIndex) ) != 0;
	}
	
	public override bool IsPlayingAnimation ()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	public bool	IsMeat0Eaten()
	{
		// True while the first eating seat is reserved.
		return IsBusyByEntryPoint( EAT_MODE_INDEX[0] );
	}

	public bool	IsMeat1Eaten()
	{
		return IsBusyByEntryPoint( EAT_MODE_INDEX[1] );
	}

	public void ChangeUseMask( int nowUseMask, int nextUseMask )
	{
		// Releases the current seat before claiming the next one; a waiting character at seat 2
		// passes masks 4 and 1.
		sits &= ~nowUseMask;
		sits |= nextUseMask;
	}

	public void Finish( int useMask )
	{
		sits &= ~useMask;
	}

	// このmanagerがcharaを受け付けるか
	protected override DecopartsManager.Param IsUsable ( Character chara )
	{
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < EntryPoints.Length; ++i )
		{
			Vector3 entryPoint = RevisionTurn( EntryPoints[i] );

			int useMask = 1 << i;
			if( (sits & useMask) != 0 )
			{
				continue;
			}
			
			if( (entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			Debug.Log( "@@@ " + i );

			// 所定の位置から入れる場合

			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint  		= entryPoint;
			routineParam.useMask			= useMask;
			routineParam.index				= i;
			routineParam.objManager			= this.objManager;
			routineParam.minEatInterval		= m_MinEatInterval;
			routineParam.maxEatInterval		= m_MaxEatInterval;

			if( EAT_MODE_INDEX.Contains( i ) )
			{
				routineParam.isEatMode		= true;

				routineParam.food			= m_Foods[i];
				routineParam.eatPoint		= RevisionTurn( EatPoints[i] );
			}
			else if( WAIT_AND_EAT_MODE_INDEX.Contains( i ) )
			{
				// Waiting seats 2 and 3 map to eating seats 0 and 1, whose food and eat point they
				// use; the seat's own bit stays reserved until ChangeUseMask.
				int	nextIndex		= TO_EAT_MODE_INDEX[i];
				routineParam.nextIndex		= nextIndex;
				routineParam.nextUseMask	= 1 << nextIndex;
				routineParam.isWaitAndEatMode	= true;

				routineParam.food			= m_Foods[nextIndex];
				routineParam.eatPoint		= RevisionTurn( EatPoints[nextIndex] );
				// Envy points are indexed after the eat points: with two eat points, seat 2 uses
				// EnvyPoints[0] and seat 5 uses EnvyPoints[3].
				routineParam.stayPoint		= RevisionTurn( EnvyPoints[i - EatPoints.Length] );
			}
			else
			{
				// Every other seat is treated as angry and must be a key of TO_EAT_MODE_INDEX, so
				// only seats 4 and 5 work here; no food, eat point or next mask is set.
				int	nextIndex		= TO_EAT_MODE_INDEX[i];
				routineParam.nextIndex		= nextIndex;
				routineParam.isAngryMode		= true;

				routineParam.stayPoint		= RevisionTurn( EnvyPoints[i - EatPoints.Length] );
			}

			sits |= routineParam.useMask;

			return CreateParam( CharacterState.Decoparts_EatBesideTable, routineParam );
		}

		return null;
	}
}
