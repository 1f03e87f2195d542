/*
 * Walks a character along routes stored on a castle decoration until it leaves. Routes are chosen
 * by integer bitmasks, where bit i stands for castle.routes[i]. Each route is a list of flagged
 * actions: door open/close, one movement, an escape, and a random idle chosen among the flags set.
 * After each route, its nextRoutes mask, or the castle's relay mask when that is zero, picks the
 * next route. Recent choices are remembered in routeHistory so they are not repeated at once. The
 * castle is claimed with Assign when the routine starts and given back with Release in OnFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_HalloweenCastle : CharacterState_DecopartsBase
{
	HalloweenCastle castle;
	HalloweenCastle.RoutineParam routineParam;

	static readonly HalloweenCastle.ActionType[] RandomActionTargets = new[]
	{
		HalloweenCastle.ActionType.LookAround,
		HalloweenCastle.ActionType.LookAt,
		HalloweenCastle.ActionType.Wait,
		HalloweenCastle.ActionType.Sleep,
	};
	/// <summary>
	/// The OR of all RandomActionTargets, built once by the static constructor. It tests in one
	/// step whether an action carries any idle flag.
	/// </summary>
	static readonly HalloweenCastle.ActionType randomActionTargetMask;
	/// <summary>
	/// Indices of the last routes taken, at most four, oldest first. Routes flagged disableHistory
	/// are never recorded.
	/// </summary>
	List<int> routeHistory = new List<int>();

	static CharacterState_Decoparts_HalloweenCastle()
	{
		var mask = default(HalloweenCastle.ActionType);
		foreach(var a in RandomActionTargets)
		{
			mask |= a;
		}
		randomActionTargetMask = mask;
	}

	public CharacterState_Decoparts_HalloweenCastle(Character chara, CharacterAnimeManager anime, object param, bool resume) 
		: base(chara, anime, CharacterState.Decoparts_HalloweenCastle)
	{

	}

	public override void OnFinished()
	{
		if( castle != null){
			castle.Release();
		}
		base.OnFinished();
	}

	Vector3 _TransformPoint(Vector3 p)
	{
		return castle.TransformPoint(p);
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0.0f);
		animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// A scratch buffer shared by every instance. Its 32 slots match the bits of an int route mask.
	/// </summary>
	static int[] candidate = new int[32];

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (HalloweenCastle.RoutineParam)param_;

		castle = (HalloweenCastle)decoparts;
		castle.Assign();

		GotoWalkLiner(castle.TransformPoint(castle.relayPoint));
		yield return null;

		var route = _GetRandomRoute(castle.relayRouteMask);
		// Ends only through the Escape action, or when a route with no next routes finishes while
		// the character is aborting or the random exit roll succeeds.
		for(;;)
		{
			for(int actionIndex = 0; actionIndex < route.actions.Length; ++actionIndex)
			{
				var action = route.actions[actionIndex];
				route.lastUseTime = GameController.GetNowTime();
		
				HalloweenCastle.ActionType aType = action.type;
				Vector3 p = _TransformPoint( action.point );

				// Jitters the target inside a circle of radius randomPosition. The z offset is a
				// tenth of y, so for a random offset of (0.2, -0.3) the point moves by (0.2, -0.3,
				// -0.03).
				if( action.randomPosition > 0.0f )
				{
					var v = UnityEngine.Random.insideUnitCircle * action.randomPosition;
					var rp = new Vector3(v.x, v.y, v.y * 0.1f);
					p += rp;
				}

				if ((aType & HalloweenCastle.ActionType.OpenDoor) != 0)
				{
					castle.OpenDoor();
				}

				// Only one movement runs per action: Walk wins over Run, and Run wins over Jump.
				// The door opens before the move and closes after it.
				if ((aType & HalloweenCastle.ActionType.Walk) != 0)
				{
					GotoWalkLinerNoNormalize( p );
					yield return null;
				}
				else if ((aType & HalloweenCastle.ActionType.Run) != 0)
				{
					GotoRunningLinerNoNormalize( p );
					yield return null;
				}
				else if ((aType & HalloweenCastle.ActionType.Jump) != 0)
				{
					SetLookDirection(p);
					PlayJumpMotionAsync(p);
					yield return null;
				}

				if ((aType & HalloweenCastle.ActionType.CloseDoor) != 0)
				{
					castle.CloseDoor();
				}

				if ((aType & HalloweenCastle.ActionType.Escape) != 0)
				{
					Vector3 paramP = _TransformPoint( action.paramPoint );
					BackToHomeOrEscape(paramP,2);
					yield return null;
					yield break;
				}

				if ((aType & randomActionTargetMask) != 0 && !RequestingAbort())
				{
					var randomActionList = new List<HalloweenCastle.ActionType>();
					foreach( var a in RandomActionTargets )
					{
						if ((aType & a) != 0)
						{
							randomActionList.Add(a);
						}
					}

					// Among the idle flags set on the action, one is picked with equal odds. Wait
					// uses half of the drawn value and Sleep uses double. A gimik plays only for
					// actions that have idle flags.
					float randomParam = UnityEngine.Random.Range(action.paramFloat1, action.paramFloat2);
					switch( randomActionList[ UnityEngine.Random.Range(0,randomActionList.Count)])
					{
					case HalloweenCastle.ActionType.LookAround:
						LookAround(randomParam);
						yield return null;
						break;
					case HalloweenCastle.ActionType.LookAt:
						animeManager.PlayLoop(CharaAnime.Wait);
						SetLookDirection( _TransformPoint( action.paramPoint ) );
						WaitForSecondWithRequestingAbort(randomParam);
						yield return null;
						break;
					case HalloweenCastle.ActionType.Wait:
						animeManager.PlayLoop(CharaAnime.Wait);
						WaitForSecondWithRequestingAbort( randomParam * 0.5f );
						yield return null;
						break;
					case HalloweenCastle.ActionType.Sleep:
						PlayAnimeAsync(CharaAnime.SleepBegin);
						yield return null;
						PlaySleepingAnimeWithRequestingAbort(randomParam * 2f);
						yield return null;
						PlayAnimeAsync(CharaAnime.SleepEnd);
						yield return null;
						break;
					}

					if (action.gimik != HalloweenCastle.GimikType.None)
					{
						castle.PlayGimik(action.gimik);
						WaitAsync(0.3f,true);
						yield return null;
					}
				}
			}

			int nextRoutes = route.nextRoutes;
			// The character may leave only at the end of a route whose nextRoutes is zero.
			// Otherwise the loop goes on, even while aborting.
			if (RequestingAbort() || UnityEngine.Random.Range(0,100) < castle.exitParsent  )
			{
				if ( nextRoutes == 0)
				{
					GotoRunningOrWalkNoNormalizeIfAbort(routineParam.entryPoint);
					yield return null;
					QuitCurrentState();
					yield return null;
					yield break;
				}
			}

			if ( nextRoutes == 0)
			{
				nextRoutes = castle.relayRouteMask;
			}
			route = _GetRandomRoute(nextRoutes);
		}
	}

	/// <summary>
	/// While aborting, choices are limited to routes in the mask that are marked returnRoute. If
	/// there are none, the -1 result falls back to the full mask.
	/// </summary>
	HalloweenCastle.Route _GetRandomRoute(int mask)
	{
		int index = 0;
		HalloweenCastle.Route[] routes = castle.routes;
		if (RequestingAbort())
		{
			int routeMask = 0;
			for(int i = 0,flag=1; i < routes.Length; ++i, flag *= 2)
			{
				if ((flag & mask) == 0)
				{
					continue;
				}

				if(routes[i].returnRoute)
				{
					routeMask |= flag;
				}
			}

			index = _GetRandomRouteIndex(routeMask);
		}
		else
		{
			// Makes up to three tries after removing recent routes from the mask. A pick is
			// accepted when nothing is left, when only one bit is left, or when the chosen route's
			// lastUseTime is at least 1 in GameController.GetDiffTime. For example, with mask 1011
			// and history {0, 3}, one bit is left (0010), so route 1 is taken at once.
			for(int i=0; i<3; ++i)
			{
				int m = mask;
				foreach(var r in routeHistory)
				{
					// Masking with 0x1F keeps the shift count between 0 and 31.
					m = m & ~(1 << (r & 0x1F));
				}

				index = _GetRandomRouteIndex(m);
				if ( index == -1 || ( m & (m-1) ) == 0 || GameController.GetDiffTime( routes[index].lastUseTime ) >= 1 )
				{
					break;
				}
			}
		}

		if (index == -1)
		{
			index = _GetRandomRouteIndex(mask);
		}

		if( !routes[index].disableHistory )
		{
			routeHistory.Add(index);
		}

		// Trims the history back to four entries after each addition.
		if( routeHistory.Count > 4)
		{
			routeHistory.RemoveAt(0);
		}

		return routes[index];
	}

	/// <summary>
	/// Collects the index of every set bit below routes.Length and returns one of them uniformly.
	/// Returns -1 when the mask, or its part inside the route array, is empty.
	/// </summary>
	int _GetRandomRouteIndex(int mask)
	{
		if(mask == 0){
			return -1;
		}
		int candidateCount = 0;

		HalloweenCastle.Route[] routes = castle.routes;
		for(int i = 0,flag=1; i < routes.Length; ++i, flag *= 2)
		{
			if((flag & mask) == 0)
			{
				continue;
			}

			candidate[candidateCount++] = i;
		}

		if( candidateCount == 0){
			return -1;
		}
		return candidate[UnityEngine.Random.Range(0, candidateCount)];
	}
}
