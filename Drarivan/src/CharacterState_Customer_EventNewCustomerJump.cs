/*
 * Jumps a new customer out of the cruise ship onto the bridge for the new-customer event. The
 * constructor clears LandingFlag, reads an int index from param and places the character at the
 * ship door. Routine opens the door, starts a slow close, and jumps to NewCustomerPos. It then
 * either cancels the order or sets LandingFlag and moves to Customer_EventNewCustomer. Index 0
 * uses the EVENT depth and any other index uses PORT_OUT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 新規客イベントジャンプ
/// </summary>
public class CharacterState_Customer_EventNewCustomerJump : CharacterStateBase
{
	Customer customer;
	int index;

	public CharacterState_Customer_EventNewCustomerJump(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_EventNewCustomerJump, CharacterStateType.Free)
	{
		customer = chara.GetComponent<Customer> ();
		// ジャンプセットする
		if (customer != null) {
			customer.LandingFlag = false;
		}
		if (param != null) {
			// A null param leaves index at 0, so that case takes the EVENT depth.
			index = (int)param;
		}
		Vector3 pos = CruiseShipManager.sInstance.GetDoorPosition ();
		if (index == 0) {
			pos.z = CruiseShipManager.EVENT;
		} else {
			pos.z = CruiseShipManager.PORT_OUT;
		}
		SetPosition (pos);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		//クルーズ船（ドア）を開ける
		CruiseShipManager.sInstance.OpenDoor ();

		character.Direction = Character.DIRECTION.Left;
		PlayAnimeAsync (CharaAnime.Wait, false);
		yield return null;

		//ドアを開けたら扉をゆっくり閉じる
		CruiseShip ship = CruiseShipManager.sInstance.CurrentCruiseShip ();
		if (ship != null) {
			ship.AsyncDoorClose (1.0f);
		}

		Vector3 pos = customer.NewCustomerPos;
		if (index == 0) {
			// The landing z keeps the offset of NewCustomerPos.z from the port-out point's z,
			// added to the depth chosen by index.
			pos.z = CruiseShipManager.EVENT + (customer.NewCustomerPos.z - CruiseShipManager.sInstance.GetPortOutGo().z);
		} else {
			pos.z = CruiseShipManager.PORT_OUT + (customer.NewCustomerPos.z - CruiseShipManager.sInstance.GetPortOutGo().z);
		}

		//ジャンプする
		PlayJumpMotionAsync (pos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		character.Direction = Character.DIRECTION.Left;
		PlayAnimeAsync (CharaAnime.Wait, false);
		yield return null;

		if (customer != null) {
			if (customer.OrderCancelFlag) {
				customer.ChangeState (CharacterState.Customer_OrderCancel);
				yield break;
			}
			// 橋に着地した
			customer.LandingFlag = true;
		}

		ChangeState(CharacterState.Customer_EventNewCustomer, null);
		yield return null;

		while (true)
		{
			yield return null;
		}
	}
}
