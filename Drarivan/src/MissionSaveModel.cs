using System;
using System.Collections.Generic;

/// <summary>
/// Challenge board state kept in PlayerPrefs between runs.
/// </summary>
[Serializable]
public class MissionSaveModel
{
	public int level;
	public string title;
	public long nextCount;
	public List<MissionModel> missionList;

	/// <summary>
	/// Same rule as the loaded board: a level above zero, a title and a mission list.
	/// </summary>
	public bool Validate()
	{
		return level > 0 && !string.IsNullOrEmpty(title) && missionList != null;
	}
}
