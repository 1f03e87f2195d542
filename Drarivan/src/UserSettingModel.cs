/*
 * Serializable response with stopper and safety strings, a password flag and a result string.
 */
using System;


[System.Serializable]
public class UserSettingModel : BaseModel<UserSettingModel> {

	public SettingModel setting;
	public bool password;
	public string result;

}

[System.Serializable]
public class SettingModel {
	public string stopper;
	public string safety;
}
