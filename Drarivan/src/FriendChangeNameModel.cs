/*
 * Adds one FriendListInfoModel, myIsland, on top of BaseModel.
 */
using System;

[Serializable]
public class FriendChangeNameModel : BaseModel<FriendChangeNameModel>
{
	public FriendListInfoModel myIsland;

	public FriendChangeNameModel()
	{
	}
}
