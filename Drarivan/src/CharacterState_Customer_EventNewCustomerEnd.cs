/*
 * Ends a new customer's event by running it at speed 4 to the port-in point with tapping disabled.
 * It then switches the Customer component to Customer_CenterParkGo; without that component the
 * routine simply ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 新規客イベント終了ステート
/// </summary>
public class CharacterState_Customer_EventNewCustomerEnd : CharacterStateBase
{
	public CharacterState_Customer_EventNewCustomerEnd(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_EventNewCustomerEnd, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		character.RunningSpeed = 4.0f;
		Vector3 pos = CruiseShipManager.sInstance.GetPortInGo ();

		GotoCustomerRunningLiner(pos, Customer.TapDisableFlag, true);
		yield return null;

		Customer customer = character.GetComponent<Customer>();
		if(customer != null) {
			customer.ChangeState(CharacterState.Customer_CenterParkGo);
		}
	}
}
