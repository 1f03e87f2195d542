/*
 * Sits a character on a sofa decoration and gets them back up. It walks to a point between the
 * entry and action points, slides onto the seat while the sit-down animation plays, and sits for a
 * random time. It then reverses the motion and walks back to the entry point. OnFinished calls the
 * sofa's Finish with the use flag only after the routine has stored its parameters.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Sofa : CharacterState_DecopartsBase
{
	private Sofa.RoutineParam m_routineParam = null;

	public CharacterState_Decoparts_Sofa(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Sofa)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_routineParam != null)
		{
			((Sofa)decoparts).Finish(m_routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Sofa sofa = decoparts.GetComponent<Sofa>();
		m_routineParam = (Sofa.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + m_routineParam.entryPoint;
		Vector3 toPosition = basePosition + m_routineParam.actionPoint;
		// actionStartTiming is the fraction of the way from entry to seat; 0.5 means halfway.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, m_routineParam.actionStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		Character.DIRECTION sitDirection;
		// A seat to the right of the entry gives Left; Front is then OR-ed in as a flag.
		if (fromPosition.x < toPosition.x)
		{
			sitDirection = Character.DIRECTION.Left;
		}
		else
		{
			sitDirection = Character.DIRECTION.Right;
		}
		sitDirection |= Character.DIRECTION.Front;
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.Sitdown);
		float time = m_routineParam.actionTime;
		sofa.PlayFluffySE();
		float currentTime = 0f;
		// Time-based slide onto the seat. A zero actionTime skips the loop, and the SetPosition
		// below still places the character.
		while (currentTime < time)
		{
			currentTime += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, currentTime / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit);
		SetPosition(toPosition);
		// Sit length is a random value between minSitTime and maxSitTime.
		WaitForSecondWithRequestingAbort(Random.Range(m_routineParam.minSitTime, m_routineParam.maxSitTime));
		yield return null;
		SetLookDirectionLR(fromPosition, false);
		animeManager.Play(CharaAnime.Situp);
		currentTime = 0f;
		time = m_routineParam.situpTime;
		while (currentTime < time)
		{
			currentTime += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, currentTime / time));
			yield return null;
		}
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
