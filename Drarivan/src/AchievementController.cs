using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 実績. Counts each record by name; a record whose goal (m_Goals, set on the scene object) is reached is unlocked and
/// reported to the platform's game service.
/// </summary>
public class AchievementController : MonoBehaviour
{
	[Serializable]
	public class Goal
	{
		public string name;
		public long count;
	}

	public static AchievementController sInstance;

	private static AchievementSaveData s_Data = new AchievementSaveData();

	[SerializeField] private List<Goal> m_Goals = new List<Goal>();

	private void Awake() { sInstance = this; }

	private void OnDestroy() { if (sInstance == this) sInstance = null; }

	public static AchievementSaveData GetSaveData() { return s_Data; }

	public static void SetSaveData(AchievementSaveData data)
	{
		s_Data = data ?? new AchievementSaveData();
		if (s_Data.records == null) s_Data.records = new Dictionary<string, AchievementSaveData.AchievementRecord>();
	}

	private static AchievementSaveData.AchievementRecord GetRecord(string name)
	{
		AchievementSaveData.AchievementRecord record;
		if (!s_Data.records.TryGetValue(name, out record))
		{
			record = new AchievementSaveData.AchievementRecord();
			s_Data.records.Add(name, record);
		}
		return record;
	}

	public void CountUp(string name, int count = 1)
	{
		var record = GetRecord(name);
		record.c += count;
		Check(name, record);
	}

	/// <summary>
	/// Records the value when it is higher than the one kept (maximums and totals).
	/// </summary>
	public void Overwrite(string name, int value)
	{
		var record = GetRecord(name);
		if (value <= record.c) return;
		record.c = value;
		Check(name, record);
	}

	public void CountUpItem(ItemList item, int count) { CountUp("GET_" + item, count); }

	public void CountUpFacility(string facilityName, int count) { CountUp("FACILITY_" + facilityName.Replace("(Clone)", string.Empty), count); }

	private void Check(string name, AchievementSaveData.AchievementRecord record)
	{
		if (record.u) return;
		var goal = m_Goals.Find(g => g.name == name);
		if (goal == null || goal.count <= 0) return;
		float percent = Mathf.Min(100f, record.c * 100f / goal.count);
		if (percent >= 100f) record.u = true;
		Singleton<GameService>.I.ReportAchievement(name, percent);
	}

	/// <summary>
	/// Sends the unlocked records again (after a sign-in).
	/// </summary>
	public void ResentUnlockAchievements()
	{
		foreach (var pair in s_Data.records)
		{
			if (pair.Value.u) Singleton<GameService>.I.ReportAchievement(pair.Key, 100f);
		}
	}

	/// <summary>
	/// Result from the platform: statusCode 0 is success.
	/// </summary>
	public void OnReportAchievement(string achievementId, int statusCode, int percent)
	{
		if (statusCode != 0 || string.IsNullOrEmpty(achievementId)) return;
		if (percent >= 100) GetRecord(achievementId).u = true;
	}
}
