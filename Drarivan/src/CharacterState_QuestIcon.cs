/*
 * A state whose routine yields one frame and ends, with no movement or animation.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_QuestIcon : CharacterStateBase
{
	public CharacterState_QuestIcon(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.QuestIcon, CharacterStateType.Free)
	{
		
	}
	
	public override IEnumerator Routine(object param_, bool resumed)
	{
		yield return null;
	}
}
