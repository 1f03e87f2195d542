/*
 * Runs one cat's part in a shared Rickhaw ride. DecopartsRoutine jumps to the jump point,
 * registers with the Rickhaw through Assign and waits in _Wait for partners. If a rider is
 * assigned and more than one partner is counted, characterIndex 0 pulls the rickshaw for a random
 * number of turns, while indexes 1 and 2 sit until the Rickhaw's m_IsPlaying flag drops. Every cat
 * then jumps off, releases its slot and walks back to the entry point. OnFinished and
 * OnDecopartsMoving both release the slot and finish the routine when rickhaw and param are set.
 */
using UnityEngine;

public class CharacterState_Decoparts_Rickhaw : CharacterState_DecopartsBase
{
	private Rickhaw rickhaw;

	private Rickhaw.RoutineParam param;

	public CharacterState_Decoparts_Rickhaw(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Rickhaw)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// rickhaw and param are set only in DecopartsRoutine, so this guard skips a state that
		// ended before its routine ran.
		if (rickhaw != null && param != null)
		{
			rickhaw.Release(this, param);
			rickhaw.Finish(param);
		}
	}

	private CharacterState_Decoparts_Rickhaw _GetPartner()
	{
		return rickhaw.GetPartner(param);
	}

	private int _GetPartnerCount()
	{
		return rickhaw.GetPartnerCount(param);
	}

	private System.Collections.IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float actionTimer = 0f;
		float limit = rickhaw.maxWaitTime;
		Debug.Log("rickhaw.m_IsRiderAssign:" + rickhaw.m_IsRiderAssign);
		// Keeps waiting until an abort is requested, maxWaitTime runs out, or three partners are
		// counted.
		while (!RequestingAbort() && limit > 0f && _GetPartnerCount() != 3)
		{
			float dt = Time.deltaTime;
			// actionTimer starts at 0, so the first frame already acts, and later actions come
			// every waitActionInterval seconds.
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f)
			{
				if (actionTimer < 0f)
				{
					if (decoparts.GetGotoDecopartsChara() == 0)
					{
						character.GotoFreeCatToDecoparts(objManager, false, 1);
					}
					else
					{
						// actionTimer is negative here, so this takes half the overshoot off the
						// remaining wait; for example, an actionTimer of -0.04 cuts limit by 0.02.
						limit += actionTimer * 0.5f;
					}
					Character.DIRECTION beforeDirection = character.Direction;
					character.SetLeftOrRight(Random.Range(0, 2) == 0);
					character.SetFrontOrBack(Random.Range(0, 2) == 0);
					actionTimer = rickhaw.waitActionInterval;
					// The image is refreshed only when the random flips changed the facing.
					if (character.Direction != beforeDirection)
					{
						animeManager.UpdateImage();
					}
				}
			}
			yield return null;
		}
		// If no partner is found after waiting, the cat plays the heartbroken reaction before the
		// routine goes on.
		if (_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (Rickhaw.RoutineParam)param_;
		rickhaw = (Rickhaw)decoparts;
		playing = true;
		if (!RequestingAbort())
		{
			KeepGotoNoNormalize(param.jumpPoint);
			yield return null;
			rickhaw.Assign(this, param);
			RunAsyncAndBlockedResume(_Wait(), null);
			yield return null;
			// The ride needs an assigned rider and at least two partners; otherwise the cat skips
			// straight to releasing its slot and walking back.
			if (!RequestingAbort() && rickhaw.m_IsRiderAssign && _GetPartnerCount() > 1)
			{
				character.SetFront();
				SetLookDirection(decoparts.GetCenter());
				SetLookDirection(param.ridePoint);
				PlayJumpMotionAsync(param.ridePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
				SetPosition(param.ridePoint);
				if (param.characterIndex == 1 || param.characterIndex == 2)
				{
					SetLookDirection(decoparts.GetCenter());
					PlayAnimeAndMoveAsync(CharaAnime.Sitdown, param.ridePoint, animeManager.GetAnimeLength(CharaAnime.Sitdown));
					yield return null;
					animeManager.PlayLoop(CharaAnime.Sit);
					// Passengers stay seated for as long as the puller keeps m_IsPlaying true.
					while (!RequestingAbort() && rickhaw.m_IsPlaying)
					{
						yield return null;
					}
					PlayAnimeAndMoveAsync(CharaAnime.Situp, param.ridePoint, animeManager.GetAnimeLength(CharaAnime.Situp));
					yield return null;
					yield return null;
				}
				else if (param.characterIndex == 0)
				{
					// Integer Random.Range excludes maxTurm, so minTurm 2 and maxTurm 4 give 2 or
					// 3 turns.
					int randomTurm = Random.Range(param.minTurm, param.maxTurm);
					for (int turmCount = 0; turmCount < randomTurm; turmCount++)
					{
						rickhaw.m_IsPlaying = true;
						SetLookDirection(param.lookPoint);
						character.SetFront();
						animeManager.PlayLoop(CharaAnime.HalfSitting);
						yield return null;
						WaitForSecondWithRequestingAbort(0.5f);
						yield return null;
						rickhaw.IsOnRickhaw(true);
						PlayLoop(CharaAnime.Standby_Rickshaw);
						WaitForSecondWithRequestingAbort(Random.Range(2f, 5f));
						yield return null;
						PlayLoop(CharaAnime.Rickshaw);
						WaitForSecondWithRequestingAbort(Random.Range(param.minSitTime, param.maxSitTime));
						yield return null;
						rickhaw.IsOnRickhaw(false);
						animeManager.PlayLoop(CharaAnime.HalfSitting);
						yield return null;
						WaitForSecondWithRequestingAbort(0.5f);
						yield return null;
						PlayAnimeAsync(CharaAnime.FarmCare);
						yield return null;
					}
					rickhaw.IsOnRickhaw(false);
					// Clearing m_IsPlaying lets the passengers at indexes 1 and 2 leave their sit
					// loop.
					rickhaw.m_IsPlaying = false;
				}
				SetLookDirection(param.jumpPoint);
				PlayJumpMotionAsync(param.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
			Debug.Log("characharacharacharacharacharacharacharacharachara:" + param.characterIndex);
			rickhaw.Release(this, param);
			playing = false;
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
			yield break;
		}
		playing = false;
		PlayAnimeAsync(CharaAnime.Heartbroken, 3);
		yield return null;
		GotoWalkLinerNoNormalize(param.entryPoint);
		yield return null;
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		playing = false;
		if (rickhaw != null && param != null)
		{
			rickhaw.Release(this, param);
			rickhaw.Finish(param);
		}
		yield return null;
	}
}
