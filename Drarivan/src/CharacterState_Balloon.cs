/*
 * Moves the character along an optional list of world positions, starting at the first one, then
 * runs to a map coordinate and waits until its position is adjusted to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Balloon : CharacterStateBase
{
	public class Parameter
	{
		public Vector2Int lastPoint;

		public List<Vector3> outPosList = new List<Vector3>();
	}

	public CharacterState_Balloon(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Balloon, CharacterStateType.Work)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		DefaultTapReaction = TapReactionContext.CreateImmediate(delegate
		{
		});
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Parameter p = param as Parameter;
		// With an empty list the character starts where it is and only runs to lastPoint.
		if (p.outPosList.Count > 0)
		{
			SetPosition(p.outPosList[0]);
			Vector3 _nearPos = p.outPosList[p.outPosList.Count - 1];
			GotoRunningLiner(p.outPosList.ToArray(), true);
			while (!IsAdjusted(_nearPos))
			{
				yield return null;
			}
		}
		GotoRunning(p.lastPoint, true);
		yield return null;
		Vector3 _lastPos = GetPositionByCoord(p.lastPoint);
		while (!IsAdjusted(_lastPos))
		{
			yield return null;
		}
	}
}
