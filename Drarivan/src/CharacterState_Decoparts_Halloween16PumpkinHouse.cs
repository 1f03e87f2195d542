/*
 * Sends a character into a pumpkin house, seats it for a random number of decoration animations,
 * and walks it back out. All points come from the routine parameter as offsets from the
 * decoration's local position. The character runs threshold, stay point and seat on the way in,
 * and the same points in reverse on the way out. The position where the routine started is stored
 * in a field. OnDecopartsMoving returns the character there if the decoration is moved mid-visit.
 * The `playing` flag is set only while the character is seated.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Halloween16PumpkinHouse : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Halloween16PumpkinHouse(
		Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Halloween16PumpkinHouse)
	{

	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if(m_Deco != null)
		{
			m_Deco.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(m_DefaultPosition);
		if(decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = (Halloween16PumpkinHouse)decoparts;
		m_Param = (Halloween16PumpkinHouse.RoutineParam)param_;

		m_DefaultPosition = GetPosition();

		Vector3 entryPosition = decoparts.transform.localPosition + m_Param.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + m_Param.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + m_Param.stayPoint;
		Vector3 sitPosition = decoparts.transform.localPosition + m_Param.sitPoint;
		Vector3 sitLookPosition = decoparts.transform.localPosition + m_Param.sitLookPoint;

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;

		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;

		playing = true;

		SetLookDirection(sitLookPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, sitPosition);
		yield return null;

		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime));
		yield return null;

		// Integer Random.Range excludes its maximum, so the count runs from minStayCount to
		// maxStayCount - 1. The loop also stops early once an abort is requested.
		for(int stayCount = UnityEngine.Random.Range(m_Param.minStayCount,m_Param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime));
			yield return null;
		}

		PlayAnimeAndMoveAsync(CharaAnime.Situp2, stayPosition);
		yield return null;

		playing = false;

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;

		GotoRunningLinerNoNormalize(entryPosition);
		yield return null;
		// Values 0 to 2 pick a closing emote, and 3 falls to default, so one visit in four ends
		// with no emote.
		switch(UnityEngine.Random.Range(0,4))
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
			default:
				break;
		}
	}

	/// <summary>
	/// The first stay plays the tap animation, counts frame time up to animTime, and then waits one
	/// second, a wait that an abort can cut short.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		Halloween16PumpkinHouse decoHouse = (Halloween16PumpkinHouse)decoparts;
		float now = 0.0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while(now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}

	/// <summary>
	/// Later stays play the normal animation for animTime and then pause a random 0.1 to 0.5
	/// seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		Halloween16PumpkinHouse decoHouse = (Halloween16PumpkinHouse)decoparts;
		float now = 0.0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while(now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}
	
	Halloween16PumpkinHouse.RoutineParam m_Param;
	Halloween16PumpkinHouse m_Deco;
	Vector3 m_DefaultPosition = Vector3.zero;
}
