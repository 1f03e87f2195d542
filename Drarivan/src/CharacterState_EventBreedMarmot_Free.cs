/*
 * Drives a free cat through a short visit to a MarmotEventBench. DecopartsRoutine takes the bench
 * component and readies the marmots. It then runs two or three actions, each drawn by the bench
 * from the previous one and played to the end through _Action, before running back to the entry
 * point. _Action has three paths: WAIT idles at the wait spot, and FRONT_STROKE pets the marmots
 * in front. Every other type climbs the bench and then sleeps, cheers or sits before jumping down.
 * OnFinished and OnDecopartsMoving both restore the shadow and reset and finish the bench, but
 * only once m_Deco is set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A free cat visiting the grown marmot bench (LEVEL5): a few of the bench's actions in the order
/// it draws them, then it leaves from the entry point.
/// </summary>
public class CharacterState_EventBreedMarmot_Free : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned at the start of DecopartsRoutine; until then it is null, which is why both cleanup
	/// paths check it.
	/// </summary>
	MarmotEventBench m_Deco;

	public CharacterState_EventBreedMarmot_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedMarmot_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Deco != null) {
			m_Deco.MarmotReset();
			m_Deco.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Deco != null) {
			m_Deco.MarmotReset();
			m_Deco.Finish();
		}
		// This method has no yield, so the cleanup above runs as soon as it is called, and the
		// base handler's enumerator is returned for the caller to run.
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param, bool resumed)
	{
		m_Deco = decoparts.GetComponent<MarmotEventBench>();
		playing = true;
		m_Deco.MarmotReady();

		MarmotEventBench.ACTION_TYPE action = MarmotEventBench.ACTION_TYPE.NONE;
		// The integer Random.Range excludes its upper bound, so the count is 2 or 3; an abort
		// request stops the loop before the next action starts.
		for (int count = Random.Range(2, 4); count > 0 && !RequestingAbort(); count--) {
			// Each draw is given the action just played, starting from NONE, so the bench decides
			// what may follow what.
			action = m_Deco.GetNextAction(action);
			RunAsyncAndBlockedResume(_Action(action));
			yield return null;
		}
		playing = false;

		GotoRunningLinerNoNormalize(m_Deco.GetEntryPoint(), false);
		yield return null;
	}

	IEnumerator _Action(MarmotEventBench.ACTION_TYPE type)
	{
		MarmotEventBench d = m_Deco;
		if (type == MarmotEventBench.ACTION_TYPE.WAIT) {
			// Bench-local positions go through the bench's TransformPoint, so the same data fits
			// wherever the bench stands.
			GotoRunningLinerNoNormalize(d.TransformPoint(d.m_WaitParam.position), false);
			yield return null;
			SetLookDirection(d.TransformPoint(d.m_BenchCommonParam.lookPoint));
			animeManager.PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(Random.Range(d.m_WaitParam.minTime, d.m_WaitParam.maxTime));
			yield return null;
			yield break;
		}
		if (type == MarmotEventBench.ACTION_TYPE.FRONT_STROKE) {
			// ベンチの前でマーモットを撫でる
			MarmotEventBench.FrontStrokeParam p = d.m_FrontStrokeParam;
			d.MarmotWaitToStroke();
			GotoRunningLinerNoNormalize(d.TransformPoint(p.position), false);
			yield return null;
			// Adding 1 makes maxLoopCount reachable: with 1 and 3 the cat strokes 1, 2 or 3 times;
			// each round strokes for a random number of Touch plays, then idles facing
			// waitLookPoint.
			for (int i = Random.Range(p.minLoopCount, p.maxLoopCount + 1); i > 0 && !RequestingAbort(); i--) {
				SetLookDirection(d.TransformPoint(p.strokeLookPoint));
				d.MarmotStroke();
				PlayAnimeAsync(CharaAnime.Touch, Random.Range(p.minCount, p.maxCount + 1));
				yield return null;
				SetLookDirection(d.TransformPoint(p.waitLookPoint));
				animeManager.PlayLoop(CharaAnime.Wait);
				WaitForSecondWithRequestingAbort(Random.Range(p.minTime, p.maxTime));
				yield return null;
			}
			// Reached whether the loop ran out or was cut short by an abort, so the marmots always
			// leave the stroke pose.
			d.MarmotStrokeToWait();
			yield break;
		}

		// ベンチに乗る
		MarmotEventBench.BenchCommonParam c = d.m_BenchCommonParam;
		d.MarmotWaitToBench();
		GotoRunningLinerNoNormalize(d.TransformPoint(c.underBenchPosition), false);
		yield return null;
		// The cat jumps from underBenchPosition to onBenchPosition and later jumps back between
		// the same two points, so it leaves the bench where it climbed on.
		GotoJumpLinerNoNormalize(d.TransformPoint(c.onBenchPosition));
		yield return null;
		SetLookDirection(d.TransformPoint(c.lookPoint));
		PlayAnimeAndWaitTime(CharaAnime.HalfSitting, c.halfSitTime);
		yield return null;
		if (type == MarmotEventBench.ACTION_TYPE.BENCH_SLEEP) {
			SetLookDirection(d.TransformPoint(d.m_BenchSleepParam.lookPoint));
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			animeManager.PlayLoop(CharaAnime.Sleeping);
			WaitForSecondWithRequestingAbort(Random.Range(d.m_BenchSleepParam.minTime, d.m_BenchSleepParam.maxTime));
			yield return null;
			PlayAnimeAsync(CharaAnime.SleepEnd);
			yield return null;
		} else if (type == MarmotEventBench.ACTION_TYPE.BENCH_GLAD) {
			MarmotEventBench.BenchGladParam p = d.m_BenchGladParam;
			for (int i = Random.Range(p.minLoopCount, p.maxLoopCount + 1); i > 0 && !RequestingAbort(); i--) {
				d.MarmotBenchGlad();
				PlayAnimeAsync(CharaAnime.Glad, Random.Range(p.minCount, p.maxCount + 1));
				yield return null;
				animeManager.PlayLoop(CharaAnime.Wait);
				WaitForSecondWithRequestingAbort(Random.Range(p.minTime, p.maxTime));
				yield return null;
			}
		} else {
			// Any bench type other than BENCH_SLEEP and BENCH_GLAD ends up here, so sitting is the
			// fallback once the cat is on the bench.
			MarmotEventBench.BenchSitParam p = d.m_BenchSitParam;
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, d.TransformPoint(p.sitPosition));
			yield return null;
			for (int i = Random.Range(p.minLoopCount, p.maxLoopCount + 1); i > 0 && !RequestingAbort(); i--) {
				d.MarmotBenchSit();
				PlayAnimeAsync(CharaAnime.SitShake, Random.Range(p.minCount, p.maxCount + 1));
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit);
				WaitForSecondWithRequestingAbort(Random.Range(p.minTime, p.maxTime));
				yield return null;
			}
			// Situp carries the cat back from sitPosition to onBenchPosition so the jump down
			// starts from the spot the climb ended on.
			PlayAnimeAndMoveAsync(CharaAnime.Situp, d.TransformPoint(c.onBenchPosition));
			yield return null;
		}
		GotoJumpLinerNoNormalize(d.TransformPoint(c.underBenchPosition));
		yield return null;
		// MarmotBenchToWait runs after the jump down on every bench path.
		d.MarmotBenchToWait();
	}
}
