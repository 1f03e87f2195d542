/*
 * Runs a character's work visit to the rascal event house. The constructor reads the
 * EventBreedManager, its ObjectManager and the house from the GameObject passed as param. When the
 * house state is LEVEL1, LEVEL2 or LEVEL3, it also registers two interrupts: one that plays
 * GladAndQuitRoutine once _IsCompleted holds, and one that reacts when the decoration is no longer
 * fixed. Routine dispatches on m_ActionType to blocking action coroutines that write the next
 * action back, with no time limit. m_DecoMove and m_WaitFlag carry state between the moving
 * interrupt and the wait coroutine.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedRascal_Work : CharacterStateBase
{
	private RascalEventHouse m_Decoparts;

	private EventBreedManager m_EventBreed;

	private RascalEventHouse.RoutineParam m_Param;

	private ObjectManager m_ObjManager;

	private RascalEventHouse.ACTION_TYPE m_ActionType;

	/// <summary>
	/// Starts true so the first Routine pass makes the approach; _OnDecopartsMoving sets it again
	/// and the wait loop clears it.
	/// </summary>
	private bool m_DecoMove = true;

	private bool m_Playing;

	/// <summary>
	/// Becomes true once the character first reaches the wait position and is not cleared
	/// afterwards. _OnDecopartsMoving uses it to snap back to that position instead of restarting
	/// through the Init state.
	/// </summary>
	private bool m_WaitFlag;

	public CharacterState_EventBreedRascal_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedRascal_Work, CharacterStateType.Work)
	{
		// param must be a non-null GameObject; the house and ObjectManager are read from the same
		// object as the EventBreedManager.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		m_DecoMove = true;
		m_WaitFlag = false;
		m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		if (m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<RascalEventHouse>();
		}
		RascalEventUtil.STATE rascalHouseState = RascalEventUtil.GetRascalHouseState();
		// Interrupts are registered only for these three states; in any other state neither the
		// completion check nor the moving check is installed.
		if (rascalHouseState == RascalEventUtil.STATE.LEVEL1 || rascalHouseState == RascalEventUtil.STATE.LEVEL2 || rascalHouseState == RascalEventUtil.STATE.LEVEL3)
		{
			RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
			RegisterInterrupt(_DecopartsIsMoving, _OnDecopartsMoving);
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	/// <summary>
	/// Reports movement only while an ObjectManager exists and is not fixed.
	/// </summary>
	private bool _DecopartsIsMoving()
	{
		if (m_ObjManager == null)
		{
			return false;
		}
		return !m_ObjManager.IsFixed();
	}

	private IEnumerator _OnDecopartsMoving()
	{
		RestoreShadow();
		// At LEVEL1, moving the decoration ends the visit: the position is normalized, the
		// last-use time recorded and the state quit. In any other state the character either snaps
		// to the wait position or, if it never reached it, restarts through Init, and m_DecoMove
		// is raised for Routine.
		RascalEventUtil.STATE rascalHouseState = RascalEventUtil.GetRascalHouseState();
		if (rascalHouseState == RascalEventUtil.STATE.LEVEL1)
		{
			SetPosition(NormalizePosition(GetPosition()));
			if (m_Playing)
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
		}
		else
		{
			if (m_WaitFlag)
			{
				SetPosition(m_Decoparts.GetWaitPosition());
				if (m_Decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Left;
				}
				else
				{
					character.Direction = Character.DIRECTION.Right;
				}
				character.SetFront();
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
			}
			else
			{
				SetPosition(NormalizePosition(GetPosition()));
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
				// Init hands straight back to EventBreedRascal_Work with the same GameObject.
				ChangeState(CharacterState.EventBreedRascal_Init, m_EventBreed.gameObject);
				yield return null;
			}
			m_DecoMove = true;
			yield return null;
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			// m_DecoMove takes priority over m_ActionType. The wait coroutine with flag true makes
			// the approach, then finds m_DecoMove still set on its first loop check, clears it and
			// returns, so the next pass dispatches the action.
			if (m_DecoMove)
			{
				RunAsyncAndBlockedResume(_WaitAction(flag: true));
				yield return null;
				continue;
			}
			switch (m_ActionType)
			{
			case RascalEventHouse.ACTION_TYPE.WALK:
				RunAsyncAndBlockedResume(_WaitAction());
				yield return null;
				break;
			case RascalEventHouse.ACTION_TYPE.WAIT:
				RunAsyncAndBlockedResume(_WaitAction());
				yield return null;
				break;
			case RascalEventHouse.ACTION_TYPE.STUMP_STAND:
				RunAsyncAndBlockedResume(_StumpStandAction());
				yield return null;
				break;
			case RascalEventHouse.ACTION_TYPE.HOUSE:
				RunAsyncAndBlockedResume(_HouseAction());
				yield return null;
				break;
			case RascalEventHouse.ACTION_TYPE.SIT:
				RunAsyncAndBlockedResume(_WaitAction());
				yield return null;
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// With flag true the character first runs to the tile beside the decoration, at (1, 2) from
	/// its coordinate when turned or (-1, 0) otherwise. The loop has no time limit and ends only on
	/// m_DecoMove or a house, stump or glad flag.
	/// </summary>
	private IEnumerator _WaitAction(bool flag = false)
	{
		Vector2Int hosei = default(Vector2Int);
		if (flag)
		{
			if (m_Decoparts.IsTurned())
			{
				hosei = new Vector2Int(1, 2);
			}
			else
			{
				hosei = new Vector2Int(-1, 0);
			}
			GotoRunning(m_ObjManager.m_Coord + hosei);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.GetWaitPosition(), false, 0.6f, false);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		character.SetBack();
		yield return null;
		m_WaitFlag = true;
		// Cooldown before the next sleep or dance roll; it counts down by frame time and is set to
		// 10 seconds after either one.
		float waitTime = 0f;
		while (true)
		{
			// Checked first, so a moved decoration ends the wait before any house request is acted
			// on.
			if (m_DecoMove)
			{
				m_DecoMove = false;
				break;
			}
			if (m_Decoparts.HouseFlag)
			{
				m_ActionType = RascalEventHouse.ACTION_TYPE.HOUSE;
				break;
			}
			if (m_Decoparts.StumpFlag)
			{
				m_ActionType = RascalEventHouse.ACTION_TYPE.STUMP_STAND;
				break;
			}
			// The glad flag is consumed here and m_ActionType is left unchanged, so Routine
			// dispatches the same action again afterwards.
			if (m_Decoparts.GladFlag)
			{
				m_Decoparts.GladFlag = false;
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
				break;
			}
			Character rascalChara = m_Decoparts.GetRascalChara();
			if (rascalChara != null)
			{
				Vector3 localPosition = rascalChara.transform.localPosition;
				Vector3 rascalPosition = m_Decoparts.TransformPoint(localPosition);
				character.SetDirectionByVector(rascalPosition - m_Decoparts.GetWaitPosition());
			}
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			waitTime -= Time.deltaTime;
			// randomValue is 0..99. With no cooldown, 0..8 sleeps, 9..16 dances, and anything else keeps
			// waiting.
			int randomValue = UnityEngine.Random.Range(0, 100);
			bool special = false;
			if (waitTime <= 0f)
			{
				waitTime = 0f;
				if (randomValue <= 8)
				{
					special = true;
					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;
					animeManager.PlayLoop(CharaAnime.Sleeping);
					WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(5f, 10f));
					yield return null;
					PlayAnimeAsync(CharaAnime.SleepEnd);
					yield return null;
				}
				else if (randomValue <= 16)
				{
					special = true;
					PlayAnimeAsync(CharaAnime.Dance);
					yield return null;
					PlayAnimeAsync(CharaAnime.FastDance);
					yield return null;
					PlayAnimeAsync(CharaAnime.HipDance);
					yield return null;
				}
			}
			if (special)
			{
				// Requests raised during the sleep or dance are dropped rather than queued.
				waitTime = 10f;
				m_Decoparts.HouseFlag = false;
				m_Decoparts.StumpFlag = false;
				m_Decoparts.GladFlag = false;
			}
		}
	}

	private IEnumerator _StumpStandAction()
	{
		m_Param = m_Decoparts.GetParam(RascalEventHouse.ACTION_TYPE.STUMP_STAND);
		if (m_Param == null)
		{
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
			yield break;
		}
		// Only the last route point is used, so the route must be non-empty.
		Vector3 routePoint = m_Param.actionRoute[m_Param.actionRoute.Count - 1];
		GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(routePoint), false, 0.6f, false);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		character.SetBack();
		yield return null;
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		yield return null;
	}

	private IEnumerator _HouseAction()
	{
		// Route index 0 is where the door opens and closes and index 1 the point beyond it; at
		// least two entries are needed.
		m_Param = m_Decoparts.GetParam(RascalEventHouse.ACTION_TYPE.HOUSE);
		if (m_Param == null)
		{
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
			yield break;
		}
		Vector3 routePoint = m_Param.actionRoute[0];
		GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(routePoint), false, 0.6f, false);
		yield return null;
		m_Decoparts.Door(isOpen: true);
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;
		routePoint = m_Param.actionRoute[1];
		GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(routePoint), false, 0.6f, false);
		yield return null;
		m_Decoparts.Door(isOpen: false);
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		// Six seconds at route point 1 with the door shut, counted in accumulated frame time.
		float time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			if (!(time < 6f))
			{
				break;
			}
			yield return null;
		}
		m_Decoparts.Door(isOpen: true);
		routePoint = m_Param.actionRoute[0];
		GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(routePoint), false, 0.6f, false);
		yield return null;
		CatVoice();
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		m_Decoparts.Door(isOpen: false);
		m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		yield return null;
	}

	private bool _IsCompleted()
	{
		// True for every state other than LEVEL2 and LEVEL3, LEVEL1 included, which triggers
		// GladAndQuitRoutine through the interrupt.
		RascalEventUtil.STATE rascalHouseState = RascalEventUtil.GetRascalHouseState();
		if (rascalHouseState == RascalEventUtil.STATE.LEVEL2 || rascalHouseState == RascalEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	protected void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}

	private IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts s down by frame time and stops early on an abort request; an s at or below zero
		// returns without yielding. With s = 5 at a steady 60 frames per second, this takes about
		// 300 frames.
		while (s > 0f)
		{
			s -= Time.deltaTime;
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// randomValue is 0..79, giving voice 1 21 values, voices 2 and 3 20 each, and voice 4 19.
	/// </summary>
	private void CatVoice()
	{
		int randomValue = UnityEngine.Random.Range(0, 80);
		if (randomValue <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if (randomValue <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if (randomValue <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
