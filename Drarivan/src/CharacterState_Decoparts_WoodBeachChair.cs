/*
 * Takes a character through one visit to a Bench decoration. The character walks to a point
 * partway along the entry path and then either sits or dives. A sit randomly uses either a plain
 * seat or a sleeping pose. After that the character waits a random time, gets up and walks back to
 * the entry point. The Bench.RoutineParam cast in DecopartsRoutine is kept in a field, so
 * OnFinished can pass its useFlag to Bench.Finish. All points are offsets added to the
 * decoration's current local position.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WoodBeachChair : CharacterState_DecopartsBase
{
	// -------------------------------------------------------
	[SerializeField] Transform front;
	// -------------------------------------------------------
	Bench.RoutineParam routineParam;

	// -------------------------------------------------------
	public CharacterState_Decoparts_WoodBeachChair( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base ( chara, anime, CharacterState.Decoparts_WoodBeachChair ) {}
	// -------------------------------------------------------
	// override
	// -------------------------------------------------------
	public override void OnFinished()
	{
		base.OnFinished();

		// routineParam is assigned only when DecopartsRoutine starts, so a state that ends before
		// that point skips the Bench.Finish call.
		if( decoparts != null && routineParam != null )
		{
			((Bench)decoparts).Finish( routineParam.useFlag );
		}
	}

	// -------------------------------------------------------

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// A param of any other type throws here. The value is stored in a field because OnFinished
		// needs it later.
		routineParam = (Bench.RoutineParam)param_;

		var basePosition = decoparts.transform.localPosition;

		var bench = decoparts.GetComponent<Bench>();

		var fromPosition = basePosition + routineParam.entryPoint;
		var toPosition = basePosition + routineParam.actionPoint;
		var sleepPosition = basePosition + routineParam.sleepPoint;
		// actionStartTiming is the fraction of the entry-to-action path where the action begins.
		// For example, entry (0,0), action (4,0) and timing 0.25 give a middle point of (1,0). The
		// sleeping path below is split the same way.
		var middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.actionStartTiming );
		var sleepMiddlePosition = Vector3.Lerp( fromPosition, sleepPosition, routineParam.actionStartTiming );
		// The integer Random.Range excludes its upper bound, so type is 0 or 1. It is only read
		// for Sit, where 0 picks the sleeping variant and 1 the ordinary seat.
		int type = Random.Range(0, 2);

		KeepGotoNoNormalize( middlePosition );

		yield return null;
		
		if( routineParam.actionType == Bench.ActionType.Sit )
		{
			if(type != 0)
			{
				// Faces Left when the action point lies to the right of the entry, otherwise
				// Right, always with the Front flag added. The character therefore faces away from
				// its direction of travel.
				var sitDirection = ( (fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Front;
				character.Direction = sitDirection;

				animeManager.Play( CharaAnime.Sitdown );

				float t = 0;
				var time = routineParam.actionTime;
				// On the last frame t/time can pass 1. Vector3.Lerp clamps the factor, so the
				// character stops exactly on the target. An actionTime of zero or less skips the
				// loop entirely.
				while( t < time )
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
					yield return null;
				}		

				animeManager.PlayLoop( CharaAnime.Sit );
			}
			else
			{
				// Same facing rule as the ordinary seat, but measured toward the sleeping point.
				var sitDirection = ( (fromPosition.x < sleepPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Front;
				character.Direction = sitDirection;

				animeManager.Play( CharaAnime.SleepChairBegin );

				float t = 0;
				var time = routineParam.actionTime;
				while( t < time )
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( sleepMiddlePosition, sleepPosition, t / time ) );
					yield return null;
				}		

				animeManager.PlayLoop( CharaAnime.Sleeping );
			}
		}
		else if( routineParam.actionType == Bench.ActionType.Dive )
		{
			SetLookDirection( toPosition );

			// Quadratic curve from the middle point to the action point. Its control point is the
			// midpoint of the two, lifted by JumpVector scaled by diveJumpHeight, so a larger
			// height gives a higher arc.
			var bezier = new Bezier2(
				middlePosition,
				( toPosition + middlePosition ) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight,
				toPosition
			);

			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;

			animeManager.Play( CharaAnime.Jump2 );

			float t = 0;
			var time = routineParam.actionTime;

			bool switchAnime = false;

			while( t < time )
			{
				t += Time.deltaTime;

				// Clamped so the curve is never sampled beyond its end point on the final frame.
				float param = Mathf.Clamp01( t / time );

				// switchAnime makes Dive start only once, on the first frame where progress passes
				// action2StartTiming. For example, 0.5 switches halfway through the flight.
				if( !switchAnime && param > routineParam.action2StartTiming ) 
				{
					animeManager.Play( CharaAnime.Dive );
					switchAnime = true;
				}

				SetPosition( bezier.GetPointAtTime( param ) );
				yield return null;
			}

			if( bench != null )
			{
				bench.EmmitDustParticle();
			}

			// After a dive the walk back starts from the entry point plus diveLandingOffset
			// instead of the original middle point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}

		// Only the sleeping variant uses the sleeping point and its middle point. Sit type 1 and
		// Dive both take the else branch.
		if( routineParam.actionType == Bench.ActionType.Sit && type == 0 )
		{
			SetPosition( sleepPosition );

			// Random float between minSitTime and maxSitTime. The yield that follows hands control
			// back to the driving coroutine.
			WaitForSecondWithRequestingAbort( Random.Range( routineParam.minSitTime, routineParam.maxSitTime ) );
			yield return null;

			SetLookDirectionLR( fromPosition );

			animeManager.Play( CharaAnime.SleepEnd );

			float t = 0;
			var situpTime = routineParam.situpTime;
			while( t < situpTime )
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( sleepPosition, sleepMiddlePosition, t / situpTime ) );
				yield return null;
			}

			// The sit-up lerp ends at sleepMiddlePosition, so this moves the character onto the
			// shared middle point before the final walk.
			SetPosition( middlePosition );
		}
		else
		{
			SetPosition( toPosition );

			WaitForSecondWithRequestingAbort( Random.Range( routineParam.minSitTime, routineParam.maxSitTime ) );
			yield return null;

			SetLookDirectionLR( fromPosition );

			animeManager.Play( CharaAnime.Situp );
			
			float t = 0;
			var situpTime = routineParam.situpTime;
			while( t < situpTime )
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t / situpTime ) );
				yield return null;
			}
			SetPosition( middlePosition );
		}
		
		// Walking back to the entry point is the last step of every branch.
		GotoWalkLinerNoNormalize( fromPosition );
		yield return null;
	}
}
