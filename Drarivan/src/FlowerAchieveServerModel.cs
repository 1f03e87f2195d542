using System;

/// <summary>
/// /flower/getachieve: gifts granted now (acceptCount) and the flower's two achievement states.
/// </summary>
[Serializable]
public class FlowerAchieveServerModel : BaseModel<FlowerAchieveServerModel>
{
	public int acceptCount;
	public int achieve1;
	public int achieve2;
}
