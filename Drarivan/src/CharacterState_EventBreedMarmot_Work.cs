/*
 * Keeps a cat busy at the marmot bench while breeding is in progress. The constructor resolves the
 * manager, ObjectManager and bench from the param GameObject. It registers a completion check and
 * a moving check only when the house state is LEVEL1–LEVEL3. Routine runs the cat to the object
 * and its entry point, readies the marmots, and then loops forever: each pass asks the bench for
 * the next action and plays it to the end through _Action. Leaving that loop is left to the
 * interrupts, which either cheer and quit, or drop out or restart through EventBreedMarmot_Init.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Work state for the marmot bench: while the breeding runs, the character waits, sits, naps or
/// cheers on the bench with the marmots, or strokes them in front, in an order the bench draws.
/// </summary>
public class CharacterState_EventBreedMarmot_Work : CharacterStateBase
{
	/// <summary>
	/// These three stay null when the param GameObject has no EventBreedManager.
	/// </summary>
	MarmotEventBench	m_Decoparts		= null;
	EventBreedManager	m_EventBreed	= null;
	ObjectManager		m_ObjManager	= null;

	public CharacterState_EventBreedMarmot_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.EventBreedMarmot_Work, CharacterStateType.Work)
	{
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if (m_EventBreed != null) {
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<MarmotEventBench>();
		}
		MarmotEventUtil.STATE state = MarmotEventUtil.GetMarmotHouseState();
		// Outside LEVEL1–LEVEL3 neither interrupt is registered, so OnRoutineCompleted and
		// OnDecopartsMoving never run for this state.
		if (state == MarmotEventUtil.STATE.LEVEL1 || state == MarmotEventUtil.STATE.LEVEL2 || state == MarmotEventUtil.STATE.LEVEL3) {
			RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
			RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null) {
			m_Decoparts.Finish();
		}
	}

	/// <summary>
	/// 育成が終わった (LEVEL2, LEVEL3 以外).
	/// </summary>
	bool IsRoutineCompleted()
	{
		MarmotEventUtil.STATE state = MarmotEventUtil.GetMarmotHouseState();
		// Completion means any state but LEVEL2 or LEVEL3: LEVEL1 or LEVEL4 gives true, LEVEL2
		// gives false.
		return state != MarmotEventUtil.STATE.LEVEL2 && state != MarmotEventUtil.STATE.LEVEL3;
	}

	IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		// The marmots are reset and the cat is put back at the entry point before
		// GladAndQuitRoutine plays.
		m_Decoparts.MarmotReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);
		yield return null;
	}

	bool IsDecopartsMoving()
	{
		// A missing ObjectManager never counts as moving; otherwise any not-fixed object triggers
		// the handler.
		return m_ObjManager != null && !m_ObjManager.IsFixed();
	}

	/// <summary>
	/// 配置転換に掴まれた: LEVEL1 ならその場で抜け、それ以外は入り口から Init でやり直す.
	/// </summary>
	IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		m_Decoparts.MarmotReset();
		if (MarmotEventUtil.GetMarmotHouseState() == MarmotEventUtil.STATE.LEVEL1) {
			// At LEVEL1 the cat stays where it was grabbed, snapped to a normalised position, and
			// LastUseDecopartsTime is stamped with the current time before the state quits.
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}
		// Above LEVEL1 the cat goes back to the entry point and idles, and the manager's
		// GameObject goes to Init, which hands it on to a new Work state.
		SetPosition(m_Decoparts.GetEntryPoint());
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		ChangeState(CharacterState.EventBreedMarmot_Init, m_EventBreed.gameObject);
		yield return null;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		GotoRunning(m_ObjManager, Vector3.zero, false);
		yield return null;
		GotoRunningLiner(m_Decoparts.GetEntryPoint(), false, true);
		yield return null;
		// The marmots are readied only after the cat has reached the entry point.
		m_Decoparts.MarmotReady();

		// Never ends by itself; only the interrupts leave this loop.
		MarmotEventBench.ACTION_TYPE action = MarmotEventBench.ACTION_TYPE.NONE;
		while (true) {
			// The previous action is fed back each time, starting from NONE, so the bench decides
			// the order.
			action = m_Decoparts.GetNextAction(action);
			RunAsyncAndBlockedResume(_Action(action), null);
			yield return null;
		}
	}

	IEnumerator _Action(MarmotEventBench.ACTION_TYPE type)
	{
		MarmotEventBench d = m_Decoparts;
		if (type == MarmotEventBench.ACTION_TYPE.WAIT) {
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
			// Adding 1 makes maxLoopCount inclusive: with 2 and 4 the cat strokes 2, 3 or 4
			// rounds.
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
			// Runs after the loop whether it finished or was cut short by an abort.
			d.MarmotStrokeToWait();
			yield break;
		}

		// ベンチに乗る
		MarmotEventBench.BenchCommonParam c = d.m_BenchCommonParam;
		d.MarmotWaitToBench();
		GotoRunningLinerNoNormalize(d.TransformPoint(c.underBenchPosition), false);
		yield return null;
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
			// Any bench type other than BENCH_SLEEP and BENCH_GLAD sits, so this branch is the
			// fallback.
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
			// Situp returns the cat to onBenchPosition, so the jump down always starts from the
			// same point.
			PlayAnimeAndMoveAsync(CharaAnime.Situp, d.TransformPoint(c.onBenchPosition));
			yield return null;
		}
		GotoJumpLinerNoNormalize(d.TransformPoint(c.underBenchPosition));
		yield return null;
		d.MarmotBenchToWait();
	}

	void WaitForSecondWithRequestingAbort(float s)
	{
		// Used like every other blocking step in this class: the caller follows it with yield
		// return null before going on.
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s), null);
	}

	IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts down by frame time: with s = 1.5 at 60 fps this is about 90 frames. A value of
		// zero or less returns at once, and an abort request ends the wait on the frame it is
		// seen.
		while (s > 0.0f) {
			s -= Time.deltaTime;
			if (RequestingAbort()) {
				yield break;
			}
			yield return null;
		}
	}
}
