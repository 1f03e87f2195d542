/*
 * Reserves dresser spots for characters with the bitmask m_Used, one bit per entry index, and
 * records in m_CharaList which characters hold a spot. All reservations are wiped on Awake, when
 * the part is moved or turned, when the last spot is finished, and on every frame while objManager
 * is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Dresser : DecopartsManager
{
	public enum ActionType
	{
		SIT,
		NUM,
	};

	public Vector3[]			entryPoints;

	public RouteParam[]			routeParam;
	private int					m_Used;
	private int					m_PrevUsed;

	private float					m_WaitTime;
	private float					m_WaitTimeMax;

	private List<Character>			m_CharaList = new List<Character>();

	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();
	}

	public bool IsActive( int index )
	{
		if( ( m_Used & ( 1 << index ) ) != 0 ){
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
	protected override void OnChangeTurn()
	{
		Clear();
	}

	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3		actionPoint;
		public ActionType	actionType;
		public int			index;
		public int			useFlag;
		public RouteParam	param;
	}

	[System.Serializable]
	public class RouteParam
	{
		public ActionType	type;
		public Vector3[]	path;
		public int			index;
	}



	public void Finish( int useFlag , Character chara , int index )
	{
		m_Used &= ~useFlag;
		if( m_CharaList.Contains( chara ) ){
			m_CharaList.Remove( chara );
		}
		// Once no spot is taken, Clear also resets the wait times and empties the character list.
		if( m_Used == 0 )
		{
			Clear();
		}
	}

	protected override Param IsUsable( Character chara )
	{
		var charaPosition = chara.transform.localPosition - transform.localPosition;

		var indices = new int[entryPoints.Length];
		for (int i = 0; i < entryPoints.Length; i++) {
			indices [i] = i;
		}

		// Each position is swapped with a random one, so spots are tried in random order instead
		// of always starting at index 0.
		for (int i = 0; i < entryPoints.Length; i++) {
			int rand = UnityEngine.Random.Range (0, entryPoints.Length);
			int tmp = indices [rand];
			indices [rand] = indices [i];
			indices [i] = tmp;
		}

		for( int loop = 0 ; loop < entryPoints.Length ; loop++ ) {
			int i = indices[loop];

			var p = RevisionTurn( entryPoints[i] );

			int useFlag = ( 1 << i );
			if( ( useFlag & m_Used ) != 0 ){
				continue;
			}
			var dist = ( p - charaPosition );
			// Only x and y count; z is ignored.
			var vec = new Vector2( dist.x , ( p - charaPosition ).y );
			var distance = ( vec ).sqrMagnitude;
			// A free spot more than 2 units away (squared distance over 4) is skipped, so a later
			// spot in the shuffle that is closer can still be taken.
			if( distance > 4.0f ){
				continue;
			}

			m_Used |= useFlag;

			var param = new RoutineParam();
			param.actionType = routeParam[i].type;
			param.index = i;
			param.useFlag = useFlag;
			// Unlike p, the entry point passed to the routine goes through TransformPoint using
			// the unturned value.
			param.entryPoint = TransformPoint( entryPoints[i] );
			param.param = routeParam[i];

			if( !m_CharaList.Contains( chara ) ){
				m_CharaList.Add( chara );
			}

			return CreateParam( CharacterState.Decoparts_Dresser , param );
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
		
		// Clearing on every frame drops all reservations for as long as the object is not fixed.
		if( !objManager.IsFixed() ){
			Clear();
			return;
		}
	}

}
