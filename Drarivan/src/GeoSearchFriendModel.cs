/*
 * Carries a userList of FriendListInfoModel entries, null until assigned.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class GeoSearchFriendModel : BaseModel<GeoSearchFriendModel>
{
	public List<FriendListInfoModel> userList;

	public GeoSearchFriendModel()
	{
	}
}
