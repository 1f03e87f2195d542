/*
 * Adds one FriendListInfoModel, friendIsland, on top of BaseModel.
 */
using System;

[Serializable]
public class FriendAddLikeCountModel : BaseModel<FriendAddLikeCountModel>
{
	public FriendListInfoModel friendIsland;

	public FriendAddLikeCountModel()
	{
	}
}
