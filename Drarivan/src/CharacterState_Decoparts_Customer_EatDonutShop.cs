/*
 * Runs a customer to a donut shop, seats it to eat for a random five to ten seconds, walks it back
 * to its approach cell, and hands it to Customer_CruiseShipIn with the FACILITY_EAT_FOOD kind. If
 * the shop moves mid-visit, OnDecopartsMoving calls QuitAction, which pins the character where it
 * stands, exits, restores its shadow and sends it off the same way. OnFinished releases the seat
 * by passing useMask to the shop's Finish.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_Decoparts_Customer_EatDonutShop : CharacterState_DecopartsBase
{
	private DonutShop.RoutineParam routineParam;

	private DonutShop donutShop;

	public CharacterState_Decoparts_Customer_EatDonutShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Customer_EatDonutShop)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null && this.routineParam != null)
		{
			this.donutShop.Finish(this.routineParam.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.QuitAction();
		yield return null;
		yield break;
	}

	/// <summary>
	/// This is the early exit used when the shop moves; it ends in the same hand-off to
	/// CruiseShipIn as a finished meal.
	/// </summary>
	private void QuitAction()
	{
		this.SetPosition(this.GetPosition());
		if (this.RequestingAbort())
		{
			this.Exit();
		}
		else
		{
			this.Exit();
		}
		this.RestoreShadow();
		this.ShipGo();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (DonutShop.RoutineParam)param_;
		this.donutShop = (DonutShop)this.decoparts;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
		Vector3 toPosition = basePosition + this.routineParam.sitPoint;
		Customer customer = this.character as Customer;
		if (this.decoparts == null)
		{
			base.ChangeState(CharacterState.Customer_CruiseShipIn, null);
		}
		else if (customer == null)
		{
			base.ChangeState(CharacterState.Customer_CruiseShipIn, null);
		}
		else
		{
			// hosei stays zero unless the shop is turned, in which case the approach cell is one
			// step up in both x and y.
			Vector2Int hosei = Vector2Int.zero;
			if (this.decoparts.IsTurned())
			{
				hosei = new Vector2Int(1, 1);
			}
			base.GotoCustomerRunning(this.objManager.m_Coord + hosei, Customer.TapEnableFlag, true);
			yield return null;
			base.GotoCustomerRunningLiner(fromPosition, Customer.TapEnableFlag, true);
			yield return null;
			// The shadow is hidden while the customer is seated and restored after it stands up,
			// or in QuitAction.
			this.HideShadow();
			Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, this.routineParam.sitStartTiming);
			Vector3 position = this.character.transform.localPosition;
			// Only z is taken from the seat, so draw depth already matches before the sit-down
			// slide.
			position.z = toPosition.z;
			this.SetPosition(position);
			// The food child is adjusted only after the customer reaches the entry point, together
			// with setting the facing.
			Transform trans = this.character.transform.FindChild("FacilityFood1");
			Vector3 pos = (trans != null) ? trans.localPosition : Vector3.zero;
			if (this.decoparts.IsTurned())
			{
				if (trans != null)
				{
					// Negating x mirrors the child for the left-facing pose used with a turned
					// shop; scaling by one leaves it unchanged.
					trans.localPosition = Vector3.Scale(pos, new Vector3(-1f, 1f, 1f));
				}
				this.character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				if (trans != null)
				{
					trans.localPosition = Vector3.Scale(pos, new Vector3(1f, 1f, 1f));
				}
				this.character.Direction = Character.DIRECTION.Right;
			}
			// The sit and stand slides take a fixed 0.4 seconds, while middlePosition still comes
			// from sitStartTiming.
			this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, 0.4f);
			yield return null;
			this.SetPosition(toPosition);
			this.SetLookDirection(this.decoparts.GetCenter());
			this.animeManager.PlayLoop(CharaAnime.CustomerEatMiddle, false);
			// Eating lasts a random 5 to 10 seconds, with both ends inclusive, unless an abort
			// request comes first.
			float t = UnityEngine.Random.Range(5f, 10f);
			float deltaTime = 0f;
			while (!this.RequestingAbort() && t > deltaTime)
			{
				deltaTime += Time.deltaTime;
				yield return null;
			}
			this.SetLookDirection(fromPosition);
			this.PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, 0.4f);
			yield return null;
			this.SetPosition(middlePosition);
			this.RestoreShadow();
			base.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
			yield return null;
			// The customer goes back to the approach cell before ShipGo hands it on.
			base.GotoCustomerRunning(this.objManager.m_Coord + hosei, Customer.TapEnableFlag, true);
			yield return null;
			this.ShipGo();
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Builds the CruiseShipIn parameter with the nearest road position from GetIsland2NearRoad. A
	/// null character, or one without a Customer component, gets the state with no parameter.
	/// </summary>
	private void ShipGo()
	{
		if (this.character == null)
		{
			base.ChangeState(CharacterState.Customer_CruiseShipIn, null);
		}
		else
		{
			Customer customer = this.character.GetComponent<Customer>();
			if (customer == null)
			{
				base.ChangeState(CharacterState.Customer_CruiseShipIn, null);
			}
			else
			{
				CharacterState_Customer_CruiseShipIn.PARAM param = new CharacterState_Customer_CruiseShipIn.PARAM();
				param.Kind = CharacterState_Customer_CruiseShipIn.PARAM.KIND.FACILITY_EAT_FOOD;
				param.Position = customer.GetIsland2NearRoad();
				base.ChangeState(CharacterState.Customer_CruiseShipIn, param);
			}
		}
	}
}
