/*
 * Runs the pool's action list for this character. Each step targets the item's local position plus
 * nextPoint and nextPointOffset and is handled by its type. DIVE steps share one board: the
 * character queues, waits until the board is usable and it is next, claims the board, jumps in and
 * releases the board. Other steps either play an animation on the spot or move with an assigned
 * animation, and they splash and switch the shadow when IsDiving reports a water change. _Release
 * undoes the shadow changes and frees the board slot and the item.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 大きなプール: 部品に定義された動作の並び(移動・飛び込み・泳ぎ・梯子など)を順に演じる。
/// 飛び込み台は一匹ずつ順番に使う
/// </summary>
public class CharacterState_Decoparts_HugePool : CharacterState_DecopartsBase
{
	private HugePool pool = null;
	private HugePool.RoutineParam routineParam = null;

	public CharacterState_Decoparts_HugePool(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HugePool)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		_Release();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		_Release();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	private void _Release()
	{
		RestoreShadow();
		animeManager.SetActiveShadow(true);
		if (pool != null && routineParam != null)
		{
			pool.poolBoard.Complete(character.Id);
			pool.Finish(routineParam.usemask);
			// Clearing routineParam means a later _Release call, for example OnFinished after
			// OnDecopartsMoving, skips the board and Finish calls.
			routineParam = null;
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		pool = (HugePool)decoparts;
		routineParam = (HugePool.RoutineParam)param_;
		// The position is read once, so every step is an offset from where the item stood when the
		// routine began.
		Vector3 basePosition = decoparts.transform.localPosition;
		HugePool.Action action = routineParam.action;

		playing = true;
		foreach (HugePool.ActionParam step in action.actionParams)
		{
			if (RequestingAbort()) break;
			Vector3 target = basePosition + step.nextPoint + step.nextPointOffset;
			SetLookDirectionLR(target);

			switch (step.actionType)
			{
			case HugePool.ACTION_TYPE.DIVE:
				// 飛び込み台の順番待ち
				HugePoolBoard board = pool.poolBoard;
				// The character goes straight to the board only when the board is usable and
				// GetNextChara returns -1. Otherwise it queues at the point for the next queue
				// index.
				if (!board.IsUsable() || board.GetNextChara() != -1)
				{
					Vector3 waitPoint = board.GetNextPoint(board.GetNextIndex());
					board.AddWaitChara(character.Id);
					GotoWalkLinerNoNormalize(waitPoint);
					yield return null;
					PlayLoop(CharaAnime.Wait);
					// An abort also ends the wait, and the code below still claims the board and
					// dives.
					while (!(board.IsUsable() && board.GetNextChara() == character.Id) && !RequestingAbort())
					{
						yield return null;
					}
					board.Cancel(character.Id);
				}
				board.SetChara(character.Id);
				if (pool.BoardAnimation != null) pool.BoardAnimation.Play();
				PlayAnimeAsync(CharaAnime.Jump1);
				yield return null;
				// _Splash is passed to the jump as a callback instead of being called here.
				PlayJumpMotionAsync(target, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, () => _Splash(action));
				yield return null;
				// The board is completed as soon as the jump returns, before any follow-up
				// animation plays.
				board.Complete(character.Id);
				HideShadow();
				if (step.nextAnime != CharaAnime.None)
				{
					PlayAnimeAsync(step.nextAnime);
					yield return null;
				}
				break;

			case HugePool.ACTION_TYPE.LEG_SWING:
			case HugePool.ACTION_TYPE.GLAD:
				SetPosition(target);
				if (step.nextAnime != CharaAnime.None)
				{
					// The 3 is passed as the play count, the same way as the times argument in the
					// other states.
					PlayAnimeAsync(step.nextAnime, 3);
					yield return null;
				}
				break;

			default:
				// Steps that go into or out of the water splash and switch the shadow.
				if (pool.IsDiving((int)step.actionType))
				{
					_Splash(action);
					// SWIM_START hides the shadow, and every other diving type restores it.
					if (step.actionType == HugePool.ACTION_TYPE.SWIM_START) HideShadow(); else RestoreShadow();
				}
				GotoLinerAssignedCharaAnime(target, step.nextAnime, false);
				yield return null;
				break;
			}
		}
		playing = false;
		RestoreShadow();
	}

	// 水しぶきと波紋
	private void _Splash(HugePool.Action action)
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool, -1);
		// The sound still plays when no ripple prefab is set.
		if (routineParam.ripple == null) return;
		GameObject obj = GameObject.Instantiate(routineParam.ripple);
		obj.SetParent(decoparts.transform);
		// The ripple is placed at the character's position when _Splash runs, shifted by
		// rippleOffset and then by waterZOffset in z.
		Vector3 position = GetPosition() + action.rippleOffset;
		position.z += action.waterZOffset;
		obj.transform.position = position;
		obj.SetActive(true);
	}
}
