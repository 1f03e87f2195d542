/*
 * Plays a customer's arrival by cruise ship. The constructor clears LandingFlag and places the
 * character at the ship door at the PORT_OUT depth. Routine opens the door, jumps to the port-out
 * point, closes the door, runs to the port-in point and then switches to Customer_CenterParkGo.
 * LandingFlag becomes true only after the jump, and a customer flagged for cancellation switches
 * to Customer_OrderCancel instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// クルーズ船出発
/// </summary>
public class CharacterState_Customer_CruiseShipGo : CharacterStateBase
{
	public CharacterState_Customer_CruiseShipGo(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipGo, CharacterStateType.Free)
	{
		Customer customer = chara.GetComponent<Customer> ();
		if (customer != null) {
			customer.LandingFlag = false;
		}

		Vector3 pos = CruiseShipManager.sInstance.GetDoorPosition ();
		// Only z is replaced, so x and y stay those of the door.
		pos.z = CruiseShipManager.PORT_OUT;
		SetPosition (pos);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		CruiseShipManager.sInstance.OpenDoor ();

		character.Direction = Character.DIRECTION.Left;
		PlayLoop (CharaAnime.Wait);
		yield return null;

		Vector3 pos = Vector3.zero;
		pos = CruiseShipManager.sInstance.GetPortOutGo ();

		//ジャンプする
		PlayJumpMotionAsync (pos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		//位置をセットしてジャンプの表現とする
		SetPosition (pos);

		Customer customer = character.GetComponent<Customer> ();
		if (customer != null) {
			// Checked after the jump, so a cancel raised while in the air still takes effect here.
			if (customer.OrderCancelFlag) {
				customer.ChangeState (CharacterState.Customer_OrderCancel);
				yield break;
			}
			// 橋に着地した
			customer.LandingFlag = true;
		}

		CruiseShipManager.sInstance.CloseDoor ();

		pos = CruiseShipManager.sInstance.GetPortInGo ();

		character.RunningSpeed = 4.0f;
		GotoCustomerRunningLiner(pos, Customer.TapEnableFlag, true);
		yield return null;

		customer.ChangeState (CharacterState.Customer_CenterParkGo);
		yield break;
	}
}
