/*
 * Handles a customer whose order succeeded. It plays a glad animation, frees the queue slot, then
 * asks IsFacilityOrder which state comes next. A facility order stores the target item and
 * switches to the returned state with the deco parameters. Otherwise the customer runs 10% of the
 * way toward the center park exit, then on to the exit, and switches to Customer_CruiseShipIn,
 * which uses its default ORDER_SUCCESS route.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Customer_OrderSuccess : CharacterStateBase
{
	public CharacterState_Customer_OrderSuccess(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_OrderSuccess, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		// Default next state. It is used as is when there is no Customer component; otherwise
		// IsFacilityOrder may replace it.
		CharacterState state = CharacterState.Customer_CruiseShipIn;
		DecopartsManager.Param decoParam = null;
		ItemList facilityItem = ItemList.NONE;
		Customer customer = character.GetComponent<Customer>();

		PlayAnimeAsync(CharaAnime.Glad ,7 , false);
		yield return null;

		if (customer != null) {
			GameController.ReleaseIsland2StackInfo (customer);
		}

		if (customer != null)
		{
			if(customer.IsFacilityOrder(ref facilityItem, ref decoParam, ref state))
			{
				customer.TargetFacility = facilityItem;
				customer.ChangeState(state, decoParam);
			}
			else 
			{
				Vector3 RunningPlace = Vector2.Lerp( GetPosition(),CustomerManager.sInstance.GetCenterParkExitPosition(), 0.1f);
				//食料受けとり
				GotoCustomerRunningLiner(RunningPlace 
				                         , Customer.TapEnableFlag, true);
				yield return null;
				GotoCustomerRunningLiner(CustomerManager.sInstance.GetCenterParkExitPosition()
				                         , Customer.TapEnableFlag, true);
				yield return null;

				//食料受け取り成功
				customer.ChangeState(CharacterState.Customer_CruiseShipIn);
			}
		}
		else
		{
			character.ChangeState(state, null);
		}
	}
}
