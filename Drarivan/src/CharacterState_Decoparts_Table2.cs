/*
 * Drives a character through one visit to a four-seat table. DecopartsRoutine casts the table and
 * its routine parameters, walks to the seat's start point, sits, and hides the shadow. If
 * teaPourFlag is false it just sits for a while. If it is true it runs the seat's tea scene: seat
 * indices 0 and 2 eat, and seats 3 and 1 pour from the left and right teapots. OnFinished and
 * OnDecopartsMoving both bring the shadow back and call Finish on the table, but only once the
 * routine has stored its fields.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Table2 : CharacterState_DecopartsBase
{
	private const int SEATCOUNT = 4;

	private Table2 table;

	private Table2.RoutineParam param;

	/// <summary>
	/// The param and resume arguments are not used here; the routine parameters arrive later
	/// through DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_Table2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Table2)
	{
	}

	public override void OnFinished()
	{
		// Both fields are null until DecopartsRoutine starts, so a state that ends before then
		// skips Finish.
		if (table != null && param != null)
		{
			table.Finish(param);
		}
		// The routine turns the shadow off after sitting down, and the tea branches never turn it
		// back on, so it is restored here.
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Only tea visits change the per-seat tea animations, so only they need all four seats put
		// back to default when the table is moved.
		if (param != null && param.teaPourFlag)
		{
			ResetTable();
		}
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (table != null && param != null)
		{
			table.Finish(param);
		}
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Requires table to be assigned. Tea slots 0 to 3 cover every slot the routine uses, since
	/// seat indices 0, 2, 3 and 1 map to slots 0, 1, 2 and 3.
	/// </summary>
	public void ResetTable()
	{
		for (int i = 0; i < SEATCOUNT; i++)
		{
			table.PlayTeaAnimationDefault(i);
		}
	}

	/// <summary>
	/// Repeats a short action and a sit pause until a random total sit time is used up. Each pass
	/// subtracts its real elapsed Time.time, so a 4-second budget ends after the pass that crosses
	/// it.
	/// </summary>
	private IEnumerator _JumpTo(CharaAnime sit, CharaAnime anime)
	{
		float sitTime0 = Random.Range(table.minSitTime, table.maxSitTime);
		while (sitTime0 > 0f)
		{
			float passStart = Time.time;
			// The int overload of Random.Range excludes the upper bound, so this is 1, 2 or 3.
			int rnd = Random.Range(1, 4);
			PlayAnimeAsync(anime, rnd);
			yield return null;
			PlayLoop(sit);
			yield return null;
			// Adds a pause of 0.2 to 1 second between repeats, counted down with frame deltas.
			float time = Random.Range(0.2f, 1f);
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			sitTime0 -= Time.time - passStart;
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (Table2.RoutineParam)param_;
		table = (Table2)decoparts;
		KeepGotoNoNormalize(param.sitStartPoint);
		yield return null;
		// The facing comes from the vector sitPoint to sitStartPoint, so the character faces away
		// from the seat before sitting into it.
		character.Direction = character.GetDirectionByVector(param.sitStartPoint - param.sitPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, table.sittingTime);
		yield return null;
		SetLookDirection(param.lookPoint);
		animeManager.SetActiveShadow(false);
		if (param.teaPourFlag)
		{
			// A seat index outside 0 to 3 matches no case, so the routine ends right after sitting
			// down.
			switch (param.index)
			{
			case 0:
				PlayLoop(CharaAnime.Sit2);
				table.PlayTeaAnimationBegin(0);
				RunAsyncAndBlockedResume(_JumpTo(CharaAnime.Sit2, CharaAnime.EatBackMiddle));
				yield return null;
				SetLookDirection(param.sitStartPoint);
				PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
				yield return null;
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				// The tea slot is ended only after the character heads back to the entry point, so
				// the cup stays in its active state while standing up.
				table.PlayTeaAnimationEnd(0);
				yield return null;
				break;
			case 2:
				PlayLoop(CharaAnime.Sit2);
				table.PlayTeaAnimationBegin(1);
				RunAsyncAndBlockedResume(_JumpTo(CharaAnime.Sit2, CharaAnime.EatBackMiddle));
				yield return null;
				SetLookDirection(param.sitStartPoint);
				PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
				yield return null;
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				table.PlayTeaAnimationEnd(1);
				yield return null;
				break;
			case 3:
			{
				PlayLoop(CharaAnime.Sit2);
				// Pour sequence: a 1 s pause, a 0.25 s begin, a 3 s pour, and a 0.25 s end. The
				// right-hand pour at seat 1 uses a 2 s pour instead.
				WaitForSecondWithRequestingAbort(1f);
				yield return null;
				PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
				table.PlayTeapotBeginAnimationL();
				yield return null;
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);
				table.PlayTeapotMiddleAnimationL();
				table.PlayTeaAnimationBegin(2);
				yield return null;
				WaitForSecondWithRequestingAbort(3f);
				yield return null;
				PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
				table.PlayTeapotEndAnimationL();
				yield return null;
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				RunAsyncAndBlockedResume(_JumpTo(CharaAnime.Sit2, CharaAnime.SitShake));
				yield return null;
				PlayLoop(CharaAnime.Sit2);
				// After the shake loop, the character sits still for another random span before
				// standing up.
				float lastSitTime1 = Random.Range(table.minSitTime, table.maxSitTime);
				WaitForSecondWithRequestingAbort(lastSitTime1);
				yield return null;
				SetLookDirection(param.sitStartPoint);
				PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
				yield return null;
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				table.PlayTeaAnimationEnd(2);
				yield return null;
				break;
			}
			case 1:
			{
				PlayLoop(CharaAnime.Sit2);
				WaitForSecondWithRequestingAbort(1f);
				yield return null;
				PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
				table.PlayTeapotBeginAnimationR();
				yield return null;
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);
				table.PlayTeapotMiddleAnimationR();
				table.PlayTeaAnimationBegin(3);
				yield return null;
				WaitForSecondWithRequestingAbort(2f);
				yield return null;
				PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
				table.PlayTeapotEndAnimationR();
				yield return null;
				WaitForSecondWithRequestingAbort(0.25f);
				yield return null;
				RunAsyncAndBlockedResume(_JumpTo(CharaAnime.Sit2, CharaAnime.SitShake));
				yield return null;
				PlayLoop(CharaAnime.Sit2);
				float lastSitTime2 = Random.Range(table.minSitTime, table.maxSitTime);
				WaitForSecondWithRequestingAbort(lastSitTime2);
				yield return null;
				SetLookDirection(param.sitStartPoint);
				PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
				yield return null;
				GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
				table.PlayTeaAnimationEnd(3);
				yield return null;
				break;
			}
			}
			// This ends the tea visit here so the plain sitting path below does not run as well.
			yield break;
		}
		PlayLoop(CharaAnime.Sit2);
		float sitTime = Random.Range(table.minSitTime, table.maxSitTime);
		WaitForSecondWithRequestingAbort(sitTime);
		yield return null;
		SetLookDirection(param.sitStartPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
		yield return null;
		animeManager.SetActiveShadow(true);
		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		yield return null;
	}
}
