/*
 * Defines the EndaiSummer2 decoration state, whose routine yields a single frame and ends without
 * moving or animating the character.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_EndaiSummer2 : CharacterState_DecopartsBase {
	// constructor
	public CharacterState_Decoparts_EndaiSummer2 (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_EndaiSummer2)
	{
	}

	//根本コルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		yield return null;
	}
}
