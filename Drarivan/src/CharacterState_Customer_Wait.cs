/*
 * Keeps a customer waiting where it stands, opening the shop when tapped. Each frame it calls
 * GetBlankIsland2StackInfo with its Customer component, the first flag set and the second clear.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Customer_Wait : CharacterStateBase
{
	public CharacterState_Customer_Wait (
			Character chara
			, CharacterAnimeManager anime
			, object param
			, bool resume
	)
	: base (chara, anime, CharacterState.Customer_Wait, CharacterStateType.Free)
	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(
			() => { chara.TapOpenShop(); }
		);
	}

	public override IEnumerator Routine (object param, bool resumed)
	{
		while (true) {
			Customer customer = character.GetComponent<Customer>();

			// 列が未発生だったら作る
			GameController.GetBlankIsland2StackInfo( customer ,true ,false );

			yield return null;
		}
	}
}
