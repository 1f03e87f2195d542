/*
 * Runs a customer at speed 4 to the center park entrance, turns it right into a looping wait, then
 * calls GetBlankIsland2StackInfo for its Customer component every frame with both flags false; the
 * loop never ends by itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// センターパークへ移動
/// </summary>
public class CharacterState_Customer_CenterParkGo : CharacterStateBase
{
	public CharacterState_Customer_CenterParkGo(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CenterParkGo, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		//走る速度
		character.RunningSpeed = 4.0f;

		GotoCustomerRunningLiner(CustomerManager.sInstance.GetCenterParkEntrancePosition()
		                           , Customer.TapEnableFlag, true);
		yield return null;

		character.Direction = Character.DIRECTION.Right;

		PlayLoop (CharaAnime.Wait);
		yield return null;

		while (true) {
			GameController.GetBlankIsland2StackInfo (character.GetComponent<Customer> (), false, false);

			yield return null;
		}
	}
}
