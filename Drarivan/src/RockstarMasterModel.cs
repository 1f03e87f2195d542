/*
 * Holds maxStarNum, an interval and a list of RockstarItemModel entries.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class RockstarMasterModel : BaseModel<RockstarMasterModel>
{
	public int maxStarNum;

	public int interval;

	public List<RockstarItemModel> itemList;

	public RockstarMasterModel()
	{
	}
}
