/*
 * Runs the character to a grid coordinate, then along a list of world positions, checking arrival
 * each frame. When it arrives it clears Escaping, unregisters its move target and idles with no
 * end.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CharacterState_MoveTram : CharacterStateBase
{
	public class Parameter {
		public Vector2Int nearPoint;
		public List<Vector3> outPosList = new List<Vector3>();
	}

	// コンストラクタ
	public CharacterState_MoveTram(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.MoveTram, CharacterStateType.Work)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;

	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		var param = (Parameter)param_;
		GotoRunning(param.nearPoint, true);
		yield return null;

		Vector3 nearPos = CharacterStateBase.GetPositionByCoord(param.nearPoint);
		while (true) {
			if (IsAdjusted(nearPos))
				break;

			yield return null;
		}

		// An empty list skips the second leg; only arrival at the last position is awaited.
		if (param.outPosList.Count > 0) {
			var lastPos = param.outPosList[param.outPosList.Count - 1];
			GotoRunningLiner( param.outPosList.ToArray(), true, false );

			while (!IsAdjusted( lastPos ))
				yield return null;
		}
		
		character.Escaping = false;

		UnregisterMoveTarget();

		// Keeps the routine alive with no further action.
		while (true) {
			yield return null;
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
	}

}
