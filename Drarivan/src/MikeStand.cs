/*
 * Lets one character at a time sing at the stand. IsUsable finds an entry point close enough to
 * the character, sets that point's bit in used, and returns a sing routine carrying the entry
 * point, the action point and that bit. Every busy query reports true until Finish clears the bit.
 */
using UnityEngine;

/// <summary>
/// マイクスタンド: one pet at a time steps up to it and sings.
/// </summary>
public class MikeStand : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;		// 部品からの相対位置
		public Vector3 actionPoint;		// 歌う位置
		public int useFlag;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3 actionPoint;

	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return used != 0; }
	public override bool IsPlayingAnimation() { return used != 0; }

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		if (used != 0)
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entry = RevisionTurn(entryPoints[i]);
			if ((entry - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// Bit i stands for entry point i, and the early return above keeps at most one bit
			// set.
			used |= 1 << i;
			RoutineParam param = new RoutineParam();
			param.entryPoint = entry;
			param.actionPoint = RevisionTurn(actionPoint);
			param.useFlag = 1 << i;
			return CreateParam(CharacterState.Decoparts_Sing, param);
		}
		return null;
	}
}
