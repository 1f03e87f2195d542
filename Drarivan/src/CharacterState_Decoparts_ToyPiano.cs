/*
 * Walks the character to a standing spot offset from the piano and plays there while the piano
 * sound loops and the BGM is lowered. Unless an abort is requested, it then sits down, plays on
 * and stands up again. Sound and BGM are restored on both paths before the walk to the exit.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// おもちゃのピアノ: 立って弾いてから座って弾き、出口へ歩いていく
/// </summary>
public class CharacterState_Decoparts_ToyPiano : CharacterState_DecopartsBase
{
	private ToyPiano m_Piano;

	public CharacterState_Decoparts_ToyPiano(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ToyPiano)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Finish frees the piano, stops its sound and brings the BGM back.
		if (m_Piano != null)
		{
			m_Piano.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		ToyPiano.RoutineParam param = (ToyPiano.RoutineParam)param_;
		m_Piano = (ToyPiano)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 standPosition = basePosition + param.middlePoint;
		Vector3 sitPosition = basePosition + param.playPoint;
		Vector3 exitPosition = basePosition + param.exitPoint;
		// The whole play time is split between standing and sitting at the keys.
		float playTime = Random.Range(param.minPlayTime, param.maxPlayTime);
		// Random.value lies between 0 and 1, so standTime never exceeds playTime; e.g. playTime 10
		// and value 0.3 give 3 seconds standing and 7 sitting.
		float standTime = playTime * Random.value;

		KeepGotoNoNormalize(standPosition);
		yield return null;

		playing = true;
		SetLookDirectionLR(sitPosition);
		character.SetBack();
		SoundManager.GetInstance().Play(m_Piano.GetSE(), -1);
		SoundManager.GetInstance().FadeToLowVolumeBGM(1f, null);

		animeManager.PlayLoop(CharaAnime.PianoPause);
		WaitForSecondWithRequestingAbort(standTime);
		yield return null;

		// An abort during the standing phase skips sitting altogether and goes straight to the
		// cleanup below.
		if (!RequestingAbort())
		{
			// The sit starts partway toward the seat; e.g. sitStartTimings 0.5 starts it halfway
			// between the two points.
			Vector3 middle = Vector3.Lerp(standPosition, sitPosition, param.sitStartTimings);
			SetPosition(middle);
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, param.sitTime);
			yield return null;

			animeManager.PlayLoop(CharaAnime.Piano);
			WaitForSecondWithRequestingAbort(playTime - standTime);
			yield return null;

			SetLookDirectionLR(standPosition);
			PlayAnimeAndMoveAsync(CharaAnime.Situp, standPosition, param.sitTime);
			yield return null;
		}
		playing = false;

		SoundManager.GetInstance().StopSE(m_Piano.GetSE());
		SoundManager.GetInstance().FadeToDefaultVolumeBGM(1f, false, null);

		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}
}
