/*
 * A single-user hurdle. One busy flag answers every busy query and blocks new users until Finish.
 * IsUsable admits only a character standing near the first entry point that has not used this
 * hurdle within the last 10 units of GetDiffTime.
 */
using System;
using UnityEngine;

public class Sports16Hurdle : DecopartsManager
{
	[Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3[] runningPath;

		public Vector3 jumpPoint;

		public Vector3 endPoint;
	}

	[SerializeField]
	public Vector3[] entryPoint;

	[SerializeField]
	public Vector3[] runningPoint;

	private bool busy;

	public override Vector3[] GetEntryPoints()
	{
		// Only the first entry point is exposed.
		Vector3[] points = new Vector3[1];
		points[0] = RevisionTurn(entryPoint[0]);
		return points;
	}

	public override bool IsBusy()
	{
		return busy;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public void Finish()
	{
		busy = false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (chara.LastUseDecoparts == this && GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10)
		{
			return null;
		}
		if (busy)
		{
			return null;
		}
		// The character's offset is turn-corrected here and then compared against the uncorrected
		// entry point.
		Vector3 charaPos = RevisionTurn(chara.transform.localPosition - base.transform.localPosition);
		// The loop runs once and checks only entryPoint[0]. entryPoint still needs a second
		// element, which is used as the end point.
		for (int i = 0; i < 1; i++)
		{
			Vector3 point = entryPoint[i];
			// Within reach when the squared distance is at most 1.2, roughly 1.1 units.
			if (!((point - charaPos).sqrMagnitude > 1.2f))
			{
				RoutineParam routineParam = new RoutineParam();
				routineParam.entryPoint = TransformPoint(point);
				routineParam.runningPath = null;
				routineParam.jumpPoint = TransformPoint(entryPoint[0]);
				routineParam.endPoint = TransformPoint(entryPoint[1]);
				// Stays busy until Finish is called.
				busy = true;
				return CreateParam(CharacterState.Decoparts_Sports16Hurdle, routineParam);
			}
		}
		return null;
	}
}
