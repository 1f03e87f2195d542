/*
 * Adds one boolean, alreadyFriend, to BaseModel; it defaults to false.
 */
using System;

[Serializable]
public class FriendUnfollowModel : BaseModel<FriendUnfollowModel>
{
	public bool alreadyFriend;

	public FriendUnfollowModel()
	{
	}
}
