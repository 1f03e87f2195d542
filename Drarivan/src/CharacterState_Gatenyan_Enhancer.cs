/*
 * Animates a character attached to a facility enhancer, reading the FacilityEnhancer and
 * ObjectManager from its parent. It hammers first, then loops: it draws a different action at
 * random, walks via TurnPosition when switching between the hammer spot and the farm-care spot,
 * and runs the action. Each action holds for random times bounded by the enhancer's min and max
 * settings. When the parent object stops being fixed, the interrupt parks the character idle at
 * the hammer position and switches to Gatenyan_Enhancer_Moving.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Gatenyan_Enhancer : CharacterStateBase
{
	/// <summary>
	/// MAX is never drawn, because the lottery only draws values 0 to 2.
	/// </summary>
	private enum ActionType
	{
		HAMMER,
		FARMCARE,
		SIT,
		MAX
	}

	private FacilityEnhancer m_Enhancer;

	private ObjectManager m_ObjManager;

	private ActionType m_BeforeActionType;

	private ActionType m_NowActionType;

	public CharacterState_Gatenyan_Enhancer(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Gatenyan_Enhancer, CharacterStateType.Free)
	{
		// Both components must be on the parent; they are fetched once here.
		m_Enhancer = chara.transform.parent.GetComponent<FacilityEnhancer>();
		m_ObjManager = chara.transform.parent.GetComponent<ObjectManager>();
		RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
	}

	private bool IsDecopartsMoving()
	{
		return !m_ObjManager.IsFixed();
	}

	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetLookDirection(m_Enhancer.Left);
		SetPosition(m_Enhancer.HammerPosition);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		ChangeState(CharacterState.Gatenyan_Enhancer_Moving);
		yield return null;
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_NowActionType = ActionType.HAMMER;
		RunAsyncAndBlockedResume(_HammerAction());
		yield return null;
		while (true)
		{
			m_BeforeActionType = m_NowActionType;
			m_NowActionType = LotNextActionType(m_BeforeActionType);
			switch (m_NowActionType)
			{
			case ActionType.HAMMER:
				// The walk happens only when leaving the other spot. FARMCARE and SIT both start
				// from FarmCarePosition, and sitting ends back there, so switching between those
				// two needs no walk.
				if (m_BeforeActionType == ActionType.FARMCARE || m_BeforeActionType == ActionType.SIT)
				{
					RunAsyncAndBlockedResume(_ToHammerPosition());
					yield return null;
				}
				RunAsyncAndBlockedResume(_HammerAction());
				break;
			case ActionType.FARMCARE:
				if (m_BeforeActionType == ActionType.HAMMER)
				{
					RunAsyncAndBlockedResume(_ToFarmCarePosition());
					yield return null;
				}
				RunAsyncAndBlockedResume(_FarmCareAction());
				break;
			case ActionType.SIT:
				if (m_BeforeActionType == ActionType.HAMMER)
				{
					RunAsyncAndBlockedResume(_ToSitPosition());
					yield return null;
				}
				RunAsyncAndBlockedResume(_SitAction());
				break;
			}
			yield return null;
		}
	}

	private ActionType LotNextActionType(ActionType now)
	{
		while (true)
		{
			// The integer range draws 0, 1 or 2 and draws again on a repeat, so each of the two
			// other actions comes out with equal chance.
			ActionType next = (ActionType)Random.Range(0, 3);
			if (next != now)
			{
				return next;
			}
		}
	}

	private IEnumerator _ToHammerPosition()
	{
		GotoWalkLinerNoNormalize(m_Enhancer.TurnPosition, null, 1f);
		yield return null;
		GotoWalkLinerNoNormalize(m_Enhancer.HammerPosition, null, 1f);
		yield return null;
	}

	private IEnumerator _ToFarmCarePosition()
	{
		GotoWalkLinerNoNormalize(m_Enhancer.TurnPosition, null, 1f);
		yield return null;
		GotoWalkLinerNoNormalize(m_Enhancer.FarmCarePosition, null, 1f);
		yield return null;
	}

	private IEnumerator _ToSitPosition()
	{
		GotoWalkLinerNoNormalize(m_Enhancer.TurnPosition, null, 1f);
		yield return null;
		// The route ends at FarmCarePosition because the sit-down animation moves the character
		// from there to the chair.
		GotoWalkLinerNoNormalize(m_Enhancer.FarmCarePosition, null, 1f);
		yield return null;
	}

	private IEnumerator _HammerAction()
	{
		SetLookDirection(m_Enhancer.Left);
		SetPosition(m_Enhancer.HammerPosition);
		animeManager.PlayLoop(CharaAnime.Hammer);
		yield return null;
		// The timer sums Time.deltaTime each frame until it reaches a random length between the
		// enhancer's hammer min and max.
		float nowTime2 = 0f;
		float maxTime2 = Random.Range(m_Enhancer.m_HammerMinTime, m_Enhancer.m_HammerMaxTime);
		while (nowTime2 < maxTime2)
		{
			nowTime2 += Time.deltaTime;
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		nowTime2 = 0f;
		maxTime2 = Random.Range(m_Enhancer.m_NextActionWaitMinTime, m_Enhancer.m_NextActionWaitMaxTime);
		while (nowTime2 < maxTime2)
		{
			nowTime2 += Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator _FarmCareAction()
	{
		SetLookDirection(m_Enhancer.Left);
		PlayAnimeAsync(CharaAnime.FarmCare, 1);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		float nowTime = 0f;
		float maxTime = Random.Range(m_Enhancer.m_NextActionWaitMinTime, m_Enhancer.m_NextActionWaitMaxTime);
		while (nowTime < maxTime)
		{
			nowTime += Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator _SitAction()
	{
		SetLookDirection(m_Enhancer.Right);
		// Sitting down moves the character to the chair over exactly the animation's length;
		// standing up moves it back to FarmCarePosition the same way.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_Enhancer.SitChairPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		yield return null;
		float nowTime = 0f;
		float maxTime = Random.Range(m_Enhancer.m_SitMinTime, m_Enhancer.m_SitMaxTime);
		while (nowTime < maxTime)
		{
			nowTime += Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Enhancer.FarmCarePosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		nowTime = 0f;
		maxTime = Random.Range(m_Enhancer.m_NextActionWaitMinTime, m_Enhancer.m_NextActionWaitMaxTime);
		while (nowTime < maxTime)
		{
			nowTime += Time.deltaTime;
			yield return null;
		}
	}
}
