/*
 * Plays a free cat's short visit to a Moon16Rabbit ornament. DecopartsRoutine takes the component
 * and runs one or two rounds. In each round the ornament's next action after WAIT decides between
 * idling for one to two seconds and a pounding round. For pounding, the cat walks the action
 * points out, loops Kine while the rabbits animate, and walks the same points back. Unless
 * aborting it then cheers and runs to the entry point. Both cleanup paths restore the shadow and
 * finish the ornament once m_Deco is set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A free cat visiting the grown rabbit ornament (LEVEL5): pounds rice cakes with the rabbits a
/// few times, then leaves from the entry point.
/// </summary>
public class CharacterState_EventBreedMoon16Rabbit_Free : CharacterState_DecopartsBase
{
	Moon16Rabbit m_Deco;

	public CharacterState_EventBreedMoon16Rabbit_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedMoon16Rabbit_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Deco != null) {
			m_Deco.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Deco != null) {
			m_Deco.Finish();
		}
		// There is no yield here, so the cleanup runs at call time and the base enumerator is
		// returned unchanged.
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param, bool resumed)
	{
		m_Deco = decoparts.GetComponent<Moon16Rabbit>();
		playing = true;

		// 1 or 2 rounds of pounding.
		for (int count = Random.Range(1, 3); count > 0 && !RequestingAbort(); count--) {
			// Any result other than KINE just idles, and the round still counts toward the total.
			if (m_Deco.GetNextAction(Moon16Rabbit.ACTION_TYPE.WAIT) != Moon16Rabbit.ACTION_TYPE.KINE) {
				animeManager.PlayLoop(CharaAnime.Wait);
				WaitForSecondWithRequestingAbort(Random.Range(1f, 2f));
				yield return null;
				continue;
			}
			Moon16Rabbit.ActionParam p = m_Deco.GetActionParam(Moon16Rabbit.ACTION_TYPE.KINE);
			for (int i = 0; i < p.actionPointList.Count; i++) {
				GotoRunningLinerNoNormalize(TransformPoint(p.actionPointList[i]), false);
				yield return null;
			}
			SetLookDirectionLR(m_Deco);
			m_Deco.AnimePlay();
			animeManager.PlayLoop(CharaAnime.Kine);
			WaitForSecondWithRequestingAbort(Random.Range(p.minActionTime, p.maxActionTime));
			yield return null;
			m_Deco.AnimeReset();
			// The walk back starts at the last point, where the cat already stands, and ends on
			// the first: points 0, 1, 2 out become 2, 1, 0 back.
			for (int i = p.actionPointList.Count - 1; i >= 0; i--) {
				GotoRunningLinerNoNormalize(TransformPoint(p.actionPointList[i]), false);
				yield return null;
			}
		}
		playing = false;

		// On an abort request the cheer is skipped and the cat heads straight for the entry point.
		if (!RequestingAbort()) {
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Deco.GetEntryPoint(), false);
		yield return null;
	}
}
