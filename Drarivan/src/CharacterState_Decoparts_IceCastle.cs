/*
 * Decoration state for IceCastle whose routine yields once and ends, with all other behaviour
 * inherited from the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_IceCastle : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_IceCastle(Character chara,
													CharacterAnimeManager anime,
													object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_IceCastle)									// ステートのIDを指定すること
	{
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		yield return null;
	}
}
