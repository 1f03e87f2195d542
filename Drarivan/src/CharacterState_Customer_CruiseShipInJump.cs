/*
 * Finishes a customer's departure. It may wait on a tutorial, then places the character behind the
 * port at the PORT_IN depth with the ship door open and waits until the ship stops moving. It then
 * jumps to the door, closes it and releases the Customer to CustomerManager, after which the state
 * idles forever.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// クルーズ船へジャンプ
/// </summary>
public class CharacterState_Customer_CruiseShipInJump : CharacterStateBase
{
	public CharacterState_Customer_CruiseShipInJump(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipInJump, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Customer customer = character.GetComponent<Customer>();
		var shipInParam = new CharacterState_Customer_CruiseShipIn.PARAM();
		if(param != null)
		{
			shipInParam = (CharacterState_Customer_CruiseShipIn.PARAM)param;
		}
		if (customer != null) {
			//ウェルカムが来店を待っているか
			if (customer.CruiseShipWaitIndex == -1 && shipInParam.Kind == CharacterState_Customer_CruiseShipIn.PARAM.KIND.ORDER_SUCCESS) {
				character.SetFront ();
				do {
					PlayAnimeAsync (CharaAnime.Glad ,1, false);
					yield return null;
				} while (!TutorialController.IsTutorialEnd ("Island2_Opening2") );
			}
			// Back at -1, this customer is no longer counted when CruiseShipIn hands out the next
			// queue index.
			customer.CruiseShipWaitIndex = -1;
		}

		CruiseShipManager.sInstance.OpenDoor ();
		Vector3 pos = CruiseShipManager.sInstance.GetPortOutBack ();
		pos.z = CruiseShipManager.PORT_IN;
		SetPosition (pos);

		character.Direction = Character.DIRECTION.BackRight;
		PlayLoop (CharaAnime.Wait);
		yield return null;

		//クルーズ船が動いている場合は待機
		while (CruiseShipManager.sInstance.CruiseShipMove) {
			yield return null;
		}

		pos = CruiseShipManager.sInstance.GetDoorPosition ();
		pos.z = CruiseShipManager.PORT_IN;

		//ジャンプする
		PlayJumpMotionAsync (pos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		CruiseShipManager.sInstance.CloseDoor ();
		CustomerManager.sInstance.Release (character.GetComponent<Customer>());

		while (true)
		{
			yield return null;
		}
	}
}
