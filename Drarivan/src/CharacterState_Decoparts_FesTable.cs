/*
 * Drives a character through one use of a FesTable decoration as a coroutine. The character walks
 * to points given as offsets from the table's local position, then either lies down to sleep or
 * sits, waits a random time, and leaves with a jump and a walk back to the entry point.
 * DecopartsRoutine stores its parameter in m_Param so that OnFinished can later pass its useFlag
 * and index to the table's Finish. OnDecopartsMoving resets the table's scale, rotation and routes
 * before the base moving routine runs, and _RandomAnimation supplies the closing reaction.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FesTable : CharacterState_DecopartsBase
{
	/// <summary>
	/// Holds the parameter given to DecopartsRoutine and stays null until that routine starts.
	/// </summary>
	private object m_Param;

	public CharacterState_Decoparts_FesTable(Character chara, CharacterAnimeManager anime, object param, bool resume)

		: base(chara, anime, CharacterState.Decoparts_FesTable)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// The type test also fails for null, so a state finished before DecopartsRoutine ran
		// leaves the table untouched.
		if (decoparts != null && m_Param is FesTable.RoutineParam)
		{
			FesTable.RoutineParam param = (FesTable.RoutineParam)m_Param;
			if (param != null)
			{
				((FesTable)decoparts).Finish(param.useFlag, param.index);
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null)
		{
			// Restores the table to unit scale and no rotation and clears its routes before the
			// base routine moves it.
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero); ;
			((FesTable)decoparts).ResetRoutes();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;

		if (m_Param is FesTable.RoutineParam)
		{
			FesTable.RoutineParam routineParam = (FesTable.RoutineParam)param_;
			FesTable m_Decoparts = (FesTable)this.decoparts;
			// Every route point is an offset added to the table's current local position, so the
			// route follows the table wherever it sits.
			Vector3 entryPoint = this.decoparts.transform.localPosition + routineParam.entryPoint;
			Vector3 middlePoint = this.decoparts.transform.localPosition + routineParam.middlePoint;
			Vector3 actionPoint = this.decoparts.transform.localPosition + routineParam.actionPoint;
			Vector3 sleepPoint = this.decoparts.transform.localPosition + routineParam.sleepPoint;
			Vector3 exitPoint = this.decoparts.transform.localPosition + routineParam.exitPoint;
			// The sleep or sit duration is drawn once per use, between the table's minActionTime
			// and maxActionTime.
			float totalTime = Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
			GotoRunningLiner(entryPoint, false, true);
			this.animeManager.PlayLoop(CharaAnime.Wait, false);
			yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2f);
			// A zero middlePointTwo means no second middle point; otherwise the character passes
			// through it before the main middle point.
			if (routineParam.middlePointTwo != UnityEngine.Vector3.zero)
			{
				Vector3 middle2 = this.decoparts.transform.localPosition + routineParam.middlePointTwo;
				GotoRunningLiner(middle2, false, true);
				yield return null;
			}
			GotoRunningLiner(middlePoint, false, true);
			SetLookDirection(middlePoint);
			yield return null;
			if (routineParam.type == FesTable.ActionType.SLEEP)
			{
				animeManager.Play(CharaAnime.SleepBegin, null, false);
				// Facing depends only on the table's turn: Left when turned, Right otherwise.
				character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;
				// Moves from middlePoint to sleepPoint over actionTime seconds; with actionTime 2
				// and t at 1, t/time is 0.5 and the character stands halfway.
				for (float t = 0.0f, time = routineParam.actionTime; t < time; )
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(middlePoint, sleepPoint, t / time));
					yield return null;
				}
				animeManager.PlayLoop(CharaAnime.Sleeping, false);
				WaitForSecondWithRequestingAbort(totalTime);
				yield return null;
				animeManager.Play(CharaAnime.SleepEnd, null, false);
				for (float t = 0.0f, time = routineParam.actionTime; t < time; )
				{
					t += Time.deltaTime;
					// Lerps from the current position, so each frame closes the fraction t/time of
					// whatever gap remains toward sleepPoint.
					SetPosition(Vector3.Lerp(GetPosition(), sleepPoint, t / time));
					yield return null;
				}
				yield return null;
			}
			else
			{
				if (!m_Decoparts.IsTurned())
				{
					// Flipping RIGHT picks the front-facing variant of the side implied by the
					// table's turn; any other flipping uses the plain side.
					character.Direction = routineParam.flipping != FesTable.Flipping.RIGHT ? Character.DIRECTION.Left : Character.DIRECTION.FrontLeft;
				}
				else
				{
					character.Direction = routineParam.flipping != FesTable.Flipping.RIGHT ? Character.DIRECTION.Right : Character.DIRECTION.FrontRight;
				}
				animeManager.Play(CharaAnime.Sitdown, null, false);
				for (float t = 0.0f, time = routineParam.actionTime; t < time; )
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(middlePoint, actionPoint, t / time));
					yield return null;
				}
				// Sit_L pairs with Flipping RIGHT, matching the front-facing direction chosen
				// above.
				animeManager.PlayLoop(routineParam.flipping != FesTable.Flipping.RIGHT ? CharaAnime.Sit : CharaAnime.Sit_L, false);
				WaitForSecondWithRequestingAbort(totalTime);
				yield return null;
				animeManager.Play(CharaAnime.Situp, null, false);
				for (float t = 0.0f, time = routineParam.actionTime; t < time; )
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(GetPosition(), actionPoint, t / time));
					yield return null;
				}
				yield return null;
			}
			// playing is cleared before the character jumps off toward exitPoint and walks back to
			// entryPoint.
			playing = false;
			SetLookDirection(exitPoint);
			PlayJumpMotionAsync(exitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
			SetLookDirection(entryPoint);
			GotoWalkLiner(entryPoint);
			yield return null;
			RunAsyncAndBlockedResume(_RandomAnimation());
			yield return null;
		}
		yield return null;
	}

	private IEnumerator _RandomAnimation()
	{
		// Unity's integer Random.Range excludes its upper bound, so this yields 0 to 3, and a roll
		// of 3 plays no extra animation.
		switch (Random.Range(0, 4))
		{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, false);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
				break;
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble, false);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise, false);
				yield return null;
				break;
		}
		yield return null;
	}
}
