/*
 * Serializable response carrying a single status string.
 */
using System;


[System.Serializable]
public class UserSettingCheckPasswordModel : BaseModel<UserSettingCheckPasswordModel> {

	public string status;

}
