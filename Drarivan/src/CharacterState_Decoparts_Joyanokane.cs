/*
 * Drives a character through a scripted visit to a Joyanokane decoration part. It runs to a middle
 * point and then to the action point, swings a wooden hammer in step with the part's own
 * animations, and waits. It then celebrates or does farm care and walks back to the entry point.
 * The points and the use flag come from Assign on the part's component, not from the routine
 * parameter.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Joyanokane : CharacterState_DecopartsBase
{
	private Joyanokane.RoutineParam routineParam;

	public CharacterState_Decoparts_Joyanokane(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Joyanokane)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// routineParam stays null until DecopartsRoutine has called Assign, so a state that ends
		// before then skips Finish.
		if (decoparts != null && routineParam != null)
		{
			((Joyanokane)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null && routineParam != null)
		{
			((Joyanokane)decoparts).Finish(routineParam.useFlag);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Joyanokane joyanokane = decoparts.GetComponent<Joyanokane>();
		routineParam = joyanokane.Assign(character);
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		GotoRunningLinerNoNormalize(middlePosition);
		yield return null;
		GotoRunningLinerNoNormalize(toPosition);
		yield return null;
		PlayAnimeAsync(CharaAnime.SwingWoodenHammerBegin);
		yield return null;
		// Integer Random.Range excludes its upper bound, so values run from 1 to 99 and 94 of them
		// pass: most visits play two pre-swings before the main swing.
		if (Random.Range(1, 100) < 95)
		{
			for (int i = 0; i < 2; i++)
			{
				joyanokane.PlayPreAnimationSync();
				PlayAnimeAsync(CharaAnime.SwingWoodenHammer);
				yield return null;
			}
		}
		joyanokane.PlayAnimationSync();
		PlayAnimeAsync(CharaAnime.SwingWoodenHammerAct);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		// Adds up frame time until two seconds have passed, yielding once per frame.
		for (float t = 0f; t < 2f; t += Time.deltaTime)
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(middlePosition);
		yield return null;
		// Values run from 0 to 99, so 65 of 100 outcomes give three Glad plays and the rest play
		// FarmCare once.
		if (Random.Range(0, 100) < 65)
		{
			for (int i = 0; i < 3; i++)
			{
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			}
		}
		else
		{
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
		playing = false;
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
