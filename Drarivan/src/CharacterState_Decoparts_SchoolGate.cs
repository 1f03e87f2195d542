/*
 * Walks a character through a school gate. The routine turns the entry, action and exit offsets
 * into positions from the gate's local position, picks WALK or END from entryIndex, and loops
 * until the action is END. The walk opens the gate, visits the first action point, goes to the
 * exit, and then sets END. OnFinished passes entryIndex to the gate's Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Decoparts as the charactor for school gate
 */
public class CharacterState_Decoparts_SchoolGate : CharacterState_DecopartsBase
{
	SchoolGate.RoutineParam routineParam;
	private SchoolGate.ActionType actionType;
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_SchoolGate(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SchoolGate)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished ();

		if (decoparts != null && routineParam != null)
		{
			SchoolGate d = (SchoolGate)decoparts;
			d.Finish (routineParam.entryIndex);
		}

		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null && routineParam != null)
		{
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((SchoolGate)decoparts).Finish();
		}

		RestoreShadow();
		RunAsyncAndBlockedResume (base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		routineParam = (SchoolGate.RoutineParam)param_;
		defaultPosition = GetPosition();

		// 操作用の座標空間を基準の位置が初期値となるよう調整
		// エディタ上で確保するための変数であるため、重複した位置確保のために利用する処理
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
		for (int i = 0, actionNum = actionPosition.Count; i < actionNum; ++i)
		{
			// Writes base plus offset back into the parameter's own list, so afterwards
			// routineParam.actionPoint holds positions, not offsets.
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

		// 登場時の場所から、スケジュール出来事で指定された挙動の実行へ
		switch (routineParam.entryIndex)
		{
		// Entry indexes 0 and 1 walk; any other index ends the routine at once.
		case 0:
		case 1:
			actionType = SchoolGate.ActionType.WALK;
			break;
		default:
			actionType = SchoolGate.ActionType.END;
			break;
		}

		// The loop only ends on END, which _ActionWalk sets as its last step.
		while(true)
		{
			switch (actionType)
			{
			case SchoolGate.ActionType.WALK:
				RunAsyncAndBlockedResume(_ActionWalk(entryPosition, actionPosition, exitPosition));
				break;
			case SchoolGate.ActionType.END:
				yield break;
			}
			yield return null;
		}
	}

	protected IEnumerator _ActionWalk(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// ゲートを開ける
		((SchoolGate)decoparts).GateOpen();

		// 来訪ポイントへ
		if (actionPosition != null)
		{
			// Only the first action point is visited. A null list skips straight to the exit, and
			// an empty list throws at index 0.
			SetLookDirection(actionPosition[0]);
			GotoWalkLinerNoNormalize(actionPosition[0], null);
			yield return null;
		}

		// 立ち去りポイントへ
		SetLookDirection(exitPosition);
		GotoWalkLinerNoNormalize(exitPosition, null);
		yield return null;
		actionType = SchoolGate.ActionType.END;
	}
}
