/*
 * Keeps a customer standing in the order queue. It refreshes the order-line dialog if it is open,
 * then checks OrderCancelFlag every frame and switches to Customer_OrderCancel once it is set.
 * Tapping the customer opens the shop.
 */
using UnityEngine;
using System.Collections;
//列に並ぶステート
public class CharacterState_Customer_WaitLine : CharacterStateBase
{
	public CharacterState_Customer_WaitLine (
			Character chara
			, CharacterAnimeManager anime
			, object param
			, bool resume
	)
	: base (chara, anime, CharacterState.Customer_WaitLine, CharacterStateType.Free)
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

		// The argument is cast to the queue info type; a null one requests Customer_Walk.
		var info =(GameController.Island2StackInfo) param;

		//列の情報がなければ歩きに戻す
		if (info == null) {
			ChangeState(CharacterState.Customer_Walk , null);
			yield return null;
		}

		Customer customer = character.GetComponent<Customer>();

		while (true) {
			//注文をキャンセル
			if (customer != null && customer.OrderCancelFlag) {
				ChangeState(CharacterState.Customer_OrderCancel ,null);
				yield break;
			}			
			yield return null;			
		}
	}
}
