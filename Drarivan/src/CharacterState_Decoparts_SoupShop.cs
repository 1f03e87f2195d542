/*
 * Seats a character at a soup shop decoration while its facility is cooking, then stands them up
 * and walks them back to the entry point. The approach stops at sitStartTiming of the way from
 * entry to seat, and both sit-down and stand-up take sitTime.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SoupShop : CharacterState_DecopartsBase
{
	private SoupShop.RoutineParam routineParam;

	private SoupShop soupShop;

	public CharacterState_Decoparts_SoupShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SoupShop)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((SoupShop)decoparts).Finish(routineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SoupShop.RoutineParam)param_;
		soupShop = (SoupShop)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		// Faces the entry during sit-down and stand-up, and the decoration's center while seated.
		SetLookDirection(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, routineParam.sitTime);
		yield return null;
		SetPosition(toPosition);
		SetLookDirection(decoparts.GetCenter());
		animeManager.PlayLoop(CharaAnime.Sit2);
		float waitTime = Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
		float deltaTime = 0f;
		// Stays seated until abort is requested, m_CookingStartTime is no longer positive, the
		// wait-item list empties, or the random wait elapses. For example, a roll of 8 ends after
		// 8 seconds even while cooking continues.
		while (!RequestingAbort() 
			&& routineParam.facility.m_CookingStartTime > 0 
			&& routineParam.facility.GetWaitItemList().Count > 0
			&& waitTime > deltaTime)
		{
			deltaTime += Time.deltaTime;
			yield return null;
		}
		SetLookDirection(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, routineParam.sitTime);
		yield return null;
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
