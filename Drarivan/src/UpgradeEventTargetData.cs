using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One step of an upgrade event (from UpgradeTargetResModel): the facility targetId becomes nextId after time seconds,
/// using items. color is [R, G, B] in 0..255; assetScale is the icon scale.
/// </summary>
public class UpgradeEventTargetData
{
	public int id;
	public int targetId;
	public int nextId;
	public int time;
	public string description;
	public string assetPath;
	public Vector2 assetScale = Vector2.one;
	public List<int> color = new List<int> { 255, 255, 255 };
	public List<UpgradeEventItemData> items = new List<UpgradeEventItemData>();

	public UpgradeEventTargetData()
	{
	}

	public UpgradeEventTargetData(UpgradeTargetResModel res)
	{
		id = res.id;
		targetId = res.targetId;
		nextId = res.nextId;
		time = res.time;
		description = res.description;
		assetPath = res.assetPath;
		if (res.scale != null && res.scale.Count >= 2)
		{
			assetScale = new Vector2(res.scale[0], res.scale[1]);
		}
		if (res.color != null && res.color.Count >= 3)
		{
			color = res.color;
		}
		if (res.items != null)
		{
			items = res.items.Select(x => new UpgradeEventItemData(x)).ToList();
		}
	}
}
