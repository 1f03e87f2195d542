/*
 * On every frame, requests a change to Rascal_Decoparts, passing the same parameter, for as long
 * as the routine runs.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Rascal_DecoMove : CharacterStateBase
{
	public CharacterState_Rascal_DecoMove(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Rascal_DecoMove, CharacterStateType.Free)
	{
		
	}
	
	public override IEnumerator Routine(object param_, bool resumed)
	{
		while (true) {
			ChangeState(CharacterState.Rascal_Decoparts, param_);
			yield return null;
		}
	}
}
