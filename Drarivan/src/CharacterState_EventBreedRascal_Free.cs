/*
 * Runs a character's free visit to a rascal event house decoration as a coroutine loop.
 * DecopartsRoutine looks up the RascalEventHouse and its ObjectManager on the decoparts object,
 * then repeatedly dispatches on m_ActionType to a blocking sub-routine. The sub-routines write
 * m_ActionType to choose what runs next, so waiting leads to the house or stump actions and those
 * lead back to waiting. A 25-second limit, measured from the start of DecopartsRoutine, sends the
 * character running to a tile beside the decoration and ends the routine. OnFinished calls Finish
 * on the house whenever one was found.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedRascal_Free : CharacterState_DecopartsBase
{
	/// <summary>
	/// House component found on the decoparts object; it stays null if the object lacks one, which
	/// is why OnFinished checks it.
	/// </summary>
	private RascalEventHouse m_Decoparts;

	private ObjectManager m_ObjManager;

	private RascalEventHouse.RoutineParam m_Param;

	/// <summary>
	/// Time.time when DecopartsRoutine started; CheckTimeOut measures from here.
	/// </summary>
	private float m_oldTime;

	/// <summary>
	/// Next action for DecopartsRoutine to dispatch, written by the action coroutines; WALK, WAIT
	/// and SIT all lead to the same wait behaviour.
	/// </summary>
	private RascalEventHouse.ACTION_TYPE m_ActionType;

	public CharacterState_EventBreedRascal_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedRascal_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	private bool CheckTimeOut()
	{
		// True once more than 25 seconds have passed since m_oldTime, or if Time.time reads
		// earlier than it. Started at 100.0, a Time.time of 125.5 gives 25.5 and times out, while
		// 124.0 gives 24.0 and does not.
		if (Time.time - m_oldTime < 0f || Time.time - m_oldTime > 25f)
		{
			return true;
		}
		return false;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Only this line sets the start time, so every run of this routine restarts the 25-second
		// budget.
		m_oldTime = Time.time;
		if (decoparts != null)
		{
			m_Decoparts = decoparts.GetComponent<RascalEventHouse>();
		}
		if (m_Decoparts != null)
		{
			m_ObjManager = m_Decoparts.GetComponent<ObjectManager>();
		}
		while (true)
		{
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
			// Checked only after an action sub-routine returns, so the limit takes effect between
			// actions; the wait sub-routine also checks it on its own.
			if (CheckTimeOut())
			{
				// Offset from the decoration's grid coordinate: (1, 2) when turned, (-1, 0)
				// otherwise. With m_Coord at (10, 10) and no turn, the character runs to (9, 10).
				Vector2Int hosei = default(Vector2Int);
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
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// With flag true the character first runs to the tile beside the decoration. It then walks to
	/// the wait position, faces Back when the house is turned or BackRight otherwise, and idles
	/// until the timeout or a house flag ends the wait.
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
		// Cooldown in seconds before the next sleep or dance roll; starting at 0 lets the first
		// pass roll.
		float time = 0f;
		while (true)
		{
			if (CheckTimeOut())
			{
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
				// Faces the rascal, using its local position converted through the house and
				// measured from the wait position.
				character.SetDirectionByVector(m_Decoparts.TransformPoint(rascalChara.transform.localPosition) - m_Decoparts.GetWaitPosition());
			}
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			time -= Time.deltaTime;
			// randomValue is 0..99. With no cooldown, 0..8 (9%) sleeps, 9..16 (8%) dances, and anything
			// else keeps waiting; it is rolled again every frame.
			int randomValue = UnityEngine.Random.Range(0, 100);
			bool didAction = false;
			if (time <= 0f)
			{
				time = 0f;
				if (randomValue <= 8)
				{
					didAction = true;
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
					didAction = true;
					PlayAnimeAsync(CharaAnime.Dance);
					yield return null;
					PlayAnimeAsync(CharaAnime.FastDance);
					yield return null;
					PlayAnimeAsync(CharaAnime.HipDance);
					yield return null;
				}
			}
			if (didAction)
			{
				// Blocks rolls for the next 10 seconds and drops any house, stump or glad request
				// raised during the sleep or dance.
				time = 10f;
				m_Decoparts.HouseFlag = false;
				m_Decoparts.StumpFlag = false;
				m_Decoparts.GladFlag = false;
			}
		}
	}

	private IEnumerator _StumpStandAction()
	{
		// With no parameter for this action the character goes straight back to waiting without
		// moving.
		m_Param = m_Decoparts.GetParam(RascalEventHouse.ACTION_TYPE.STUMP_STAND);
		if (m_Param == null)
		{
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
			yield break;
		}
		// Only the final route point is used, so the route must be non-empty.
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
		// Four rounds of voice, glad animation and idle follow, after which control returns to
		// waiting.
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
		// Index 0 is where the door opens and closes and index 1 the point reached through the
		// open door, so the route needs at least two entries.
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
		// The character stays at route point 1 with the door shut for 6 seconds of accumulated
		// frame time.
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
		// The door reopens for the walk back to route point 0 and closes after the glad animation.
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

	/// <summary>
	/// Range excludes 80, so randomValue is 0..79. Voice 1 gets 21 values, voices 2 and 3 get 20 each, and
	/// voice 4 gets 19.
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
