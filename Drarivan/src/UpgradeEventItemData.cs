using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item that an upgrade step uses (from UpgradeItemResModel). scale is the icon scale; an entry without one keeps 1.
/// </summary>
public class UpgradeEventItemData
{
	public int itemId;
	public int itemCount;
	public Vector2 scale = Vector2.one;

	public UpgradeEventItemData()
	{
	}

	public UpgradeEventItemData(UpgradeItemResModel res)
	{
		itemId = res.itemId;
		itemCount = res.itemCount;
		if (res.scale != null && res.scale.Count >= 2)
		{
			scale = new Vector2(res.scale[0], res.scale[1]);
		}
	}
}
