/*
 * Walks a character to a point partway between the bench's entry and action points, then sits
 * down, dives onto the bench, or dives and sleeps there, and finally sits up and walks back to the
 * entry point. The routine parameters cast from the state's object argument supply every offset,
 * duration and timing ratio. They are kept in a field so OnFinished can release the bench with
 * their use flag. All positions are local, made by adding parameter offsets to the bench's local
 * position.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Bench : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned when the routine starts and null before that, which is why OnFinished checks it
	/// before calling Finish.
	/// </summary>
	private Bench.RoutineParam routineParam;
	/// <summary>
	/// Read by the callback handed to the sleeping helper; each sleep pass resets it to false
	/// first, and the loop repeats only if it reads true after a pass.
	/// </summary>
	private bool backToSleeping;

	public CharacterState_Decoparts_Bench(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Bench)
	{
		
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null && routineParam != null)
		{
			((Bench)decoparts).Finish(routineParam.useFlag);
		}
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Bench.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		// actionStartTiming is a ratio along the entry-to-action line; entry (0,0,0), action
		// (2,0,0) and 0.25 give (0.5,0,0), where the walk ends and the action motion begins.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		Bench bench = decoparts.GetComponent<Bench>();
	
		KeepGotoNoNormalize(middlePosition);
		yield return null;

		if (routineParam.actionType == Bench.ActionType.Sit)
		{
			// OR-ing with zero keeps only the horizontal flag: Right when the action point lies
			// right of the entry point, else Left, so the character faces along its approach.
			Character.DIRECTION sitDirection = 0x0 | ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);

			float t = 0f;
			float time = routineParam.actionTime;
			
			while (t < time)
			{
				t += Time.deltaTime;
				// t / time can pass 1 on the last frame, but Vector3.Lerp clamps it, so the slide
				// stops exactly at toPosition; a zero actionTime skips the loop.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.Sit);
			SetPosition(toPosition);
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
		}
		else if (routineParam.actionType == Bench.ActionType.Dive)
		{
			SetLookDirection(toPosition);

			// Quadratic curve from the start point to the action point, its control point raised
			// above the midpoint by diveJumpHeight along the jump vector, giving an arc.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);

			float t = 0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;

			while (t < time)
			{
				t += Time.deltaTime;

				float ratio = Mathf.Clamp01(t / time);

				// action2StartTiming is the ratio of the dive at which the jump pose changes to
				// the dive pose; switchAnime makes that happen only once.
				if (!switchAnime && ratio > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}

				SetPosition(bezier.GetPointAtTime(ratio));
				yield return null;
			}

			if(bench != null)
			{
				bench.EmmitDustParticle();
			}
				
			// After a dive, the sit-up below slides to entry plus diveLandingOffset instead of the
			// lerped start point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;

			SetPosition(toPosition);
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
		}
		else if(routineParam.actionType == Bench.ActionType.DiveWithSleep)
		{
			SetLookDirection(toPosition);

			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);

			float t = 0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;

			while (t < time)
			{
				t += Time.deltaTime;

				float ratio = Mathf.Clamp01(t / time);

				if (!switchAnime && ratio > routineParam.action2StartTiming)
				{
					switchAnime = true;
				}

				SetPosition(bezier.GetPointAtTime(ratio));
				yield return null;
			}

			if(bench != null)
			{
				bench.EmmitDustParticle();
			}

			middlePosition = fromPosition + routineParam.diveLandingOffset;

			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;

			// Repeats sleep passes of a random length between minSitTime and maxSitTime while the
			// flag is true after a pass and no abort is pending.
			do
			{
				backToSleeping = false;
				PlaySleepingAnimeWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime), () =>
				{
					return backToSleeping;
				});
				yield return null;
			}while(backToSleeping && !RequestingAbort());

			PlayAnimeAsync(CharaAnime.SleepEnd);
			yield return null;
		}

		// All action branches, and any other action type, arrive here: face back toward the entry
		// point, slide from the action point to middlePosition over situpTime, then walk out.
		SetLookDirectionLR(fromPosition);
		animeManager.Play(CharaAnime.Situp);

		float situpTime = routineParam.situpTime;

		{
			float t = 0f;

			while (t < situpTime)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t / situpTime));
				yield return null;
			}
		}

		// Snaps to the end point, since the clamped lerp may stop a frame short when situpTime is
		// zero.
		SetPosition(middlePosition);

		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
