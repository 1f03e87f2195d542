using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lookups over the upgrade events, as EventFacilityModelExtentions does for event facilities.
/// </summary>
public static class UpgradeEventModelExtentions
{
	/// <summary>
	/// An event is running while it has a master whose time has not run out.
	/// </summary>
	public static bool IsActiveEvent(this UpgradeEventModel model)
	{
		return model.eventData != null && model.eventData.remainingEndTime > 0;
	}

	/// <summary>
	/// Whether target is a facility of the event's chain: one a step upgrades, or one a step makes.
	/// </summary>
	public static bool IsTarget(this UpgradeEventModel model, int target)
	{
		return model.eventData != null && model.eventData.targets.Any(x => x.targetId == target || x.nextId == target);
	}

	public static IEnumerable<UpgradeEventModel> GetCurrentEvent(this IEnumerable<UpgradeEventModel> model)
	{
		return model.Where(x => x.IsActiveEvent());
	}

	/// <summary>
	/// The first running event whose chain holds targetId; null if none.
	/// </summary>
	public static UpgradeEventModel GetTargetEvent(this IEnumerable<UpgradeEventModel> model, int targetId)
	{
		return model.GetCurrentEvent().FirstOrDefault(x => x.IsTarget(targetId));
	}
}
