/*
 * Runs a character through a sled ride on a snowy mountain decoration as a small state machine.
 * DecopartsRoutine takes a RoutineParam from the mountain's Assign call and dispatches on
 * currentState. Each sub-routine sets the next state: GO_RIDING_POINT, then RIDING or TUMBLE, then
 * FINISH, then ABORT, which ends the loop and sends the character to the exit point. The sled
 * object in routineParam is moved here alongside the character and kept at +500 on z. OnFinished
 * and OnDecopartsMoving release and reset the sled through the mountain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SnowyMountain : CharacterState_DecopartsBase
{
	private SnowyMountain mountain;

	private SnowyMountain.RoutineParam routineParam;

	/// <summary>
	/// Next step of the ride; written by each sub-routine and read by DecopartsRoutine's loop.
	/// </summary>
	private SnowyMountain.MoveState currentState;

	/// <summary>
	/// Set when the tumble draws the Sit2 pose, which turns the ending into a celebration instead
	/// of an angry or heartbroken reaction.
	/// </summary>
	private bool tumbleSit = false;

	public CharacterState_Decoparts_SnowyMountain(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SnowyMountain)
	{
	}

	public override void OnFinished()
	{
		SetRotate(0f);
		base.OnFinished();
		RestoreShadow();
		if (mountain != null && routineParam != null)
		{
			mountain.ReleaseSled(routineParam);
			mountain.ResetSled(routineParam);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetRotate(0f);
		RestoreShadow();
		// Besides resetting the sled, this calls CanRide with the rider's mask, as _Finish does.
		if (mountain != null && routineParam != null)
		{
			mountain.ResetSled(routineParam);
			mountain.ReleaseSled(routineParam);
			mountain.ResetSledParams(routineParam);
			mountain.CanRide(routineParam.useMask);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		mountain = decoparts.GetComponent<SnowyMountain>();
		// Assign supplies the sled, route points and mask used by every later step.
		routineParam = mountain.Assign(character);
		currentState = SnowyMountain.MoveState.GO_RIDING_POINT;
		while (true)
		{
			switch (currentState)
			{
			case SnowyMountain.MoveState.GO_RIDING_POINT:
				RunAsyncAndBlockedResume(_GoRidingPoint());
				yield return null;
				break;
			case SnowyMountain.MoveState.RIDING:
				RunAsyncAndBlockedResume(_Riding());
				yield return null;
				break;
			case SnowyMountain.MoveState.FINISH:
				RunAsyncAndBlockedResume(_Finish());
				yield return null;
				break;
			case SnowyMountain.MoveState.TUMBLE:
				RunAsyncAndBlockedResume(_Tumble());
				yield return null;
				break;
			// Any other state only waits a frame and checks again.
			default:
				yield return null;
				break;
			}
			if (currentState == SnowyMountain.MoveState.ABORT)
			{
				break;
			}
		}
		// Reached only after _Finish sets ABORT.
		GotoRunningLinerNoNormalize(routineParam.exitPoint, false, 1f, false);
		yield return null;
	}

	private IEnumerator _GoRidingPoint()
	{
		mountain.Acceptable();
		GotoRunningLinerNoNormalize(routineParam.ridePoints.ToArray());
		yield return null;
		SetLookDirection(mountain.GetCenter());
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		// The sled appears below the start point, pushed +500 on z, the same z shift the riding
		// code adds to every sled position.
		routineParam.sled.transform.position = routineParam.startPoint + Vector3.down + new Vector3(0f, 0f, 500f);
		mountain.PlayAppearAnimation(routineParam);
		WaitForSecondWithRequestingAbort(1.5f);
		yield return null;
		// Random.value lies in 0–1, so a tumbleRate of 0.2 rides about 80% of the time and tumbles
		// otherwise. Only the riding branch walks to the start point first.
		if (Random.value > routineParam.tumbleRate)
		{
			GotoWalkLinerNoNormalize(routineParam.startPoint);
			yield return null;
			currentState = SnowyMountain.MoveState.RIDING;
		}
		else
		{
			currentState = SnowyMountain.MoveState.TUMBLE;
		}
		yield return null;
	}

	private IEnumerator _Riding()
	{
		HideShadow();
		// Drawn once per ride so every point with several animations uses the same choice; a Wait
		// pose is lifted by 0.5.
		int animNum = Random.Range(0, 2);
		foreach (SnowyMountain.Route currentPoint in routineParam.slidingPoints)
		{
			Vector3 charaOffset = new Vector3(0f, 0f, -1f);
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = currentPoint.position;
			Vector3 offset = new Vector3(0f, 0f, 500f);
			Vector3 standOffset = new Vector3(0f, 0f, 0f);
			Vector3 slideOffset = new Vector3(0f, -1f, 0f);
			float fromRotate = GetRotate();
			float toRotate = ((!mountain.IsTurned()) ? currentPoint.charaRotate : (-currentPoint.charaRotate));
			float fromBoatRotate = 0f;
			float toBoatRotate = ((!mountain.IsTurned()) ? currentPoint.boatRotate : (-currentPoint.boatRotate));
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ currentPoint.isRight);
			character.SetFrontOrBack(currentPoint.isFront);
			// Used only for single-animation points, where Random.Range(0, 1) always gives 0.
			int animIndex = Random.Range(0, currentPoint.animes.Length);
			if (currentPoint.animes.Length > 1)
			{
				animeManager.PlayLoop(currentPoint.animes[animNum]);
				if (currentPoint.animes[animNum] == CharaAnime.Wait)
				{
					standOffset.y += 0.5f;
				}
			}
			else
			{
				animeManager.PlayLoop(currentPoint.animes[animIndex]);
			}
			mountain.SetSnowSled(routineParam, currentPoint);
			float currentTime = 0f;
			// Segment time is 2D distance over slideSpeed: 10 units at speed 5 give 2 seconds. A
			// zero time skips the loop.
			float time = ((Vector2)(toPosition - fromPosition)).magnitude / currentPoint.slideSpeed;
			while (currentTime < time)
			{
				currentTime += Time.deltaTime;
				float rate = currentTime / time;
				// Sled and character share one rate, so they arrive together; Vector3.Lerp clamps
				// the rate that overshoots 1 on the last frame. The sled's rotation starts from 0
				// on every segment.
				routineParam.sled.transform.position = Vector3.Lerp(fromPosition + offset + slideOffset, toPosition + offset + slideOffset, rate);
				routineParam.sled.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.LerpAngle(fromBoatRotate, toBoatRotate, rate));
				SetPosition(Vector3.Lerp(fromPosition + mountain.RevisionTurn(currentPoint.sitOffset) + standOffset + slideOffset, toPosition + mountain.RevisionTurn(currentPoint.sitOffset) + standOffset + slideOffset, rate));
				SetRotate(Mathf.LerpAngle(fromRotate, toRotate, rate));
				yield return null;
			}
			// Snaps to the point at z -1, dropping the sit, stand and slide offsets used during
			// the lerp.
			SetPosition(toPosition + charaOffset);
		}
		// Restores sled parameters before the reaction animation and the FINISH state.
		mountain.ResetSledParams(routineParam);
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
		currentState = SnowyMountain.MoveState.FINISH;
		yield return null;
	}

	/// <summary>
	/// The sled leaves alone along sledPoints, then the character follows tumblePoints; the ending
	/// depends on whether the Sit2 pose was drawn.
	/// </summary>
	private IEnumerator _Tumble()
	{
		HideShadow();
		// One choice for all multi-animation tumble points.
		int sitSlideAnimIndex = Random.Range(0, 2);
		animeManager.PlayLoop(CharaAnime.Wait);
		foreach (SnowyMountain.Route currentPoint in routineParam.sledPoints)
		{
			// Subtracting 500 from z puts the sled's start in the same space as the route points,
			// so the distance and the +500 re-added in the lerp match.
			Vector3 fromPosition = routineParam.sled.transform.position + new Vector3(0f, 0f, -500f);
			Vector3 toPosition = currentPoint.position;
			Vector3 offset = new Vector3(0f, 0f, 500f);
			float fromBoatRotate = 0f;
			float toBoatRotate = ((!mountain.IsTurned()) ? currentPoint.boatRotate : (-currentPoint.boatRotate));
			mountain.SetSnowSled(routineParam, currentPoint);
			float currentTime = 0f;
			float time = ((Vector2)(toPosition - fromPosition)).magnitude / currentPoint.slideSpeed;
			while (currentTime < time)
			{
				currentTime += Time.deltaTime;
				float rate = currentTime / time;
				routineParam.sled.transform.position = Vector3.Lerp(fromPosition + offset, toPosition + offset, rate);
				routineParam.sled.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.LerpAngle(fromBoatRotate, toBoatRotate, rate));
				yield return null;
			}
		}
		yield return null;
		foreach (SnowyMountain.Route currentPoint in routineParam.tumblePoints)
		{
			Vector3 charaOffset = new Vector3(0f, 0f, -1f);
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = currentPoint.position;
			float fromRotate = GetRotate();
			float toRotate = ((!mountain.IsTurned()) ? currentPoint.charaRotate : (-currentPoint.charaRotate));
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ currentPoint.isRight);
			character.SetFrontOrBack(currentPoint.isFront);
			int animIndex = Random.Range(0, currentPoint.animes.Length);
			if (currentPoint.animes.Length > 1)
			{
				animeManager.PlayLoop(currentPoint.animes[sitSlideAnimIndex]);
				if (currentPoint.animes[sitSlideAnimIndex] == CharaAnime.Sit2)
				{
					tumbleSit = true;
				}
			}
			else
			{
				animeManager.PlayLoop(currentPoint.animes[animIndex]);
			}
			float currentTime = 0f;
			float time = ((Vector2)(toPosition - fromPosition)).magnitude / currentPoint.slideSpeed;
			while (currentTime < time)
			{
				currentTime += Time.deltaTime;
				float rate = currentTime / time;
				SetPosition(Vector3.Lerp(fromPosition + mountain.RevisionTurn(currentPoint.sitOffset), toPosition + mountain.RevisionTurn(currentPoint.sitOffset), rate));
				SetRotate(Mathf.LerpAngle(fromRotate, toRotate, rate));
				yield return null;
			}
			SetPosition(toPosition + charaOffset);
		}
		mountain.ResetSledParams(routineParam);
		// A Sit2 landing gives an even draw between Glad and FarmCare; otherwise an angry or
		// heartbroken reaction plays.
		if (tumbleSit)
		{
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
		else
		{
			PlayAngryOrHeartBrokenAnimeAsync();
		}
		yield return null;
		currentState = SnowyMountain.MoveState.FINISH;
		yield return null;
	}

	/// <summary>
	/// Reopens riding for the rider's mask and sets ABORT so the main loop exits.
	/// </summary>
	private IEnumerator _Finish()
	{
		mountain.CanRide(routineParam.useMask);
		currentState = SnowyMountain.MoveState.ABORT;
		yield return null;
	}
}
