/*
 * Character state for the flour shop decoration; its routine yields a single frame and ends, with
 * no movement or animation.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FlourShop : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_FlourShop(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FlourShop)
	{
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		yield return null;
	}
}
