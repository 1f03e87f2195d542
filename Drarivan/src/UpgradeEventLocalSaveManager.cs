using UnityEngine;
using System.Collections.Generic;
using Drarivan;

/// <summary>
/// Keeps the last upgrade-event master from the server, for starts without a connection.
/// </summary>
public static class UpgradeEventLocalSaveManager
{
	private const string UPGRADE_EVENT_MASTER_KEY = "UPGRADE_EVENT_MASTER_KEY";

	public static bool SaveMaster(List<UpgradeEventResModel> master)
	{
		// A friend's island must not overwrite this player's own list.
		if (FriendIslandController.In())
		{
			return false;
		}

		string json = JSONSerializer.Serialize(master);
		if (string.IsNullOrEmpty(json) == false)
		{
			PlayerPrefs.SetString(UPGRADE_EVENT_MASTER_KEY, json);
			return true;
		}
		return false;
	}

	/// <summary>
	/// null when nothing has been saved.
	/// </summary>
	public static List<UpgradeEventResModel> LoadMaster()
	{
		if (PlayerPrefs.HasKey(UPGRADE_EVENT_MASTER_KEY))
		{
			var json = PlayerPrefs.GetString(UPGRADE_EVENT_MASTER_KEY);
			if (string.IsNullOrEmpty(json) == false)
			{
				return JSONSerializer.Deserialize<List<UpgradeEventResModel>>(json);
			}
		}
		return null;
	}

	public static void ClearSave()
	{
		PlayerPrefs.DeleteKey(UPGRADE_EVENT_MASTER_KEY);
	}
}
