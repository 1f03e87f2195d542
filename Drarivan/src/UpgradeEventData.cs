using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Master data of one upgrade event (from UpgradeEventResModel). targets chain by nextId: the step whose targetId
/// is a facility turns it into nextId, whose own step (targetId == nextId) follows.
/// </summary>
public class UpgradeEventData
{
	public int id;
	public float remainingEndTime;
	public string buttonName;
	public List<UpgradeEventTargetData> targets = new List<UpgradeEventTargetData>();

	public UpgradeEventData()
	{
	}

	public UpgradeEventData(UpgradeEventResModel res)
	{
		id = res.id;
		remainingEndTime = res.remainingEndTime;
		buttonName = res.buttonName;
		if (res.targets != null)
		{
			targets = res.targets.Select(x => new UpgradeEventTargetData(x)).ToList();
		}
	}

	/// <summary>
	/// The step that upgrades the facility decoId; null if it has none.
	/// </summary>
	public UpgradeEventTargetData GetTarget(int decoId)
	{
		return targets.FirstOrDefault(x => x.targetId == decoId);
	}

	/// <summary>
	/// The step of the facility decoId and every step after it, in chain order. Empty if decoId has no step.
	/// </summary>
	public List<UpgradeEventTargetData> GetFollowingTarget(int decoId)
	{
		var result = new List<UpgradeEventTargetData>();
		var current = targets.FirstOrDefault(x => x.targetId == decoId);
		// A chain that loops back stops at the first step seen twice.
		while (current != null && !result.Contains(current))
		{
			result.Add(current);
			int next = current.nextId;
			current = targets.FirstOrDefault(x => x.targetId == next);
		}
		return result;
	}
}
