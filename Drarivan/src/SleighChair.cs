/*
 * Lets a single character use the sleigh at a time. IsUsable claims it for a character within
 * ENTRY_DISTANCE_LIMIT_SQR of any entry point, records that entry's bit in used, and passes the
 * entry, jump, landing and sitting points, all put through RevisionTurn, plus the sit-time range
 * to the Decoparts_SleighChair state. Finish clears the bits it is given, and every busy query
 * reports busy while any bit remains.
 */
using UnityEngine;

/// <summary>
/// そり: one pet at a time hops on, sits a while and hops off.
/// </summary>
public class SleighChair : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;		// 部品からの相対位置
		public Vector3 thresholdPoint;	// 跳ぶ位置
		public Vector3 landingPoint;	// 着地位置
		public Vector3 stayPoint;		// 座る位置
		public float minSitTime;
		public float maxSitTime;
		public int useFlag;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3 thresholdPoint;
	[SerializeField] private Vector3 landingPoint;
	[SerializeField] private Vector3 stayPoint;
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	/// <summary>
	/// At most one bit is ever set here, because IsUsable refuses while this is nonzero and Finish
	/// only clears bits.
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return used != 0; }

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
			// Plain assignment is enough because used was zero just above. Entry 2, for example,
			// gives used = 4, which is also copied into useFlag for Finish.
			used = 1 << i;
			RoutineParam param = new RoutineParam();
			param.entryPoint = entry;
			param.thresholdPoint = RevisionTurn(thresholdPoint);
			param.landingPoint = RevisionTurn(landingPoint);
			param.stayPoint = RevisionTurn(stayPoint);
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			param.useFlag = used;
			return CreateParam(CharacterState.Decoparts_SleighChair, param);
		}
		return null;
	}
}
