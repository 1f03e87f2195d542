/*
 * Walks a character in from the entry side to a point partway toward the seat, then slides it into
 * the seat over sitTime while the sit-down animation plays. It loops the piano animation and sound
 * for a random time with the game music lowered, and slides back out the same way. It then walks
 * the character to the exit. The shadow is hidden while seated and shown again both at the end of
 * the routine and in OnFinished.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ピアノ: 椅子に座って演奏し、終わったら出口へ歩いていく
/// </summary>
public class CharacterState_Decoparts_Piano : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs, so OnFinished checks it before calling Finish.
	/// </summary>
	private Piano m_Piano;

	public CharacterState_Decoparts_Piano(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Piano)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		// Finish frees the seat, stops the piano sound and brings the BGM back.
		if (m_Piano != null)
		{
			m_Piano.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Piano.RoutineParam param = (Piano.RoutineParam)param_;
		m_Piano = (Piano)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + param.entryPoint;
		Vector3 toPosition = basePosition + param.playPoint;
		Vector3 exitPosition = basePosition + param.exitPoint;
		// sitStartTimings is the fraction of the way from entry point to play point where walking
		// ends: 0.5 with entry at x 0 and play point at x 2 gives x 1.
		Vector3 middle = Vector3.Lerp(fromPosition, toPosition, param.sitStartTimings);

		KeepGotoNoNormalize(middle);
		yield return null;

		SetLookDirectionLR(toPosition);
		character.SetBack();
		animeManager.Play(CharaAnime.Sitdown);
		animeManager.SetActiveShadow(false);
		// t can pass sitTime on the last frame, so the SetPosition after the loop snaps to the
		// exact seat position.
		for (float t = 0f; t < param.sitTime; )
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(middle, toPosition, t / param.sitTime));
			yield return null;
		}
		SetPosition(toPosition);

		// 演奏中はゲーム中BGMを下げてピアノを鳴らす
		playing = true;
		animeManager.PlayLoop(CharaAnime.Piano);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Piano, -1);
		EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM(1f, null);
		WaitForSecondWithRequestingAbort(Random.Range(param.minPlayTime, param.maxPlayTime));
		yield return null;
		playing = false;

		EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Piano);
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(1f, false);

		SetLookDirectionLR(fromPosition);
		animeManager.Play(CharaAnime.Situp);
		for (float t = 0f; t < param.sitTime; )
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middle, t / param.sitTime));
			yield return null;
		}
		SetPosition(middle);
		animeManager.SetActiveShadow(true);

		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}
}
