/*
 * Moves a customer to a spot behind the order line and keeps it waiting there. After refreshing
 * the order-line dialog if it is open, it runs to info.Pos and faces info.Direction. Each frame it
 * checks for a cancelled order and moves to Customer_WaitLine when its slot index is 0. Otherwise,
 * while GetBlankIsland2StackInfo returns -1, it counts down a random 10 to 20 second timer that
 * triggers a brief look in a random direction.
 */
using UnityEngine;
using System.Collections;
//列の後ろで立って待つステート
public class CharacterState_Customer_WaitStand : CharacterStateBase
{
	public CharacterState_Customer_WaitStand (
			Character chara
			, CharacterAnimeManager anime
			, object param
			, bool resume
	)
	: base (chara, anime, CharacterState.Customer_WaitStand, CharacterStateType.Free)
	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(
			() => { chara.TapOpenShop(); }
		);
	}

	public override IEnumerator Routine (object param, bool resumed)
	{
		OrderLineDialog dialog = UIController.GetDialog<OrderLineDialog>("DialogOrderLine");
		if (dialog != null && dialog.gameObject.activeInHierarchy) {
			dialog.UpdateOrderLine ();
		}

		//止まっている間の判定時間
		float waitTime = Random.Range (10.0f, 20.0f);

		var info =(GameController.Island2StackInfo) param;

		//列の情報がなければ歩きに戻す
		if (info == null) {
			ChangeState(CharacterState.Customer_Walk , null);
			yield return null;
		}


		//止まる位置へ移動
		GotoCustomerRunningLiner(info.Pos , Customer.TapDisableFlag , true);
		yield return null;
		
		character.Direction = info.Direction ;
		PlayLoop(CharaAnime.Wait);
		yield return null;		

		while (true) {

			Customer customer = character.GetComponent<Customer>();
			if(customer != null)
			{
				//注文をキャンセル
				if (customer.OrderCancelFlag) {
					ChangeState(CharacterState.Customer_OrderCancel ,null);
					yield break;
				}


				//初めのお客さん
				if (customer.Island2StackInfoIndex == 0) {
					// Slot 0 is the first customer, who moves to the line state with the first
					// queue entry as its parameter.
					customer.ChangeState( CharacterState.Customer_WaitLine ,GameController.island2StackInfo[0]);

				}
				//前いる人が変わっていない
				else if(GameController.GetBlankIsland2StackInfo (customer, false ,true) == -1) {

					// Counts frame time down, so the look-around happens once every 10 to 20
					// seconds for as long as the check above keeps returning -1.
					waitTime -= Time.deltaTime;
					if (waitTime <= 0.0f) {

						waitTime = Random.Range (10.0f, 20.0f);

						//ランダムに向きを変える
						int count = Random.Range (0 ,4);

						if (count == 0) {
							character.SetLeft ();
							character.SetFront ();
						}
						if (count == 1) {
							character.SetRight ();
							character.SetFront ();
						}

						if (count == 2) {
							character.SetRight ();
							character.SetBack ();
						}

						if (count == 3) {
							character.SetLeft ();
							character.SetBack ();
						}
						yield return null;
						PlayLoop(CharaAnime.Wait);
						WaitForSecond(Random.Range (0.5f, 1.0f));
						yield return null;
						// After a pause of 0.5 to 1 second the character turns back to the queue
						// direction stored in info.
						character.Direction = info.Direction ;
						yield return null;
						PlayLoop(CharaAnime.Wait);			
						yield return null;
					}
				}
			}
			yield return null;
		}
	}
}
