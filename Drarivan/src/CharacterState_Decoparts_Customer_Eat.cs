/*
 * Seats a customer at an oden stand for as long as the facility is cooking and has items waiting,
 * then sends it to Customer_CruiseShipIn. The entry and seat points are offsets from the stand's
 * local position. OnFinished releases the seat by passing routineParam.useMask to the stand's
 * Finish.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_Decoparts_Customer_Eat : CharacterState_DecopartsBase
{
	private OdenStand.RoutineParam routineParam;

	private OdenStand odenStand;

	public CharacterState_Decoparts_Customer_Eat(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Customer_Eat)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null && this.routineParam != null)
		{
			this.odenStand.Finish(this.routineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (OdenStand.RoutineParam)param_;
		this.odenStand = (OdenStand)this.decoparts;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
		Vector3 toPosition = basePosition + this.routineParam.sitPoint;
		// A character that is not a Customer skips eating and goes straight to CruiseShipIn with
		// no parameter.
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
			// sitStartTiming is the fraction of the way from entry to seat where sitting starts;
			// for example, 0.5 begins halfway.
			Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, this.routineParam.sitStartTiming);
			base.KeepGotoNoNormalize(middlePosition);
			yield return null;
			this.SetLookDirection(fromPosition);
			// The character faces the entry while sitting down and again while standing up, and
			// faces the stand's centre only while seated.
			this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, this.routineParam.sitTime);
			yield return null;
			this.SetPosition(toPosition);
			this.SetLookDirection(this.decoparts.GetCenter());
			this.animeManager.PlayLoop(CharaAnime.Sit2, false);
			float t = UnityEngine.Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime);
			float deltaTime = 0f;
			// The customer stays seated until an abort request comes, the cooking start time is no
			// longer positive, the wait list empties or the random time runs out, whichever
			// happens first.
			while (!this.RequestingAbort() && this.routineParam.facility.m_CookingStartTime > 0L && this.routineParam.facility.GetWaitItemList().Count > 0 && t > deltaTime)
			{
				deltaTime += Time.deltaTime;
				yield return null;
			}
			this.SetLookDirection(fromPosition);
			this.PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, this.routineParam.sitTime);
			yield return null;
			this.SetPosition(middlePosition);
			base.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
			yield return null;
			// After walking back out to the entry point, the customer leaves through CruiseShipIn
			// with no parameter.
			base.ChangeState(CharacterState.Customer_CruiseShipIn, null);
			yield return null;
		}
		yield break;
	}
}
