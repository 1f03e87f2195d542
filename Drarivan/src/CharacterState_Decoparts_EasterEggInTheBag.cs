/*
 * Runs one character's visit to the bag decoration. It jumps to an entry point, then walks or
 * tumbles along the route into the bag, sleeps for a random time and walks out to the exit point.
 * DecopartsRoutine stores its parameters in m_Param, and OnFinished passes their entry index to
 * the bag's Finish.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 袋の中のイースターエッグ: 経路を通って袋に入り、寝て、出口から出る
/// </summary>
public class CharacterState_Decoparts_EasterEggInTheBag : CharacterState_DecopartsBase
{
	private EasterEggInTheBag.RoutineParam m_Param;

	public CharacterState_Decoparts_EasterEggInTheBag(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_EasterEggInTheBag)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// m_Param is set on the routine's first line, so a state that ends before the routine
		// starts leaves the bag untouched.
		if (decoparts != null && m_Param != null)
		{
			((EasterEggInTheBag)decoparts).Finish(m_Param.entryIndex);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (EasterEggInTheBag.RoutineParam)param_;
		// The points come already turned, so only the bag's position is added.
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3[] route = m_Param.actionPoint.ConvertAll(p => basePosition + p).ToArray();

		KeepGotoNoNormalize(basePosition + m_Param.entryPoint);
		yield return null;

		// 0: 端っこから歩いて入る, 1: 寝返りをうって転がり込む
		if (m_Param.entryIndex == 0)
		{
			GotoWalkLinerNoNormalize(route);
		}
		else
		{
			GotoTumbleLiner(route, false);
		}
		yield return null;

		SetDirection(Random.value < 0.5f);
		playing = true;
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;
		PlaySleepingAnimeWithRequestingAbort(Random.Range(m_Param.sleepMinTime, m_Param.sleepMaxTime));
		yield return null;
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		playing = false;

		GotoWalkLinerNoNormalize(basePosition + m_Param.exitPoint);
		yield return null;
	}
}
