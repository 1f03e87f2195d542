/*
 * Gives a character a free seat, but only when whether it is a Customer matches customerUse.
 * Customers take the first free seat wherever they stand; other characters only get a free seat
 * whose turned entry point is within ENTRY_DISTANCE_LIMIT_SQR of them. The seat's bit stays set in
 * used until Finish clears it with useMask. The RoutineParam carries the seat's turned points, its
 * timings and, on a pet bench, possibly a sleep point.
 */
using UnityEngine;

/// <summary>
/// 白いベンチ: pets sit (sometimes lie down and sleep); on a customer bench, customers sit and wait.
/// </summary>
public class WhiteBench : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
		public float sitTime;
		public float sitStartTiming;
		public bool sleep;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
	}

	[SerializeField] private bool customerUse;			// 客用にするかどうかのフラグ
	[SerializeField] private Vector3[] entryPoints;
	/// <summary>
	/// Read at the same index as entryPoints, so it needs at least as many entries.
	/// </summary>
	[SerializeField] private Vector3[] sitPoints;		// entryPoints と同じ並び
	/// <summary>
	/// Seats whose index is at or past its length never sleep.
	/// </summary>
	[SerializeField] private Vector3[] sleepPoints;		// 空なら寝ない
	[SerializeField] private float sitTime = 0.8f;
	[SerializeField] private float sitStartTiming = 0.7f;
	[SerializeField] private float sleepParsent = 0.3f;	// 寝る確率
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }
	/// <summary>
	/// Reports playing only while every seat is taken.
	/// </summary>
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		bool isCustomer = chara.GetComponent<Customer>() != null;
		if (customerUse != isCustomer)
		{
			return null;
		}
		// The character's offset from the bench in local position, compared against each turned
		// entry point.
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int mask = 1 << i;
			Vector3 entry = RevisionTurn(entryPoints[i]);
			// Customer benches take any free seat; pets need to stand at the entry.
			if ((used & mask) != 0 || (!customerUse && (entry - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
			{
				continue;
			}
			used |= mask;
			RoutineParam param = new RoutineParam();
			param.entryPoint = entry;
			param.sitPoint = RevisionTurn(sitPoints[i]);
			// Example: with sleepParsent 0.3, Random.value (in 0 to 1) picks sleep about 30 times
			// in 100; customer benches never set it.
			param.sleep = !customerUse && i < sleepPoints.Length && Random.value < sleepParsent;
			if (param.sleep)
			{
				param.sleepPoint = RevisionTurn(sleepPoints[i]);
			}
			param.sitTime = sitTime;
			param.sitStartTiming = sitStartTiming;
			param.useMask = mask;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			return CreateParam(customerUse ? CharacterState.Decoparts_Customer_WaitWhiteBench : CharacterState.Decoparts_WhiteBench, param);
		}
		return null;
	}
}
