using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the character's whole fishery work as one coroutine: it walks in and queues on shore, jumps
/// onto the boat, and follows the manager's state through riding, fishing, landing and result. Then
/// it gets off and walks back out. Each phase waits on FisheryManager state or the boat's counters.
/// </summary>
public class CharacterState_Fishery : CharacterStateBase
{
	/// <summary>
	/// Route data taken from the state parameter. Routine stores it so _SetPositionByBoat can
	/// rebuild the boat points every frame.
	/// </summary>
	FisheryBoat.CompleteRouteParam fishery;
	/// <summary>
	/// The animation entry currently playing, read by _SetPositionByBoat for its offset; it stays
	/// null until the first action is chosen.
	/// </summary>
	FisheryBoat.CharaAnimeData currentAnimeData;
	/// <summary>
	/// True while a motion started by _PlayActionMotion has not been closed, so each phase knows
	/// whether to run _StopActionMotion first.
	/// </summary>
	bool isAction;

	/// <summary>
	/// A resumed state skips the walking and boarding steps in Routine, so the character is placed
	/// straight onto the boat's action point here.
	/// </summary>
	public CharacterState_Fishery(Character chara, CharacterAnimeManager anime, object param, bool resumed)
		: base(chara, anime, CharacterState.Fishery, CharacterStateType.Work)
	{
		if (resumed)
		{
			var data = (FisheryBoat.CompleteRouteParam)param;
			if (data != null)
			{
				// The point is rebuilt from the boat's current transform. For example, a boat at
				// (10,0,0) with boatOffset (1,0,0) and boatActionPoint (0,0.5,0) gives (11,0.5,0).
				Vector3 boatBasePosition = FisheryController.GetUsingBoatTransform().position + data.boatOffset;
				Vector3 boatActionPosition = boatBasePosition + data.boatActionPoint;
				SetPosition(boatActionPosition);
			}
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		// Routine reads fields of fishery straight away, so param must be a CompleteRouteParam.
		fishery = (FisheryBoat.CompleteRouteParam)param;

		FisheryBoat boat = FisheryController.GetUsingBoatComponent();

		// number is this character's queue slot. It shifts the start coordinate, picks the first
		// wait point and enters both wait-count checks.
		int number = fishery.number;

		// Shore points are relative to the fishery manager's parent, while the boat points below
		// are relative to the boat transform.
		Vector3 basePosition = FisheryManager.sInstance.transform.parent.position + fishery.offset;
		Vector3 entryPosition = basePosition + fishery.entryPoint;
		List<Vector3> middlePosition = new List<Vector3>();
		foreach (var position in fishery.middlePoint)
		{
			middlePosition.Add(basePosition + position);
		}
		Vector3 lastPosition = basePosition + fishery.lastPoint;

		// Boat points are captured once here; later phases rebuild them from the boat's current
		// transform because the boat moves.
		Vector3 boatBasePosition = FisheryController.GetUsingBoatTransform().position + fishery.boatOffset;
		Vector3 boatLandingPosition = boatBasePosition + fishery.boatLandingPoint;
		List<FisheryBoat.PointData> boatMiddlePosition = new List<FisheryBoat.PointData>();
		foreach (var position in fishery.boatMiddlePoint)
		{
			// Each point keeps its animation kind and step flag so _MoveRoute can choose between a
			// jump, a walk, or a walk that keeps the facing.
			boatMiddlePosition.Add(new FisheryBoat.PointData(boatBasePosition + position.Point, position.anime, position.isStep));
		}
		List<FisheryBoat.PointData> boatReturnPosition = new List<FisheryBoat.PointData>();
		foreach (var position in fishery.boatReturnPoint)
		{
			boatReturnPosition.Add(new FisheryBoat.PointData(boatBasePosition + position.Point, position.anime, position.isStep));
		}
		Vector3 boatActionPosition = boatBasePosition + fishery.boatActionPoint;
		List<FisheryBoat.CharaAnimeData> actionAnime = fishery.actionAnime;
		List<FisheryBoat.CharaAnimeData> resultAnimeList = fishery.resultAnime;

		float jumpMoveSpeed = fishery.jumpMoveSpeed;

		// Every entry phase is guarded by !resumed, so a resumed state starts at the post-fishing
		// part with the character already aboard.
		if (!resumed)
		{
			// 初期座標に移動
			SetPosition(MapController.sInstance.GetCharaWalkPositionByCoord(FisheryManager.sInstance.m_EntryCoord + new Vector2Int(number, 0)));
			yield return null;

			// 入り口に移動
			GotoRunningLiner(entryPosition);
			yield return null;

			// 中間地点に移動
			foreach (var position in middlePosition)
			{
				GotoRunningLiner(position);
				yield return null;
			}
		}

		if (!resumed)
		{
			// 待機点に移動
			GotoRunningLiner(FisheryManager.sInstance.m_WaitPoint[number] + basePosition);
			// waitIndex records which wait point the character stands at, so it only moves when
			// the count of characters ahead changes.
			int waitIndex = number;
			yield return null;
			animeManager.PlayLoop(CharaAnime.Wait, false);
			WaitForSecond(0.1f);
			yield return null;

			float outTimeCount = 0.0f;
			float TimeOut = 30.0f;

			// With number 3 and a wait count of 1, the difference is 2, so the character stands at
			// wait point 2. When the count reaches 3 the loop ends.
			while (number - boat.GetWaitCatCount() > 0)
			{
				outTimeCount += Time.deltaTime;
				// After 30 seconds the character stops queuing and goes on to the last point
				// regardless of the count.
				if (outTimeCount >= TimeOut)
				{
					break;
				}
				else
				{
					if (waitIndex != number - boat.GetWaitCatCount())
					{
						waitIndex = number - boat.GetWaitCatCount();
						GotoRunningLiner(FisheryManager.sInstance.m_WaitPoint[waitIndex] + basePosition);
						yield return null;
						animeManager.PlayLoop(CharaAnime.Wait, false);
						WaitForSecond(0.1f);
						yield return null;
					}
				}
				yield return null;
			}
			// 最後の地点
			GotoRunningLiner(lastPosition);
			yield return null;
			// Raising the wait count lets each character behind this one step one wait point
			// forward.
			boat.AddWaitCatCount();
			SetPosition(lastPosition);
		}

		if (!resumed)
		{
			// The shadow is hidden for the time on the boat and turned back on only after the jump
			// back ashore.
			animeManager.SetActiveShadow(false);

			// ジャンプ移動
			SetLookDirection(boatLandingPosition);
			PlayJumpMotionAsync(boatLandingPosition, jumpMoveSpeed, DEFAULT_JUMP_HEIGHT);
			yield return null;

			// 船へのルートを移動
			RunAsyncAndBlockedResume(_MoveRoute(boatMiddlePosition));
			yield return null;

			// 船の所定位置に移動
			GotoRunningLiner(boatActionPosition);
			yield return null;
			// Registers the character as riding; TakeRidingCat after leaving the boat is the
			// matching call.
			boat.AddRidingCat();
			character.PlayLoopAnime(CharaAnime.Wait);
			yield return null;
		}

		if(!resumed)
		{
			// During RIDING the character is pinned to the moving boat's action point once per
			// frame.
			while (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.RIDING)
			{
				Vector3 _boatBasePosition = FisheryController.GetUsingBoatTransform().position + fishery.boatOffset;
				boatActionPosition = _boatBasePosition + fishery.boatActionPoint;
				SetPosition(boatActionPosition);
				yield return null;
			}
			character.PlayLoopAnime(CharaAnime.Wait);
			yield return null;
		}
		if (!resumed)
		{
			// Starts the follower that keeps the character on the boat, including the current
			// animation's offset.
			character.StartCoroutine(_SetPositionByBoat());
			// The int overload of Random.Range excludes its upper bound, so every entry of
			// actionAnime can be picked and Count itself never is.
			FisheryBoat.CharaAnimeData anime = actionAnime[UnityEngine.Random.Range(0, actionAnime.Count)];
			currentAnimeData = anime;
			RunAsyncAndBlockedResume(_PlayActionMotion(anime));
			isAction = true;
			yield return null;
			while (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FISHING)
			{
				yield return null;
			}
		}
		// On resume isAction starts false, so no motion is stopped here.
		if (isAction)
		{
			RunAsyncAndBlockedResume(_StopActionMotion(currentAnimeData));
			isAction = false;
			yield return null;
		}
		yield return null;
		// In OUTFISHING the position is snapped once, and the animation is stopped until the state
		// changes.
		if (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.OUTFISHING)
		{
			boatActionPosition = FisheryController.GetUsingBoatTransform().position + fishery.boatOffset + fishery.boatActionPoint;
			SetPosition(boatActionPosition);
			yield return null;
		}
		// アニメーションを止める
		animeManager.Stop();
		while (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.OUTFISHING)
		{
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Wait, false);

		// A resumed state has not yet followed the boat, so it is placed on the action point
		// before the landing actions begin.
		if (resumed)
		{
			Vector3 _boatBasePosition = FisheryController.GetUsingBoatTransform().position + fishery.boatOffset;
			boatActionPosition = _boatBasePosition + fishery.boatActionPoint;
			SetPosition(boatActionPosition);
		}

		// 釣り中のアニメーション
		character.StartCoroutine(_SetPositionByBoat());
		FisheryBoat.CharaAnimeData landingAnime = actionAnime[UnityEngine.Random.Range(0, actionAnime.Count)];
		currentAnimeData = landingAnime;
		RunAsyncAndBlockedResume(_PlayActionMotion(landingAnime));
		isAction = true;
		float diffTime = 0.0f;
		// Each action lasts a random float time between its min and max, after which a new action
		// is drawn.
		float waitTime = UnityEngine.Random.Range(landingAnime.minActionTime, landingAnime.maxActionTime);
		bool beforeVisiable = true;
		// Through LANDING and FINISH the character cycles through random actions from actionAnime.
		while (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.LANDING || FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FINISH)
		{
			diffTime += Time.deltaTime;
			// 見えない場合
			if (!FisheryController.GetUsingBoatComponent().visiable)
			{
				animeManager.Stop();
				beforeVisiable = false;
				yield return null;
			}
			else
			{
				if (diffTime >= waitTime)
				{
					var _landingAnime = actionAnime[UnityEngine.Random.Range(0, actionAnime.Count)];
					// If the same kind is drawn while visible, the motion keeps playing; only the
					// timer is reset, and the old waitTime is kept.
					if (!beforeVisiable || landingAnime.anime != _landingAnime.anime)
					{
						if (beforeVisiable)
						{
							// This is skipped after the boat was hidden, because animeManager.Stop
							// has already ended the motion.
							RunAsyncAndBlockedResume(_StopActionMotion(landingAnime));
							yield return null;
						}
						landingAnime = _landingAnime;
						currentAnimeData = landingAnime;
						waitTime = UnityEngine.Random.Range(landingAnime.minActionTime, landingAnime.maxActionTime);
						RunAsyncAndBlockedResume(_PlayActionMotion(landingAnime));
					}
					diffTime = 0.0f;
					isAction = true;
				}
				beforeVisiable = true;
				yield return null;
			}
		}

		if (isAction)
		{
			RunAsyncAndBlockedResume(_StopActionMotion(landingAnime));
			isAction = false;
			yield return null;
		}

		// The result phase draws from resultAnimeList in the same way, without the visibility
		// check.
		FisheryBoat.CharaAnimeData resultAnime = resultAnimeList[UnityEngine.Random.Range(0, resultAnimeList.Count)];
		currentAnimeData = resultAnime;
		RunAsyncAndBlockedResume(_PlayActionMotion(resultAnime));
		diffTime = 0.0f;
		waitTime = UnityEngine.Random.Range(resultAnime.minActionTime, resultAnime.maxActionTime);
		while (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.RESULT)
		{
			diffTime += Time.deltaTime;

			if (diffTime >= waitTime)
			{
				var _resultAnime = resultAnimeList[UnityEngine.Random.Range(0, resultAnimeList.Count)];
				if ( resultAnime.anime != _resultAnime.anime)
				{
					RunAsyncAndBlockedResume(_StopActionMotion(resultAnime));
					yield return null;
					resultAnime = _resultAnime;
					currentAnimeData = resultAnime;
					waitTime = UnityEngine.Random.Range(resultAnime.minActionTime, resultAnime.maxActionTime);
					RunAsyncAndBlockedResume(_PlayActionMotion(resultAnime));
				}
				diffTime = 0.0f;
				isAction = true;
			}
			yield return null;
		}

		// まだ船に猫がいるなら待つ
		float onBoatTime = 0.0f;
		float onBoatTimeOut = 30.0f;
		// The character waits while others are still aboard. With m_NeedCat 4 and number 0,
		// 4-1-(0+3) reaches 0 only once the wait count is 3.
		while (boat.m_NeedCat - 1 - (number + boat.GetWaitCatCount()) > 0)
		{
			onBoatTime += Time.deltaTime;
			// The same 30 second cap as the shore queue keeps a character from waiting here
			// forever.
			if (onBoatTime >= onBoatTimeOut)
			{
				break;
			}
			yield return null;
		}

		if (isAction)
		{
			RunAsyncAndBlockedResume(_StopActionMotion(resultAnime));
			isAction = false;
			yield return null;
		}
		// 座った状態にする
		boatBasePosition = FisheryController.GetUsingBoatTransform().position + fishery.boatOffset;
		boatActionPosition = boatBasePosition + fishery.boatActionPoint;
		SetPosition(boatActionPosition);
		// アニメーションを変更
		character.PlayLoopAnime(CharaAnime.Wait);
		WaitForSecond(0.5f);
		yield return null;

		// Only a resumed state rebuilds the landing point and return route. Otherwise they keep
		// the positions computed when Routine started.
		if (resumed)
		{
			boatBasePosition = FisheryController.GetUsingBoatTransform().position + fishery.boatOffset;
			boatLandingPosition = boatBasePosition + fishery.boatLandingPoint;
			boatReturnPosition.Clear();
			// 船から元の位置への移動ルート
			foreach (var position in fishery.boatReturnPoint)
			{
				boatReturnPosition.Add(new FisheryBoat.PointData(boatBasePosition + position.Point, position.anime, position.isStep));
			}
		}
		RunAsyncAndBlockedResume(_MoveRoute(boatReturnPosition));
		yield return null;
		// 船から降りるモーションへ移行
		boat.AddWaitCatCount();
		GotoRunningLiner(boatLandingPosition);

		yield return null;
		SetLookDirection(lastPosition);
		PlayJumpMotionAsync(lastPosition, jumpMoveSpeed, DEFAULT_JUMP_HEIGHT);
		yield return null;
		animeManager.SetActiveShadow(true);
		SetPosition(lastPosition);

		// The work ends once the character is ashore and before the walk back. TakeRidingCat then
		// releases the riding registration.
		character.EndWork(character, CharacterState.Fishery);
		boat.TakeRidingCat();
		yield return null;

		// 中間地点に戻る
		for (int i = middlePosition.Count - 1; i >= 0; i--)
		{
			GotoRunningLiner(middlePosition[i]);
			yield return null;
		}
		GotoRunningLiner(entryPosition);
		yield return null;
		// The walk ends at m_EntryCoord itself, without the number shift used for the start
		// position.
		GotoRunning(FisheryManager.sInstance.m_EntryCoord);
		yield return null;
	}

	/// <summary>
	/// Moves through the route one point at a time, yielding once per point. A null or empty route
	/// does nothing.
	/// </summary>
	IEnumerator _MoveRoute(List<FisheryBoat.PointData> routeData)
	{
		if (routeData != null && routeData.Count > 0)
		{
			FisheryBoat.PointData _position = null;
			foreach (var position in routeData)
			{
				switch (position.anime)
				{
					case FisheryBoat.AnimState.JUMP:
						SetLookDirection(position.Point);
						PlayJumpMotionAsync(position.Point, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						break;
					// Any kind other than JUMP is handled as a walk.
					default:
					case FisheryBoat.AnimState.WALK:
						// Only between two consecutive step points is the direction-keeping walk
						// used. The first point never qualifies because _position is still null.
						if(_position != null && _position.isStep && position.isStep)
						{
							GotoRunningLinerNoDirection(position.Point);
						}
						else
						{
							GotoRunningLiner(position.Point);
						}
						break;
				}
				_position = position;
				yield return null;
			}
		}
	}

	// アクションの再生
	IEnumerator _PlayActionMotion(FisheryBoat.CharaAnimeData data)
	{
		// 前後の向き
		if (data.isLookBack)
		{
			// Front/back and left/right facing are set before every action, including unknown
			// kinds.
			character.SetBack();
		}
		else
		{
			character.SetFront();
		}

		// 左右の向き
		if (data.isLookLeft)
		{
			character.SetLeft();
		}
		else
		{
			character.SetRight();
		}

		// アニメーション変更
		switch (data.anime)
		{
			case FisheryBoat.ActionType.WAIT:
				animeManager.PlayLoop(CharaAnime.Wait, false);
				yield return null;
				break;
			case FisheryBoat.ActionType.SIT:
				// Sitting kinds hide the shadow, play the sit-down, then loop; _StopActionMotion
				// plays the matching stand-up and restores the shadow.
				HideShadow();
				PlayAnimeAndWaitTime(CharaAnime.Sitdown2, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit2, false);
				yield return null;
				break;
			case FisheryBoat.ActionType.SLEEP:
				// The shadow is restored here as well.
				RestoreShadow();
				PlayAnimeAsync(CharaAnime.SleepBegin, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sleeping, false);
				yield return null;
				break;
			case FisheryBoat.ActionType.GLAD:
				animeManager.PlayLoop(CharaAnime.GladMute2, false);
				yield return null;
				break;
			case FisheryBoat.ActionType.SITSHAKE:
				HideShadow();
				PlayAnimeAndWaitTime(CharaAnime.Sitdown2, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.SitShake, false);
				yield return null;
				break;
			case FisheryBoat.ActionType.DRUMNOTOOL:
				animeManager.PlayLoop(CharaAnime.DrumNoTool, false);
				yield return null;
				break;
			case FisheryBoat.ActionType.SITSIDESHAKE:
				HideShadow();
				PlayAnimeAndWaitTime(CharaAnime.Sitdown2, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.SitSide_ShakeHand, false);
				yield return null;
				break;
			case FisheryBoat.ActionType.SING:
				animeManager.PlayLoop(CharaAnime.Sing, false);
				yield return null;
				break;
			// Unknown kinds leave the animation unchanged.
			default:
				break;
		}
	}

	// アクションの停止
	IEnumerator _StopActionMotion(FisheryBoat.CharaAnimeData data)
	{
		// isAction is cleared at the start, so it already reads false while the stand-up motion is
		// still playing.
		isAction = false;
		switch (data.anime)
		{
			case FisheryBoat.ActionType.SIT:
			case FisheryBoat.ActionType.SITSHAKE:
			case FisheryBoat.ActionType.SITSIDESHAKE:
				// All three sitting kinds share one stand-up motion.
				PlayAnimeAndWaitTime(CharaAnime.Situp2, false);
				yield return null;
				RestoreShadow();
				break;
			case FisheryBoat.ActionType.SLEEP:
				PlayAnimeAsync(CharaAnime.SleepEnd, false);
				yield return null;
				break;
			// WAIT and SING end without any closing animation.
			case FisheryBoat.ActionType.WAIT:
				break;
			case FisheryBoat.ActionType.SING:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Snaps the character to the boat's action point plus the current animation's offset every
	/// frame while the manager is in FISHING, LANDING, FINISH or RESULT, and ends in any other
	/// state.
	/// </summary>
	IEnumerator _SetPositionByBoat()
	{
		while (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.LANDING || FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FINISH || FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FISHING || FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.RESULT)
		{
			// In FISHING the character follows the boat even when it is hidden; in the other
			// states a hidden boat leaves the position frozen.
			if (!FisheryController.GetUsingBoatComponent().visiable && FisheryManager.sInstance.m_FisheryState != FisheryManager.FisheryState.FISHING)
			{
				yield return null;
			}
			else
			{
				Vector3 animOffset = Vector3.zero;
				if (currentAnimeData != null)
				{
					animOffset = currentAnimeData.offset;
				}
				Vector3 _boatBasePosition = FisheryController.GetUsingBoatTransform().position + fishery.boatOffset;
				Vector3 boatActionPosition = _boatBasePosition + fishery.boatActionPoint + animOffset;
				SetPosition(boatActionPosition);

				yield return null;
			}
		}
	}
}
