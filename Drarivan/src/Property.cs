using UnityEngine;

/// <summary>
/// Build settings. This is a development build: release is false, so the debug checks stay on.
/// LanguageIndex is the language of the build; its order is that of the string tables (JP 0, EN 1, KR 2, CN 3).
/// </summary>
public static class Property
{
	public enum LANGUAGES
	{
		JP = 0,		// 日本語
		EN = 1,		// 英語
		KR = 2,		// 韓国語
		CN = 3,		// 中国語
	}

	public static bool release = false;

	public static string BundleIdentifier = "jp.brarovik.drarivan";

	public static LANGUAGES LanguageIndex = LANGUAGES.JP;

	// セーブデータの形式 (SaveDataModel_2)
	public const int SAVE_DATA_VERSION = 2;
	// PlayerPrefs のキーにつく版番号
	public const int SAVE_VERSION = 10;

	// デバッグオプション
	public static bool debugDaylyBonus = false;
	public static bool debugRuntimeHierarchy = false;

	public static bool IsJP()
	{
		return LanguageIndex == LANGUAGES.JP;
	}

	public static bool IsEN()
	{
		return LanguageIndex == LANGUAGES.EN;
	}

	public static string SaveVersion()
	{
		return SAVE_VERSION.ToString();
	}

	public static string GetStoreURL()
	{
		return "https://play.google.com/store/apps/details?id=" + BundleIdentifier;
	}
}
