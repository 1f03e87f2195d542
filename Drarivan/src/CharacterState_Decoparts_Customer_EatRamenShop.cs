/*
 * Runs a customer to a ramen shop, seats it with its back-facing eating loop for a random five to
 * ten seconds, and after it walks out to the entry point hands it to Customer_CruiseShipIn with
 * the FACILITY_EAT_FOOD kind. If the shop moves mid-visit, OnDecopartsMoving calls QuitAction,
 * which pins the character where it stands, exits, restores its shadow and sends it off the same
 * way. OnFinished releases the seat by passing useMask to the shop's Finish.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_Decoparts_Customer_EatRamenShop : CharacterState_DecopartsBase
{
	private RamenShop.RoutineParam routineParam;

	private RamenShop shop;

	public CharacterState_Decoparts_Customer_EatRamenShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Customer_EatRamenShop)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null && this.routineParam != null)
		{
			this.shop.Finish(this.routineParam.useMask);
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
		this.routineParam = (RamenShop.RoutineParam)param_;
		this.shop = (RamenShop)this.decoparts;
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
			// hosei is (1, 1) for a turned shop, which shifts the approach cell one step up in x
			// and y.
			Vector2Int hosei = Vector2Int.zero;
			Transform trans = this.character.transform.FindChild("FacilityFood1");
			Vector3 pos = (trans != null) ? trans.localPosition : Vector3.zero;
			if (this.decoparts.IsTurned())
			{
				if (trans != null)
				{
					// Negating x mirrors the FacilityFood1 child when the shop is turned; the
					// other branch scales by one, so the child stays where it is.
					trans.localPosition = Vector3.Scale(pos, new Vector3(-1f, 1f, 1f));
				}
				hosei = new Vector2Int(1, 1);
			}
			else
			{
				if (trans != null)
				{
					trans.localPosition = Vector3.Scale(pos, new Vector3(1f, 1f, 1f));
				}
				hosei = new Vector2Int(0, 0);
			}
			base.GotoCustomerRunning(this.objManager.m_Coord + hosei, Customer.TapEnableFlag, true);
			yield return null;
			base.GotoCustomerRunningLiner(fromPosition, Customer.TapEnableFlag, true);
			yield return null;
			this.HideShadow();
			Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, this.routineParam.sitStartTiming);
			Vector3 position = this.character.transform.localPosition;
			// Only z is taken from the seat, so draw depth already matches before the sit-down
			// slide.
			position.z = toPosition.z;
			this.SetPosition(position);
			// Facing is the reverse of the crepe and donut states: Right when the shop is turned
			// and Left otherwise.
			if (this.decoparts.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Left;
			}
			this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, 0.4f);
			yield return null;
			this.SetPosition(toPosition);
			this.SetLookDirection(this.decoparts.GetCenter());
			// The back-facing eating loop plays while the customer is seated, after it turns
			// toward the shop's centre.
			this.animeManager.PlayLoop(CharaAnime.EatBackMiddle, false);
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
			// ShipGo is called right from the entry point, without going back to the approach cell
			// first.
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
