/*
 * Takes a character through a scripted action route: it runs to the entry and action points, then
 * works through the decoration's m_ActionList in order, and finally runs out through the
 * from-action and exit points. For each action it runs or walks to the point, sets a look
 * direction, and repeats a wait, an animation and another wait. DecopartsRoutine sets m_Decoparts
 * and m_Param. OnFinished and OnDecopartsMoving both call Finish and restore the shadow, and skip
 * Finish while either field is null.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_DecoPointWithActionSolo : CharacterState_DecopartsBase
{
	private DecoPointWithActionSolo m_Decoparts;

	private DecoPointWithActionSolo.RoutineParam m_Param;

	public CharacterState_Decoparts_DecoPointWithActionSolo(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoPointWithActionSolo)
	{
	}

	public override void OnFinished()
	{
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param);
		}

		RestoreShadow();

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param);
		}

		RestoreShadow();

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Direct casts throw InvalidCastException when the parameter or decoration has another
		// type.
		m_Param = (DecoPointWithActionSolo.RoutineParam)param_;

		m_Decoparts = (DecoPointWithActionSolo)decoparts;

		RunAsyncAndBlockedResume(_Action());

		yield return null;
	}

	private IEnumerator _Action()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPoint, false);

		yield return null;

		GotoRunningLinerNoNormalize(m_Decoparts.ToActionPoint, false);

		yield return null;

		foreach(DecoPointWithActionSolo.ActionParam action in m_Decoparts.m_ActionList)
		{
			if(action.isNextMoveRun)
			{
				// Action points are local to the decoration and go through TransformPoint.
				// isNextMoveRun chooses running over walking.
				GotoRunningLinerNoNormalize(TransformPoint(action.point), false);
			}
			else
			{
				GotoWalkLinerNoNormalize(TransformPoint(action.point));
			}

			yield return null;

			SetLookDirection(action.look);

			// The bound is a new Random.Range draw on every check of the condition, so the number
			// of passes is not one fixed draw from loopCount.
			for(int i = 0; i < Random.Range(action.loopCount.x, action.loopCount.y); i++)
			{
				WaitAsync(action.intervalBefore);

				yield return null;

				// The counts are truncated to int, and the integer upper bound is exclusive:
				// actionCount (1,3) gives 1 or 2 plays.
				PlayAnimeAsync(action.action, Random.Range((int)action.actionCount.x, (int)action.actionCount.y));

				yield return null;

				WaitAsync(action.intervalAfter);

				yield return null;
			}
		}

		GotoRunningLinerNoNormalize(m_Decoparts.FromActionPoint, false);

		yield return null;

		GotoRunningLinerNoNormalize(m_Decoparts.ExitPoint, false);

		yield return null;
	}

	/// <summary>
	/// Maps each LOOK value to the matching direction stored on the decoration. Any other value
	/// leaves the look direction unchanged.
	/// </summary>
	private void SetLookDirection(DecoPointWithActionSolo.ActionParam.LOOK look)
	{
		if(look == DecoPointWithActionSolo.ActionParam.LOOK.LEFT_DOWN)
		{
			base.SetLookDirection(m_Decoparts.LEFT_DOWN);
		}
		else if(look == DecoPointWithActionSolo.ActionParam.LOOK.LEFT_UP)
		{
			base.SetLookDirection(m_Decoparts.LEFT_UP);
		}
		else if(look == DecoPointWithActionSolo.ActionParam.LOOK.RIGHT_DOWN)
		{
			base.SetLookDirection(m_Decoparts.RIGHT_DOWN);
		}
		else if(look == DecoPointWithActionSolo.ActionParam.LOOK.RIGHT_UP)
		{
			base.SetLookDirection(m_Decoparts.RIGHT_UP);
		}
	}
}
