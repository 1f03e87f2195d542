/*
 * Runs a character's visit to the frog fountain, with every point given as an offset from the
 * decoration's local position. The character first goes to the middle point. With splash set, it
 * jumps to the action point, sits while the fountain plays its water and splash animations,
 * reacts, and jumps back. Without splash, it walks to the action point and sings for a random
 * time. Both paths end by walking to the entry point, and OnFinished passes useMask to the
 * fountain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_FrogFountain : CharacterState_DecopartsBase
{
	FrogFountain.RoutineParam routineParam;

	public CharacterState_Decoparts_FrogFountain (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FrogFountain)
	{
	}

	public override void OnFinished ()
	{
		base.OnFinished ();
		if (decoparts != null && routineParam != null) {
			((FrogFountain)decoparts).Finish (routineParam.useMask);
		}
	}

	/// <summary>
	/// Resets the fountain's scale and rotation and stops its animation, then turns the shadow back
	/// on.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		if (decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((FrogFountain)decoparts).StopAnimation();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		routineParam = (FrogFountain.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;

		var fountain = decoparts.GetComponent<FrogFountain>();

		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetDirection(false);

		if (routineParam.splash) {
			playing = true;
			SetLookDirection(toPosition);
			PlayJumpMotionAsync(toPosition);
			yield return null;

			fountain.PlayWaterAnimation();
			fountain.PlaySplashAnimation();

			// Sitting always faces front; left or right depends on whether the action point lies
			// right of the entry point.
			var sitDirection = (((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front);
			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, basePosition + routineParam.sitPoint, -1);
			yield return null;

			// The character stays seated until the fountain's sprite animation ends.
			while (fountain.IsPlaySpriteAnimation()) {
				yield return null;
			}

			fountain.StopAnimation();

			PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, -1);
			yield return null;

			SetPosition(toPosition);

			// Range(0, 10) gives 0 to 9: 0–1 play FarmCare, 2–3 play GladMute, and 4–9 play
			// Surprise, a 20/20/60 split.
			switch(UnityEngine.Random.Range(0, 10))
			{
			case 0:
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				break;
			case 2:
			case 3:
				PlayAnimeAsync(CharaAnime.GladMute, 3);
				break;
			default:
				PlayAnimeAsync(CharaAnime.Surprise);
				break;
			}

			yield return null;

			SetLookDirection(middlePosition);
			PlayJumpMotionAsync(middlePosition);
			yield return null;

			playing = false;
		} else {
			SetLookDirection(toPosition);
			KeepGotoNoNormalize(toPosition);
			yield return null;

			animeManager.PlayLoop(CharaAnime.Sing);
			// Singing lasts a random time between the minimum and maximum action times, and an
			// abort request can cut it short.
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
			yield return null;
		}


		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
