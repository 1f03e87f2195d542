/// <summary>
/// UI向けの共通処理
/// </summary>
public static class UIUtility
{
	/// <summary>
	/// 秒数を表示用の文字列にする。languageFlag が true なら「1時間2分5秒」の形(0の部分は省く)、
	/// false なら 01:02:05 の形(時間が0なら 02:05)。
	/// </summary>
	public static string ConvertTime(int time, bool languageFlag = false)
	{
		// Example: 3725 seconds gives h=1, min=2, sec=5, which is "01:02:05". 125 seconds gives
		// "02:05".
		int h = time / 3600;
		int min = (time - h * 3600) / 60;
		int sec = time - h * 3600 - min * 60;

		string str = string.Empty;
		if (languageFlag)
		{
			// With languageFlag set, 0 seconds produces an empty string, since every part is
			// skipped.
			if (h > 0)
				str += h.ToString() + GameString.GetString("HOUR");
			if (min > 0)
				str += min.ToString() + GetMinutesType(min);
			if (sec > 0)
				str += sec.ToString() + GameString.GetString("SECOND");
		}
		else
		{
			if (h > 0)
				str += ZeroCheck(h) + ":";
			// Minutes always appear, even when zero, so 5 seconds gives "00:05".
			str += ZeroCheck(min) + ":";
			str += ZeroCheck(sec);
		}
		return str;
	}

	private static string ZeroCheck(int num)
	{
		return num < 10 ? "0" + num.ToString() : num.ToString();
	}

	// 分の単語は一の位で変わる
	private static string GetMinutesType(int m)
	{
		// Example: 12 minutes ends in 2 and uses MINUTES1, while 11 ends in 1 and uses MINUTES2.
		switch (m % 10)
		{
			case 2:
			case 5:
			case 7:
			case 9:
				return GameString.GetString("MINUTES1");
		}
		return GameString.GetString("MINUTES2");
	}
}
