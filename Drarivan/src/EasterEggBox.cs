/*
 * Hands out the egg box's entry points to characters, one character per point. IsUsable reserves a
 * free, nearby entry by setting its bit in m_Used and returns a routine parameter carrying the IN
 * route; Finish clears the bit and drops the character from the list. Clear wipes all reservations
 * and the list on Awake, on position or turn changes, and on every Update while objManager is not
 * fixed.
 */
using UnityEngine;
using System.Collections.Generic;

// 卵箱
public class EasterEggBox : DecopartsManager
{
	public enum ActionType
	{
		IN,

		NUM
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;	// 入り口座標
		public Vector3 actionPoint;	// 出口座標

		public ActionType	actionType;
		public int index;
		public int	useFlag;			// 入り口座標で使用するフラグ
		public RouteParam param;		// テーブル
	}

	[System.Serializable]		
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}	

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;

	private List<Character> m_CharaList = new List<Character>();
	/// <summary>
	/// Bit i set means entry point i is reserved; for example, entries 0 and 2 in use give 5.
	/// </summary>
	int m_Used;						// 使用している座標
	int m_PrevUsed;					// 一つ前に使用した座標
	float m_WaitTime;				// 待機時間
	float m_WaitTimeMax;			// 待機時間最大値
	
	// 淡々とお片付けしてるのを変えるには個別で
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();
	}

	public RouteParam GetRouteParam( ActionType type )
	{
		// Returns the first route whose type matches, or null if none does.
		for( int i = 0; i < routeParam.Length; i ++ )
		{
			if( routeParam[i].type == type )
			{
				return routeParam[i];
			}
		}
		return null;
	}

	public bool IsActive( int index )
	{
		if( (m_Used & (1 << index )) != 0 )
		{
			return true;
		}
		return false;
	}

	// エントリポイント
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints);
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

	public void Finish( int useFlag, Character chara, int index = -1 )
	{
		// Clears every bit set in useFlag, so one call can release several entries; bits outside
		// useFlag stay unchanged.
		m_Used &= ~useFlag;
		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < entryPoints.Length; i ++ )
		{
			int index = i;
			
			Vector3 entryPoint = RevisionTurn( entryPoints[index] );
			
			int value = 1 << index;
			if( (value & m_Used) != 0 )
			{
				continue;
			}
			
			// The Vector2 cast drops z, so only x and y count; the 4.0 limit on the squared
			// distance means a radius of 2 units.
			float distance = ((Vector2)(entryPoint - charaPos)).sqrMagnitude;
			if( distance > 4.0f )
			{
				// An entry that is too far is skipped, and later free entries are still tried
				// for this character.
				continue;
			}
			
			m_Used |= value;
			
			RoutineParam routineParam = new RoutineParam();
			routineParam.actionType = ActionType.IN;
			routineParam.index			= index;
			routineParam.useFlag 		= value;
			// Unlike the distance check, the stored point is the raw table entry passed through
			// TransformPoint rather than through RevisionTurn.
			routineParam.entryPoint  	= TransformPoint( entryPoints[index] );
			routineParam.param			= GetRouteParam( routineParam.actionType );
			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_EasterEggBox, routineParam );
		}
		return null;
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
