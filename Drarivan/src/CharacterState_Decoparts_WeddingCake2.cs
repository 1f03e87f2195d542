/*
 * Runs a character through a visit to a wedding cake piece. It runs to an action point, faces a
 * look point, triggers the piece's heart animation twice with a glad animation each time, then
 * walks back to the entry point. The routine param is kept so that OnFinished can pass its useMask
 * to the piece's Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WeddingCake2 : CharacterState_DecopartsBase
{
	private WeddingCake2.RoutineParam param;

	public CharacterState_Decoparts_WeddingCake2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WeddingCake2)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// param is only set inside DecopartsRoutine, so if the state ends before the routine has
		// started, the piece's Finish is not called.
		if (decoparts != null && param != null)
		{
			((WeddingCake2)decoparts).Finish(param.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (WeddingCake2.RoutineParam)_param;
		// The param points are offsets from the piece. For example, a piece at (2,0,0) with
		// actionPoint (0.5,0,0) gives an action point at (2.5,0,0).
		Vector3 localPosition = decoparts.transform.localPosition;
		Vector3 lookPoint = localPosition + param.lookPoint;
		Vector3 entryPoint = localPosition + param.entryPoint;
		Vector3 actionPoint = localPosition + param.actionPoint;
		GotoRunningLinerNoNormalize(actionPoint, false);
		yield return null;
		SetLookDirection(lookPoint);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		// The first heart request comes half a second after the character settles, and the second
		// comes one second after the first glad animation.
		yield return new WaitForSeconds(0.5f);
		((WeddingCake2)decoparts).RequestHeartAnimation(param.index);
		PlayAnimeAsync(CharaAnime.Glad, 4);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(1f);
		((WeddingCake2)decoparts).RequestHeartAnimation(param.index);
		PlayAnimeAsync(CharaAnime.Glad, 4);
		yield return null;
		GotoWalkLiner(entryPoint);
		yield return null;
	}
}
