/*
 * Serializable response combining user age, its age limit, payment flags and yen amounts.
 */
using System;


[System.Serializable]
public class UserAgeMyModel : BaseModel<UserAgeMyModel> {

	public UserAgeModel userAge;
	public AgeLimitModel ageLimit;
	public bool noPayment;
	public int thisMonthYen;
	public bool unlockLimit;
	public int unlockLimitYen; 

}
