/*
 * Holds a customer in a diagonal queue below the ship's port-in back point. It watches every frame
 * until the welcome greeting is ready and no ship extension is pending, then re-enters
 * Customer_CruiseShipIn with KIND CRUISE_SHIP_WAIT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// クルーズ船前待機
/// </summary>
public class CharacterState_Customer_CruiseShipInWait : CharacterStateBase
{
	public CharacterState_Customer_CruiseShipInWait(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipInWait, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Customer customer = character.GetComponent<Customer>();
		Vector3 pos = CruiseShipManager.sInstance.GetPortInBack ();
		pos.y -= 2.3f;
		if(customer != null) {
			// Each queue slot shifts 0.8 right and 0.4 down from a base 2.3 below the port point,
			// so index 2 ends at x+1.6 and y-3.1.
			pos.x += customer.CruiseShipWaitIndex * 0.8f;
			pos.y -= customer.CruiseShipWaitIndex * 0.4f;
		}

		GotoCustomerRunningLiner(pos, Customer.TapEnableFlag, true);
		yield return null;

		character.Direction = Character.DIRECTION.Back;
		PlayAnimeAsync(CharaAnime.Wait ,false);
		yield return null;


		while (true)
		{
			// ウェルカムの挨拶が終了したら
			if (Singleton<WelComeManager>.I.IsReady () && !GameController.sInstance.ExtendCruiseShipFlag) {
				var routineParam = new CharacterState_Customer_CruiseShipIn.PARAM ();
				routineParam.Kind = CharacterState_Customer_CruiseShipIn.PARAM.KIND.CRUISE_SHIP_WAIT;
				ChangeState(CharacterState.Customer_CruiseShipIn, routineParam);
			}
			yield return null;
		}
	}
}
