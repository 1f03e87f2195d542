/*
 * m_Deco is fetched from the decoration only when the routine starts. OnFinished and
 * OnDecopartsMoving both restore the shadow and call its Finish, and they skip Finish if the
 * routine never ran. Every action walks the action points out in list order, performs, then
 * retraces them in reverse.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A free cat visiting the grown penguin statue (LEVEL5): pushes with the penguins or jumps with
/// them once or twice, then leaves from the entry point.
/// </summary>
public class CharacterState_EventBreedPenguin_Free : CharacterState_DecopartsBase
{
	PenguinEventReward m_Deco;

	public CharacterState_EventBreedPenguin_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedPenguin_Free)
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
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param, bool resumed)
	{
		m_Deco = decoparts.GetComponent<PenguinEventReward>();
		playing = true;

		// Integer Random.Range excludes 3, so there are 1 or 2 rounds. An abort request ends the
		// rounds early, but the code after the loop still runs and heads for the entry point.
		for (int count = Random.Range(1, 3); count > 0 && !RequestingAbort(); count--) {
			// Each action follows a wait, as in the work state.
			PenguinEventReward.ACTION_TYPE action = m_Deco.GetNextAction(PenguinEventReward.ACTION_TYPE.WAIT);
			PenguinEventReward.ActionParam p = m_Deco.GetActionParam(action);
			for (int i = 0; i < p.actionPointList.Count; i++) {
				GotoRunningLinerNoNormalize(TransformPoint(p.actionPointList[i]), false);
				yield return null;
			}
			// The loops below compare an int counter against this value, so a fraction rounds up:
			// 2.3 gives three repeats.
			float maxcount = Random.Range(p.minActionTime, p.maxActionTime);
			if (action == PenguinEventReward.ACTION_TYPE.PUSH) {
				// ペンギンと一緒に家を押す
				m_Deco.PenguinPosGoPush();
				SetLookDirection(m_Deco.RIGHT_DOWN);
				WaitForSecondWithRequestingAbort(1f);
				yield return null;
				for (int i = 0; i < maxcount && !RequestingAbort(); i++) {
					SetLookDirection(m_Deco.LEFT_DOWN);
					m_Deco.PenguinPosPush();
					PlayAnimeAndWaitTime(CharaAnime.HipDance, m_Deco.m_HipDanceTime, true);
					yield return null;
				}
				// This runs even when an abort cut the pushes short, so the penguins are sent back
				// either way.
				m_Deco.PenguinPosBackPush();
			} else {
				SetLookDirection(m_Deco.LEFT_DOWN);
				for (int i = 0; i < maxcount && !RequestingAbort(); i++) {
					m_Deco.PenguinRandomJump();
					PlayAnimeAsync(CharaAnime.Glad, Random.Range(1, 3), false);
					yield return null;
				}
			}
			// The reverse order retraces the path back to where it started.
			for (int i = p.actionPointList.Count - 1; i >= 0; i--) {
				GotoRunningLinerNoNormalize(TransformPoint(p.actionPointList[i]), false);
				yield return null;
			}
		}
		playing = false;

		GotoRunningLinerNoNormalize(m_Deco.GetEntryPoint(), false);
		yield return null;
	}
}
