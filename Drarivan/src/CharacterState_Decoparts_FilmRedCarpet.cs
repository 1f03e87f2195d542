/*
 * Coordinates characters taking part in a FilmRedCarpet event as performers or visitors, with
 * m_NowState tracking each one's progress for the carpet to read. DecopartsRoutine registers the
 * state under its role, unless the carpet is not receiving characters, in which case the character
 * only plays an angry animation. Both roles walk in and wait in WAITACTION until the state is
 * changed from outside: to TOSTAIRS through OnToStairs, or to ABORT, which sends them away through
 * _AbortPerformance. Performers walk the carpet with random stops, pose once all performers reach
 * the podium, then leave. Visitors watch one random performer until every performer has exited.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FilmRedCarpet : CharacterState_DecopartsBase
{
	/// <summary>
	/// NONE is the value before any routine starts, the stages from ENTERING to EXIT follow in run
	/// order, and ABORT sits apart at 999.
	/// </summary>
	public enum RoutineState
	{
		NONE,
		ENTERING,
		WAITACTION,
		TOSTAIRS,
		WAITALLPODIUM,
		FINALE,
		EXIT,
		ABORT = 999
	}

	private FilmRedCarpet m_Decoparts;
	private FilmRedCarpet.RoutineParam m_Param;
	/// <summary>
	/// Slot index from the parameter, used to pick this character's own entry, stairs, visitor and
	/// stage-end points.
	/// </summary>
	private int m_Index;
	private Vector3 m_BasePosition;
	private Vector3 m_EntryPoint;
	private FilmRedCarpet.RoleType m_RoleType;
	/// <summary>
	/// Public so the carpet can read each character's progress; OnToStairs writes it from outside.
	/// </summary>
	public CharacterState_Decoparts_FilmRedCarpet.RoutineState m_NowState;

	public CharacterState_Decoparts_FilmRedCarpet(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FilmRedCarpet)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Unregisiter(this, m_RoleType);
			m_Decoparts.Finish(m_Param.useMask);
		}
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Unregisiter(this, m_RoleType);
			m_Decoparts.Finish(m_Param.useMask);
		}
		RestoreShadow();
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Releases a character waiting in WAITACTION; any value other than ABORT then lets it carry on
	/// with its role.
	/// </summary>
	public void OnToStairs()
	{
		m_NowState = RoutineState.TOSTAIRS;
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Decoparts = (FilmRedCarpet)decoparts;
		m_Param = (FilmRedCarpet.RoutineParam)_param;
		m_Index = m_Param.index;
		m_BasePosition = decoparts.transform.localPosition;
		m_RoleType = m_Param.state;
		m_NowState = RoutineState.ENTERING;
		// When the carpet is not receiving characters, the character plays Angry twice and the
		// routine ends without registering.
		if (!m_Decoparts.m_IsReceivableCharacter)
		{
			PlayAnimeAsync(CharaAnime.Angry, 2, false);
			yield break;
		}
		else
		{
			m_Decoparts.Register(this, m_RoleType);
			if (m_RoleType == FilmRedCarpet.RoleType.Performer)
			{
				RunAsyncAndBlockedResume(_Performer());
				yield return null;
			}
			else
			{
				RunAsyncAndBlockedResume(_Visitor());
				yield return null;
			}
		}
		yield return null;
	}

	private IEnumerator _Performer()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(m_Index), false, 1.0f, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.GetNextEntryPoint(m_Index), false, 1.0f, false);
		yield return null;
		m_NowState = RoutineState.WAITACTION;
		yield return null;
		PlayLoop(CharaAnime.Wait);
		while (m_NowState == RoutineState.WAITACTION)
		{
			yield return null;
		}
		if (m_NowState == RoutineState.ABORT)
		{
			RunAsyncAndBlockedResume(_AbortPerformance());
			yield return null;
		}
		else
		{
			// Integer Random.Range gives 2 to 4 stops; with 3 stops the weight is 1/3, and the
			// stops fall at 1/3, 2/3 and all of the way from the start to the stairs point.
			int stopCount = Random.Range(2, 5);
			Vector3 fromPoint = GetPosition();
			Vector3 toPoint = m_Decoparts.GetToStairsPoint(m_Index);
			float weight = 1f / stopCount;
			for (int i = 0; i < stopCount; i++)
			{
				Vector3 actionPoint = Vector3.Lerp(fromPoint, toPoint, weight * i + weight);
				GotoWalkLinerNoNormalize(actionPoint, null, 1f);
				yield return null;
				// At each stop the character faces a random side, plays a random voice and plays
				// GladMute2 1 to 3 times.
				if (Random.Range(0, 100) < 50)
				{
					SetLookDirection(m_Decoparts.GetLeftLookPoint());
				}
				else
				{
					SetLookDirection(m_Decoparts.GetRightLookPoint());
				}
				PlayRandomeCatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(1, 4), false);
				yield return null;
			}
			GotoWalkLinerNoNormalize(toPoint, null, 1f);
			yield return null;
			GotoWalkLinerNoNormalize(m_Decoparts.GetStageEndPoint(m_Index), null, 1f);
			yield return null;
			SetLookDirection(m_Decoparts.GetAllAudienceLookPoint());
			PlayLoop(CharaAnime.Wait);
			yield return null;
			// Marks arrival at the stage end; the performer then waits until the carpet reports
			// every performer at the podium or in the finale.
			m_NowState = CharacterState_Decoparts_FilmRedCarpet.RoutineState.WAITALLPODIUM;
			yield return null;
			while (!m_Decoparts.IsAllPerformerPodiumOrFinale())
			{
				yield return null;
			}
			m_NowState = RoutineState.FINALE;
			PlayAnimeAsync(CharaAnime.SigPose, 15, false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Turn, 2, false);
			yield return null;
			PlayAnimeAsync(CharaAnime.SigPose, 15, false);
			yield return null;
			// EXIT is set before the performer walks back the way it came: stairs, next entry,
			// entry.
			m_NowState = RoutineState.EXIT;
			GotoRunningLinerNoNormalize(m_Decoparts.GetToStairsPoint(m_Index), false, 1f, false);
			yield return null;
			GotoRunningLinerNoNormalize(m_Decoparts.GetNextEntryPoint(m_Index), false, 1f, false);
			yield return null;
			GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(m_Index), false, 1f, false);
			yield return null;
			m_Decoparts.Unregisiter(this, m_RoleType);
		}
	}

	private IEnumerator _Visitor()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(m_Index), false, 1.0f, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.GetNextEntryPoint(m_Index), false, 1.0f, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.GetVisitorPoint(m_Index), false, 1.0f, false);
		yield return null;
		m_NowState = RoutineState.WAITACTION;
		yield return null;
		PlayLoop(CharaAnime.Wait);
		while (m_NowState == RoutineState.WAITACTION)
		{
			yield return null;
		}
		if (m_NowState == RoutineState.ABORT)
		{
			RunAsyncAndBlockedResume(_AbortPerformance());
			yield return null;
		}
		else
		{
			// One performer is picked at the start and watched for the rest of the show.
			CharacterState_Decoparts_FilmRedCarpet targetPerformer = m_Decoparts.GetRandomPerformer();
			while (!m_Decoparts.IsAllPerformerPodiumOrFinale())
			{
				SetLookDirection(targetPerformer.character.transform.localPosition);
				// Each frame has a 5% chance of a cheer with a voice; otherwise the character
				// keeps its wait loop.
				if (Random.Range(0, 100) < 5)
				{
					PlayRandomeCatVoice();
					PlayAnimeAsync(CharaAnime.GladMute2, false);
					yield return null;
				}
				else
				{
					PlayLoop(CharaAnime.Wait);
					yield return null;
				}
			}
			// Visitors enter FINALE as soon as all performers reach the podium or finale, and keep
			// watching until every performer has exited.
			m_NowState = RoutineState.FINALE;
			while (!m_Decoparts.IsAllPerformerExit())
			{
				SetLookDirection(targetPerformer.character.transform.localPosition);
				if (Random.Range(0, 100) < 5)
				{
					PlayRandomeCatVoice();
					PlayAnimeAsync(CharaAnime.GladMute2, false);
					yield return null;
				}
				else
				{
					PlayLoop(CharaAnime.Wait);
					yield return null;
				}
			}
			GotoWalkLinerNoNormalize(m_Decoparts.GetNextEntryPoint(m_Index), null, 1f);
			yield return null;
			GotoWalkLinerNoNormalize(m_Decoparts.GetEntryPoint(m_Index), null, 1f);
			yield return null;
			m_Decoparts.Unregisiter(this, m_RoleType);
		}
	}

	private IEnumerator _AbortPerformance()
	{
		// Picks one of two reactions with even odds, then runs back through the next entry point
		// to the entry point.
		if (Random.Range(0, 100) < 50)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken2, 1, false);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Angry, 1, false);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.GetNextEntryPoint(m_Index), false, 1f, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(m_Index), false, 1f, false);
		yield return null;
	}

	private void PlayRandomeCatVoice()
	{
		// Integer Random.Range(0, 5) yields 0 to 4, cast to the SoundManager.SE values 0 through
		// 4.
		EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.SE)Random.Range(0, 5), -1);
	}
}
