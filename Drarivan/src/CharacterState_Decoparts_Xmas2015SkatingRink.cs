/*
 * Drives a character through one skating-rink decoration performance, picked by the routine
 * parameter's action type: two skating acts that speed up and then slow down, three rink-centre
 * acts (in-place jumps, spinning, or slipping and tumbling), and four audience acts that switch
 * between cheering and watching. DecopartsRoutine stores the parameter and the decoration, works
 * out entry and exit points from the decoration's local position, sets playing and queues one mode
 * coroutine. Each mode moves from the entry point along the decoration's start threshold path for
 * that mode, performs, leaves along the matching end threshold path and runs to the exit point.
 * OnFinished and OnDecopartsMoving both end the decoration's effect with the parameter's useFlag
 * and put the shadow back where it was before any jump.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Xmas2015SkatingRink : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set from decoparts in DecopartsRoutine and null until then, which is why both teardown paths
	/// check it before calling Finish.
	/// </summary>
	private Xmas2015SkatingRink					m_Decoparts;
	/// <summary>
	/// Cast from the routine argument; supplies the action type, the entry and exit offsets and the
	/// useFlag passed to Finish.
	/// </summary>
	private Xmas2015SkatingRink.RoutineParam	m_Param;

	/// <summary>
	/// The decoration's local position. Entry and exit points are offsets from it, and the
	/// rink-centre and audience acts turn to face it.
	/// </summary>
	private Vector3								m_BasePosition;
	private Vector3								m_EntryPoint;
	private Vector3								m_ExitPoint;

	/// <summary>
	/// Only _CenterMode1 assigns this, by looking up the child named Shadow. In every other mode it
	/// stays null, so the teardown paths skip the shadow restore.
	/// </summary>
	private Transform							m_Shadow;
	/// <summary>
	/// Shadow local position captured before each jump; it is written back after the jump and again
	/// on teardown.
	/// </summary>
	private Vector3								m_ShadowBasePosition = Vector3.zero;

	/// <summary>
	/// param and resume are not used here; the routine parameter arrives later through
	/// DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_Xmas2015SkatingRink(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Xmas2015SkatingRink)
	{
	}

	public override void OnFinished()
	{
		// Walks the character back to the entry point. If DecopartsRoutine never ran, m_EntryPoint
		// still holds its default Vector3.zero.
		GotoWalkLiner(m_EntryPoint);

		//特殊演出終了
		if (m_Decoparts != null && m_Param != null)
			m_Decoparts.Finish(m_Param.useFlag);

		//落ちる前の影に戻しておく
		if (m_Shadow != null)
			m_Shadow.localPosition = m_ShadowBasePosition;

		// Base cleanup runs last, after the effect has ended and the shadow is back in place.
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Queues the base class's moving routine, then clears playing and ends the effect the same
		// way OnFinished does.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		playing = false;
		if (m_Decoparts != null)
		{
			// Turns the character's shadow back on through the animation manager before the effect
			// is finished.
			animeManager.SetActiveShadow(true);
			if(m_Param != null)
				m_Decoparts.Finish(m_Param.useFlag);
		}

		//落ちる前の影に戻しておく
		if (m_Shadow != null)
			m_Shadow.localPosition = m_ShadowBasePosition;

		yield return null;
	}

	/// <summary>
	/// True when the character's x is less than the decoration's base x, both read in the same
	/// space as m_BasePosition.
	/// </summary>
	private bool IsLeftPosition()
	{
		return GetPosition().x  < m_BasePosition.x ;
	}

    /// <summary>
    /// param_ must be an Xmas2015SkatingRink.RoutineParam. Any other type makes the cast throw, and
    /// null fails when entryPoint is read.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		m_Param = (Xmas2015SkatingRink.RoutineParam)param_;
		m_Decoparts = (Xmas2015SkatingRink)decoparts;
		m_BasePosition = decoparts.transform.localPosition;
		// Offsets are added to the base. Example: base (10,0,5) with entryPoint (-3,0,0) gives an
		// entry point of (7,0,5).
		m_EntryPoint = m_BasePosition + m_Param.entryPoint;
		m_ExitPoint = m_BasePosition + m_Param.exitPoint;

		playing = true;
		// An action type with no case here queues nothing, so the routine only sets and clears
		// playing.
		switch(m_Param.actionType)
		{
			case Xmas2015SkatingRink.ActionType.SKATE1:		RunAsyncAndBlockedResume(_SkateMode1());		break;
			case Xmas2015SkatingRink.ActionType.SKATE2:		RunAsyncAndBlockedResume(_SkateMode2());		break;
			case Xmas2015SkatingRink.ActionType.CENTER1:	RunAsyncAndBlockedResume(_CenterMode1());		break;
			case Xmas2015SkatingRink.ActionType.CENTER2:	RunAsyncAndBlockedResume(_CenterMode2());		break;
			case Xmas2015SkatingRink.ActionType.CENTER3:	RunAsyncAndBlockedResume(_CenterMode3());		break;
			case Xmas2015SkatingRink.ActionType.AUDIENCE1:	RunAsyncAndBlockedResume(_AudienceMode1());		break;
			case Xmas2015SkatingRink.ActionType.AUDIENCE2:	RunAsyncAndBlockedResume(_AudienceMode2());		break;
			case Xmas2015SkatingRink.ActionType.AUDIENCE3:	RunAsyncAndBlockedResume(_AudienceMode3());		break;
			case Xmas2015SkatingRink.ActionType.AUDIENCE4:	RunAsyncAndBlockedResume(_AudienceMode4());		break;
		}
		// RunAsyncAndBlockedResume only queues the mode, which runs at the next yield; playing is
		// cleared after it, so it stays true for the whole performance.
		yield return null;
		playing = false;
        yield return null;
	}

	//-------------------------------------------------------------

	private IEnumerator _SkateMode1()
	{
		// Every mode begins this way: run to the entry point, then follow that mode's start
		// threshold path one point per step.
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Skate1)	//経路
		{
			Debug.Log("@@@@@ Threshould ");
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//向きをスケート リンクへ
		character.SetFront();
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//待つ演出
		{
			// Frame-rate independent pause: Time.deltaTime is summed once per frame until it
			// passes a limit drawn between 1 and 2 seconds.
			float now = 0f;
			float limit = Random.Range(1f, 2f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		


		float maxSpeed = 0f;
		// Integer Random.Range leaves out its max, so the speed-up phase runs 1 or 2 laps.
		int maxRoopCount = Random.Range(1, 3);
		for(int roopIndex = 0; roopIndex < maxRoopCount; roopIndex++)
		{
			for(int routeIndex = 0; routeIndex < m_Decoparts.m_Skate1Routes.Count; routeIndex++ )
			{
				Xmas2015SkatingRink.SkateRoute route = m_Decoparts.m_Skate1Routes[routeIndex];

				//最大速度計算
				int totalCount = routeIndex + roopIndex * m_Decoparts.m_Skate1Routes.Count;
				// Speed grows linearly with the overall segment index. Example: initSpeed 1,
				// speedWeight 0.1, 4 routes, second lap, route 3 gives totalCount 3 + 1*4 = 7 and
				// maxSpeed 1.7. The last value carries into the slowdown; with no routes it stays
				// 0.
				maxSpeed = m_Decoparts.m_Skate1Param.initSpeed + m_Decoparts.m_Skate1Param.speedWeight * totalCount;

				//ループ内の経路
				GotoRunningLinerNoNormalize(TransformPoint(route.p), false, maxSpeed);
				yield return null;
			
			}
		}



		//経路を移動
		int maxLoopCount = Random.Range(2, 3);
		// Integer Random.Range(2, 3) can only return 2, so the slowdown covers two laps. maxCount
		// counts every slowdown segment, laps plus finale, and is the Lerp denominator.
		float maxCount = m_Decoparts.m_Skate1Routes.Count * maxLoopCount + m_Decoparts.m_Skate1RoutesFinale.Count;
		{
			float totalCount = 0f;
			for(int roopIndex = 0; roopIndex < maxLoopCount; roopIndex++)
			{
				for(int routeIndex = 0; routeIndex < m_Decoparts.m_Skate1Routes.Count; routeIndex++ )
				{
					Xmas2015SkatingRink.SkateRoute route = m_Decoparts.m_Skate1Routes[routeIndex];

					//減速させながら進む
					float speed = Mathf.Lerp(maxSpeed, m_Decoparts.m_Skate1Param.minSpeed, totalCount / maxCount);
					// Speed eases from the last ramp speed toward minSpeed while the Wait
					// animation plays, so the character glides. Example: 4 routes, 2 laps and 2
					// finale points give maxCount 10; segment 0 uses maxSpeed and the last uses
					// 9/10 of the way, so minSpeed itself is never reached.
					GotoSpecifyAnimeLiner(TransformPoint(route.p), CharaAnime.Wait, false, speed);
					yield return null;
					
					totalCount += 1f;
				}
			}

			//経路最後
			for(int routeIndex = 0; routeIndex < m_Decoparts.m_Skate1RoutesFinale.Count; routeIndex++ )
			{
				Xmas2015SkatingRink.SkateRoute route = m_Decoparts.m_Skate1RoutesFinale[routeIndex];

				//減速させながら進む
				float speed = Mathf.Lerp(maxSpeed, m_Decoparts.m_Skate1Param.minSpeed, totalCount / maxCount);
				// totalCount carries on from the laps, so the finale keeps slowing down instead of
				// starting over.
				GotoSpecifyAnimeLiner(TransformPoint(route.p), CharaAnime.Wait, false, speed);
				yield return null;
					
				totalCount += 1f;
			}
		}
		

		//向きを外行きへ
		character.SetBack();
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(0.5f, 1f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Skate1)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//嬉し
		character.SetFront();
		// After leaving along the end threshold path the character cheers, then runs to the exit
		// point at speed 1.
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}

	//-------------------------------------------------------------

	private IEnumerator _SkateMode2()
	{
		// Same sequence as _SkateMode1, reading the Skate2 start and end paths, routes, finale and
		// speed parameters.
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Skate2)	//経路
		{
			Debug.Log("@@@@@ Threshould ");
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//向きをスケート リンクへ
		character.SetFront();
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(1f, 2f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		


		//経路を移動

		float maxSpeed = 0f;
		// Gives 1 or 2 speed-up laps; maxLoopCount2 below is always 2.
		int maxLoopCount = Random.Range(1, 3);
		for(int loopIndex = 0; loopIndex < maxLoopCount; loopIndex++)
		{
			for(int routeIndex = 0; routeIndex < m_Decoparts.m_Skate2Routes.Count; routeIndex++ )
			{
				Xmas2015SkatingRink.SkateRoute route = m_Decoparts.m_Skate2Routes[routeIndex];

				//最大速度計算
				int totalCount = routeIndex + loopIndex * m_Decoparts.m_Skate2Routes.Count;
				// Same linear ramp as the first skating act; the last value computed becomes the
				// starting speed of the slowdown.
				maxSpeed = m_Decoparts.m_Skate2Param.initSpeed + m_Decoparts.m_Skate2Param.speedWeight * totalCount;

				//ループ内の経路
				GotoRunningLinerNoNormalize(TransformPoint(route.p), false, maxSpeed);
				yield return null;
			
			}
		}


		//経路を移動
		int maxLoopCount2 = Random.Range(2, 3);
		// Laps plus finale segments; the final segment reaches (maxCount - 1) / maxCount of the
		// way to minSpeed.
		float maxCount = m_Decoparts.m_Skate2Routes.Count * maxLoopCount2 + m_Decoparts.m_Skate2RoutesFinale.Count;
		{
			float totalCount = 0f;
			for(int roopIndex = 0; roopIndex < maxLoopCount2; roopIndex++)
			{
				for(int routeIndex = 0; routeIndex < m_Decoparts.m_Skate2Routes.Count; routeIndex++ )
				{
					Xmas2015SkatingRink.SkateRoute route = m_Decoparts.m_Skate2Routes[routeIndex];

					//減速させながら進む
					float speed = Mathf.Lerp(maxSpeed, m_Decoparts.m_Skate2Param.minSpeed, totalCount / maxCount);
					GotoSpecifyAnimeLiner(TransformPoint(route.p), CharaAnime.Wait, false, speed);
					yield return null;

					totalCount += 1f;
				}
			}

			//経路最後
			for(int routeIndex = 0; routeIndex < m_Decoparts.m_Skate2RoutesFinale.Count; routeIndex++ )
			{
				Xmas2015SkatingRink.SkateRoute route = m_Decoparts.m_Skate2RoutesFinale[routeIndex];

				//減速させながら進む
				float speed = Mathf.Lerp(maxSpeed, m_Decoparts.m_Skate2Param.minSpeed, totalCount / maxCount);
				GotoSpecifyAnimeLiner(TransformPoint(route.p), CharaAnime.Wait, false, speed);
				yield return null;
					
				totalCount += 1f;
			}
		}


		//向きを外行きへ
		character.SetBack();
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(0.5f, 1f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Skate2)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//嬉し
		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}

	//-------------------------------------------------------------

	private IEnumerator _CenterMode1()
	{
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		int index = 0;
		// Only the first point is run to. Later points glide in the Wait animation at a speed
		// easing from 0.8 toward 0.2. Example: 4 points give 0.65, 0.5 and 0.35 for indices 1 to
		// 3.
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Center1)	//経路
		{
			if(index == 0)
				GotoRunningLinerNoNormalize(TransformPoint(p));
			else
				GotoSpecifyAnimeLiner(TransformPoint(p), CharaAnime.Wait, false, Mathf.Lerp(0.8f,0.2f, index / (float)m_Decoparts.m_ThreashouldStart.m_Center1.Count));
			index++;
			yield return null;
		}

		//向きをスケート リンクへ
		character.SetFront();
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(1f, 2f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}


		//リンク中央で回転
		for(int roopIndex = 0; roopIndex < Random.Range(1, 3); roopIndex++)
		{
			// The outer bound is drawn again at each check: the first round always runs, and a
			// second runs only when that draw returns 2. Each round has 1 to 3 jumps, each lower:
			// heights 2, 1.5, then 1.
			int jumpMaxCount = Random.Range(1, 4);
			for(int jumpIndex = 0; jumpIndex < jumpMaxCount; jumpIndex++)
			{
				float height = 2f - 0.5f * jumpIndex;
				
				// Start and end are both the current position, so each jump lands where it took
				// off.
				Vector3 jumpFromPosition	= GetPosition();
				Vector3 jumpToPosition		= GetPosition();

				//ジャンプ中の陰演出
				m_Shadow = character.transform.FindChild("Shadow");
				// The character needs a child named Shadow or this line throws. The base position
				// is read again for each jump, after the previous jump has put it back.
				m_ShadowBasePosition = m_Shadow.localPosition;
				Vector3 shadowBeginPositon = character.transform.position + m_ShadowBasePosition;
				// With equal start and end, this equals the begin point, so the shadow holds one
				// world point on the ground while the character rises.
				Vector3 shadowEndPosition = character.transform.position + (jumpToPosition - jumpFromPosition) + m_Shadow.localPosition;

				//色々初期化
				Bezier2 bezier = new Bezier2(jumpFromPosition, (jumpFromPosition + jumpToPosition) / 2f + Character.JumpVector * height, jumpToPosition);
				animeManager.Play(CharaAnime.FastTurn);
				float speed = 9.748491f;
				// The curve's middle control point sits above the midpoint by JumpVector times
				// height. Duration is curve length over a fixed speed, so higher jumps take
				// longer.
				float time = bezier.GetLength() / speed;
				for (float current = 0f ; current <= time ; current += Time.deltaTime)
				{
					// t maps elapsed time onto 0..1 and drives both the curve position and the
					// shadow.
					float t = Mathf.Clamp01(current / time);
					character.transform.localPosition = bezier.GetPointAtTime(t);
					m_Shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, t);
					yield return null;
				}
				// The loop can stop short of t = 1, so the character snaps to the landing point
				// and the shadow returns to its local base.
				m_Shadow.localPosition = m_ShadowBasePosition;
				character.transform.localPosition = jumpToPosition;

				yield return null;
			}
		}

		//向きをスケート リンクへ
		character.SetFront();
		PlayLoop(CharaAnime.Wait);
		yield return null;


		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(1f, 2f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}

		//嬉し
		character.SetFront();
		// The rink-centre acts cheer before leaving, while the skating acts cheer after leaving
		// the rink.
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Center1)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
		yield return null;
	}

	//-------------------------------------------------------------

	private IEnumerator _CenterMode2()
	{
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		int index = 0;
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Center2)	//経路
		{
			if(index == 0)
				GotoRunningLinerNoNormalize(TransformPoint(p));
			else
				GotoSpecifyAnimeLiner(TransformPoint(p), CharaAnime.Wait, false, Mathf.Lerp(0.8f,0.2f, index / (float)m_Decoparts.m_ThreashouldStart.m_Center2.Count));
			index++;
			yield return null;
		}

		//向きをスケート リンクへ
		character.SetFront();
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(1f, 2f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}


		//リンク中央で回転
		for(int roopIndex = 0; roopIndex < Random.Range(1, 3); roopIndex++)
		{
			//回転
			PlayAnimeAsync(CharaAnime.FastTurn, Random.Range(10, 20));
			// Each round starts FastTurn with a second argument drawn from 10 to 19. Because the
			// round bound is drawn again at each check, there are 1 or 2 rounds.
			yield return null;
		}

		//向きをスケート リンクへ
		character.SetFront();
		PlayLoop(CharaAnime.Wait);
		yield return null;


		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(1f, 2f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}

		//嬉し
		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Center2)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}


	//-------------------------------------------------------------

	private IEnumerator _CenterMode3()
	{
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		
		//通常移動されて侵入する
		//スケート開始の経路へ
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Center3)
		{
			// This act walks into the rink instead of running.
			GotoWalkLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//向きをスケート リンクへ
		character.SetFront();
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//待つ演出
		{
			float now = 0f;
			float limit = Random.Range(1f, 2f);
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
		}
		

		// Faces the decoration's base position for the whole slip-and-tumble sequence. The loop
		// bound is drawn again at each check, giving 2 to 4 slides, each a 1 to 2 second Run loop
		// followed by a tumble.
		SetLookDirection(m_BasePosition);
		//リンク中央で滑ってこける
		for(int index = 0; index < Random.Range(2, 5); index++)
		{

			//滑り始め
			PlayLoop(CharaAnime.Run);
			yield return null;

			//待つ演出
			{
				float now = 0f;
				float limit = Random.Range(1f, 2f);
				while(now < limit)
				{
					now += Time.deltaTime;
					yield return null;
				}
			}

			//こける演出

			float tumbleLimit = animeManager.GetAnimeLength(CharaAnime.Tumble1);
			// Tumble1 plays with the position callback below and a duration of three times its
			// animation length.
			PlayAnimeAndMoveAsync(CharaAnime.Tumble1, _GetSlipSkateTumbleToPosition, Vector3.zero, tumbleLimit * 3f);
			yield return null;

			//起き上がる演出
			PlayAnimeAsync(CharaAnime.Tumble2, false);
			// Tumble2 gets the character back up before the next slide starts.
			yield return null;
		}

		//向きをスケート リンクへ
		character.SetFront();
		// This act ends with Angry instead of Glad, then walks out along the end path.
		PlayAnimeAsync(CharaAnime.Angry, 2);
		yield return null;

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Center3)
		{
			GotoWalkLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}

	/// <summary>
	/// Position callback for the tumble move; it returns the character's current position whenever
	/// it is asked.
	/// </summary>
	private Vector3 _GetSlipSkateTumbleToPosition()
	{
		return GetPosition();
	}

	//-------------------------------------------------------------

	private IEnumerator _AudienceMode1()
	{
		// Runs to a spectator spot along the Audience1 start path. The reaction loop bound is
		// drawn again at each check, so there are at least 10 and at most 29 reactions.
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Audience1)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//観客 mode1
		for(int index = 0; index < Random.Range(10, 30); index++)
		{
			//こっち見て
			if(Random.value < 0.5f)
			{
				// Each reaction has an even chance of facing the decoration's base and cheering,
				// or facing the audience look point and idling for 1 to 2 seconds.
				SetLookDirection(m_BasePosition);
				PlayAnimeAsync(CharaAnime.Glad, 3);
				yield return null;
			}
			//スケート選手見てる
			else
			{
				SetLookDirection(TransformPoint(m_Decoparts.m_AudienceLookPoint));
				PlayLoop(CharaAnime.Wait);
				yield return null;

				//待つ演出
				{
					float now = 0f;
					float limit = Random.Range(1f, 2f);
					while(now < limit)
					{
						now += Time.deltaTime;
						yield return null;
					}
				}
			}
		}

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Audience1)
		{
			// Spectators walk out along the end path before running to the exit.
			GotoWalkLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}

	//-------------------------------------------------------------

	private IEnumerator _AudienceMode2()
	{
		// Identical to _AudienceMode1 apart from using the Audience2 start and end paths.
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Audience2)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//観客 mode2
		for(int index = 0; index < Random.Range(10, 30); index++)
		{
			//こっち見て
			if(Random.value < 0.5f)
			{
				SetLookDirection(m_BasePosition);
				PlayAnimeAsync(CharaAnime.Glad, 3);
				yield return null;
			}
			//スケート選手見てる
			else
			{
				SetLookDirection(TransformPoint(m_Decoparts.m_AudienceLookPoint));
				PlayLoop(CharaAnime.Wait);
				yield return null;

				//待つ演出
				{
					float now = 0f;
					float limit = Random.Range(1f, 2f);
					while(now < limit)
					{
						now += Time.deltaTime;
						yield return null;
					}
				}
			}
		}

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Audience2)
		{
			GotoWalkLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}

	//-------------------------------------------------------------

	private IEnumerator _AudienceMode3()
	{
		// Identical to _AudienceMode1 apart from using the Audience3 start and end paths.
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Audience3)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//観客 mode3
		for(int index = 0; index < Random.Range(10, 30); index++)
		{
			//こっち見て
			if(Random.value < 0.5f)
			{
				SetLookDirection(m_BasePosition);
				PlayAnimeAsync(CharaAnime.Glad, 3);
				yield return null;
			}
			//スケート選手見てる
			else
			{
				SetLookDirection(TransformPoint(m_Decoparts.m_AudienceLookPoint));
				PlayLoop(CharaAnime.Wait);
				yield return null;

				//待つ演出
				{
					float now = 0f;
					float limit = Random.Range(1f, 2f);
					while(now < limit)
					{
						now += Time.deltaTime;
						yield return null;
					}
				}
			}
		}

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Audience3)
		{
			GotoWalkLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}

	//-------------------------------------------------------------

	private IEnumerator _AudienceMode4()
	{
		// Identical to _AudienceMode1 apart from using the Audience4 start and end paths.
		GotoRunningLinerNoNormalize(m_EntryPoint);	yield return null;					//始点へ移動

		//スケート開始の経路へ
		foreach (Vector3 p in m_Decoparts.m_ThreashouldStart.m_Audience4)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//観客 mode4
		for(int index = 0; index < Random.Range(10, 30); index++)
		{
			//こっち見て
			if(Random.value < 0.5f)
			{
				SetLookDirection(m_BasePosition);
				PlayAnimeAsync(CharaAnime.Glad, 3);
				yield return null;
			}
			//スケート選手見てる
			else
			{
				SetLookDirection(TransformPoint(m_Decoparts.m_AudienceLookPoint));
				PlayLoop(CharaAnime.Wait);
				yield return null;

				//待つ演出
				{
					float now = 0f;
					float limit = Random.Range(1f, 2f);
					while(now < limit)
					{
						now += Time.deltaTime;
						yield return null;
					}
				}
			}
		}

		//スケート リンクを離れる
		foreach (Vector3 p in m_Decoparts.m_ThreashouldEnd.m_Audience4)
		{
			GotoWalkLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		//退場
		GotoRunningLinerNoNormalize(m_ExitPoint, false, 1f);
		yield return null;
	}
}
