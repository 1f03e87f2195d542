/*
 * Serializable data for traveler visits: a root model holding the player's own traveler, the
 * visiting travelers, a leave count and a mail list, plus the per-character and per-mail shapes it
 * nests.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan.Models;

/// <summary>
/// すれ違いモデル
/// </summary>
[System.Serializable]
public class TravelerModel : BaseModel<TravelerModel>
{
	public TravelerCharaModel myTraveler;
	public List<TravelerCharaModel> comeList;
	public int leaveCount;
	public List<TravelerMailModel> mailList;
}

/// <summary>
/// すれ違いキャラモデル
/// </summary>
[System.Serializable]
public class TravelerCharaModel
{
	public int id;
	public string islandName = string.Empty;
	public int islandID;
	public double leaveTime;

	/// <summary>
	/// ニャンコ生成用
	/// </summary>
	public Color bodyColor = new Color(1.0f, (254.0f / 255.0f), (169.0f / 255.0f));
	public int headID = -1;
	public int bodyID = -1;

	public string talkText;
	public List<CommonItemModel> present;
	public long likeCount;
	public bool canLike;
}

/// <summary>
/// メールモデル
/// </summary>
[System.Serializable]
public class TravelerMailModel
{
	public enum Type
	{
		MY_TRAVELER,
		OTHER_TRAVELER,
		OTHER,
	}

	public long id;
	public string title;
	public string body;
	/// <summary>
	/// Compared with the Type enum above, 0 corresponds to MY_TRAVELER, 1 to OTHER_TRAVELER and 2
	/// to OTHER.
	/// </summary>
	public int type;
	public bool isFavorite;
}
