/*
 * Moves a character into a wedding gazebo piece and back out. It goes to a point partway between
 * the entry and action points. From there it either slides into a seat with the sit-down animation
 * or jumps along a curve and dives in. It then stays for a random time, slides back out and walks
 * to the entry point. The routine param is kept so that OnFinished can pass its useFlag to the
 * piece.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WeddingGazebo : CharacterState_DecopartsBase
{
	private WeddingGazebo.RoutineParam routineParam;

	public CharacterState_Decoparts_WeddingGazebo(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WeddingGazebo)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((WeddingGazebo)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (WeddingGazebo.RoutineParam)param_;
		Vector3 localPosition = decoparts.transform.localPosition;
		WeddingGazebo bench = decoparts.GetComponent<WeddingGazebo>();
		Vector3 fromPosition = localPosition + routineParam.entryPoint;
		Vector3 toPosition = localPosition + routineParam.actionPoint;
		// actionStartTiming is a Lerp fraction. For example, 0.25 with the entry point at x=0 and
		// the action point at x=4 stops the walk at x=1, which leaves the last stretch for the
		// animated slide.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		if (routineParam.actionType == WeddingGazebo.ActionType.Sit)
		{
			int leftRightBit;
			// The direction bit is 0 when the action point has the larger x and 1 otherwise. The
			// cast turns that bit into a Character.DIRECTION value.
			if (fromPosition.x < toPosition.x)
			{
				leftRightBit = 0;
			}
			else
			{
				leftRightBit = 1;
			}
			Character.DIRECTION direction = (Character.DIRECTION)(leftRightBit | 0);
			character.Direction = direction;
			animeManager.Play(CharaAnime.Sitdown);
			float t = 0f;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				// On the last frame t / time can pass 1. Vector3.Lerp clamps it, and
				// SetPosition(toPosition) after the branch fixes the final spot.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else if (routineParam.actionType == WeddingGazebo.ActionType.Dive)
		{
			SetLookDirection(toPosition);
			// The middle control point is the midpoint raised by diveJumpHeight along
			// Character.JumpVector, so the curve from the start point to the landing point arcs
			// upward.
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
				float progress = Mathf.Clamp01(t / time);
				// switchAnime makes Dive start only once, on the first frame whose progress passes
				// action2StartTiming.
				if (!switchAnime && progress > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(progress));
				yield return null;
			}
			if (bench != null)
			{
				bench.EmmitDustParticle();
			}
			// After a dive, the slide back out ends at the entry point plus diveLandingOffset
			// instead of at the middle point used on the way in.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}
		SetPosition(toPosition);
		bench.CountUpSitCount();
		// The stay length is a random float between minSitTime and maxSitTime.
		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		SetLookDirectionLR(fromPosition);
		animeManager.Play(CharaAnime.Situp);
		float t2 = 0f;
		float time2 = routineParam.situpTime;
		while (t2 < time2)
		{
			t2 += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t2 / time2));
			yield return null;
		}
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
