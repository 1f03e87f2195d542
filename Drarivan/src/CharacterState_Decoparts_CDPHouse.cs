/*
 * Drives a character through one of four furniture actions (chair, rug, bed, cushion) on a house
 * decoration. DecopartsRoutine stores the decoration and its parameters, walks to the entry point
 * chosen by the parameter's index, and dispatches on actionType. Each action walks its
 * inRoutePointList forward, sits or sleeps at actionPointList for a random time, then walks the
 * same route in reverse, before the character returns to the entry point. OnFinished and
 * OnDecopartsMoving restore the shadow, and OnFinished hands useMask back to the decoration
 * through Finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_CDPHouse : CharacterState_DecopartsBase
{
	// 装飾情報
	private CDPHouse m_Decoparts;

	// 実行された場所
	private CDPHouse.RoutineParam m_Param;

	/// <summary>
	/// Index into the decoration's EntryPointList; taken from the parameter in DecopartsRoutine and
	/// used for both the approach and the return.
	/// </summary>
	private int m_Index;
	/// <summary>
	/// The param and resume arguments are not read here; the parameter object arrives later through
	/// DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_CDPHouse(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CDPHouse) { }

	public override void OnFinished()
	{
		base.OnFinished();
		// The actions hide the shadow while seated, so it is restored whichever step the state
		// ended on.
		RestoreShadow();

		// Both fields are set only once DecopartsRoutine has run, so an earlier finish releases
		// nothing.
		if (m_Decoparts != null && m_Param != null)
			m_Decoparts.Finish(m_Param.useMask);
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			// Scale and rotation are set back to identity before the base moving routine runs.
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// The bed action toggles the futon and lamp, so both are reset before the decoration moves
		// away.
		if (m_Param.actionType == CDPHouse.ActionEnum.IN_BED)
		{
			m_Decoparts.ResetFuton();
			m_Decoparts.ResetLamp();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		m_Decoparts = (CDPHouse)decoparts;
		m_Param = (CDPHouse.RoutineParam)param_;
		m_Index = m_Param.index;
		// The character goes to its entry point first, and comes back to the same point at the end
		// of the routine.
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;

		// An actionType outside these four cases runs no action, and the character simply returns
		// to the entry point.
		switch (m_Param.actionType)
		{
			case CDPHouse.ActionEnum.SIT_CHAIR: RunAsyncAndBlockedResume(_SitChairAction()); break;
			case CDPHouse.ActionEnum.SIT_RAG: RunAsyncAndBlockedResume(_SitRagAction()); break;
			case CDPHouse.ActionEnum.IN_BED: RunAsyncAndBlockedResume(_InBedAction()); break;
			case CDPHouse.ActionEnum.SIT_CUSHION: RunAsyncAndBlockedResume(_SitCushionAction()); break;
		}
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;
	}

	/// <summary>
	/// 椅子に座る
	/// </summary>
	private IEnumerator _SitChairAction()
	{
		// Each request is followed by a yield, so the next point is issued only when the routine
		// is resumed.
		foreach (var p in m_Decoparts.m_SitChair.inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}
		// Faces LEFT_DOWN while sitting down and turns to RIGHT_DOWN once seated.
		SetLookDirection(m_Decoparts.LEFT_DOWN);

		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitChair.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitChair.actionPointList[0]), 0.3f);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		PlayLoop(CharaAnime.Sit2);
		// Sitting time is a random float between minActionTime and maxActionTime, both inclusive.
		WaitAsync(Random.Range(m_Decoparts.m_SitChair.minActionTime, m_Decoparts.m_SitChair.maxActionTime));
		yield return null;

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitChair.actionPointList[0]), 0.3f);
		yield return null;
		// Stands up by moving back to the last route point, which is where the walk in ended.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitChair.inRoutePointList[m_Decoparts.m_SitChair.inRoutePointList.Length - 1]), 0.3f);
		yield return null;

		// Walks the route in reverse: with three points the index Length - i - 1 gives 2, 1, 0,
		// ending at the first point.
		for (int i = 0; i < m_Decoparts.m_SitChair.inRoutePointList.Length; i++)
		{
			var p = m_Decoparts.m_SitChair.inRoutePointList[m_Decoparts.m_SitChair.inRoutePointList.Length - i - 1];
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		yield break;
	}

	/// <summary>
	/// ラグに座る
	/// </summary>
	private IEnumerator _SitRagAction()
	{
		foreach (var p in m_Decoparts.m_SitRag.inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}
		SetLookDirection(m_Decoparts.LEFT_DOWN);

		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitRag.actionPointList[0]), 0.3f);
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitRag.actionPointList[0]), 0.3f);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		WaitAsync(Random.Range(m_Decoparts.m_SitRag.minActionTime, m_Decoparts.m_SitRag.maxActionTime));
		yield return null;

		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitRag.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitRag.inRoutePointList[m_Decoparts.m_SitRag.inRoutePointList.Length - 1]), 0.3f);
		yield return null;

		for (int i = 0; i < m_Decoparts.m_SitRag.inRoutePointList.Length; i++)
		{
			var p = m_Decoparts.m_SitRag.inRoutePointList[m_Decoparts.m_SitRag.inRoutePointList.Length - i - 1];
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}

		yield break;
	}

	/// <summary>
	/// ベットに入る
	/// </summary>
	private IEnumerator _InBedAction()
	{
		// Same approach as the seats, but the futon is hidden on arrival and a fixed 2 second wait
		// runs before the character gets in.
		foreach (var p in m_Decoparts.m_InBed.inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}
		m_Decoparts.HideFuton();
		WaitAsync(2.0f, true);
		yield return null;
		{
			HideShadow();
			SetLookDirection(m_Decoparts.RIGHT_UP);
			// 最初の入る予定 位置まで動く
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_InBed.actionPointList[0]), 0.3f);
			yield return null;
			SetLookDirection(m_Decoparts.RIGHT_DOWN);

			// ベットを倒す位置まで動く
			SetPosition(TransformPoint(m_Decoparts.m_InBed.actionPointList[1]));
			// The character is placed on actionPointList[1] before the sleep animation starts
			// there.
			PlayAnimeAndMoveAsync(CharaAnime.SleepChairBegin, TransformPoint(m_Decoparts.m_InBed.actionPointList[1]), 0.3f);
			yield return null;

			// 寝息モーション
			m_Decoparts.ShowFuton();
			// The futon and lamp are shown only while the Sleeping loop plays and are hidden again
			// on waking.
			m_Decoparts.ShowLamp();
			PlayLoop(CharaAnime.Sleeping);
			WaitAsync(Random.Range(m_Decoparts.m_InBed.minActionTime, m_Decoparts.m_InBed.maxActionTime));
			yield return null;

			// ベットを起こす
			m_Decoparts.HideFuton();
			m_Decoparts.HideLamp();
			SetLookDirection(m_Decoparts.RIGHT_DOWN);
			PlayAnimeAndMoveAsync(CharaAnime.SleepChairEnd, TransformPoint(m_Decoparts.m_InBed.actionPointList[1]), 1.0f);
			yield return null;

			// ベットから出る
			SetLookDirection(m_Decoparts.RIGHT_UP);
			// The character is moved back to the first action point before climbing out toward the
			// end of the route.
			SetPosition(TransformPoint(m_Decoparts.m_InBed.actionPointList[0]));
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, TransformPoint(m_Decoparts.m_InBed.inRoutePointList[m_Decoparts.m_InBed.inRoutePointList.Length - 1]), 0.3f);
			yield return null;
			WaitAsync(1.0f, true);
			yield return null;

			// The futon is shown again after the 1 second pause, before the walk back.
			m_Decoparts.ShowFuton();

			for (int i = 0; i < m_Decoparts.m_InBed.inRoutePointList.Length; i++)
			{
				var p = m_Decoparts.m_InBed.inRoutePointList[m_Decoparts.m_InBed.inRoutePointList.Length - i - 1];
				GotoRunningLinerNoNormalize(TransformPoint(p));
				yield return null;
			}
		}

		yield break;
	}

	/// <summary>
	/// クッションに座る
	/// </summary>
	private IEnumerator _SitCushionAction()
	{
		foreach (var p in m_Decoparts.m_SitCushion.inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}
		// Unlike the chair and rug, the cushion is faced RIGHT_DOWN for the whole sit.
		SetLookDirection(m_Decoparts.RIGHT_DOWN);

		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitCushion.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitCushion.actionPointList[0]), 0.3f);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		WaitAsync(Random.Range(m_Decoparts.m_SitCushion.minActionTime, m_Decoparts.m_SitCushion.maxActionTime));
		yield return null;

		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitCushion.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitCushion.inRoutePointList[m_Decoparts.m_SitCushion.inRoutePointList.Length - 1]), 0.3f);
		yield return null;

		for (int i = 0; i < m_Decoparts.m_SitCushion.inRoutePointList.Length; i++)
		{
			var p = m_Decoparts.m_SitCushion.inRoutePointList[m_Decoparts.m_SitCushion.inRoutePointList.Length - i - 1];
			GotoRunningLinerNoNormalize(TransformPoint(p));
			yield return null;
		}
		yield break;
	}
}
