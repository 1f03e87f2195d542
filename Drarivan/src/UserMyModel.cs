using System;

/// <summary>
/// /user/my and /user/create.
/// </summary>
[Serializable]
public class UserMyModel : BaseModel<UserMyModel>
{
	public MyModel my;
}
