/*
 * Seats a character on a school chair. The character walks to a middle point and slides onto the
 * chair over sitdownTime. It sits for actionTime, slides back over situpTime, then walks to the
 * exit point. All points are offsets from the chair's local position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Decoparts as the charactor of sitdown on a chair
 */
public class CharacterState_Decoparts_SchoolChairBack : CharacterState_DecopartsBase
{
	SchoolChairBack.RoutineParam routineParam;

	public CharacterState_Decoparts_SchoolChairBack(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SchoolChairBack)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished ();

		if (decoparts != null)
		{
			((SchoolChairBack)decoparts).Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		routineParam = (SchoolChairBack.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 middlePosition = basePosition+routineParam.middlePoint;
		Vector3 exitPosition = basePosition+routineParam.exitPoint;

		KeepGotoNoNormalize(middlePosition);

		yield return null;

		SetLookDirection(fromPosition);

		// 座る準備の動作
		animeManager.PlayLoop(CharaAnime.Sitdown2);

		// 椅子の位置へ移動
		for (float t = 0; t < routineParam.sitdownTime; )
		{
			t += Time.deltaTime;
			// Vector3.Lerp clamps, so when t passes sitdownTime on the last frame the character
			// stops exactly on the chair; if sitdownTime is 0 the loop does not run.
			SetPosition(Vector3.Lerp (middlePosition, toPosition, t / routineParam.sitdownTime));
			yield return null;
		}

		// 座っているモーション開始
		animeManager.PlayLoop(CharaAnime.Sit2);
		SetLookDirection(fromPosition);
		WaitForSecondWithRequestingAbort (routineParam.actionTime);

		yield return null;

		// 元の位置へ移動
		SetLookDirection(fromPosition);
		animeManager.PlayLoop(CharaAnime.Sitdown2);
		for (float t = 0; t < routineParam.situpTime; )
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp (toPosition, middlePosition, t / routineParam.situpTime));
			yield return null;
		}
			
		// Snaps to the middle point so the walk to the exit starts from an exact position.
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(exitPosition, null);

		yield return null;
	}
}
