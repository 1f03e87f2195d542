/*
 * Drives a character through a visit to a mushroom playhouse. The character goes to the entry,
 * waits for the door to open, and crawls in through a threshold point to the middle. It then jumps
 * to a stay point, runs _InnerRoute over the parameter's list of route points, and crawls back out
 * through a separate reverse point. The parameter and the start position are kept in fields, so
 * OnFinished can call Finish with the useFlag and OnDecopartsMoving can put the character back
 * where the routine began. The door is driven through RequestLockAnimation and IsAnimating on the
 * decoration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_AutamnMushroomPlayground : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set by DecopartsRoutine and read by OnFinished and _InnerRoute; while it is null, OnFinished
	/// skips Finish.
	/// </summary>
	AutamnMushroomPlayground.RoutineParam routineParam;
	/// <summary>
	/// Character position captured when the routine starts. Until then it stays at the zero vector,
	/// so a move before the routine has run puts the character at the origin.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_AutamnMushroomPlayground(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AutamnMushroomPlayground)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();

		if (decoparts && routineParam != null)
		{
			AutamnMushroomPlayground decoHouse = ((AutamnMushroomPlayground)decoparts);

			decoHouse.Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		SetPosition(defaultPosition);
		if (decoparts)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// A direct cast, so a parameter of another type throws InvalidCastException here.
		routineParam = (AutamnMushroomPlayground.RoutineParam)param_;

		AutamnMushroomPlayground decoHouse = ((AutamnMushroomPlayground)decoparts);

		defaultPosition = GetPosition();

		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 reversePosition = decoparts.transform.localPosition + routineParam.thresholdReversePoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3 middlePosition = decoparts.transform.localPosition + routineParam.middlePoint;

		GotoRunningLiner(entryPosition, false, true);

		yield return null;

		PlayLoop(CharaAnime.Wait);

		//扉に向く
		SetLookDirection(thresholdPosition);

		yield return new WaitForSeconds(0.5f);

		//扉を開ける
		decoHouse.RequestLockAnimation(true);

		//扉のアニメーションが終わるまで待機
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}

		//家に入る
		SetLookDirection(thresholdPosition);

		animeManager.PlayLoop(CharaAnime.CrawlBack);

		for (float now = 0, limit = routineParam.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			// These lerps run between fixed end points, so each leg is linear and lands exactly on
			// its target on the last frame; every leg uses the same thresholdPointReachTime.
			Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
			SetPosition(position);
			yield return null;
		}

		yield return null;

		//部屋の真ん中に行く
		animeManager.PlayLoop(CharaAnime.CrawlBack);
		for (float now = 0, limit = routineParam.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(thresholdPosition, middlePosition, now / limit);
			SetPosition(position);
			yield return null;
		}

		yield return null;

		SetLookDirection(stayPosition);
		// Jump height comes from the decoration rather than DEFAULT_JUMP_HEIGHT.
		PlayJumpMotionAsync(stayPosition, DEFAULT_JUMP_SPEED, decoHouse.jumpHeight);

		yield return null;

		//扉を閉める
		decoHouse.RequestLockAnimation(false);

		playing = true;

		RunAsyncAndBlockedResume(_InnerRoute(decoHouse, routineParam));

		yield return null;

		// playing covers only the _InnerRoute phase.
		playing = false;

		//真ん中に行く
		SetLookDirection(middlePosition);
		PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, decoHouse.jumpHeight);

		yield return null;

		//部屋から出る
		SetLookDirection(thresholdPosition);
		animeManager.PlayLoop(CharaAnime.CrawlFront);
		for (float now = 0, limit = routineParam.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(middlePosition, reversePosition, now / limit);
			SetPosition(position);
			yield return null;
		}

		yield return null;

		SetLookDirection(entryPosition);
		animeManager.PlayLoop(CharaAnime.CrawlFront);
		for (float now = 0, limit = routineParam.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(reversePosition, entryPosition, now / limit);
			SetPosition(position);
			yield return null;
		}

		yield return null;

		// Requests the door close again after the character is back at the entry point.
		decoHouse.RequestLockAnimation(false);

		// Range gives 0 to 3, but only 0 to 2 have cases, so one visit in four ends with no
		// reaction. Case 2 plays Tumble followed by Surprise.
		switch (UnityEngine.Random.Range(0, 4))
		{
			case 0: PlayAnimeAsync(CharaAnime.Glad); yield return null; break;
			case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break;
			case 2: PlayAnimeAsync(CharaAnime.Tumble); yield return null; PlayAnimeAsync(CharaAnime.Surprise); yield return null; break;
		}

		yield return null;
	}

	/// <summary>
	/// Plays the decoration's tap animation, waits animTime seconds frame by frame, then yields
	/// once more.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		AutamnMushroomPlayground decoHouse = ((AutamnMushroomPlayground)decoparts);

		decoHouse.PlayTapAnimation();
		for (float now = 0, limit = animTime; now < limit; )
		{
			now += Time.deltaTime;
			yield return null;
		}

		WaitForSecondWithRequestingAbort(1.0f);

		yield return null;
	}

	/// <summary>
	/// Entering shows the back and exiting shows the front. The left/right side flips with
	/// objManager.HasTurned and is mirrored between the two cases.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			//部屋に入る時
			character.SetBack();

			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			//部屋を出る時
			character.SetFront();

			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// After animTime seconds, adds a random pause of 0.1 to 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		AutamnMushroomPlayground decoHouse = ((AutamnMushroomPlayground)decoparts);

		decoHouse.PlayAnimation();
		for (float now = 0, limit = animTime; now < limit; )
		{
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	protected IEnumerator _InnerRoute(AutamnMushroomPlayground decoparts, AutamnMushroomPlayground.RoutineParam param)
	{
		//マイキャラアニメーション
		float t = 0.0f;
		// The opening half-sitting pose lasts twenty clip lengths; for example, a 1.5 s clip gives
		// 30 s.
		float firstTime = animeManager.GetAnimeLength(CharaAnime.HalfSitting) * 20f;
		// Faces Back when the decoration is turned and Front otherwise.
		character.Direction = decoparts.IsTurned() ? Character.DIRECTION.Back : Character.DIRECTION.Front;
		animeManager.PlayLoop(CharaAnime.HalfSitting);

		while (t < firstTime)
		{
			t += Time.deltaTime;
			yield return null;
		}

		yield return null;

		// An empty route array skips straight to the end after the opening pose.
		for (int index = 0; index < param.route.Length; index++)
		{
			AutamnMushroomPlayground.ActionRoute routes = param.route[index];

			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = routes.point;

			CharaAnime anime = routes.front ? CharaAnime.ScaleLadder_Wait : CharaAnime.ScaleLadder_Wait_Back;

			SetLookDirection(toPosition);

			animeManager.PlayLoop(anime);

			//合わせて移動
			for (float now = 0, limit = routineParam.thresholdPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(fromPosition, toPosition, now / limit);
				SetPosition(position);
				yield return null;
			}

			yield return null;

			if (routes.action)
			{
				// Only points flagged as actions get a performance. One of four loops is picked
				// once and restarted every ten clip lengths until a random time between minTime
				// and maxTime has passed.
				float totalTime = UnityEngine.Random.Range(routes.minTime, routes.maxTime);

				float n_time = 0;
				float actionTime = 0;
				float interval = 0;

				int type = UnityEngine.Random.Range(0, 4);

				while (n_time < totalTime)
				{
					if (actionTime == 0)
					{
						switch (type)
						{
							case 0:
								interval = animeManager.GetAnimeLength(CharaAnime.Sing) * 10;
								animeManager.PlayLoop(CharaAnime.Sing);
								break;
							case 1:
								interval = animeManager.GetAnimeLength(CharaAnime.DrumNoTool) * 10;
								animeManager.PlayLoop(CharaAnime.DrumNoTool);
								break;
							case 2:
								interval = animeManager.GetAnimeLength(CharaAnime.FishingSuccessWait) * 10;
								animeManager.PlayLoop(CharaAnime.FishingSuccessWait);
								break;
							case 3:
								interval = animeManager.GetAnimeLength(CharaAnime.FishingSuccess) * 10;
								animeManager.PlayLoop(CharaAnime.FishingSuccess);
								break;
						}
					}

					n_time += Time.deltaTime;
					actionTime += Time.deltaTime;

					if (interval < actionTime)
					{
						actionTime = 0;
					}

					yield return null;
				}
			}
		}

		yield return null;
	}
}
