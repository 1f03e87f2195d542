/*
 * Puts a character on one side of the SumoPaperring decoration and keeps its animation in step
 * with the ring's state. PLAYER1 and PLAYER2 each have a routine, while END and any other action
 * only yield one frame. Each routine runs to its spot and calls DecLockRefCount once. It then
 * waits for the PLAY state and for CheckLock to clear, and loops a play animation while PLAY
 * lasts. During RESULT it asks the red or blue check whether to react, and whether it lost.
 * OnFinished restores the shadow and calls Finish with useFlag and index.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SumoPaperring : CharacterState_DecopartsBase
{
	private SumoPaperring nyankoStatue;

	private SumoPaperring.RoutineParam routineParam;

	private SumoPaperring.RouteParam routeParam;

	private SumoPaperring.ActionType actionType = SumoPaperring.ActionType.NUM;

	public CharacterState_Decoparts_SumoPaperring(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SumoPaperring)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// routineParam is null when DecopartsRoutine never ran, so Finish is skipped then.
		if (decoparts != null && routineParam != null)
		{
			((SumoPaperring)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// Resets the decoration to unit scale and zero rotation before the base moving
			// routine.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SumoPaperring.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<SumoPaperring>();
		switch (routineParam.actionType)
		{
		case SumoPaperring.ActionType.PLAYER1:
			RunAsyncAndBlockedResume(Player1Routine(routineParam, resumed));
			yield return null;
			break;
		case SumoPaperring.ActionType.PLAYER2:
			RunAsyncAndBlockedResume(Player2Routine(routineParam, resumed));
			yield return null;
			break;
		case SumoPaperring.ActionType.END:
			yield return null;
			break;
		default:
			yield return null;
			break;
		}
	}

	private IEnumerator Player1Routine(SumoPaperring.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(TransformPoint(param.param.path), false);
		yield return null;
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		if (nyankoStatue != null)
		{
			// This decrement happens only after the character has reached its spot and faced the
			// ring.
			nyankoStatue.DecLockRefCount();
		}
		while (!nyankoStatue.IsState(SumoPaperring.STATE.PLAY))
		{
			// Both sides poll RequestingAbort while waiting for the ring to change state.
			if (RequestingAbort())
			{
				yield break;
			}
			yield return null;
		}
		// After PLAY begins, the character keeps waiting until CheckLock reports false before it
		// animates.
		while (true)
		{
			if (!nyankoStatue.CheckLock())
			{
				break;
			}
			if (RequestingAbort())
			{
				yield break;
			}
			yield return null;
		}
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop(CharaAnime.TontonBack);
		yield return null;
		// The TontonBack loop lasts while the state stays PLAY; the first frame it differs, the
		// character switches to Wait.
		while (true)
		{
			if (nyankoStatue.IsState(SumoPaperring.STATE.PLAY))
			{
				if (RequestingAbort())
				{
					yield break;
				}
				yield return null;
				continue;
			}
			PlayLoop(CharaAnime.Wait);
			break;
		}
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		// This wait has no abort check. If the state is not RESULT on arrival the loop is skipped,
		// and otherwise it polls until the red check reports an action. Then GladMute2 plays on a
		// win and Angry on a loss.
		while (nyankoStatue.IsState(SumoPaperring.STATE.RESULT))
		{
			bool loseFlag = false;
			if (nyankoStatue.CheckSumouRedAction(ref loseFlag))
			{
				if (!loseFlag)
				{
					PlayAnimeAsync(CharaAnime.GladMute2, 2);
					yield return null;
				}
				else
				{
					PlayAnimeAsync(CharaAnime.Angry);
					yield return null;
				}
				break;
			}
			yield return null;
		}
		// Player 1 returns straight to entryPoint, whereas player 2 retraces path[1] and path[0]
		// first.
		GotoRunningLiner(param.entryPoint, false);
		yield return null;
	}

	private IEnumerator Player2Routine(SumoPaperring.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(TransformPoint(param.param.path), false);
		yield return null;
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (!nyankoStatue.IsState(SumoPaperring.STATE.PLAY))
		{
			if (RequestingAbort())
			{
				yield break;
			}
			yield return null;
		}
		while (true)
		{
			if (!nyankoStatue.CheckLock())
			{
				break;
			}
			if (RequestingAbort())
			{
				yield break;
			}
			yield return null;
		}
		// Player 2 keeps the Left or Right facing set on arrival for its play loop, while player 1
		// turns before its loop.
		PlayLoop(CharaAnime.StarCake_Low_Front_01);
		yield return null;
		while (true)
		{
			if (nyankoStatue.IsState(SumoPaperring.STATE.PLAY))
			{
				if (RequestingAbort())
				{
					yield break;
				}
				yield return null;
				continue;
			}
			PlayLoop(CharaAnime.Wait);
			break;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		// Same result handling as player 1, but it uses the blue check and plays Glad on a win.
		while (nyankoStatue.IsState(SumoPaperring.STATE.RESULT))
		{
			bool loseFlag = false;
			if (nyankoStatue.CheckSumouBlueAction(ref loseFlag))
			{
				if (!loseFlag)
				{
					PlayAnimeAsync(CharaAnime.Glad, 2);
					yield return null;
				}
				else
				{
					PlayAnimeAsync(CharaAnime.Angry);
					yield return null;
				}
				break;
			}
			yield return null;
		}
		GotoRunningLiner(TransformPoint(param.param.path[1]), false);
		yield return null;
		GotoRunningLiner(TransformPoint(param.param.path[0]), false);
		yield return null;
		GotoRunningLiner(param.entryPoint, false);
		yield return null;
	}
}
