/*
 * Runs one visit to the zoo arch as a coroutine. The character walks to the house's entry point,
 * runs the sub-coroutine for the action type chosen in the parameter, clears playing and walks
 * back to the entry point. Most positions are offsets added to the house's local position through
 * _P. The tree action uses the part's TransformPoint instead. Each sub-coroutine sets playing when
 * its main activity starts. OnFinished hands the slot back with Finish and stops the cycle
 * animation whenever the routine had started, including after an early abort.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 動物園アーチのキャラクターステート: 入口から入り、家が決めた行動タイプ(家の中、横、木の上、ベッド、
/// 自転車、二匹でアーチ、ダンボール箱)をして入口へ戻る。
/// </summary>
public class CharacterState_Decoparts_ZooArch : CharacterState_DecopartsBase
{
	private ZooArch m_Decoparts;
	private ZooArch.RoutineParam m_Param;

	public CharacterState_Decoparts_ZooArch(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ZooArch)
	{
	}

	/// <summary>
	/// Gives the entry back to the house even when the routine ends early.
	/// </summary>
	public override void OnFinished()
	{
		// The part-side cleanup runs before the base cleanup. The guard skips it if the routine
		// never set the fields.
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.SetCycleAnimation(false);
			m_Decoparts.Finish(m_Param.useFlag, m_Param);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.DecopartsMoved();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	// 入口・扉・待機場所は家からの相対位置(向き補正済み)で届く
	Vector3 _P(Vector3 p)
	{
		// For example, a house at (2, 1, 0) and an offset of (-1, 0, 0) give (1, 1, 0).
		return m_Decoparts.transform.localPosition + p;
	}

	void _FaceHouse(bool reverse = false)
	{
		// With XOR, a turned house or a reversed request alone gives Right. Both together cancel
		// out and give Left.
		character.Direction = (m_Decoparts.IsTurned() ^ reverse) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (ZooArch)decoparts;
		m_Param = (ZooArch.RoutineParam)param_;

		GotoWalkLinerNoNormalize(_P(m_Param.entryPoint));
		yield return null;

		// There is no default branch, so an unlisted action type goes straight back to the entry
		// point.
		switch (m_Param.actionType)
		{
		case ZooArch.ActionType.IN_HOUSE_ACT:		RunAsyncAndBlockedResume(_InHouse());	break;
		case ZooArch.ActionType.SIDE_ACT:			RunAsyncAndBlockedResume(_Side());		break;
		case ZooArch.ActionType.UPPER_TREE_ACT:		RunAsyncAndBlockedResume(_UpperTree());	break;
		case ZooArch.ActionType.BED_ACT:			RunAsyncAndBlockedResume(_Bed());		break;
		case ZooArch.ActionType.CYCLE_ACT:			RunAsyncAndBlockedResume(_Cycle(false));	break;
		case ZooArch.ActionType.CYCLE_BACKWARD_ACT:	RunAsyncAndBlockedResume(_Cycle(true));	break;
		case ZooArch.ActionType.ARCH_ACT:			RunAsyncAndBlockedResume(_Arch());		break;
		case ZooArch.ActionType.BOX_ACT:			RunAsyncAndBlockedResume(_Box());		break;
		}
		yield return null;
		playing = false;

		// 入口に戻って終わり
		GotoWalkLinerNoNormalize(_P(m_Param.entryPoint));
		yield return null;
	}

	/// <summary>
	/// 扉から入り、中で座るか寝てから、ExitRoomInterval だけ待って出てくる
	/// </summary>
	IEnumerator _InHouse()
	{
		// The lock and the open door cover both inward moves. They are released only after the
		// character reaches stayPoint.
		m_Decoparts.RequestLockAnimation(true);
		m_Decoparts.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		RunAsyncAndBlockedResume(_Move(_P(m_Param.entryPoint), _P(m_Param.thresholdPoint), m_Param.thresholdPointReachTime));
		yield return null;
		RunAsyncAndBlockedResume(_Move(_P(m_Param.thresholdPoint), _P(m_Param.stayPoint), m_Param.stayPointReachTime));
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);

		playing = true;
		RunAsyncAndBlockedResume(_Stay(m_Decoparts.CanSleep()));
		yield return null;

		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(m_Decoparts.ExitRoomInterval);
		yield return null;
		m_Decoparts.RequestLockAnimation(true);
		m_Decoparts.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		// The way out aims at the threshold shifted by ThresholdPointReverseOffset. The next move
		// then starts from wherever the character actually stopped, not from the threshold.
		RunAsyncAndBlockedResume(_Move(_P(m_Param.stayPoint), _P(m_Param.thresholdPoint) + m_Decoparts.ThresholdPointReverseOffset, m_Param.stayPointReachTime));
		yield return null;
		RunAsyncAndBlockedResume(_Move(GetPosition(), _P(m_Param.entryPoint), m_Param.thresholdPointReachTime));
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
	}

	IEnumerator _Move(Vector3 from, Vector3 to, float time)
	{
		// The argument is true when the target lies to the left of the start.
		character.SetLeftOrRight(from.x > to.x);
		// This is a linear move over time seconds. For example, with time 2, the character is a
		// quarter of the way along at t = 0.5. If time is zero or less, the loop is skipped and
		// the character is placed at the target at once.
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			SetPosition(Vector3.Lerp(from, to, t / time));
			yield return null;
		}
		// The loop exits before t reaches time, so this final set makes sure the character ends
		// exactly on the target.
		SetPosition(to);
	}

	/// <summary>
	/// 座る(または寝る)。時間は家の MinPlayTime〜MaxPlayTime
	/// </summary>
	IEnumerator _Stay(bool sleep)
	{
		_FaceHouse();
		if (sleep)
		{
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			PlaySleepingAnimeWithRequestingAbort(m_Decoparts.GetPlayTime());
			yield return null;
			PlayAnimeAsync(CharaAnime.SleepEnd);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Sitdown);
			yield return null;
			PlayLoop(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
			yield return null;
			PlayAnimeAsync(CharaAnime.Situp);
			yield return null;
		}
	}

	/// <summary>
	/// 横から来て真ん中で踊ったり歌ったりする
	/// </summary>
	IEnumerator _Side()
	{
		GotoWalkLinerNoNormalize(_P(m_Param.middlePoint));
		yield return null;
		playing = true;
		_FaceHouse();
		float time = m_Decoparts.GetPlayTime();
		// Each cycle subtracts the real time it took. For example, 10 seconds with 4-second cycles
		// gives three cycles (10, 6, 2, -2). A cycle that has started always finishes, so the
		// total can run past the play time.
		while (time > 0f && !RequestingAbort())
		{
			float start = Time.time;
			PlayAnimeAsync(m_Decoparts.GetRandomAnime(), 2);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(m_Decoparts.StayAnimTime);
			yield return null;
			time -= Time.time - start;
		}
	}

	/// <summary>
	/// 木に登り、上で待ってから飛び降りて驚き、次の行動まで上の終点で待つ
	/// </summary>
	IEnumerator _UpperTree()
	{
		// Unlike the other actions, the tree points go through the part's TransformPoint instead
		// of _P.
		PlayJumpMotionAsync(m_Decoparts.TransformPoint(m_Param.upperPoint + m_Param.roofOffset));
		yield return null;
		playing = true;
		PlayLoop(CharaAnime.Wait);
		// The wait at the top is the sum of the part's WaitTimeOnTop and DelayTime.
		WaitForSecondWithRequestingAbort(m_Decoparts.WaitTimeOnTop + m_Decoparts.DelayTime);
		yield return null;
		PlayJumpMotionAsync(_P(m_Param.stayPoint));
		yield return null;
		PlayAnimeAsync(CharaAnime.Surprise);
		yield return null;
		GotoWalkLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.upperEndPoint));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(m_Param.stayAnimTime);
		yield return null;
	}

	IEnumerator _Bed()
	{
		GotoWalkLinerNoNormalize(_P(m_Param.middlePoint));
		yield return null;
		PlayJumpMotionAsync(_P(m_Param.stayPoint));
		yield return null;
		playing = true;
		// Bed always sleeps, passing true without checking CanSleep.
		RunAsyncAndBlockedResume(_Stay(true));
		yield return null;
		PlayJumpMotionAsync(_P(m_Param.middlePoint));
		yield return null;
	}

	/// <summary>
	/// 自転車に乗ってこぐ。後進は逆を向いてこぐ
	/// </summary>
	IEnumerator _Cycle(bool backward)
	{
		GotoWalkLinerNoNormalize(_P(m_Param.middlePoint));
		yield return null;
		// The sit offset is corrected with RevisionTurn, so a turned house mirrors it.
		PlayJumpMotionAsync(_P(m_Param.stayPoint) + m_Decoparts.RevisionTurn(m_Decoparts.SitOffset));
		yield return null;
		playing = true;
		_FaceHouse(backward);
		PlayLoop(CharaAnime.Sit);
		// The pedalling animation runs only during the wait. OnFinished also switches it off if
		// the state ends early.
		m_Decoparts.SetCycleAnimation(true);
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;
		m_Decoparts.SetCycleAnimation(false);
		PlayJumpMotionAsync(_P(m_Param.middlePoint));
		yield return null;
	}

	/// <summary>
	/// 二匹で遊ぶ: 相方が来るまで MaxWaitTimeSecond 待ち、そろったら(または来なければ一匹で)周りの経路を回る
	/// </summary>
	IEnumerator _Arch()
	{
		// LimitTime is stored on the part, not on this state, and is reset to zero here before
		// waiting.
		m_Decoparts.Assign(this, m_Param);
		PlayLoop(CharaAnime.Wait);
		m_Decoparts.LimitTime = 0f;
		// The wait ends on a partner, on MaxWaitTimeSecond, or on an abort. For example, with a
		// limit of 5, a lone character waits about 5 seconds before going around alone.
		while (m_Decoparts.GetPartner(m_Param) == null && m_Decoparts.LimitTime < m_Decoparts.MaxWaitTimeSecond && !RequestingAbort())
		{
			m_Decoparts.LimitTime += Time.deltaTime;
			yield return null;
		}
		m_Decoparts.SetRunMode(m_Param);
		m_Decoparts.Playing = true;
		playing = true;

		foreach (ZooArch.Route route in m_Param.aroundRoute)
		{
			if (RequestingAbort())
			{
				break;
			}
			// A route's movement is chosen in priority order: jump first, then walk, otherwise
			// run.
			if (route.routeJump)
			{
				PlayJumpMotionAsync(route.Point);
			}
			else if (route.SetWalk)
			{
				GotoWalkLinerNoNormalize(route.Point);
			}
			else
			{
				GotoRunningLinerNoNormalize(route.Point);
			}
			yield return null;

			if (route.SpriteAction)
			{
				switch (route.type)
				{
				case ZooArch.Route.SpriteActionType.Shadow:	HideShadow();	break;
				case ZooArch.Route.SpriteActionType.Smoke:	m_Decoparts.InaboxEffect();	break;
				default:	RestoreShadow();	break;
				}
			}
			// 遅れる動作: 水を飲むなどして少し待つ
			if (route.LateAction)
			{
				PlayLoop(CharaAnime.Wait);
				WaitForSecondWithRequestingAbort(m_Param.waitActionInterval);
				yield return null;
			}
			if (route.LongAction)
			{
				// Sleep happens only when the route asks for it and the part allows it. Any other
				// long action plays a random animation.
				if (route.actionType == ZooArch.Route.LongActionType.Sleep && m_Decoparts.CanSleep())
				{
					RunAsyncAndBlockedResume(_Stay(true));
				}
				else
				{
					PlayAnimeAsync(m_Decoparts.GetRandomAnime(), 2);
				}
				yield return null;
			}
			// End stops the tour even if routes remain. An abort check at the top of the loop
			// stops it too.
			if (route.End)
			{
				break;
			}
		}
		// The shadow is restored because a Shadow sprite action on the route may have hidden it.
		RestoreShadow();
	}

	/// <summary>
	/// ダンボール箱に入って隠れ、しばらくしたら箱を開けて飛び出す
	/// </summary>
	IEnumerator _Box()
	{
		GotoWalkLinerNoNormalize(_P(m_Param.middlePoint));
		yield return null;
		PlayJumpMotionAsync(_P(m_Param.stayPoint));
		yield return null;
		playing = true;
		HideShadow();
		PlayLoop(CharaAnime.Sit);
		m_Decoparts.InaboxStart(true);
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;
		// The part's InaboxEffect method is passed as a delegate when the box is opened.
		m_Decoparts.InaboxOpen(true, m_Decoparts.InaboxEffect);
		RestoreShadow();
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;
		PlayJumpMotionAsync(_P(m_Param.middlePoint));
		yield return null;
		// The box state is cleared only after the character has jumped back to middlePoint.
		m_Decoparts.InaboxStart(false);
	}
}
