/*
 * Serializable island summary with user id, name, like count, several levels and an address.
 */
using System;

[Serializable]
public class FriendListDetailModel
{
	public int userId;

	public string name;

	public int likeCount;

	public int lv;

	public int shopLv;

	public int extendFieldLv;

	public int titleLevel;

	public string address;

	public FriendListDetailModel()
	{
	}

	/// <summary>
	/// Copies each argument into the field of the same name. The parameterless constructor leaves
	/// every field at its default.
	/// </summary>
	public FriendListDetailModel(int _userId, string _name, int _likeCount, int _lv, int _shopLv, int _extendFieldLv, int _titleLevel, string _address)
	{
		userId = _userId;
		name = _name;
		likeCount = _likeCount;
		lv = _lv;
		shopLv = _shopLv;
		extendFieldLv = _extendFieldLv;
		titleLevel = _titleLevel;
		address = _address;
	}
}
