/*
 * Runs a character through one use of a sleigh chair decoration. After a short wait the character
 * is placed at the threshold point and jumps to the landing point. It then slides to the stay
 * point while sitting down, sits for a random time, jumps back out and may play a closing
 * reaction. Every point is an offset in the routine parameter added to the sleigh's local
 * position. DecopartsRoutine stores the parameter and the character's starting position in fields,
 * and OnFinished and OnDecopartsMoving later read them to release the sleigh and put the character
 * back.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SleighChair : CharacterState_DecopartsBase
{
	SleighChair.RoutineParam routineParam = null;
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_SleighChair(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SleighChair)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// The sleigh is released only when the routine has stored its parameter. The shadow is
		// turned back on whenever a decoparts is set.
		if (decoparts != null)
		{
			if (routineParam != null)
			{
				SleighChair sled = (SleighChair)decoparts;
				sled.Finish(routineParam.useFlag);
			}

			animeManager.SetActiveShadow(true);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Returns the character to the position captured when the routine began, then resets the
		// decoparts' scale and rotation before the base move runs.
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SleighChair.RoutineParam)param_;
		SleighChair sleigh = (SleighChair)decoparts;

		// Captured here so that a later move of the decoparts can put the character back at this
		// spot.
		defaultPosition = GetPosition();
		Vector3 baseCharaPos = sleigh.transform.localPosition;
		Vector3 entryPosition = baseCharaPos + routineParam.entryPoint;
		Vector3 thresholdPosition = baseCharaPos + routineParam.thresholdPoint;
		Vector3 landingPosition = baseCharaPos + routineParam.landingPoint;
		Vector3 stayPosition = baseCharaPos + routineParam.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		SetPosition(thresholdPosition);
		SetLookDirection(stayPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;

		animeManager.SetActiveShadow(true);
		playing = true;
		// A turned decoparts makes the character face left; otherwise it faces right.
		character.Direction = !decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		animeManager.Play(CharaAnime.Sitdown);
		float sittingTime = 0.3f;
		// Moves linearly from the landing point to the stay point over 0.3 s. For example, at t =
		// 0.15 the character is halfway.
		for (float t = 0f; t < sittingTime; t += Time.deltaTime)
		{
			SetPosition(Vector3.Lerp(landingPosition, stayPosition, t / sittingTime));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;

		playing = false;
		SetLookDirection(entryPosition);
		SetPosition(landingPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(thresholdPosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;
		SetPosition(entryPosition);
		animeManager.SetActiveShadow(true);

		// The draw gives 0 to 3, and a 3 matches no case, so one draw in four ends with no
		// reaction.
		switch (UnityEngine.Random.Range(0, 4))
		{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}
	}

	/// <summary>
	/// When entering, sets the character to face back, on the left if the object has turned and on
	/// the right if not. The other branch pairs front with the opposite side.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
				character.SetLeft();
			else
				character.SetRight();
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
				character.SetRight();
			else
				character.SetLeft();
		}
	}
}
