/*
 * Seats a character at a shop. The character walks partway toward the seat and moves onto it with
 * Sitdown2, then faces the shop's center. It stays until the shop no longer needs it, stands back
 * to the same midway point, and walks to the entry point. OnFinished passes useMask to the shop's
 * Finish once the parameter is set.
 */
using UnityEngine;
using System.Collections;
using Shop = SecondFacilityShop;

public class CharacterState_Decoparts_SecondFacilityShop : CharacterState_DecopartsBase
{
	Shop.RoutineParam m_RoutineParam;
	Shop m_Shop;

	public CharacterState_Decoparts_SecondFacilityShop(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SecondFacilityShop)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished ();

		if (decoparts != null && m_RoutineParam != null)
		{
			Shop shop = (Shop)decoparts;
			shop.Finish (m_RoutineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		m_RoutineParam = (Shop.RoutineParam)param_;
		m_Shop = (Shop)decoparts;

		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + m_RoutineParam.entryPoint;
		Vector3 toPosition = basePosition + m_RoutineParam.sitPoint;
		// sitStartTiming picks where sitting starts between entry and seat; 0.25 gives a point a
		// quarter of the way from the entry point.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, m_RoutineParam.sitStartTiming);

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		SetLookDirection(fromPosition);
		// 座る準備の動作
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, m_RoutineParam.sitTime);
		yield return null;

		SetPosition(toPosition);
		SetLookDirection(decoparts.GetCenter());
		animeManager.PlayLoop(CharaAnime.Sit2);

		// 店を利用中
		float t = Random.Range(m_RoutineParam.minActionTime, m_RoutineParam.maxActionTime);
		float deltaTime = 0;
		// The character stays seated until abort is requested, the facility's cooking start time
		// is 0 or less, its wait list is empty, or the random time runs out, whichever comes
		// first.
		while (RequestingAbort() == false &&
		       m_RoutineParam.facility.m_CookingStartTime > 0 &&
		       m_RoutineParam.facility.GetWaitItemList().Count > 0 &&
		       t > deltaTime)
		{
			deltaTime += Time.deltaTime;
			yield return null;
		}

		// 座りモーションを元に戻す
		SetLookDirection(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, m_RoutineParam.sitTime);
		yield return null;

		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition, null);
		yield return null;
	}
}
