/*
 * Runs one character's turn at a decoration table with two dishes. In eat mode the character walks
 * to the eat point and eats bite by bite. Otherwise it waits at a stay point, watching the dish
 * chosen by nextIndex. If that dish frees up, it takes over the eat seat. If the dish is still
 * taken when time runs out, it gets angry, and in any other case it just waits. Either way it ends
 * by walking back to the entry point. m_UseMask follows whichever seat is held, so OnFinished
 * releases the right one.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// チャーシューのテーブル: 食べる席の子は料理を食べ、物欲しそうな席の子は空くのを待って食べるか怒る
/// </summary>
public class CharacterState_Decoparts_EatBesideTable : CharacterState_DecopartsBase
{
	private EatBesideTable m_Table;
	private EatBesideTable.RoutineParam m_Param;
	// The seat bit this character holds now; it moves to the eat seat when a waiting one gets to
	// eat.
	private int m_UseMask;

	public CharacterState_Decoparts_EatBesideTable(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_EatBesideTable)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Table != null && m_Param != null)
		{
			m_Table.Finish(m_UseMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (EatBesideTable.RoutineParam)param_;
		m_Table = (EatBesideTable)decoparts;
		m_UseMask = m_Param.useMask;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 eatPosition = basePosition + m_Param.eatPoint;

		if (m_Param.isEatMode)
		{
			RunAsyncAndBlockedResume(_Eat(eatPosition));
			yield return null;
		}
		else
		{
			Vector3 stayPosition = basePosition + m_Param.stayPoint;
			KeepGotoNoNormalize(stayPosition);
			yield return null;

			SetLookDirectionLR(basePosition);
			animeManager.PlayLoop(CharaAnime.Wait);
			// 物欲しそうに見ている間に食べている子がいなくなれば、その席に移って食べる
			float waitTime = Random.Range(m_Param.minEatInterval, m_Param.maxEatInterval) * (m_Param.food != null ? m_Param.food.EatAnimNames.Length : 1);
			while (_IsEaten(m_Param.nextIndex) && waitTime > 0f && !RequestingAbort())
			{
				waitTime -= Time.deltaTime;
				yield return null;
			}

			if (m_Param.isWaitAndEatMode && !_IsEaten(m_Param.nextIndex) && !RequestingAbort())
			{
				// The table swaps the held bit before m_UseMask is updated, so an OnFinished after
				// this point releases the eat seat, not the stay seat.
				m_Table.ChangeUseMask(m_UseMask, m_Param.nextUseMask);
				m_UseMask = m_Param.nextUseMask;
				RunAsyncAndBlockedResume(_Eat(eatPosition));
				yield return null;
			}
			else if (_IsEaten(m_Param.nextIndex))
			{
				// 先に食べられていたら怒る
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
			}
		}

		GotoWalkLinerNoNormalize(entryPosition);
		yield return null;
	}

	private bool _IsEaten(int eatIndex)
	{
		// Any index other than 0 checks the second dish.
		return (eatIndex == 0) ? m_Table.IsMeat0Eaten() : m_Table.IsMeat1Eaten();
	}

	private IEnumerator _Eat(Vector3 eatPosition)
	{
		EatBesideTable.Food food = m_Param.food;
		KeepGotoNoNormalize(eatPosition);
		yield return null;

		SetLookDirectionLR(decoparts.transform.localPosition);
		playing = true;
		food.animation.Play(food.AppearAnimName);
		if (food.shadow != null) food.shadow.SetActive(true);

		// 一口ずつ食べる
		foreach (string eatAnimName in food.EatAnimNames)
		{
			// An abort skips the remaining bites. The vanish animation and shadow hiding still
			// run, and the character plays Wait instead of GladMute at the end.
			if (RequestingAbort()) break;
			food.animation.Play(eatAnimName);
			PlayAnimeAsync(CharaAnime.EatFood);
			yield return null;

			PlayLoop(CharaAnime.EatFoodWait);
			WaitForSecondWithRequestingAbort(Random.Range(m_Param.minEatInterval, m_Param.maxEatInterval));
			yield return null;
		}

		food.animation.Play(food.VanishAnimName);
		if (food.shadow != null) food.shadow.SetActive(false);
		playing = false;

		PlayAnimeAsync(RequestingAbort() ? CharaAnime.Wait : CharaAnime.GladMute);
		yield return null;
	}
}
