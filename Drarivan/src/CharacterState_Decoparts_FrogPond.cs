/*
 * Runs a character's visit to the frog pond, with points given as offsets from the pond's local
 * position. The character runs to the watching point and faces the look point. It then sits and
 * watches, or stands and watches, for watchTime seconds, and finally walks to the exit point.
 * routineParam is kept so that OnFinished and OnDecopartsMoving can pass useFlag to the pond's
 * Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_FrogPond : CharacterState_DecopartsBase
{
	FrogPond.RoutineParam routineParam;
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_FrogPond (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FrogPond)
	{
	}

	public override void OnFinished ()
	{
		base.OnFinished ();
		if (decoparts != null && routineParam != null) {
			((FrogPond)decoparts).Finish (routineParam.useFlag);
		}
	}

	/// <summary>
	/// Besides running the base moving routine, restores the shadow, clears playing and finishes
	/// the pond if the routine had already started.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		RestoreShadow();

		playing = false;
		if (decoparts != null && routineParam != null) {
			((FrogPond)decoparts).Finish (routineParam.useFlag);
		}

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		routineParam = (FrogPond.RoutineParam)param_;
		defaultPosition = GetPosition();

		Vector3 watchingPoint = decoparts.transform.localPosition + routineParam.watchingPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		Vector3 lookPosition = decoparts.transform.localPosition + routineParam.lookPoint;
		FrogPond.ActionType actionType = routineParam.actionType;
		float watchTime = routineParam.watchTime;

		GotoRunningLinerNoNormalize(watchingPoint, false);
		yield return null;

		animeManager.Play(CharaAnime.Wait);
		SetLookDirection(lookPosition);
		yield return null;

		if (actionType == FrogPond.ActionType.Sit) {

			WaitForSecond (0.5f);
			yield return null;

			// The shadow stays hidden while seated and is restored after standing up.
			HideShadow ();

			// Sitting lowers the character by 0.5 in y. Sitdown2 moves it halfway (−0.25), Sit2
			// moves it to the full offset, Situp2 brings it back to −0.15, and Wait returns it to
			// the watching point.
			Vector3 sitOffset = new Vector3 (0,-0.5f,0);
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, Vector3.Lerp(watchingPoint, watchingPoint + sitOffset, 0.5f),0.3f);
			yield return null;

			PlayAnimeAndMoveAsync(CharaAnime.Sit2, watchingPoint + sitOffset, 0.3f );
			yield return null;

			PlayLoop(CharaAnime.Sit2);
			float diffTime = 0f;
			while (diffTime < watchTime) {
				diffTime += Time.deltaTime;
				yield return null;
			}

			PlayAnimeAndMoveAsync(CharaAnime.Situp2, Vector3.Lerp(watchingPoint, watchingPoint + sitOffset, 0.3f), 0.4f);
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.Wait, watchingPoint, 0.2f );
			yield return null;

			RestoreShadow();

			WaitForSecond (0.5f);
			yield return null;
		}
		else
		{
			WaitForSecond (0.5f);
			PlayLoop(CharaAnime.Wait);
			yield return null;
			float diffTime = 0f;
			// While standing, GladMute2 plays after a random 1.5 to 3 seconds, then the wait loop
			// resumes and a new delay is drawn. The overall watchTime counter keeps running the
			// whole time.
			float gladTime = UnityEngine.Random.Range(1.5f, 3f);
			float gladDiffTime = 0f;
			while (diffTime < watchTime) {
				if (gladDiffTime >= gladTime) {
					PlayAnimeAsync(CharaAnime.GladMute2);
					yield return null;
					PlayLoop(CharaAnime.Wait);
					gladTime = UnityEngine.Random.Range(1.5f, 3f);
					gladDiffTime = 0f;
				}
				gladDiffTime +=Time.deltaTime;
				diffTime += Time.deltaTime;
				yield return null;
			}


			WaitForSecond (0.5f);
			yield return null;
		}

		GotoWalkLinerNoNormalize (exitPosition);
		playing = true;
		yield return null;

	}
}
