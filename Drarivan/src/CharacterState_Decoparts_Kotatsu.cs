/*
 * Seats a character at the multi-seat kotatsu. By action type, it sits for a random time, or
 * crawls under to lie prone or to sleep. It then stands or crawls back out and returns to the
 * entry point. DecopartsRoutine fills the kotatsu and parameter fields, and OnFinished and
 * OnDecopartsMoving use them to release the seat with Finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// こたつ: 座って温まる。端の席(0, 3)では寝そべったり、潜って眠ったりもする
/// </summary>
public class CharacterState_Decoparts_Kotatsu : CharacterState_DecopartsBase
{
	Kotatsu kotatsu;
	Kotatsu.RoutineParam param;

	public CharacterState_Decoparts_Kotatsu(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_Kotatsu)
	{
	}

	public override void OnFinished()
	{
		// param is null until the routine starts, so Finish is only called once a seat has been
		// taken.
		if(kotatsu != null && param != null)
			kotatsu.Finish(param);
		base.OnFinished();
	}

	/// <summary>
	/// This method has no yield, so it is not an iterator. Finish runs at once when it is called,
	/// and the base routine is returned as it is.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if(kotatsu != null && param != null)
			kotatsu.Finish(param);
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (Kotatsu.RoutineParam)param_;
		kotatsu = (Kotatsu)decoparts;

		KeepGotoNoNormalize(param.sitStartPoint);
		yield return null;

		SetLookDirection(param.lookPoint);
		// One random duration, between the kotatsu's min and max sit times, serves for sitting,
		// lying or sleeping.
		float sitTime = Random.Range(kotatsu.minSitTime, kotatsu.maxSitTime);
		Vector3 endPoint = param.sitEndPoint;

		if(param.actionType == Kotatsu.ActionType.Sit)
		{
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, kotatsu.sittingTime);
			yield return null;

			PlayLoop(CharaAnime.Sit2);
			WaitForSecondWithRequestingAbort(sitTime);
			yield return null;

			SetLookDirection(param.lookPoint);
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, endPoint, kotatsu.sittingTime);
			yield return null;
		}
		else
		{
			// 端の席はこたつに潜り込む; seat 0 is the right side, seat 3 the left.
			bool isRight = (param.index == 0);
			Vector3 toPosition = (param.actionType == Kotatsu.ActionType.Lay) ? param.layPoint : param.sleepPoint;
			// Marks the edge seat as occupied from under the kotatsu before crawling in. The mark
			// is cleared only after crawling back to sitEndPoint.
			kotatsu.IsIntoKotatsu(true, isRight);
			PlayLoopAnimeAndMoveAsync(CharaAnime.CrawlFront, toPosition, kotatsu.sittingTime);
			yield return null;

			if(param.actionType == Kotatsu.ActionType.Lay)
			{
				PlayLoop(CharaAnime.LieProne);
				WaitForSecondWithRequestingAbort(sitTime);
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.SleepBegin);
				yield return null;
				PlaySleepingAnimeWithRequestingAbort(sitTime);
				yield return null;
				PlayAnimeAsync(CharaAnime.SleepEnd);
				yield return null;
			}

			PlayLoopAnimeAndMoveAsync(CharaAnime.CrawlBack, endPoint, kotatsu.sittingTime);
			yield return null;
			kotatsu.IsIntoKotatsu(false, isRight);
		}

		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		yield return null;
	}
}
