/*
 * Sends a customer back to the cruise ship after an order, or first parks it in a queue in front
 * of the ship. While WelComeManager is not ready or ExtendCruiseShipFlag is set, the customer
 * takes the next CruiseShipWaitIndex and moves to Customer_CruiseShipInWait, which re-enters this
 * state with KIND CRUISE_SHIP_WAIT once both conditions clear. Otherwise PARAM.Kind picks the
 * route: ORDER_SUCCESS first walks to the center park exit and FACILITY_EAT_FOOD runs to Position.
 * Then every kind heads to the port-in and port-out back points and passes the same PARAM to
 * Customer_CruiseShipInJump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// クルーズ船来店
/// </summary>
public class CharacterState_Customer_CruiseShipIn : CharacterStateBase
{
	/// <summary>
	/// Route kind and grid position for the return trip; a null argument keeps the ORDER_SUCCESS
	/// default.
	/// </summary>
	public class PARAM {
		//ステートの種別
		public enum KIND {
			ORDER_SUCCESS = 0,	//食料受け取り成功
			ORDER_FAILED,		//食料受け取り失敗
			FACILITY_EAT_FOOD,	//施設のためにごはん受け取り
			CRUISE_SHIP_WAIT,	//クルーズ船前で待機
			NUM
		}
		public KIND Kind = KIND.ORDER_SUCCESS;
		public Vector2Int Position = Vector2Int.zero;
	}

	public CharacterState_Customer_CruiseShipIn(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipIn, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Customer customer = character.GetComponent<Customer>();
		var routineParam = new PARAM();
		if(!Singleton<WelComeManager>.I.IsReady() || GameController.sInstance.ExtendCruiseShipFlag)
		{
			//前のお客さんよりも下に行く
			int count = -1;
			List<Customer>custmer = CustomerManager.sInstance.GetCustomer ();
			if (customer != null) {
				for (int i = 0; i < custmer.Count; i++) {
					if (custmer [i].CruiseShipWaitIndex > count &&
						customer.CustomerId != custmer [i].CustomerId) {
						count = custmer [i].CruiseShipWaitIndex;
						customer.CruiseShipWaitIndex = custmer[i].CruiseShipWaitIndex + 1;
					}
				}
			}

			if (customer.CruiseShipWaitIndex == -1) {
				customer.CruiseShipWaitIndex = 0;
			}
			ChangeState(CharacterState.Customer_CruiseShipInWait, null);
			yield break;

		}
		if(param != null) {
			routineParam = (PARAM)param;
		}
		if (customer != null) {
			// Counts the index down to -1 with one wait animation per step, so a customer at index
			// 2 waits three times before it leaves.
			while (customer.CruiseShipWaitIndex != -1 ) {
				customer.CruiseShipWaitIndex--;
				PlayAnimeAsync(CharaAnime.Wait , false);
				yield return null;
			}
		}
		if (routineParam.Kind == PARAM.KIND.ORDER_SUCCESS)
		{
			// 移動先はセンターパークの出口
			var customerPos = CustomerManager.sInstance.GetCenterParkExitPosition();
			//普通に移動
			GotoCustomerWalkLiner(customerPos, Customer.TapEnableFlag);
			yield return null;
		}
		if (routineParam.Kind == PARAM.KIND.FACILITY_EAT_FOOD)
		{
			//施設のごはんのために施設まで走る
			GotoCustomerRunning(routineParam.Position
				, Customer.TapEnableFlag, true);
			yield return null;
		}

		Vector3 pos = CruiseShipManager.sInstance.GetPortInBack ();
		// A failed order walks slowly at speed 1 with tapping disabled; every other kind runs with
		// tapping enabled.
		if (routineParam.Kind == PARAM.KIND.ORDER_FAILED) {
			//とぼとぼ歩く
			character.WalkSpeed = 1.0f;
			GotoCustomerWalkLiner(pos, Customer.TapDisableFlag);
		} else {
			GotoCustomerRunningLiner(pos, Customer.TapEnableFlag, true);
		}
		yield return null;

		pos = CruiseShipManager.sInstance.GetPortOutBack ();
		if (routineParam.Kind == PARAM.KIND.ORDER_FAILED) {
			//とぼとぼ歩く
			character.WalkSpeed = 1.0f;
			GotoCustomerWalkLiner(pos, Customer.TapDisableFlag);
		} else {
			GotoCustomerRunningLiner(pos, Customer.TapEnableFlag, true);
		}
		yield return null;

		ChangeState(CharacterState.Customer_CruiseShipInJump, routineParam);
		yield return null;
		while (true)
		{
			yield return null;
		}
	}
}
