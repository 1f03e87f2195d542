/*
 * Sends a customer home after its order is cancelled. It waits out any of the three jump
 * animations and plays a heartbroken animation. While the customer still holds a queue slot, it
 * walks slowly a tenth of the way toward the center park exit, frees the slot and walks on to the
 * exit. It then hands the customer to Customer_CruiseShipIn with KIND ORDER_FAILED.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Customer_OrderCancel : CharacterStateBase
{
	public CharacterState_Customer_OrderCancel(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_OrderCancel, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (character.animeManager.CurrentAnime == CharaAnime.Jump1 || 
			character.animeManager.CurrentAnime == CharaAnime.Jump2 || 
			character.animeManager.CurrentAnime == CharaAnime.Jump3)
		{
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Heartbroken , 3 , true);
		yield return null;

		animeManager.PlayLoop(CharaAnime.HeartbrokenWalk);
		// Lerp with 0.1 gives a point 10% of the way from here to the exit.
		var pos = Vector3.Lerp( GetPosition(), CustomerManager.sInstance.GetCenterParkExitPosition(), 0.1f);

		Customer customer = character.GetComponent<Customer>();
		// With Island2StackInfoIndex at -1, both walks and the slot release are skipped.
		if(customer.Island2StackInfoIndex != -1) {
			character.WalkSpeed = 1.0f;
			GotoCustomerWalkLiner(pos, Customer.TapDisableFlag);
			yield return null;

			if (customer != null) {
				GameController.ReleaseIsland2StackInfo(customer);
			}

			//普通に移動
			character.WalkSpeed = 1.0f;
			GotoCustomerWalkLiner(CustomerManager.sInstance.GetCenterParkExitPosition(), Customer.TapDisableFlag);
			yield return null;
		}

		if (customer != null) {
			//帰る
			var routineParam = new CharacterState_Customer_CruiseShipIn.PARAM ();
			routineParam.Kind = CharacterState_Customer_CruiseShipIn.PARAM.KIND.ORDER_FAILED;
			customer.ChangeState (CharacterState.Customer_CruiseShipIn, routineParam);
		}
	}

	/// <summary>
	/// Every move in this state uses HeartbrokenWalk, whatever the speed.
	/// </summary>
	public override CharaAnime _GetMoveAnime(float speed)
	{
		return CharaAnime.HeartbrokenWalk;
	}
}
