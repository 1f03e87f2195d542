/*
 * BaseModel subclass that declares no fields of its own.
 */
using System;

[Serializable]
public class FriendQuickPermitModel : BaseModel<FriendQuickPermitModel>
{
	public FriendQuickPermitModel()
	{
	}
}
