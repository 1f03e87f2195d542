/*
 * Seats customers at the shop's counter, one seat per entry point, and tracks occupied seats as
 * bits of one int. IsUsable gives a customer the first free seat and sets its bit, and Finish
 * clears the bits passed back in. While the attached ProcessingFacilityManager is wrapping or
 * building, the shop takes no one.
 */
using UnityEngine;

/// <summary>
/// ラーメン屋: customers who ordered ramen sit at its counter and eat.
/// </summary>
public class RamenShop : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public float sitStartTiming;
		public int useMask;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] sitPoints;		// entryPoints と同じ並び
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_Customer_EatRamenShop;
	[SerializeField] private float sitStartTiming = 0.7f;

	/// <summary>
	/// Bit i set means seat i is taken. Seat indices index entryPoints and sitPoints alike.
	/// </summary>
	private int sits;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return sits != 0; }

	public override bool IsAllBusy()
	{
		// With 3 sit points the mask is (1 << 3) - 1 = 7, or 0b111. All seats are busy only when
		// all three low bits are set.
		int mask = (1 << sitPoints.Length) - 1;
		return (sits & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (sits & (1 << entryPointIndex)) != 0; }

	public override bool IsPlayingAnimation() { return IsAllBusy() || IsRamenShopClose(); }

	public void Finish(int useMask)
	{
		// Clears only the bits in useMask, normally the single bit that IsUsable put in
		// RoutineParam.useMask, so other seats stay reserved.
		sits &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		// Only objects carrying a Customer component can sit, and none can while the shop is
		// closed.
		if (IsRamenShopClose() || chara.GetComponent<Customer>() == null)
		{
			return null;
		}
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int mask = 1 << i;
			if ((sits & mask) != 0)
			{
				continue;
			}
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = RevisionTurn(entryPoints[i]);
			routineParam.sitPoint = RevisionTurn(sitPoints[i]);
			routineParam.sitStartTiming = sitStartTiming;
			routineParam.useMask = mask;
			// The bit is set before returning, so the next caller in the same frame skips this
			// seat.
			sits |= mask;
			return CreateParam(changeState, routineParam);
		}
		return null;
	}

	bool IsRamenShopClose()
	{
		ProcessingFacilityManager manager = GetComponent<ProcessingFacilityManager>();
		return manager != null && (manager.IsWrapping() || manager.IsBuilding);
	}
}
