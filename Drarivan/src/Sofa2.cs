/*
 * Runs a seat decoration whose seats are claimed as bits in m_Used, with each seat taking its
 * action type and path from routeParam. IsUsable tries the seats in shuffled order, claims the
 * first free one within reach and records the character. Finish releases the seat and the
 * character. Clear wipes all state on Awake, on a position or turn change, when the last seat
 * frees, and on every frame where objManager.IsFixed() returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sofa2 : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
	};

	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	};

	public enum ActionType
	{
		SIT,
		LAG,
		NUM
	};

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;

	int m_Used;
	int m_PrevUsed;
	float m_WaitTime;
	float m_WaitTimeMax;
	List< Character > m_CharaList = new List< Character >();

	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
		m_CharaList.Clear();
	}

	public bool IsActive( int index )
	{
		return ( m_Used & ( 1 << index ) ) != 0;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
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

	public void Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;

		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}

		if( m_Used == 0 )
		{
			Clear();
		}
	}

	protected override Param IsUsable( Character chara )
	{
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		// 使用順をシャッフル
		int[] order = new int[ entryPoints.Length ];
		for( int i = 0; i < entryPoints.Length; i++ ) order[ i ] = i;
		// Each position is swapped with a random position across the whole array, so when several
		// free seats are in reach, which one is taken varies.
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			int j = Random.Range( 0, entryPoints.Length );
			int tmp = order[ i ];
			order[ i ] = order[ j ];
			order[ j ] = tmp;
		}

		for( int n = 0; n < entryPoints.Length; n++ )
		{
			int i = order[ n ];
			Vector3 entry = RevisionTurn( entryPoints[ i ] );
			int flag = 1 << i;
			if( ( flag & m_Used ) != 0 ) continue;

			Vector3 diff = entry - charaPos;
			// Only x and y count, with a limit of 2 units (4 squared). A free seat out of reach
			// is skipped, so a later one in range can still be taken.
			if( new Vector2( diff.x, diff.y ).sqrMagnitude > 4.0f ) continue;

			m_Used |= flag;

			var route = new RoutineParam();
			route.actionType = routeParam[ i ].type;
			route.index = i;
			route.useFlag = flag;
			// Unlike the distance check above, this converts the unturned entry point.
			route.entryPoint = TransformPoint( entryPoints[ i ] );
			// The RouteParam is shared with the serialized routeParam array, not copied.
			route.param = routeParam[ i ];

			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara );
			}

			return CreateParam( CharacterState.Decoparts_Sofa2, route );
		}
		return null;
	}

	public override void TapAction()
	{
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();

		if( !objManager.IsFixed() )
		{
			Clear();
		}
	}
}
