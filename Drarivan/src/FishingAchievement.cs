/*
 * Judges and describes the three collection-book conditions of each fish. _GetAchieve maps slot
 * 1–3 to a condition type and value from the fish's table row. GetAchievementText fills a
 * localized template with that value. UpdateRecord adds one catch to the record, then asks
 * _IsAchieved about each slot that is still at state 0 and raises it to 1. States of 1 or more are
 * never changed here.
 */
using UnityEngine;

/// <summary>
/// 魚ごとの3つの達成条件（図鑑の実績）
/// state: 0=未達成 1=今回達成 2=達成表示済み 3以上=サーバ受取済み
/// </summary>
public static class FishingAchievement
{
	static void _GetAchieve(FishListParam.InnerClass info, int index, out FishingAchievementType type, out string value)
	{
		switch (index)
		{
		case 1:		type = info.Achieve1; value = info.Achieve1Value; break;
		case 2:		type = info.Achieve2; value = info.Achieve2Value; break;
		case 3:		type = info.Achieve3; value = info.Achieve3Value; break;
		// Any index outside 1–3 gives NONE with an empty value, so its text is empty and it is
		// never achieved.
		default:	type = FishingAchievementType.NONE; value = string.Empty; break;
		}
	}

	static float _ToFloat(string value)
	{
		float result;
		// A value that does not parse reads as 0.
		return float.TryParse(value, out result) ? result : 0f;
	}

	/// <summary>
	/// 達成条件の文言
	/// </summary>
	public static string GetAchievementText(ItemList fish, int index)
	{
		FishListParam.InnerClass info = FishingController.GetFishParam(fish);
		// An ItemList with no row in the fish table gives empty text.
		if (info == null) return string.Empty;
		FishingAchievementType type;
		string value;
		_GetAchieve(info, index, out type, out value);
		switch (type)
		{
		case FishingAchievementType.SCALE:	return string.Format(GameString.GetString("FISHING_ACHIEVE_SCALE"), value);
		case FishingAchievementType.COUNT:	return string.Format(GameString.GetString("FISHING_ACHIEVE_COUNT"), value);
		// For ROD the value is itself a string key, so it is localized before it goes into the
		// template.
		case FishingAchievementType.ROD:	return string.Format(GameString.GetString("FISHING_ACHIEVE_ROD"), GameString.GetString(value));
		case FishingAchievementType.NOMISS:	return string.Format(GameString.GetString("FISHING_ACHIEVE_NOMISS"), value);
		default:							return string.Empty;
		}
	}

	/// <summary>
	/// 1匹分を記録に足し、新たに満たした条件を1にする。missCount&lt;0は不明（判定しない）
	/// </summary>
	public static FishingModel.FishRecord UpdateRecord(FishingModel.FishRecord record, FishListParam.InnerClass info, float size, int missCount, ItemList rod)
	{
		if (record == null)
		{
			// A first catch starts a fresh record flagged as new.
			record = new FishingModel.FishRecord();
			record.isNew = true;
		}
		record.count++;
		// The record keeps the largest size seen so far.
		record.size = Mathf.Max(record.size, size);

		// Checked after count++, so COUNT with value 3 is met on the third catch: count goes from
		// 2 to 3, and 3 >= 3.
		if (record.achieve1_state == 0 && _IsAchieved(info, 1, record, size, missCount, rod)) record.achieve1_state = 1;
		if (record.achieve2_state == 0 && _IsAchieved(info, 2, record, size, missCount, rod)) record.achieve2_state = 1;
		if (record.achieve3_state == 0 && _IsAchieved(info, 3, record, size, missCount, rod)) record.achieve3_state = 1;
		return record;
	}

	static bool _IsAchieved(FishListParam.InnerClass info, int index, FishingModel.FishRecord record, float size, int missCount, ItemList rod)
	{
		FishingAchievementType type;
		string value;
		_GetAchieve(info, index, out type, out value);
		switch (type)
		{
		// Compares the size of this catch, not the stored maximum.
		case FishingAchievementType.SCALE:	return size >= _ToFloat(value);
		case FishingAchievementType.COUNT:	return record.count >= _ToFloat(value);
		// Compares the rod's enum name with the value string, and a NONE rod never qualifies.
		case FishingAchievementType.ROD:	return rod != ItemList.NONE && rod.ToString() == value;
		// A missCount of -1 (unknown) never equals 0, so NOMISS is not met.
		case FishingAchievementType.NOMISS:	return missCount == 0;
		default:							return false;
		}
	}
}
