/*
 * Serializable response returning the updated user age and its age limit.
 */
using System;


[System.Serializable]
public class UserAgeUpdateBirthdayModel : BaseModel<UserAgeUpdateBirthdayModel> {

	public UserAgeModel userAge;
	public AgeLimitModel ageLimit;

}
