using System;

/// <summary>
/// One upgrade event as a facility holds it: the master (eventData) and, while an upgrade runs,
/// the step (upgradeEventItemId) that turns facility targetId into nextId, started at startAt and
/// taking needTime. The save keeps these as "eventId,upgradeEventItemId,startAt,targetId,nextId,needTime".
/// </summary>
public class UpgradeEventModel
{
	public UpgradeEventData eventData;

	public int eventId;

	/// <summary>
	/// Id of the running step (UpgradeEventTargetData.id); 0 while no upgrade runs.
	/// </summary>
	public int upgradeEventItemId;

	public DateTime startAt;

	public TimeSpan needTime;

	public int targetId;

	public int nextId;

	/// <summary>
	/// A model with no master, as resumed from a save whose event the server no longer sends.
	/// </summary>
	public UpgradeEventModel()
	{
	}

	public UpgradeEventModel(UpgradeEventResModel master)
	{
		SetEventData(new UpgradeEventData(master));
	}

	/// <summary>
	/// Replaces the master and keeps the running upgrade.
	/// </summary>
	public void SetEventData(UpgradeEventData data)
	{
		eventData = data;
		eventId = data.id;
	}

	public void Resume(int upgradeEventItemId, DateTime startAt, TimeSpan needTime, int targetId, int nextId, int eventId)
	{
		this.upgradeEventItemId = upgradeEventItemId;
		this.startAt = startAt;
		this.needTime = needTime;
		this.targetId = targetId;
		this.nextId = nextId;
		this.eventId = eventId;
	}

	public bool IsUpgrading()
	{
		return upgradeEventItemId != 0;
	}
}
