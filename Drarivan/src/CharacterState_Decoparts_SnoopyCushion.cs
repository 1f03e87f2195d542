/*
 * Walks a character part way toward a cushion decoration, leaps along a curved arc into it, rests
 * there for a random time, then jumps back to the entry point. All points are offsets from the
 * cushion's local position.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnoopyCushion : CharacterState_DecopartsBase
{
	private SnoopyCushion.RoutineParam routineParam = null;

	public CharacterState_Decoparts_SnoopyCushion(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnoopyCushion)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// The cushion is released only once a routine has stored its parameter.
		if (decoparts != null && routineParam != null)
		{
			SnoopyCushion sc = (SnoopyCushion)decoparts;
			sc.Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnoopyCushion.RoutineParam)param_;
		Vector3 baseCharaPos = decoparts.transform.localPosition;
		SnoopyCushion scftn = decoparts.GetComponent<SnoopyCushion>();
		Vector3 fromPosition = baseCharaPos + routineParam.entryPoint;
		Vector3 toPosition = baseCharaPos + routineParam.actionPoint;
		// The run-up stops part way along; for example, an actionStartTiming of 0.6 is 60% of the
		// way from the entry point to the action point.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetLookDirection(toPosition);
		// The control point is the midpoint of the leap, raised by diveJumpHeight along the jump
		// vector.
		var bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		animeManager.Play(CharaAnime.Jump2);
		float t = 0f;
		float time = routineParam.actionTime;
		bool switchAnime = false;
		// per runs from 0 to 1 over actionTime. Once it passes action2StartTiming the Dive clip
		// starts, for example after 0.5 s with a time of 1 and a timing of 0.5.
		while (t < time)
		{
			t += Time.deltaTime;
			float per = Mathf.Clamp01(t / time);
			if (!switchAnime)
			{
				if (per > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
			}
			SetPosition(bezier.GetPointAtTime(per));
			yield return null;
		}
		// Dust is emitted only if the decoparts has a SnoopyCushion component. The character is
		// then placed exactly on the action point.
		if (scftn != null)
			scftn.EmmitDustParticle();
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		PlayAnimeAsync(CharaAnime.Tumble2);
		yield return null;
		SetLookDirection(fromPosition);
		PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}
}
