/*
 * Keeps a new customer on show during the new-customer event. It waits until
 * EventCustomerEffectFlag clears, moves to a depth derived from PORT_OUT, then loops forever
 * between idle waits and a glad animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 新規客イベント
/// </summary>
public class CharacterState_Customer_EventNewCustomer : CharacterStateBase
{
	Customer customer;

	public CharacterState_Customer_EventNewCustomer(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Customer_EventNewCustomer, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		customer = character.GetComponent<Customer>();
		// 演出終了までまつ
		while (GameController.sInstance.EventCustomerEffectFlag) {
			PlayAnimeAsync (CharaAnime.Wait, false);
			yield return null;
		}

		Vector3 pos = GetPosition ();
		// The depth is PORT_OUT plus the distance of NewCustomerPos.z from the port-out point's z,
		// so the same offset from the port is kept.
		pos.z = CruiseShipManager.PORT_OUT + (customer.NewCustomerPos.z - CruiseShipManager.sInstance.GetPortOutGo().z);
		SetPosition (pos);

		while (true)
		{
			//ランダムな回数待機してから喜ぶ
			int count = Random.Range (0, 3);
			if (count <= 0) {
				PlayAnimeAsync (CharaAnime.Wait, false);
				yield return null;
			}
			if (count <= 1) {
				PlayAnimeAsync (CharaAnime.Wait, false);
				yield return null;
			}
			if (count <= 2) {
				PlayAnimeAsync (CharaAnime.Wait, false);
				yield return null;
			}
			animeManager.Play (CharaAnime.GladMute2);
			WaitForSecond (0.6f);
			yield return null;
		}
	}
}
