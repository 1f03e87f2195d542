using System.Collections;
using UnityEngine;

/// <summary>
/// Naps where the cat stands during free walking, then goes back to walking. A tap wakes it with the focus reaction.
/// </summary>
public class CharacterState_Sleep : CharacterStateBase
{
	public CharacterState_Sleep(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Sleep, CharacterStateType.Free)
	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(delegate
		{
			if (!chara.IsNextStateWorking())
			{
				ChangeState(CharacterState.Focus);
			}
		});
		// 移動不可状態になったら抜けさせる
		RegisterInterrupt(IsNotMovableLight, JumpToSpaceRoutine);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		// SleepBegin, Sleeping two to four times over, then SleepEnd.
		PlaySleep(CharaAnime.Sleeping, Random.Range(2, 5));
		yield return null;
	}
}
