/*
 * Idles a new customer after the event. After one frame it sets GladWait on the Customer
 * component, if there is one, and from then on only yields every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 新規客喜び待機
/// </summary>
public class CharacterState_Customer_EventNewCustomerGladWait : CharacterStateBase
{
	public CharacterState_Customer_EventNewCustomerGladWait(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_EventNewCustomerGladWait, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		yield return null;
		Customer customer = character.GetComponent<Customer> ();
		if (customer != null) {
			customer.GladWait = true ;
		}
		while (true) {
			yield return null ;
		}
	}
}
