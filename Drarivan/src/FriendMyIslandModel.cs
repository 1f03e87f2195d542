/*
 * Adds a single FriendListInfoModel field, myIsland, to BaseModel.
 */
using System;

[Serializable]
public class FriendMyIslandModel : BaseModel<FriendMyIslandModel>
{
	public FriendListInfoModel myIsland;

	public FriendMyIslandModel()
	{
	}
}
