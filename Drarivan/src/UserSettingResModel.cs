/*
 * Serializable response type that adds no fields to BaseModel.
 */
using System;


[System.Serializable]
public class UserSettingResModel : BaseModel<UserSettingResModel> {

}
