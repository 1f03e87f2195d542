/*
 * Adds a single success flag to BaseModel, false by default.
 */
using System;

[Serializable]
public class GeoCreateFriendModel : BaseModel<GeoCreateFriendModel>
{
	public bool success;

	public GeoCreateFriendModel()
	{
	}
}
