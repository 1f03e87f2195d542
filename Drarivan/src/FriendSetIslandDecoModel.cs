/*
 * Adds a MyModel and a FriendListInfoModel, myIsland, on top of BaseModel.
 */
using System;

[Serializable]
public class FriendSetIslandDecoModel : BaseModel<FriendSetIslandDecoModel>
{
	public MyModel my;

	public FriendListInfoModel myIsland;

	public FriendSetIslandDecoModel()
	{
	}
}
