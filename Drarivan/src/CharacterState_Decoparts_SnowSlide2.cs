/*
 * Drives a character through a snow slide decoration. It first walks an approach route. It then
 * loops: claim the slide's semaphore, draw one of three descent routes by weight, and play that
 * route point by point. A descent can break off at a reverse point onto one of two reverse routes;
 * if the reverse ends on a success flag, the character celebrates and tries again. The fields
 * exit, goReversePath, reverseSuccess and beforeMoveType are written by _GoRoutes and read by
 * DecopartsRoutine or by the next _GoRoutes call, so they carry results between runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SnowSlide2 : CharacterState_DecopartsBase
{
	private SnowSlide2.RoutineParam routineParam;

	private SnowSlide2 slide;

	/// <summary>
	/// Move type of the last completed route point. It is kept across _GoRoutes calls so a tumble
	/// or sit entry animation plays only when the type changes.
	/// </summary>
	private SnowSlide2.MoveType beforeMoveType;

	/// <summary>
	/// Set when an end point's random check passes. When set, DecopartsRoutine skips the change to
	/// the GotoDecoparts state.
	/// </summary>
	public bool exit = false;

	/// <summary>
	/// Set by _GoRoutes when a reverse point's check passes. DecopartsRoutine clears it before
	/// running a reverse route.
	/// </summary>
	public bool goReversePath = false;

	/// <summary>
	/// Copied from each completed route point, so after a run it holds the flag of the last point
	/// reached.
	/// </summary>
	public bool reverseSuccess = false;

	public CharacterState_Decoparts_SnowSlide2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SnowSlide2)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate(0f);
		animeManager.SetActiveShadow(true);
		if (decoparts != null)
		{
			((SnowSlide2)decoparts).Finish();
		}
	}

	/// <summary>
	/// Releases the semaphore before the base handling and resets the rotation and shadow left from
	/// sliding.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null)
		{
			((SnowSlide2)decoparts).TrySetSemaphore(false);
		}
		RestoreShadow();
		SetRotate(0f);
		animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Every Slide point in this call is replaced by one type drawn up front. A roll of 0–5 gives
	/// Slide on 0–2 (one half), Tumble on 3–4 (one third) and Running on 5 (one sixth).
	/// </summary>
	private IEnumerator _GoRoutes(SnowSlide2.Route[] routes, bool reverse = false)
	{
		SnowSlide2.MoveType slideConvertTo = SnowSlide2.MoveType.Slide;
		switch (Random.Range(0, 6))
		{
		case 0:
		case 1:
		case 2:
			slideConvertTo = SnowSlide2.MoveType.Slide;
			break;
		case 3:
		case 4:
			slideConvertTo = SnowSlide2.MoveType.Tumble;
			break;
		case 5:
			slideConvertTo = SnowSlide2.MoveType.Running;
			break;
		}
		int index = 0;
		while (index < routes.Length)
		{
			SnowSlide2.Route route = routes[index];
			Vector3 fromPosition = GetPosition();
			// Lane offset per rider: with index 2 the target is route.p plus twice baseOffset.
			Vector3 toPosition = route.p + slide.baseOffset * routineParam.index;
			float charaRotate = (!decoparts.IsTurned()) ? route.charaRotate : (-route.charaRotate);
			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			Character.DIRECTION beforeDirection = character.Direction;
			// Faces left when moving toward smaller x, inverted by reverseLR; charaRotate above is
			// mirrored when the decoration is turned.
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.reverseLR);
			character.SetFrontOrBack(route.front);
			Character.DIRECTION currentDirection = character.Direction;
			SnowSlide2.MoveType currentType = route.moveType;
			if (currentType == SnowSlide2.MoveType.Slide)
			{
				currentType = slideConvertTo;
			}
			switch (currentType)
			{
			case SnowSlide2.MoveType.Jump:
				PlayJumpMotionAsync(toPosition, slide.jumpSpeed, DEFAULT_JUMP_HEIGHT);
				yield return null;
				break;
			case SnowSlide2.MoveType.Tumble:
				if (beforeMoveType != SnowSlide2.MoveType.Tumble)
				{
					// The tumble start is offset only on forward runs; reverse runs begin tumbling
					// in place.
					Vector3 tumbleOffset = (!reverse) ? slide.RevisionTurn(slide.tumbleOffset) : Vector3.zero;
					PlayAnimeAndTransformAsync(CharaAnime.Tumble1, fromPosition + tumbleOffset, charaRotate, slide.tumbleTime);
					yield return null;
					animeManager.SetFrame(CharaAnime.Tumble1, 2);
				}
				MoveRotateLinearAsync(toPosition, charaRotate, route.slideSpeed);
				yield return null;
				break;
			case SnowSlide2.MoveType.Slide:
				if (beforeMoveType != SnowSlide2.MoveType.Slide)
				{
					// The sit-down plays with the direction from before this point, then the new
					// direction is applied for the slide itself.
					character.Direction = beforeDirection;
					animeManager.SetActiveShadow(false);
					PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, slide.sitdownTime);
					yield return null;
					character.Direction = currentDirection;
				}
				// Duration is the 2D distance over slideSpeed: 6 units at speed 3 take 2 seconds.
				// The sit offset is applied at the target as well as at the sit-down.
				PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
				yield return null;
				break;
			default:
				if (currentType == SnowSlide2.MoveType.Running)
				{
					moveSpeed = character.RunningSpeed * route.runningSpeed;
					animeType = CharaAnime.Run;
				}
				// Leaving a sit or tumble first plays the matching get-up with the old direction.
				// Direction and shadow are then restored before walking or running.
				if (beforeMoveType == SnowSlide2.MoveType.Slide || beforeMoveType == SnowSlide2.MoveType.Tumble)
				{
					character.Direction = beforeDirection;
					switch (beforeMoveType)
					{
					case SnowSlide2.MoveType.Slide:
						animeManager.SetFrame(CharaAnime.Situp, 1);
						yield return null;
						break;
					case SnowSlide2.MoveType.Tumble:
						PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate);
						yield return null;
						break;
					}
					character.Direction = currentDirection;
					animeManager.SetActiveShadow(true);
				}
				PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				yield return null;
				break;
			}
			if (route.reversePoint)
			{
				// Random.Range(0, 100) yields 0–99, so a reverseParsent of 30 passes 30 times in
				// 100.
				if (Random.Range(0, 100) < slide.reverseParsent)
				{
					goReversePath = true;
					// Leaves without recording this point's type or success flag and without the
					// shadow restore at the end.
					yield break;
				}
			}
			// An end point can stop the run early; as with reverse points, the stopping point's
			// type and success flag are not recorded.
			if (route.end && Random.Range(0, 100) < slide.endParsent)
			{
				exit = true;
				break;
			}
			beforeMoveType = currentType;
			reverseSuccess = route.reverseSuccess;
			index++;
		}
		animeManager.SetActiveShadow(true);
	}

	/// <summary>
	/// Runs the approach route once, then loops descents. After a successful reverse the loop
	/// releases the semaphore and goes round for another descent.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		slide = (SnowSlide2)decoparts;
		routineParam = (SnowSlide2.RoutineParam)param_;
		RunAsyncAndBlockedResume(_GoRoutes(routineParam.routes));
		yield return null;
		bool aborted = false;
		while (true)
		{
			animeManager.PlayLoop(CharaAnime.Wait, false);
			// Polls each frame until the semaphore is taken; it stays held through the descent and
			// any reverse route.
			while (!slide.TrySetSemaphore(true))
			{
				yield return null;
			}
			// Weighted draw. With weights 20, 30 and 50 and a roll of 45, the first key covers
			// [0,20) and the second [20,50), so the second wins. Hashtable order is not fixed, so
			// only the proportions matter. Add throws if two route arrays are the same object or
			// null.
			Hashtable dic = new Hashtable();
			dic.Add(routineParam.jumpPath1, slide.jumpPath1Parsent);
			dic.Add(routineParam.jumpPath2, slide.jumpPath2Parsent);
			dic.Add(routineParam.slide, slide.slideParsent);
			float allPercentage = 0f;
			foreach (float value in dic.Values)
			{
				allPercentage += value;
			}
			float lotValue = Random.Range(0f, allPercentage);
			float baseValue = 0f;
			// Fallback when the roll lands past every interval, for example when all weights are
			// zero.
			SnowSlide2.Route[] route = routineParam.slide;
			foreach (SnowSlide2.Route[] key in dic.Keys)
			{
				if (lotValue < baseValue + (float)dic[key])
				{
					route = key;
					break;
				}
				baseValue += (float)dic[key];
			}
			RunAsyncAndBlockedResume(_GoRoutes(route));
			// Restored after a successful reverse, before the FarmCare animation.
			Character.DIRECTION directionOnTop = character.Direction;
			yield return null;
			if (RequestingAbort())
			{
				aborted = true;
				break;
			}
			if (!goReversePath)
			{
				break;
			}
			goReversePath = false;
			SnowSlide2.Route[][] reverseRoutes = new SnowSlide2.Route[][]
			{
				routineParam.reverse,
				routineParam.reverse2
			};
			// Picks reverse or reverse2 with equal chance and runs it with reverse set, which
			// drops the tumble offset.
			RunAsyncAndBlockedResume(_GoRoutes(reverseRoutes[Random.Range(0, reverseRoutes.Length)], true));
			yield return null;
			if (!reverseSuccess)
			{
				break;
			}
			reverseSuccess = false;
			character.Direction = directionOnTop;
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			// Released before looping because the next pass has to reacquire it.
			slide.TrySetSemaphore(false);
		}
		if (!aborted)
		{
			// Unless an end point passed, the character changes to the GotoDecoparts state.
			if (!exit)
			{
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, null));
				yield return null;
				Exit();
				yield return null;
			}
			// The celebration is chosen with even odds.
			switch (Random.Range(0, 2))
			{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
				break;
			}
		}
		// This final release covers every way out of the loop, including abort.
		slide.TrySetSemaphore(false);
		yield return null;
	}
}
