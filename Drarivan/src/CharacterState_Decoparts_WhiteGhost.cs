/*
 * Makes a character react to a white ghost piece. Seventy percent of the time it first waits half
 * a second facing the piece's center. It then shudders, escapes from that center, and thirty
 * percent of the time plays FarmCare afterwards.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WhiteGhost : CharacterState_DecopartsBase
{
	private WhiteGhost.RoutineParam routineParam;

	public CharacterState_Decoparts_WhiteGhost(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WhiteGhost)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Random.Range(0, 100) returns an int from 0 to 99, so this branch is taken for 70 of the
		// 100 values.
		if (Random.Range(0, 100) < 70)
		{
			animeManager.PlayLoop(CharaAnime.Wait);
			SetLookDirection(decoparts.GetCenter());
			WaitForSecond(0.5f);
			yield return null;
		}
		Shudder(1.6f, 0.07f, 0.08f);
		yield return null;
		Escape(decoparts.GetCenter(), 3);
		yield return null;
		if (Random.Range(0, 100) < 30)
		{
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
	}
}
