/*
 * Runs a character over a slide decoration by following arrays of route points. DecopartsRoutine
 * first follows routineParam.routes, then loops: it waits on top, picks one of two jump paths or
 * the slide path by weighted lottery, and follows the pick with _GoRoutes. _GoRoutes reports back
 * through the public fields exit, goReversePath and reverseSuccess. When a reverse point wins its
 * draw, the character takes one of two reverse paths; if that path left reverseSuccess set, the
 * loop runs another descent. beforeMoveType persists across _GoRoutes calls, so the sit-down or
 * tumble start plays only when the kind of move changes.
 */
using System.Collections;
using UnityEngine;


public class CharacterState_Decoparts_Slide : CharacterState_DecopartsBase
{
	private Slide.RoutineParam routineParam = null;
	private Slide slide = null;

	/// <summary>
	/// Set by _GoRoutes when a route marked end wins its endParsent draw. It decides whether the
	/// character leaves after the descent.
	/// </summary>
	public bool exit = false;
	public bool goReversePath = false;
	public bool reverseSuccess = false;

	/// <summary>
	/// The move kind of the previous route. It is a field so that it carries over between _GoRoutes
	/// runs.
	/// </summary>
	private Slide.MoveType beforeMoveType;

	public CharacterState_Decoparts_Slide(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Slide)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		SetRotate(0f);

		if (decoparts != null && routineParam != null)
		{
			slide.Finish(routineParam);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Moves along each route in order, choosing the animation and timing from the route's move
	/// kind. Returns at once when a reverse point wins its draw, and stops the loop when an end
	/// point wins.
	/// </summary>
	IEnumerator _GoRoutes(Slide.Route[] routes, bool reverse = false)
	{
		Slide.MoveType slideConvertTo = Slide.MoveType.Slide;
		// One draw per call decides what every Slide-type route in this pass becomes: 0 to 2 keep
		// Slide, 3 or 4 give Tumble, and 5 gives Running.
		switch (UnityEngine.Random.Range(0, 6))
		{
			case 0:
			case 1:
			case 2:
				slideConvertTo = Slide.MoveType.Slide;
				break;
			case 3:
			case 4:
				slideConvertTo = Slide.MoveType.Tumble;
				break;
			case 5:
				slideConvertTo = Slide.MoveType.Running;
				break;
		}

		int routeIndex = 0;
		while (routeIndex < routes.Length)
		{
			Slide.Route route = routes[routeIndex];
			Vector3 fromPosition = GetPosition();
			// Each user index shifts the target by one more baseOffset; for example, index 2 adds
			// twice the offset.
			Vector3 toPosition = route.p + (slide.baseOffset * routineParam.index);
			// A turned decoparts flips the sign of the rotation.
			float charaRotate = !decoparts.IsTurned() ? route.charaRotate : -route.charaRotate;
			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			var beforeDirection = character.Direction;

			// The comparison is evaluated before the XOR, so reverseLR inverts the side taken from
			// the horizontal direction of the move.
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.reverseLR);
			character.SetFrontOrBack(route.front);
			var currentDirection = character.Direction;

			Slide.MoveType moveType = route.moveType;
			if (moveType == Slide.MoveType.Slide)
			{
				moveType = slideConvertTo;
			}
			switch (moveType)
			{
				case Slide.MoveType.Jump:
					PlayJumpMotionAsync(toPosition, slide.jumpSpeed, DEFAULT_JUMP_HEIGHT);
					yield return null;
					break;
				case Slide.MoveType.Tumble:
					// The tumble start plays only when the previous route was not already a
					// tumble. A reverse pass starts it without the tumble offset.
					if (beforeMoveType != Slide.MoveType.Tumble)
					{
						PlayAnimeAndTransformAsync(CharaAnime.Tumble1, fromPosition + (reverse ? Vector3.zero : slide.RevisionTurn(slide.tumbleOffset)), charaRotate, slide.tumbleTime);
						yield return null;
						animeManager.SetFrame(CharaAnime.Tumble1, 2);
					}
					MoveRotateLinearAsync(toPosition, charaRotate, route.slideSpeed);
					yield return null;
					break;
				case Slide.MoveType.Slide:
					// The sit-down plays only when entering slide mode. It uses the previous
					// facing, and the new facing is restored afterwards.
					if (beforeMoveType != Slide.MoveType.Slide)
					{
						character.Direction = beforeDirection;
						animeManager.SetActiveShadow(false);
						PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, slide.sitdownTime);
						yield return null;
						character.Direction = currentDirection;
					}
					// The last argument is the 2D distance divided by slideSpeed; for example, 3
					// units at speed 1.5 gives 2.
					PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
					yield return null;
					break;
				case Slide.MoveType.Running:
				default:
					if (moveType == Slide.MoveType.Running)
					{
						moveSpeed = character.RunningSpeed * route.runningSpeed;
						animeType = CharaAnime.Run;
					}
					// Leaving a slide or tumble first shows the get-up frame or the tumble end
					// with the old facing, then restores the new facing and the shadow.
					if (beforeMoveType == Slide.MoveType.Slide || beforeMoveType == Slide.MoveType.Tumble)
					{
						character.Direction = beforeDirection;

						switch (beforeMoveType)
						{
							case Slide.MoveType.Slide:
								animeManager.SetFrame(CharaAnime.Situp, 1);
								yield return null;
								break;
							case Slide.MoveType.Tumble:
								PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate, -1f);
								yield return null;
								break;
						}
						character.Direction = currentDirection;
						animeManager.SetActiveShadow(true);
					}
					if (animeType == CharaAnime.Run)
					{
						PlayLoopAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
					}
					else
					{
						PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
					}
					yield return null;
					break;
			}

			// reverseParsent is a percentage. With 30, draws 0 to 29 out of 0 to 99 send the
			// character back.
			if (route.reversePoint && UnityEngine.Random.Range(0, 100) < slide.reverseParsent)
			{
				goReversePath = true;
				yield break;
			}

			if (route.end && UnityEngine.Random.Range(0, 100) < slide.endParsent)
			{
				exit = true;
				break;
			}

			// When a route returns early or breaks, these fields are not updated for that route.
			beforeMoveType = moveType;
			reverseSuccess = route.reverseSuccess;
			routeIndex++;
		}
		animeManager.SetActiveShadow(true);
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		slide = (Slide)decoparts;
		routineParam = (Slide.RoutineParam)param_;

		// 登りスタート
		RunAsyncAndBlockedResume(_GoRoutes(routineParam.routes));
		yield return null;

		while (true)
		{
			// 頂上で少し待機
			animeManager.PlayLoop(CharaAnime.Wait);
			WaitForSecond(slide.waitTimeOnTop);
			yield return null;

			// どっち側を滑り台降りるか抽選
			var lot_param = new System.Collections.Hashtable();
			lot_param.Add(routineParam.jumpPath1, slide.jumpPath1Parsent);
			lot_param.Add(routineParam.jumpPath2, slide.jumpPath2Parsent);
			lot_param.Add(routineParam.slide, slide.slideParsent);

			float allPercentage = 0f;
			foreach (float percentage in lot_param.Values) allPercentage += percentage;

			// Weighted lottery. With weights 20, 30 and 50 the total is 100, and a draw of 35
			// picks the key whose cumulative range, in enumeration order, contains it. If no range
			// matches, the slide path set below stays chosen.
			float lotValue = UnityEngine.Random.Range(0f, allPercentage);
			var baseValue = 0f;
			Slide.Route[] route = routineParam.slide;
			foreach (Slide.Route[] lotRoutine in lot_param.Keys)
			{
				if (lotValue < baseValue + (float)lot_param[lotRoutine])
				{
					route = lotRoutine;
					break;
				}
				baseValue += (float)lot_param[lotRoutine];
			}
			slide.PlayRandomSE();
			RunAsyncAndBlockedResume(_GoRoutes(route));
			// The facing on top is kept so that it can be restored after a successful reverse
			// climb.
			var directionOnTop = character.Direction;
			yield return null;

			// 降りる
			if (RequestingAbort())
			{
				yield break;
			}

			// 途中で折り返し地点に戻るかどうか
			if (!goReversePath)
			{
				break;
			}
			goReversePath = false;

			// One of the two reverse paths is chosen with equal odds and followed with reverse
			// set.
			Slide.Route[][] routes = new Slide.Route[][]{
				routineParam.reverse,
				routineParam.reverse2
			};
			RunAsyncAndBlockedResume(_GoRoutes(routes[UnityEngine.Random.Range(0, routes.Length)], true));
			yield return null;

			// バック登り成功したら
			if (!reverseSuccess)
			{
				break;
			}
			reverseSuccess = false;
			// After a successful climb back, the character faces as it did on top, reacts, and the
			// loop draws a new descent.
			character.Direction = directionOnTop;
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			// 滑り台降りなおし -> random
		}

		// 滑り台降りるかどうか
		if (!exit)
		{
			character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager));
			yield return null;
			Exit();
			yield return null;
		}

		// Closing reaction with even odds: 0 plays Glad with 3, and 1 plays FarmCare.
		switch (UnityEngine.Random.Range(0, 2))
		{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, 3);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
		}
	}
}
