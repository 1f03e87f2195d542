/*
 * Lets characters use a sphinx decoration at one of several entry points. IsUsable tries the
 * points in shuffled order and claims the first free one within reach by setting its bit in
 * m_Used. It hands the character that point's route param. Finish releases the bit, and Clear
 * drops every claim on Awake, on a position or turn change, each frame the part is not fixed, and
 * once the last point is freed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MuseumSphinx : DecopartsManager
{
	public enum ActionType
	{
		SIT ,
		GLAD ,
		NUM ,
	}

	public Vector3[] entryPoints = null;
	/// <summary>
	/// routeParam[i] belongs to entryPoints[i], so it needs at least as many entries; the action
	/// type is taken from it.
	/// </summary>
	public RouteParam[] routeParam = null;

	[Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index; //for need
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
	}
	List<Character> m_CharaList = new List<Character>();

	int m_Used = 0;
	int m_PrevUsed = 0;

	float m_WaitTime = 0;
	float m_WaitTimeMax = 0;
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
		if( ( m_Used & ( 1 << index ) ) != 0 )
		{
			return true;
		}
		return false;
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
	protected override void OnChangeTurn ()
	{
		Clear();
	}
	/// <summary>
	/// Clear here only empties the list and leaves characters where they are.
	/// </summary>
	public void Finish( int useFlag , Character chara , int index )
	{
		m_Used &= ~useFlag;
		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove(chara);
		}
		if( m_Used == 0 )
		{
			Clear();
		}
	}

	protected override Param IsUsable( Character chara )
	{
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		int[] order = new int[entryPoints.Length];
		for(int i = 0 ; i < entryPoints.Length ; i++ )
		{
			order[i] = i;
		}
		// Swaps each position with a random one, which changes which point within reach is claimed
		// first; for example, three points may be tried as [2, 0, 1].
		for(int i = 0 ; i < entryPoints.Length ; i++ )
		{
			int rnd = UnityEngine.Random.Range(0,entryPoints.Length);
			int temp = order[i];
			order[i] = order[rnd];
			order[rnd] = temp;
		}

		for( int j = 0 ; j < entryPoints.Length ; j++ )
		{
			int i = order[j];
			Vector3 point = RevisionTurn( entryPoints[i] );
			int flag = ( 1 << i );
			if( ( flag & m_Used ) != 0 )
			{
				continue;
			}
			float sqlen = ( new Vector2( ( point - pos ).x , ( point - pos ).y ) ).sqrMagnitude;
			// 30 is a squared XY distance, about 5.48 units. A free point out of reach is skipped.
			if( sqlen > 30 )
			{
				continue;
			}
			m_Used |= flag;
			RoutineParam param = new RoutineParam();
			param.actionType = routeParam[i].type;
			param.index = i;
			param.useFlag = flag;
			param.entryPoint = TransformPoint( entryPoints[i] );
			param.param = routeParam[i];
			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add(chara);
			}
			return CreateParam( CharacterState.Decoparts_MuseumSphinx , param );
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
			return;
		}
	}

}
