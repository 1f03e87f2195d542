/*
 * Keeps the game's settings and progress flags in Unity PlayerPrefs under fixed key strings.
 * Booleans go through two private helpers that store them as the ints 1 and 0. Strings and ints
 * are read and written directly, each with its own default for a missing key. Per-campaign and
 * per-goods flags build their key by appending a name or an enum value to a prefix. Nothing here
 * calls PlayerPrefs.Save, so writes reach disk only when Unity saves the prefs.
 */
using UnityEngine;

/// <summary>
/// The game's PlayerPrefs keys. Each key is named after its Get/Set pair.
/// </summary>
public static class PrefsAccessor
{
	/// <summary>
	/// Any stored nonzero int reads as true. The default is turned into 1 or 0 first, so a missing
	/// key gives back def: with def true and no key, GetInt returns 1 and the result is true.
	/// </summary>
	private static bool GetBool(string key, bool def) { return PlayerPrefs.GetInt(key, def ? 1 : 0) != 0; }
	/// <summary>
	/// Writes only 1 or 0, so values written here always round-trip through GetBool.
	/// </summary>
	private static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	/// <summary>
	/// true until SetFirstActive(true) records that the island has been set up (first play).
	/// </summary>
	public static bool GetFirstActive() { return !GetBool("FirstActive", false); }
	/// <summary>
	/// The stored flag is the inverse of GetFirstActive. SetFirstActive(true) stores 1 and
	/// GetFirstActive then returns false. Passing false makes GetFirstActive return true again.
	/// </summary>
	public static void SetFirstActive(bool active) { SetBool("FirstActive", active); }

	/// <summary>
	/// The key string is the name on disk. Changing its spelling would read a missing key and fall
	/// back to false for every existing player.
	/// </summary>
	public static bool GetUserCreateSccess() { return GetBool("UserCreateSccess", false); }
	public static void SetUserCreateSccess(bool success) { SetBool("UserCreateSccess", success); }

	public static void SetAdvanced(bool advanced) { SetBool("Advanced", advanced); }

	/// <summary>
	/// Defaults differ by key: sound effects, BGM, push and SNS read as on until written, while
	/// security and stopper read as off.
	/// </summary>
	public static bool GetUseSE() { return GetBool("UseSE", true); }
	public static void SetUseSE(bool on) { SetBool("UseSE", on); }
	public static bool GetUseBGM() { return GetBool("UseBGM", true); }
	public static void SetUseBGM(bool on) { SetBool("UseBGM", on); }
	public static bool GetUsePush() { return GetBool("UsePush", true); }
	public static void SetUsePush(bool on) { SetBool("UsePush", on); }
	public static bool GetUseSecurity() { return GetBool("UseSecurity", false); }
	public static void SetUseSecurity(bool on) { SetBool("UseSecurity", on); }
	public static bool GetUseStopper() { return GetBool("UseStopper", false); }
	public static void SetUseStopper(bool on) { SetBool("UseStopper", on); }
	public static bool GetUseSNS() { return GetBool("UseSNS", true); }
	public static void SetUseSNS(bool on) { SetBool("UseSNS", on); }

	/// <summary>
	/// Both saving options read as off until the player sets them.
	/// </summary>
	public static bool GetSavingSound() { return GetBool("SavingSound", false); }
	public static void SetSavingSound(bool on) { SetBool("SavingSound", on); }
	public static bool GetSavingDeco() { return GetBool("SavingDeco", false); }
	public static void SetSavingDeco(bool on) { SetBool("SavingDeco", on); }

	/// <summary>
	/// Reads as an empty string until the first write.
	/// </summary>
	public static string MasterVersion
	{
		get { return PlayerPrefs.GetString("MasterVersion", ""); }
		set { PlayerPrefs.SetString("MasterVersion", value); }
	}

	public static string InformationVersion
	{
		get { return PlayerPrefs.GetString("InformationVersion", ""); }
		set { PlayerPrefs.SetString("InformationVersion", value); }
	}

	/// <summary>
	/// Both int values read as 0 until written.
	/// </summary>
	public static int GetAccessoryVersion() { return PlayerPrefs.GetInt("AccessoryVersion", 0); }
	public static void SetAccessoryVersion(int version) { PlayerPrefs.SetInt("AccessoryVersion", version); }

	public static int GetItemDiscountScrollId() { return PlayerPrefs.GetInt("ItemDiscountScrollId", 0); }
	public static void SetItemDiscountScrollId(int id) { PlayerPrefs.SetInt("ItemDiscountScrollId", id); }

	/// <summary>
	/// Badge of a campaign: shown once per campaign name.
	/// </summary>
	public static bool HasCampaingBadgeShown(string name) { return GetBool("CampaignBadgeShown_" + name, false); }
	/// <summary>
	/// Each campaign name gets its own key, "CampaignBadgeShown_" followed by the name. The check
	/// and the setter build the same key, and nothing here clears it once set.
	/// </summary>
	public static void EnableCampaignBadgeShown(string name) { SetBool("CampaignBadgeShown_" + name, true); }

	/// <summary>
	/// Stored as given, and read as an empty string until set.
	/// </summary>
	public static string GetShopDecoPartsList() { return PlayerPrefs.GetString("ShopDecoPartsList", ""); }
	public static void SetShopDecoPartsList(string list) { PlayerPrefs.SetString("ShopDecoPartsList", list); }

	/// <summary>
	/// Each of the four accessory lists is kept as an opaque string under its own key, with an
	/// empty string as the default.
	/// </summary>
	public static string GetAccessoryCoordinateSpaceList() { return PlayerPrefs.GetString("AccessoryCoordinateSpaceList", ""); }
	public static void SetAccessoryCoordinateSpaceList(string json) { PlayerPrefs.SetString("AccessoryCoordinateSpaceList", json); }
	public static string GetAccessoryRecommendSpaceList() { return PlayerPrefs.GetString("AccessoryRecommendSpaceList", ""); }
	public static void SetAccessoryRecommendSpaceList(string json) { PlayerPrefs.SetString("AccessoryRecommendSpaceList", json); }
	public static string GetAccessoryHeadSpaceList() { return PlayerPrefs.GetString("AccessoryHeadSpaceList", ""); }
	public static void SetAccessoryHeadSpaceList(string json) { PlayerPrefs.SetString("AccessoryHeadSpaceList", json); }
	public static string GetAccessoryBodySpaceList() { return PlayerPrefs.GetString("AccessoryBodySpaceList", ""); }
	public static void SetAccessoryBodySpaceList(string json) { PlayerPrefs.SetString("AccessoryBodySpaceList", json); }

	/// <summary>
	/// Traveler lists (csv of ids); null while the server has never sent them.
	/// </summary>
	public static string GetTravelerCollection() { return PlayerPrefs.HasKey("TravelerCollection") ? PlayerPrefs.GetString("TravelerCollection") : null; }
	/// <summary>
	/// Unlike the other string getters, these return null for a missing key. Callers can therefore
	/// tell a list that was never stored from one stored as an empty string, which Get returns as
	/// "".
	/// </summary>
	public static void SetTravelerCollection(string csv) { PlayerPrefs.SetString("TravelerCollection", csv); }
	public static string GetTravelerColors() { return PlayerPrefs.HasKey("TravelerColors") ? PlayerPrefs.GetString("TravelerColors") : null; }
	public static void SetTravelerColors(string csv) { PlayerPrefs.SetString("TravelerColors", csv); }

	/// <summary>
	/// The JSON text is stored and returned unchanged, with "" when absent.
	/// </summary>
	public static string GetFunctionNote() { return PlayerPrefs.GetString("FunctionNote", ""); }
	public static void SetFunctionNote(string json) { PlayerPrefs.SetString("FunctionNote", json); }

	public static string GetItemGetCountEventNote() { return PlayerPrefs.GetString("ItemGetCountEventNote", ""); }
	public static void SetItemGetCountEventNote(string json) { PlayerPrefs.SetString("ItemGetCountEventNote", json); }

	/// <summary>
	/// The term is stored as date + term, the same form the callers compare it with.
	/// </summary>
	public static string GetFunassyiMoleTerm() { return PlayerPrefs.GetString("FunassyiMoleTerm", ""); }
	/// <summary>
	/// Date and term are joined with no separator: date "x" and term "y" are stored as "xy". The
	/// getter returns only that joined string, never the parts.
	/// </summary>
	public static void SetFunassyiMoleTerm(string date, string term) { PlayerPrefs.SetString("FunassyiMoleTerm", date + term); }
	/// <summary>
	/// The mole and butterfly counts default to 0. The butterfly term is stored exactly as passed,
	/// unlike the mole term.
	/// </summary>
	public static int GetFunassyiMoleCount() { return PlayerPrefs.GetInt("FunassyiMoleCount", 0); }
	public static void SetFunassyiMoleCount(int count) { PlayerPrefs.SetInt("FunassyiMoleCount", count); }
	public static string GetButterflyTerm() { return PlayerPrefs.GetString("ButterflyTerm", ""); }
	public static void SetButterflyTerm(string term) { PlayerPrefs.SetString("ButterflyTerm", term); }
	public static int GetButterflyCount() { return PlayerPrefs.GetInt("ButterflyCount", 0); }
	public static void SetButterflyCount(int count) { PlayerPrefs.SetInt("ButterflyCount", count); }

	/// <summary>
	/// The materials drawn for one florist goods, as "item:count,item:count".
	/// </summary>
	public static string GetLotFloristGoods(ItemList goods) { return PlayerPrefs.GetString("LotFloristGoods_" + goods, ""); }
	/// <summary>
	/// The key uses the enum value's name, so renaming an ItemList member changes the key and
	/// orphans its stored list.
	/// </summary>
	public static void SetLotFloristGoods(ItemList goods, string list) { PlayerPrefs.SetString("LotFloristGoods_" + goods, list); }

	/// <summary>
	/// Whether the move-in of each processing facility has been shown.
	/// </summary>
	public static bool GetMovePancakeFinish() { return GetBool("MovePancakeFinish", false); }
	/// <summary>
	/// Each processing facility has its own flag, and all of them read as false until set.
	/// </summary>
	public static void SetMovePancakeFinish(bool finish) { SetBool("MovePancakeFinish", finish); }
	public static bool GetMoveBreadFinish() { return GetBool("MoveBreadFinish", false); }
	public static void SetMoveBreadFinish(bool finish) { SetBool("MoveBreadFinish", finish); }
	public static bool GetMoveSandWichFinish() { return GetBool("MoveSandWichFinish", false); }
	public static void SetMoveSandWichFinish(bool finish) { SetBool("MoveSandWichFinish", finish); }
	public static bool GetMoveRedRiceFinish() { return GetBool("MoveRedRiceFinish", false); }
	public static void SetMoveRedRiceFinish(bool finish) { SetBool("MoveRedRiceFinish", finish); }
	public static bool GetMoveCarbonaraFinish() { return GetBool("MoveCarbonaraFinish", false); }
	public static void SetMoveCarbonaraFinish(bool finish) { SetBool("MoveCarbonaraFinish", finish); }
}
