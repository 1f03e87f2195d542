/*
 * Runs a festival table where characters sit, and where a pair of seats can sometimes be used for
 * sleeping. Occupancy is kept twice: in the used bitmask, and in routes, where a route whose type
 * is NONE is free. IsUsable picks the first free nearby route and chooses SIT or SLEEP; for SLEEP
 * it also marks the partner seat. It then stores the new param in routes and returns it through
 * CreateParam. Finish clears the bits and resets the route and its partner. Awake and ResetRoutes
 * rebuild routes from entryPoints.
 */
using UnityEngine;

public class FesTable : DecopartsManager
{
	public enum ActionType
	{
		NONE,
		SIT,
		SLEEP
	}

	public enum Flipping
	{
		LEFT,
		RIGHT
	}

	public new class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 sleepPoint;
		public Vector3 middlePoint;
		public Vector3 middlePointTwo;
		public Vector3 exitPoint;
		public float actionTime;
		public float actionStartTiming;
		public int useFlag;
		public int index;
		public ActionType type;
		public Flipping flipping;
		public bool sleep = false;
	}

	//---------------------------------------------------------
	// inspector set parameters

	[SerializeField]
	public Vector3		baseOffset;

	[SerializeField]
	public Vector3[]	entryPoints;

	[SerializeField]
	public Vector3[]	middlePoints;

	[SerializeField]
	public Vector3[]	middlePointsTwo;

	[SerializeField]
	public Vector3[]	sitPoints;

	[SerializeField]
	public Vector3[]	sleepPoints;

	[SerializeField]
	public Vector3[]	exitPoints;

	[SerializeField]
	RoutineParam[] routes;

	[SerializeField]
	float[]	sitTimes;

	[SerializeField]
	float[]	sitStartTimings;

	[SerializeField]
	Flipping[] sitFlipping;

	/// <summary>
	/// Serialized, so it shows in the inspector, but Awake always resets it to 0.
	/// </summary>
	[SerializeField]
	int		used;

	[SerializeField]
	CharacterState	currentState	= CharacterState.Decoparts_FesTable;

	[SerializeField]
	public float	waitTimeOnTop		= 0.5f;

	[SerializeField]
	public float	minActionTime		= 5.0f;

	[SerializeField]
	public float	maxActionTime       = 10.0f;

	/// <summary>
	/// Percent chance on a 0 to 100 scale. With 50, Random.Range(0, 100) yields 0 to 49 half of the
	/// time.
	/// </summary>
	[SerializeField] private float sleepPercent = 50.0f;
	//---------------------------------------------------------

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	public override bool IsBusy()
	{
		return ( used != 0 );
	}
	public override bool IsAllBusy()
	{
		// For example, four entry points give a mask of 15, which means all four bits must be set.
		int maxMask = ( 1 << entryPoints.Length ) - 1;
		if ( ( used & maxMask ) == maxMask )	return true;

		return false;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( ( used & ( 1 << entryPointIndex ) ) != 0 );
	}

	//---------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		used = 0;

		_CreateInstance();
	}

	//---------------------------------------------------------

	public void Finish( int useFlag, int index )
	{
		// useFlag can be -1 (see IsUsable), and then ~(-1) is 0, which clears every bit.
		used &= ~useFlag;

		routes[index].type = ActionType.NONE;
		
		if (routes[index].sleep)
		{
			// Seats pair up as 0 with 1 and 2 with 3: even indices free the next route and odd
			// indices free the previous one.
			if (index % 2 == 0 || index == 0)
			{
				routes[index + 1].sleep = false;
				routes[index + 1].type = ActionType.NONE;
			}
			else
			{
				routes[index - 1].sleep = false;
				routes[index - 1].type = ActionType.NONE;
			}
		}

		routes[index].sleep = false;
	}
	
	public void ResetRoutes()
	{
		_CreateInstance();
	}

	void _CreateInstance()
	{
		// Rebuilds every route as free, but does not touch used.
		routes = new RoutineParam[entryPoints.Length];
		for (var i = 0; i < routes.Length; i++)
		{
			routes[i] = new RoutineParam();

			routes[i].index = i;
			routes[i].sleep = false;
			routes[i].type = ActionType.NONE;
		}
	}

	bool _CanSleep()
	{
		// Sleeping also requires that no route is occupied or marked for sleep.
		return (Random.Range(0, 100) < sleepPercent) && _GetSittingCount() == 0;
	}

	//---------------------------------------------------------
	
	protected override Param IsUsable( Character chara )
	{
		Vector3 local_position = chara.transform.localPosition - transform.localPosition;

		for ( var i = 0; i < routes.Length; i++ )
		{
			// Route type is checked first, then the bit; a seat is taken only if both show it
			// free.
			if ( routes[i] != null && routes[i].type == ActionType.NONE )
			{
				Vector3 entry_point = RevisionTurn( entryPoints[i] );

				// 他が使用中か
				int use_flag = 1 << i;
				if ( ( use_flag & used ) != 0 )		continue;

				// 入口に一定以上離れているか
				if ( ( entry_point - local_position ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )		continue;

				RoutineParam routine_param = new RoutineParam();

				// use_flag % 2 == 0 holds for every i above 0, because only 1 << 0 is odd.
				if (_CanSleep() && used == 0 && use_flag % 2 == 0)
				{
					routine_param.type = ActionType.SLEEP;
					routine_param.sleep = true;

					// Marking the partner as SLEEP keeps later IsUsable calls off it and makes it
					// count in _GetSittingCount.
					if (i % 2 == 0 || i == 0)
					{
						routes[i + 1].sleep = true;
						routes[i + 1].type = ActionType.SLEEP;
					}
					else
					{
						routes[i - 1].sleep = true;
						routes[i - 1].type = ActionType.SLEEP;
					}
				}
				else
				{
					routine_param.type = ActionType.SIT;
					routine_param.sleep = false;
				}

				// When at least routes.Length - 1 routes are occupied, useFlag becomes -1. OR-ing
				// -1 sets every bit, so IsAllBusy turns true. For example, with 4 routes and 3
				// occupied, the last sitter locks the whole table.
				routine_param.useFlag = _GetSittingCount() >= (routes.Length - 1) ? -1 : use_flag;

				// Points go through RevisionTurn, the same mapping used in the distance check.
				routine_param.entryPoint = entry_point;
				routine_param.exitPoint = RevisionTurn(exitPoints[i]);
				routine_param.middlePoint = RevisionTurn(middlePoints[i]);
				routine_param.middlePointTwo = RevisionTurn(middlePointsTwo[i]);
				routine_param.actionPoint = RevisionTurn(sitPoints[i]);
				routine_param.sleepPoint = RevisionTurn(sleepPoints[i]);
				routine_param.actionStartTiming = sitStartTimings[i];
				routine_param.actionTime = sitTimes[i];
				routine_param.flipping = sitFlipping[i];
				routine_param.index = i;

				used |= routine_param.useFlag;

				// Finish later reads type and sleep from this stored object through index.
				routes[i] = routine_param;

				return CreateParam(currentState, routine_param);
			}
		}
		
		return null;
	}

	int _GetSittingCount()
	{
		int cnt = 0;
		for (int i = 0; i < routes.Length; i++)
		{
			// && binds tighter than ||, so this reads (route non-null and sleep) or type not NONE.
			if (routes[i] != null && routes[i].sleep || routes[i].type != ActionType.NONE)
			{
				cnt++;
			}
		}

		return cnt;
	}
}
