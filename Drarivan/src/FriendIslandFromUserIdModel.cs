/*
 * Adds a single FriendListInfoModel field, friendIsland, to BaseModel.
 */
using System;

[Serializable]
public class FriendIslandFromUserIdModel : BaseModel<FriendIslandFromUserIdModel>
{
	public FriendListInfoModel friendIsland;

	public FriendIslandFromUserIdModel()
	{
	}
}
