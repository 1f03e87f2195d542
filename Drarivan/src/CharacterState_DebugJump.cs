/*
 * Jumps the character to a target position passed as the state parameter, then switches it back to
 * its default walk.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_DebugJump : CharacterStateBase
{
	public CharacterState_DebugJump(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.DebugJump, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		// The parameter must be a boxed Vector3, or the unboxing cast throws.
		Vector3 target = (Vector3)param;
		base.Jump(target, true, true);
		yield return null;
		this.character.DefaultWalk();
		yield return null;
		yield break;
	}
}
