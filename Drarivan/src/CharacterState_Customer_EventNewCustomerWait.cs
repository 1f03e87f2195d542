/*
 * Parks a customer at the ship door with z set to 110 and LandingFlag cleared, then yields every
 * frame; the routine itself never changes state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 新規客イベント待機
/// </summary>
public class CharacterState_Customer_EventNewCustomerWait : CharacterStateBase
{
	Customer customer;

	public CharacterState_Customer_EventNewCustomerWait(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_EventNewCustomerWait, CharacterStateType.Free)
	{
		customer = chara.GetComponent<Customer> ();
		// ジャンプセットする
		if (customer != null) {
			customer.LandingFlag = false;
		}
		Vector3 pos = CruiseShipManager.sInstance.GetDoorPosition ();
		pos.z = 110;
		SetPosition (pos);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			yield return null;
		}
	}
}
