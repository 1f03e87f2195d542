/*
 * Drives a character's visit to a rain shelter bus stop. It walks to the threshold and then rests
 * at either a seat or a stand point while rain drips play at random intervals. If it is not
 * aborted, it peeks through the window and then walks back to the entry point. DecopartsRoutine
 * stores the parameters and the bus in fields, so OnFinished can return the use mask and
 * OnDecopartsMoving can close the window.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 雨宿りのバス停: 椅子に座るか立ったまま雨を眺め、窓から中をのぞいてから帰る
/// </summary>
public class CharacterState_Decoparts_RainShelterBus : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine runs, so OnFinished skips Finish for a visit that never
	/// started.
	/// </summary>
	private RainShelterBus m_Bus;
	private RainShelterBus.RoutineParam m_Param;

	public CharacterState_Decoparts_RainShelterBus(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RainShelterBus)
	{
	}

	/// <summary>
	/// Runs the base finish first, then gives the use mask back to the bus.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Bus != null && m_Param != null)
		{
			m_Bus.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// Closes the window first, so moving the bus during the peek does not leave it open.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Bus != null)
		{
			m_Bus.CloseWindow();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (RainShelterBus.RoutineParam)param_;
		m_Bus = (RainShelterBus)decoparts;
		RainShelterBus.Sitting p = m_Param.sittingParams;

		m_Bus.PlayRainDropAnimation();
		GotoWalkLinerNoNormalize(p.thresholdPoint);
		yield return null;

		// standRate is the chance of waiting on foot at the stand point instead of taking the seat.
		bool stand = Random.value < p.standRate;
		Vector3 restPosition = stand ? p.standPoint : p.sitPoint;
		// Example: with sitStartTiming 0.5 this is halfway from the threshold to the rest point,
		// and with 0 it is the threshold itself.
		Vector3 middlePosition = Vector3.Lerp(p.thresholdPoint, restPosition, p.sitStartTiming);
		GotoWalkLinerNoNormalize(middlePosition);
		yield return null;

		// True only during the rest phase, and cleared once the character has stood up or walked
		// back to the middle point.
		playing = true;
		SetLookDirectionLR(p.thresholdPoint);
		character.SetFront();
		if (stand)
		{
			GotoWalkLinerNoNormalize(restPosition);
			yield return null;
			SetLookDirectionLR(p.thresholdPoint);
			character.SetFront();
			PlayLoop(CharaAnime.Wait);
		}
		else
		{
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, restPosition);
			yield return null;
			PlayLoop(CharaAnime.Sit);
		}

		// 雨を眺める; the rain drips at random intervals while the character waits.
		for (float t = Random.Range(p.minViewSec, p.maxViewSec + 1); t > 0f && !RequestingAbort(); )
		{
			// Each pass takes away a whole interval. Example: a 5 s view with 2 s intervals plays
			// three drips (t goes 5, 3, 1, −1), so the view can run up to one interval over.
			float interval = Random.Range(m_Param.minRainDropInterval, m_Param.maxRainDropInterval);
			WaitForSecondWithRequestingAbort(interval);
			yield return null;
			m_Bus.PlayRainDropAnimation();
			t -= interval;
		}

		if (stand)
		{
			// Standing walks back to the middle point; sitting gets up with Situp while moving
			// there.
			GotoWalkLinerNoNormalize(middlePosition);
		}
		else
		{
			PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition);
		}
		yield return null;
		playing = false;

		// 窓から中をのぞく (the window points are stored in the bus stop's local space)
		if (!RequestingAbort())
		{
			// Only the window points go through TransformPoint; the threshold, seat and stand
			// points are used as given.
			GotoWalkLinerNoNormalize(TransformPoint(new Vector3[] { p.windowFromPoint, p.windowThresholdPoint, p.windowToPoint }));
			yield return null;
			character.SetBack();
			// The window stays open only while GladMute plays.
			m_Bus.OpenWindow();
			PlayAnimeAsync(CharaAnime.GladMute, 2);
			yield return null;
			m_Bus.CloseWindow();
			GotoWalkLinerNoNormalize(TransformPoint(new Vector3[] { p.windowThresholdPoint, p.windowFromPoint }));
			yield return null;
		}

		// Reached whether or not the visit was aborted, so the character always heads back to the
		// entry point.
		GotoWalkLinerNoNormalize(m_Param.entryPoint);
		yield return null;
	}
}
