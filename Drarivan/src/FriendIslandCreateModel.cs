/*
 * Declares one field, a success flag, on top of BaseModel.
 */
using System;

[Serializable]
public class FriendIslandCreateModel : BaseModel<FriendIslandCreateModel>
{
	public bool success;

	public FriendIslandCreateModel()
	{
	}
}
