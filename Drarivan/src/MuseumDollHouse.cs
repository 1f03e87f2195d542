/*
 * Runs a two-floor dollhouse decoration that characters can enter and tour between exhibits.
 * IsUsable claims a free entry point near a character by setting its bit in m_Used, and Finish
 * releases that bit. Clear resets every claim, exhibit flag and lock whenever the part moves,
 * turns, is not fixed, or empties. Inside, a caller can pick an exhibit with GetRandomNextAction,
 * get its waypoints from GetRootPath, and hold the floor and stair locks from UpdateRootPathLock
 * during the walk. GetRandomNextAction reads those locks and the exhibit bits set by
 * SetActionFlag, so other characters choose around them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MuseumDollHouse : DecopartsManager
{
	/// <summary>
	/// Values double as bit positions in m_ActionUse, so their order matters: FLOOR1_PANEL1 is bit
	/// 3 (mask 8) and FLOOR2_SPHINX is bit 13 (mask 8192). NUM is what GetRandomNextAction returns
	/// when no exhibit qualifies.
	/// </summary>
	public enum ActionType
	{
		IN,
		EXIT,
		BACK,
		FLOOR1_PANEL1,
		FLOOR1_PANEL2,
		FLOOR1_PANEL3,
		FLOOR1_DINO_1,
		FLOOR1_DINO_2,
		FLOOR1_DINO_3,
		FLOOR2_PAUSE,
		FLOOR2_GENSHI,
		FLOOR2_DOGU,
		FLOOR2_PYRAMID,
		FLOOR2_SPHINX,
		WAIT,
		NUM,
	}

	/// <summary>
	/// Entry point i owns bit 1 &lt;&lt; i of m_Used, so only the first 32 points can get distinct
	/// bits.
	/// </summary>
	public Vector3[] entryPoints = null;
	/// <summary>
	/// Searched by type through GetActionParam. Each entry's floor value, 1 or 2, drives exhibit
	/// choice, locks and path building.
	/// </summary>
	public RouteParam[] routeParam = null;

	/// <summary>
	/// Index 0 is where a floor's routes start, and exhibit getters take a prefix of the array
	/// ending at their target. Floor 1's centre is floor1Points[1] and floor 2's is
	/// floor2Points[3].
	/// </summary>
	public Vector3[] floor1Points = null;
	public Vector3[] floor2Points = null;
	/// <summary>
	/// Used in order after floor1Points[0] for routes that reach floor 2, and in reverse order for
	/// routes that reach floor 1.
	/// </summary>
	public Vector3[] stairPoints = null;

	public Vector3[] waitPoints = null;

	/// <summary>
	/// Inspector data per action. Only type and floor are read in this class.
	/// </summary>
	[Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index; //for need
		public int floor;
	}

	/// <summary>
	/// Characters holding an entry point. Clear moves each one to objManager.m_Coord before
	/// dropping it.
	/// </summary>
	List<Character> m_CharaList = new List<Character>();
	/// <summary>
	/// Filled by AddWaitChara without duplicates, and emptied by Clear.
	/// </summary>
	List<Character> m_WaitCharaList = new List<Character>();
	
	/// <summary>
	/// Bit i stays set while entry point i is claimed. IsAnimationEnable returns false until this
	/// is 0 again.
	/// </summary>
	int m_Used = 0;
	int m_PrevUsed = 0;

	float m_WaitTime = 0;
	float m_WaitTimeMax = 0;
	/// <summary>
	/// One bit per ActionType value, set for exhibits that are currently taken.
	/// </summary>
	int m_ActionUse = 0;
	/// <summary>
	/// Set by UpdateRootPathLock while a route is walked. GetRandomNextAction skips exhibits on a
	/// locked floor or across a locked stair.
	/// </summary>
	bool m_StairLock = false;
	bool m_Floor1Lock = false;
	bool m_Floor2Lock = false;
	/// <summary>
	/// Called on Awake, on a position or turn change, every frame while the object is not fixed,
	/// and when Finish releases the last entry point.
	/// </summary>
	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
		m_ActionUse = 0;
		m_StairLock = false;
		m_Floor1Lock = false;
		m_Floor2Lock = false;
		//キャラを渡すべき場所に動かしておく
		for( int i = 0 ; i < m_CharaList.Count ; i++ )
		{
			m_CharaList[i].SetPositionByCoord(objManager.m_Coord);
		}
		m_CharaList.Clear();
		m_WaitCharaList.Clear();
	}
	/// <summary>
	/// Tests the bit that IsUsable set for this entry point; for example, index 2 tests mask 4.
	/// </summary>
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
	/// useFlag must be the bit handed out in RoutineParam.useFlag. Once no bit remains, Clear also
	/// drops the locks, the exhibit flags and the wait list.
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

	/// <summary>
	/// Distance is measured on X and Y only, between local positions taken relative to this part,
	/// using the entry point as adjusted by RevisionTurn. The bit is set before returning, so no
	/// other character can take that point until Finish runs. Returns null when every point is
	/// taken or out of reach.
	/// </summary>
	protected override Param IsUsable( Character chara )
	{
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0 ; i < entryPoints.Length ; i++ )
		{
			int index = i;
			Vector3 point = RevisionTurn( entryPoints[index] );
			int flag = ( 1 << index );
			if( ( flag & m_Used ) != 0 )
			{
				continue;
			}
			float sqlen = ( new Vector2( ( point - pos ).x , ( point - pos ).y ) ).sqrMagnitude;
			// 30 is a squared length, which is a reach of about 5.48 units. Points are tried in
			// array order, and a free point out of reach is skipped.
			if( sqlen > 30 )
			{
				continue;
			}
			m_Used |= flag;
			RoutineParam param = new RoutineParam();
			param.actionType = ActionType.IN;
			param.index = index;
			param.useFlag = flag;
			param.entryPoint = TransformPoint( entryPoints[index] );
			// Null if no route param of type IN is configured; the value is passed on as it is.
			param.param = GetActionParam(param.actionType);
			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add(chara);
			}
			return CreateParam( CharacterState.Decoparts_MuseumDollHouse , param );
		}
		return null;
	}
	protected override void Update()
	{
		base.Update();

		// While the object is not fixed, every frame wipes all claims and locks.
		if( !objManager.IsFixed() )
		{
			Clear();
			return;
		}
	}
	
	public override bool IsAnimationEnable()
	{
		if( m_Used != 0 )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the first match or null. GetRootPath and UpdateRootPathLock treat null as not being
	/// at an exhibit.
	/// </summary>
	public RouteParam GetActionParam( ActionType type )
	{
		for( int i = 0 ; i < routeParam.Length ; i++ )
		{
			if( routeParam[i].type == type )
			{
				return routeParam[i];
			}
		}
		return null;
	}

	public bool CheckActionUse( ActionType type )
	{
		if( ( m_ActionUse & ( 1 << (int)type ) ) != 0 )
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// floor is the caller's current floor, or -1 before it reaches any exhibit. An exhibit is
	/// dropped if its bit is set in m_ActionUse, if its floor is locked, or if it lies on another
	/// floor while the stair is locked. An exhibit with no route param passes every lock test.
	/// Example: a floor 1 caller with only m_StairLock set keeps the six FLOOR1 actions and loses
	/// the five FLOOR2 ones.
	/// </summary>
	public ActionType GetRandomNextAction( int floor )
	{
		ActionType[] actions = new ActionType[]
		{
			ActionType.FLOOR1_PANEL1 ,
			ActionType.FLOOR1_PANEL2 ,
			ActionType.FLOOR1_PANEL3 ,
			ActionType.FLOOR1_DINO_1 ,
			ActionType.FLOOR1_DINO_2 ,
			ActionType.FLOOR1_DINO_3 ,
			ActionType.FLOOR2_PAUSE ,
			ActionType.FLOOR2_GENSHI ,
			ActionType.FLOOR2_DOGU ,
			ActionType.FLOOR2_PYRAMID ,
			ActionType.FLOOR2_SPHINX ,
		};

		ActionType[] nold = null;

		for( int i = 0 ; i < actions.Length ; i++ )
		{
			if( CheckActionUse( actions[i] ) )
			{
				continue;
			}
			RouteParam param = GetActionParam( actions[i] );
			if( param != null )
			{
				if( param.floor == 1 && m_Floor1Lock )
				{
					continue;
				}
				if( param.floor == 2 && m_Floor2Lock )
				{
					continue;
				}
				if( param.floor != floor && floor != -1 && m_StairLock )
				{
					continue;
				}
				if( param.floor == 2 && floor == -1 )
				{
					if( m_StairLock )
					{
						continue;
					}
					if( m_Floor2Lock )
					{
						continue;
					}
				}
			}
			// Grows the candidate array one slot at a time; it stays null when nothing qualifies.
			if( nold == null )
			{
				nold = new ActionType[1];
			}
			else
			{
				Array.Resize( ref nold , nold.Length + 1 );
			}
			nold[nold.Length -1] = actions[i];
		}


		if( nold == null )
		{
			return ActionType.NUM;
		}
		if( nold.Length <= 0 )
		{
			return ActionType.NUM;
		}
		return nold[UnityEngine.Random.Range(0,nold.Length)];
	}

	/// <summary>
	/// Passing act as false frees the exhibit for GetRandomNextAction again.
	/// </summary>
	public void SetActionFlag( ActionType type , bool act )
	{
		if( act )
		{
			m_ActionUse |= ( 1 << (int)(type) );
		}
		else
		{
			m_ActionUse &= ~( 1 << (int)(type) );
		}
	}

	/// <summary>
	/// Each lock setter also writes the new value to the log through Debug.LogError.
	/// </summary>
	public void SetFloor1Lock( bool act )
	{
		m_Floor1Lock = act;
		Debug.LogError("m_Floor1Lock "+m_Floor1Lock);
	}
	public void SetFloor2Lock( bool act )
	{
		m_Floor2Lock = act;
		Debug.LogError("m_Floor2Lock "+m_Floor2Lock);
	}
	public void SetStairLock( bool act )
	{
		m_StairLock = act;
		Debug.LogError("m_StairLock "+m_StairLock);
	}

	public bool CheckFloor1Lock()
	{
		return m_Floor1Lock;
	}
	public bool CheckFloor2Lock()
	{
		return m_Floor2Lock;
	}
	public bool CheckStairLock()
	{
		return m_StairLock;
	}

	/// <summary>
	/// Each exhibit getter builds its list the same way. With sameFloor it is the floor centre,
	/// then the exhibit point. Otherwise it is every floor point from index 0 up to the exhibit
	/// (index 5 here). GetRootPosition then adds the stair and the reversal as asked.
	/// </summary>
	public Vector3[] GetSphynxPosition( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor2CenterPosition() ,
				floor2Points[5] ,
			};
		}
		else
		{
			points = new Vector3[]
			{
				floor2Points[0] ,
				floor2Points[1] ,
				floor2Points[2] ,
				floor2Points[3] ,
				floor2Points[4] ,
				floor2Points[5] ,
			};
		}

		return GetRootPosition( points , stair , revers , false );
	}
	public Vector3[] GetPyramidPosition( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor2CenterPosition() ,
				floor2Points[4] ,
			};
		}
		else
		{
			points = new Vector3[]
			{
				floor2Points[0] ,
				floor2Points[1] ,
				floor2Points[2] ,
				floor2Points[3] ,
				floor2Points[4] ,
			};
		}

		return GetRootPosition( points , stair , revers , false );
	}
	public Vector3[] GetDoguPosition( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor2CenterPosition() ,
				floor2Points[3] ,
			};
		}
		else
		{
			points = new Vector3[]
			{
				floor2Points[0] ,
				floor2Points[1] ,
				floor2Points[2] ,
				floor2Points[3] ,
			};
		}

		return GetRootPosition( points , stair , revers , false );
	}
	public Vector3[] GetGensiPosition( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor2CenterPosition() ,
				floor2Points[2] ,
			};
		}
		else
		{
			points = new Vector3[]
			{
				floor2Points[0] ,
				floor2Points[1] ,
				floor2Points[2] ,
			};
		}

		return GetRootPosition( points , stair , revers , false );
	}
	public Vector3[] GetPausePosition( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor2CenterPosition() ,
				floor2Points[1] ,
			};
		}
		else
		{
		    points = new Vector3[]
			{
				floor2Points[0] ,
				floor2Points[1] ,
			};
		}

		return GetRootPosition( points , stair , revers , false );
	}
	/// <summary>
	/// Floor 1 getters pass stairRevers as true, so any stair that is added comes first and in
	/// reverse order.
	/// </summary>
	public Vector3[] GetPanel2and3Position( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor1CenterPosition() ,
				floor1Points[3] ,
			};
		}
		else
		{
			points = new Vector3[]
			{
				floor1Points[0] ,
				floor1Points[1] ,
				floor1Points[2] ,
				floor1Points[3] ,
			};
		}

		return GetRootPosition( points , stair , revers , true );
	}
	public Vector3[] GetPanel1Position( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor1CenterPosition() ,
				floor1Points[2] ,
			};
		}
		else
		{
			points = new Vector3[]
			{
				floor1Points[0] ,
				floor1Points[1] ,
				floor1Points[2] ,
			};
		}

		return GetRootPosition( points , stair , revers , true );
	}
	/// <summary>
	/// The target floor1Points[1] is also the floor 1 centre, so the same-floor path holds the same
	/// point twice.
	/// </summary>
	public Vector3[] GetDinoPosition( bool stair , bool revers , bool sameFloor )
	{
		Vector3[] points = null;

		if( sameFloor )
		{
			points = new Vector3[]
			{
				GetFloor1CenterPosition() ,
				floor1Points[1] ,
			};
		}
		else
		{
			points = new Vector3[]
			{
				floor1Points[0] ,
				floor1Points[1] ,
			};
		}
		return GetRootPosition( points , stair , revers , true );
	}

	/// <summary>
	/// The stair is spliced in before reversing, so a reversed route also walks the stair
	/// backwards.
	/// </summary>
	public Vector3[] GetRootPosition( Vector3[] array , bool stair , bool revers , bool stairRevers )
	{
		if( stair )
		{
			array = GetAddStair( array , stairRevers );
		}
		if( revers )
		{
			System.Array.Reverse( array );
		}
		return TransformPoint( array );
	}
	/// <summary>
	/// Example with input [A, B] and stair [S0, S1]: up false gives [floor1Points[0], S0, S1, A,
	/// B], and up true gives [S1, S0, A, B].
	/// </summary>
	public Vector3[] GetAddStair( Vector3[] array , bool up )
	{
		int len = array.Length;
		if( !up )
		{
			System.Array.Resize( ref array , array.Length + stairPoints.Length + 1 );
			// Each target lies after its source, so copying from the last element down moves every
			// element before it can be overwritten.
			for( int i = 0 ; i < len ; i++ )
			{
				array[array.Length - 1 - i] = array[len - 1 - i];
			}
			for( int i = 0 ; i < stairPoints.Length ; i++ )
			{
				array[i+1] = stairPoints[i];
			}
			array[0] = floor1Points[0];
		}
		else
		{
			System.Array.Resize( ref array , array.Length + stairPoints.Length );
			// Copies from the end backward so the shift does not overwrite elements that have not
			// been moved yet, and it leaves stale copies that the stair loop then overwrites.
			for( int i = len - 1 ; i >= 0 ; i-- )
			{
				array[array.Length - len + i] = array[i];
			}
			for( int i = 0 ; i < stairPoints.Length ; i++ )
			{
				array[i] = stairPoints[stairPoints.Length - 1 - i];
			}
		}
		return array;
	}


	public Vector3 GetFloor1CenterPosition()
	{
		return floor1Points[1];
	}

	public Vector3 GetFloor2CenterPosition()
	{
		return floor2Points[3];
	}

	/// <summary>
	/// The case is chosen by which of now and next have a route param. Entering, floor 1 exhibits
	/// get their plain chain and floor 2 exhibits get floor1Points[0] and the stair in front.
	/// Between exhibits, a same-floor move goes from the centre to the target, and a floor change
	/// walks the full chain with the stair. Returns null when neither has a param, or when the
	/// action is not an exhibit, such as IN or WAIT.
	/// </summary>
	public Vector3[] GetRootPath( ActionType now , ActionType next )
	{
		RouteParam nowParam = GetActionParam(now);
		RouteParam nextParam = GetActionParam(next);

		if( nowParam == null && nextParam != null )
		{
			//入ってくる場合
			if( next == ActionType.FLOOR1_DINO_1 )
			{
				return GetDinoPosition( false , false , false );
			}
			if( next == ActionType.FLOOR1_DINO_2 )
			{
				return GetDinoPosition( false , false , false );
			}
			if( next == ActionType.FLOOR1_DINO_3 )
			{
				return GetDinoPosition( false , false , false );
			}

			if( next == ActionType.FLOOR1_PANEL1 )
			{
				return GetPanel1Position( false , false , false );
			}
			if( next == ActionType.FLOOR1_PANEL2 )
			{
				return GetPanel2and3Position( false , false , false );
			}
			if( next == ActionType.FLOOR1_PANEL3 )
			{
				return GetPanel2and3Position( false , false , false );
			}
			
			if( next == ActionType.FLOOR2_DOGU )
			{
				return GetDoguPosition( true , false , false );
			}
			if( next == ActionType.FLOOR2_PAUSE )
			{
				return GetPausePosition( true , false , false );
			}
			if( next == ActionType.FLOOR2_GENSHI )
			{
				return GetGensiPosition( true , false , false );
			}
			if( next == ActionType.FLOOR2_PYRAMID )
			{
				return GetPyramidPosition( true , false , false );
			}
			if( next == ActionType.FLOOR2_SPHINX )
			{
				return GetSphynxPosition( true , false , false );
			}
		}

		if( nowParam != null && nextParam != null )
		{
			//他から向かってくる場合
			bool revers = false;
			bool sameFloor = false;
			int sameFloorFloor = -1;
			if( nowParam.floor == nextParam.floor )
			{
				sameFloor = true;
				sameFloorFloor = nowParam.floor;
			}
			if( next == ActionType.FLOOR1_DINO_1 )
			{
				return GetDinoPosition( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR1_DINO_2 )
			{
				return GetDinoPosition( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR1_DINO_3 )
			{
				return GetDinoPosition( !sameFloor , revers , sameFloor );
			}
			
			if( next == ActionType.FLOOR1_PANEL1 )
			{
				return GetPanel1Position( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR1_PANEL2 )
			{
				return GetPanel2and3Position( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR1_PANEL3 )
			{
				return GetPanel2and3Position( !sameFloor , revers , sameFloor );
			}
			
			if( next == ActionType.FLOOR2_DOGU )
			{
				return GetDoguPosition( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR2_PAUSE )
			{
				return GetPausePosition( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR2_GENSHI )
			{
				return GetGensiPosition( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR2_PYRAMID )
			{
				return GetPyramidPosition( !sameFloor , revers , sameFloor );
			}
			if( next == ActionType.FLOOR2_SPHINX )
			{
				return GetSphynxPosition( !sameFloor , revers , sameFloor );
			}
		}

		if( nowParam != null && nextParam == null )
		{
			//他の場所に向かう場合
			bool revers = false;
			bool revers2 = false;
			if( nowParam.floor == 1 )
			{
				revers2 = true;
				revers = true;
			}
			if( nowParam.floor == 2 )
			{
				revers = true;
			}
			if( now == ActionType.FLOOR1_DINO_1 )
			{
				return GetExitFloor1Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR1_DINO_2 )
			{
				return GetExitFloor1Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR1_DINO_3 )
			{
				return GetExitFloor1Position( !revers2 , revers );
			}
			
			if( now == ActionType.FLOOR1_PANEL1 )
			{
				return GetExitFloor1Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR1_PANEL2 )
			{
				return GetExitFloor1Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR1_PANEL3 )
			{
				return GetExitFloor1Position( !revers2 , revers );
			}
			
			if( now == ActionType.FLOOR2_DOGU )
			{
				return GetExitFloor2Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR2_PAUSE )
			{
				return GetExitFloor2Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR2_GENSHI )
			{
				return GetExitFloor2Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR2_PYRAMID )
			{
				return GetExitFloor2Position( !revers2 , revers );
			}
			if( now == ActionType.FLOOR2_SPHINX )
			{
				return GetExitFloor2Position( !revers2 , revers );
			}
		}
		

		return null;
	}

	/// <summary>
	/// Passing flag as true sets the locks and leaving it at the default false clears them, using
	/// the same cases as GetRootPath. Entering floor 1 sets the floor 1 lock, and entering floor 2
	/// sets the floor 2 and stair locks. A same-floor move sets that floor's lock, and any floor
	/// other than 1 counts as floor 2. A floor change, or leaving floor 2, sets all three locks,
	/// and leaving floor 1 sets the floor 1 lock.
	/// </summary>
	public void UpdateRootPathLock( ActionType now , ActionType next , bool flag = false )
	{
		RouteParam nowParam = GetActionParam(now);
		RouteParam nextParam = GetActionParam(next);
		if( nowParam == null && nextParam != null )
		{
			if( nextParam.floor == 1 )
			{
				SetFloor1Lock( flag );
			}
			if( nextParam.floor == 2 )
			{
				SetFloor2Lock( flag );
				SetStairLock( flag );
			}
		}
		if( nowParam != null && nextParam != null )
		{
			if( nowParam.floor == nextParam.floor )
			{
				if( nowParam.floor == 1 )
				{
					SetFloor1Lock( flag );
				}
				else
				{
					SetFloor2Lock( flag );
				}
			}
			else
			{
				SetFloor1Lock( flag );
				SetFloor2Lock( flag );
				SetStairLock( flag );
			}
		}
		if( nowParam != null && nextParam == null )
		{
			if( nowParam.floor == 1 )
			{
				SetFloor1Lock( flag );
			}
			if( nowParam.floor == 2 )
			{
				SetFloor1Lock( flag );
				SetFloor2Lock( flag );
				SetStairLock( flag );
			}
		}
	}

	/// <summary>
	/// Holds the start point, then the centre. GetRootPath reverses it, so the walk ends at the
	/// start point.
	/// </summary>
	public Vector3[] GetExitFloor1Position( bool stair , bool revers )
	{
		Vector3[] points = null;
		points = new Vector3[]
		{
			floor1Points[0] ,
			GetFloor1CenterPosition() ,
		};
		return GetRootPosition( points , stair , revers , true );
	}
	public Vector3[] GetExitFloor2Position( bool stair , bool revers )
	{
		Vector3[] points = null;
		points = new Vector3[]
		{
			floor2Points[0] ,
			GetFloor2CenterPosition() ,
		};
		return GetRootPosition( points , stair , revers , false );
	}

	public void AddWaitChara( Character chara )
	{
		if( !m_WaitCharaList.Contains( chara ) )
		{
			m_WaitCharaList.Add(chara);
		}
	}
	public int GetWaitCharaCount()
	{
		return m_WaitCharaList.Count;
	}
	/// <summary>
	/// Returns the live list rather than a copy, so a caller's edits change this part's state.
	/// </summary>
	public List<Character> GetWaitCharaList()
	{
		return m_WaitCharaList;
	}
	
	public void RemoveWaitCharaList( Character chara )
	{
		if( m_WaitCharaList.Contains( chara ) )
		{
			m_WaitCharaList.Remove(chara);
		}
	}

	/// <summary>
	/// Handed out through CreateParam, and useFlag must be passed back to Finish. IsUsable sets
	/// neither actionPoint nor floor.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
		public int floor;
	}

}
