/*
 * Decoparts state whose routine yields for a single frame and then ends, so the state adds no
 * movement, animation or sound beyond what the base class does.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SigPose_Reserve : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_SigPose_Reserve(Character chara,CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SigPose_Reserve) {
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		yield return null;
	}
}
