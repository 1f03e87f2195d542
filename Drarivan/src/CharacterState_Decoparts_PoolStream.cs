/*
 * Drives one character through a pool-and-stream decoration: walking a bridge and back, or queuing
 * for the pool and then floating, swimming or riding a ball along a path. DecopartsRoutine reads
 * the routine parameter and the PoolStream object, then hands control to one of four action
 * coroutines. The pool actions share a queue on the PoolStream. Each character enqueues on
 * arrival, waits at its own wait point until it is at the head, and dequeues once it has jumped
 * into the water. Splash effects are timed by short coroutines run on the decoration, and
 * OnFinished returns the character's claim on the decoration through Finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_PoolStream : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine; its index picks this character's entry, exit and wait points, and
	/// its usemask is handed back in OnFinished.
	/// </summary>
	private PoolStream.RoutineParam m_Param;

	/// <summary>
	/// Stays null until DecopartsRoutine runs, which is why OnFinished tests it before calling
	/// Finish.
	/// </summary>
	private PoolStream m_Decoparts;

	public CharacterState_Decoparts_PoolStream(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PoolStream)
	{
	}

	/// <summary>
	/// Releases the decoration with the same usemask the routine was given, restores the shadow
	/// that a pool action may have hidden mid-swim, then runs the base teardown and clears playing.
	/// </summary>
	public override void OnFinished()
	{
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish(m_Param.usemask);
		}
		RestoreShadow();
		base.OnFinished();
		playing = false;
	}

	/// <summary>
	/// Brings the shadow back before the base moving routine runs, because an interrupted pool
	/// action leaves it hidden.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		yield return null;
	}

	/// <summary>
	/// BRIDGE1 runs the bridge walk, and POOL1 to POOL4 all share the pool path with poolType
	/// choosing the ride. Any other action type runs nothing and the routine ends after one frame.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (PoolStream.RoutineParam)param_;
		m_Decoparts = (PoolStream)decoparts;
		switch (m_Param.actionType)
		{
		case PoolStream.ACTION_TYPE.BRIDGE1:
			RunAsyncAndBlockedResume(_BridgeAction());
			break;
		case PoolStream.ACTION_TYPE.POOL1:
		case PoolStream.ACTION_TYPE.POOL2:
		case PoolStream.ACTION_TYPE.POOL3:
		case PoolStream.ACTION_TYPE.POOL4:
			// Enqueuing comes before the action starts, so the queue order is the order in which
			// characters reached this point; the action later polls IsPoolQueuePeek to wait its
			// turn.
			m_Decoparts.EnqueuePool(this);
			switch (m_Param.poolType)
			{
			case PoolStream.POOL_TYPE.FLOAT:
				RunAsyncAndBlockedResume(_PoolFloatAction());
				break;
			case PoolStream.POOL_TYPE.SWIM:
				RunAsyncAndBlockedResume(_PoolSwimAction());
				break;
			case PoolStream.POOL_TYPE.BALL:
				RunAsyncAndBlockedResume(_PoolBallAction());
				break;
			}
			break;
		}
		yield return null;
	}

	/// <summary>
	/// Walks from the entry point onto the bridge, crosses to its last point, plays five random
	/// idle beats, then walks the same route in reverse and back to the entry point.
	/// </summary>
	private IEnumerator _BridgeAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		// The route is a copy, so the later Reverse changes only this character's list and not
		// BridgePointList on the decoration.
		List<Vector3> route = new List<Vector3>(m_Decoparts.BridgePointList);
		Vector3 startPoint = route[0];
		GotoRunningLinerNoNormalize(entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(route[0]);
		yield return null;
		SetLookDirection(route[route.Count - 1]);
		GotoRunningLinerNoDirection(route.ToArray());
		yield return null;
		m_Decoparts.PlayMainSplash();
		// Five rounds; each picks a facing from the first two DIRECTION values and one of three
		// idles, where 0 is FarmCare, 1 is Sing and 2 is a plain wait.
		for (int i = 0; i < 5; i++)
		{
			character.Direction = (Character.DIRECTION)Random.Range(0, 2);
			int rand = Random.Range(0, 3);
			if (rand == 0)
			{
				PlayAnimeAsync(CharaAnime.FarmCare, 2);
			}
			else if (rand == 1)
			{
				PlayAnimeAsync(CharaAnime.Sing, 2);
			}
			else
			{
				PlayLoop(CharaAnime.Wait);
				float nowTime = 0f;
				// The wait branch stands still for a random 3 to 5 seconds, counted with frame
				// deltas.
				float maxTime = Random.Range(3f, 5f);
				while (nowTime < maxTime)
				{
					nowTime += Time.deltaTime;
					yield return null;
				}
			}
			yield return null;
		}
		// Reversing the copied route makes its last element the bridge start, so the same look and
		// run calls carry the character back.
		route.Reverse();
		SetLookDirection(route[route.Count - 1]);
		GotoRunningLinerNoDirection(route.ToArray());
		yield return null;
		GotoRunningLinerNoNormalize(entryPoint);
		yield return null;
	}

	/// <summary>
	/// Goes to this character's wait point, waits for its turn in the pool queue, jumps to the
	/// first pool point, and drifts along PoolPointList with a vertical bob. It then jumps out at
	/// PoolEndPoint and leaves by its exit point.
	/// </summary>
	private IEnumerator _PoolFloatAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		Vector3 exitPoint = m_Decoparts.ExitPointList[m_Param.index];
		Vector3 startPoint = m_Decoparts.PoolStartPoint;
		Vector3 endPoint = m_Decoparts.PoolEndPoint;
		List<Vector3> routeList = new List<Vector3>(m_Decoparts.PoolPointList);
		GotoRunningLinerNoNormalize(entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.PoolWaitPointList[m_Param.index]);
		yield return null;
		SetLookDirection(startPoint);
		PlayLoop(CharaAnime.Wait);
		// Blocks here while any other character is ahead in the queue; the Wait loop plays during
		// the wait.
		while (!m_Decoparts.IsPoolQueuePeek(this))
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(startPoint);
		yield return null;
		SetLookDirection(routeList[0]);
		PlayJumpMotionAsync(routeList[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool);
		HideShadow();
		// Dequeuing only after the jump lands lets the next waiting character start toward the
		// start point while this one is already in the water.
		m_Decoparts.DequeuePool();
		PlaySplashDelay(0, m_Decoparts.m_PoolFloatSplashTimeFlont);
		PlaySplashDelay(1, m_Decoparts.m_PoolFloatSplashTimeBack);
		float totalTime = 0f;
		// Both end control points are zero, so the bob offset starts and ends each cycle at the
		// resting height.
		Bezier3 swingBezier = new Bezier3(Vector3.zero, new Vector3(0f, m_Decoparts.m_PoolWaveDownSwing, 0f), new Vector3(0f, m_Decoparts.m_PoolWaveUpSwing), Vector3.zero);
		float totalMagnitude = 0f;
		// Sums the lengths of all route segments; with fewer than two points this is zero and the
		// travel loop below is skipped.
		for (int j = 0; j < routeList.Count - 1; j++)
		{
			totalMagnitude += (routeList[j] - routeList[j + 1]).magnitude;
		}
		PlayLoop(CharaAnime.SitWithFloat);
		int i = 0;
		while (i < routeList.Count - 1)
		{
			float nowTime = 0f;
			// Each segment gets a share of m_PoolFloatTotalTime in proportion to its length. For
			// example, with segments of 2 and 6 units and a total of 8 seconds, they take 2 s and
			// 6 s, so speed is constant.
			float maxTime = m_Decoparts.m_PoolFloatTotalTime * ((routeList[i] - routeList[i + 1]).magnitude / totalMagnitude);
			SetLookDirection(routeList[i + 1]);
			while (nowTime < maxTime)
			{
				nowTime += Time.deltaTime;
				totalTime += Time.deltaTime;
				// totalTime runs across all segments, so the bob phase, totalTime modulo the
				// interval divided by the interval, stays continuous at segment joins instead of
				// restarting.
				Vector3 swing = swingBezier.GetPointAtTime(totalTime % m_Decoparts.m_PoolWaveSwingInterval / m_Decoparts.m_PoolWaveSwingInterval);
				SetPosition(Vector3.Lerp(routeList[i], routeList[i + 1], nowTime / maxTime) + swing);
				yield return null;
			}
			// Snapping to the exact segment end drops the bob offset and any overshoot from the
			// last frame before the next segment starts.
			SetPosition(routeList[i + 1]);
			i = i + 1;
		}
		// The shadow comes back before the jump out, as the character leaves the water here.
		RestoreShadow();
		PlayJumpMotionAsync(endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		GotoRunningLinerNoNormalize(endPoint);
		yield return null;
		GotoRunningLinerNoNormalize(exitPoint);
		yield return null;
	}

	/// <summary>
	/// Queues like the float action, then jumps to the first front swim point and swims forward
	/// through SwimFrontPointList. It rolls onto its back and drifts along SwimBackPointList with
	/// the same bob, then exits by the pool end point.
	/// </summary>
	private IEnumerator _PoolSwimAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		Vector3 exitPoint = m_Decoparts.ExitPointList[m_Param.index];
		Vector3 startPoint = m_Decoparts.PoolStartPoint;
		Vector3 endPoint = m_Decoparts.PoolEndPoint;
		GotoRunningLinerNoNormalize(entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.PoolWaitPointList[m_Param.index]);
		yield return null;
		SetLookDirection(startPoint);
		PlayLoop(CharaAnime.Wait);
		while (!m_Decoparts.IsPoolQueuePeek(this))
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(startPoint);
		yield return null;
		SetLookDirection(m_Decoparts.SwimFrontPointList[0]);
		PlayJumpMotionAsync(m_Decoparts.SwimFrontPointList[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool);
		HideShadow();
		m_Decoparts.DequeuePool();
		PlaySplashDelay(0, m_Decoparts.m_SwimSplashTimeFlont);
		PlaySplashDelay(1, m_Decoparts.m_SwimSplashTimeBack);
		PlayAnimeAsync(CharaAnime.SwimStart);
		yield return null;
		// Each front point is reached with a linear move at m_SwimSpeed using the SwimLoop
		// animation, then snapped to exactly.
		foreach (Vector3 nextPosition in m_Decoparts.SwimFrontPointList)
		{
			SetLookDirection(nextPosition);
			GotoLinerAssignedCharaAnime(nextPosition, m_Decoparts.m_SwimSpeed, CharaAnime.SwimLoop);
			yield return null;
			SetPosition(nextPosition);
		}
		List<Vector3> routeList = new List<Vector3>(m_Decoparts.SwimBackPointList);
		float totalTime = 0f;
		Bezier3 swingBezier = new Bezier3(Vector3.zero, new Vector3(0f, m_Decoparts.m_PoolWaveDownSwing, 0f), new Vector3(0f, m_Decoparts.m_PoolWaveUpSwing), Vector3.zero);
		float totalMagnitude = 0f;
		for (int j = 0; j < routeList.Count - 1; j++)
		{
			totalMagnitude += (routeList[j] - routeList[j + 1]).magnitude;
		}
		// The back leg faces the character backwards with the TumbleNow loop and times its
		// segments from m_SwimBackTotalTime, in the same length-proportional way as the float.
		character.SetBack();
		PlayLoop(CharaAnime.TumbleNow);
		SetLookDirection(routeList[0]);
		int i = 0;
		while (i < routeList.Count - 1)
		{
			float nowTime = 0f;
			float maxTime = m_Decoparts.m_SwimBackTotalTime * ((routeList[i] - routeList[i + 1]).magnitude / totalMagnitude);
			SetLookDirection(routeList[i + 1]);
			while (nowTime < maxTime)
			{
				nowTime += Time.deltaTime;
				totalTime += Time.deltaTime;
				Vector3 swing = swingBezier.GetPointAtTime(totalTime % m_Decoparts.m_PoolWaveSwingInterval / m_Decoparts.m_PoolWaveSwingInterval);
				SetPosition(Vector3.Lerp(routeList[i], routeList[i + 1], nowTime / maxTime) + swing);
				yield return null;
			}
			SetPosition(routeList[i + 1]);
			i = i + 1;
		}
		RestoreShadow();
		PlayJumpMotionAsync(endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		GotoRunningLinerNoNormalize(endPoint);
		yield return null;
		GotoRunningLinerNoNormalize(exitPoint);
		yield return null;
	}

	private IEnumerator _PoolBallAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		Vector3 exitPoint = m_Decoparts.ExitPointList[m_Param.index];
		Vector3 startPoint = m_Decoparts.PoolStartPoint;
		Vector3 endPoint = m_Decoparts.PoolEndPoint;
		// Same queue, jump and bobbing drift as the float action, but along BallPointList with the
		// SitWithBall pose.
		List<Vector3> routeList = new List<Vector3>(m_Decoparts.BallPointList);
		GotoRunningLinerNoNormalize(entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.PoolWaitPointList[m_Param.index]);
		yield return null;
		SetLookDirection(startPoint);
		PlayLoop(CharaAnime.Wait);
		while (!m_Decoparts.IsPoolQueuePeek(this))
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(startPoint);
		yield return null;
		SetLookDirection(routeList[0]);
		PlayJumpMotionAsync(routeList[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool);
		HideShadow();
		m_Decoparts.DequeuePool();
		PlaySplashDelay(0, m_Decoparts.m_BallSplashTimeFlont);
		PlaySplashDelay(1, m_Decoparts.m_BallSplashTimeBack);
		float totalTime = 0f;
		Bezier3 swingBezier = new Bezier3(Vector3.zero, new Vector3(0f, m_Decoparts.m_PoolWaveDownSwing, 0f), new Vector3(0f, m_Decoparts.m_PoolWaveUpSwing), Vector3.zero);
		float totalMagnitude = 0f;
		for (int j = 0; j < routeList.Count - 1; j++)
		{
			totalMagnitude += (routeList[j] - routeList[j + 1]).magnitude;
		}
		animeManager.PlayLoop(CharaAnime.SitWithBall, false);
		PlayLoop(CharaAnime.SitWithBall);
		int i = 0;
		while (i < routeList.Count - 1)
		{
			float nowTime = 0f;
			// Segment timing here reads m_PoolFloatTotalTime, the same total the float action
			// uses.
			float maxTime = m_Decoparts.m_PoolFloatTotalTime * ((routeList[i] - routeList[i + 1]).magnitude / totalMagnitude);
			SetLookDirection(routeList[i + 1]);
			while (nowTime < maxTime)
			{
				nowTime += Time.deltaTime;
				totalTime += Time.deltaTime;
				Vector3 swing = swingBezier.GetPointAtTime(totalTime % m_Decoparts.m_PoolWaveSwingInterval / m_Decoparts.m_PoolWaveSwingInterval);
				SetPosition(Vector3.Lerp(routeList[i], routeList[i + 1], nowTime / maxTime) + swing);
				yield return null;
			}
			SetPosition(routeList[i + 1]);
			i = i + 1;
		}
		RestoreShadow();
		PlayJumpMotionAsync(endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		GotoRunningLinerNoNormalize(endPoint);
		yield return null;
		GotoRunningLinerNoNormalize(exitPoint);
		yield return null;
	}

	/// <summary>
	/// Runs the delay on the decoration's own coroutine runner, so the splash fires on schedule
	/// alongside the character's movement instead of pausing it.
	/// </summary>
	private void PlaySplashDelay(int index, float maxTime)
	{
		m_Decoparts.StartCoroutine(_PlaySplash(index, maxTime));
	}

	/// <summary>
	/// Counts frame deltas until maxTime seconds have passed, then plays splash index on the
	/// decoration; a maxTime of zero or less plays it without waiting a frame.
	/// </summary>
	private IEnumerator _PlaySplash(int index, float maxTime)
	{
		float time = 0f;
		while (time < maxTime)
		{
			time += Time.deltaTime;
			yield return null;
		}
		m_Decoparts.PlaySplash(index);
	}
}
