/*
 * Holds a customer still for UI display: the constructor starts a looping wait animation and the
 * routine only yields each frame.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Customer_UI : CharacterStateBase
{
	public CharacterState_Customer_UI(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_UI, CharacterStateType.Work)
	{
		PlayLoop(CharaAnime.Wait);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			yield return null;
		}
	}
}
