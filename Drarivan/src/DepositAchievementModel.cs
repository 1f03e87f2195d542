using System;

/// <summary>
/// /achievement/deposit: whether the reward was put in the gift box, or had been already.
/// </summary>
[Serializable]
public class DepositAchievementModel : BaseModel<DepositAchievementModel>
{
	public bool isDeposit;
	public bool alreadyDeposit;
}
