/*
 * Holds the localized text table set in the inspector and serves it through static lookups.
 * Initialize copies Strings into an EL_IDMap keyed by ID, reads the language index from Property
 * and collects the entries that have a serif genre. Every static method therefore needs Initialize
 * to have run first. Lookups pick the column for the current language and turn the escapes in it
 * into display text.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan;

public class GameString : EL_Singleton<GameString>
{
	private static int LANGUAGE_COUNT = 5;

	public float[] characterSpacings;
	public float[] lineSpacings;

	[System.Serializable]
	public class LocalStrings : EL_IDMapValue<string>, System.IComparable<LocalStrings>
	{
		public bool IsWord;
		public string ID;
		/// <summary>
		/// One string per language column; m_LanguageIndex selects the column that is read.
		/// </summary>
		public string[] Strings = new string[LANGUAGE_COUNT];
		public Customer.SERIF_GENRE SerifGenre = Customer.SERIF_GENRE.NONE;

		public LocalStrings()
		{
			this.ID = string.Empty;
			
			for (int i = 0 ; i < LANGUAGE_COUNT ; ++ i)
			{
				this.Strings[i] = string.Empty;
			}
		}
		
		public string GetID()
		{
			return this.ID;
		}
		
		public int CompareTo(LocalStrings other)
		{
			return this.ID.CompareTo(other.ID);
		}
	}
	
	public static void SetIndex(int iIndex)
	{
		m_LanguageIndex = iIndex;
	}
	
	public static int GetIndex()
	{
		return m_LanguageIndex;
	}
	
	public LocalStrings[] Strings;
	
	private static LocalStrings[] sStrings = null;
	private static EL_IDMap<string, LocalStrings> sStringMap = null;
	private static List<LocalStrings> sSerifList = null;

	private static int m_LanguageIndex;
	
	public static bool HasString(string name)
	{
		return sStringMap.ContainsKey (name);
	}
	
	public static string GetString(string iID, bool useKana = false, bool size = true)
	{
		bool noUse;
		string buff = _GetString(iID, out noUse, useKana, size);
		// In English, entries flagged IsWord lose their plural markers and become upper case; for
		// example, "Apple(s)" becomes "APPLE".
		if(Property.IsEN()) {
			// 機能覚えるメッセージ表示用
			if(noUse) {
				// 複数形削除
				buff = buff.Replace("(s)", string.Empty);
				buff = buff.Replace("(es)", string.Empty);
				// 主語だった場合は全部大文字に
				buff = buff.ToUpper();
			}
		}
		return buff;
	}

	public static string GetStringInSentence(string iID, bool useKana = false, bool size = true)
	{
		bool noUse;
		return _GetString(iID, out noUse, useKana, size);
	}
	
	private static string _GetString(string iID, out bool isWord, bool useKana, bool size)
	{
		isWord = false;
		if (!sStringMap.ContainsKey(iID))
		{
			return null;
		}
		
		// The kana variant is used only if an entry with the ID plus "_r" exists; otherwise the
		// plain entry is read.
		useKana = useKana && sStringMap.ContainsKey (iID + "_r");
		
		LocalStrings item = sStringMap[!useKana ? iID : iID + "_r"];
		isWord = item.IsWord;
		
		if (m_LanguageIndex >= item.Strings.Length) {
			return null;
		}

		// A literal backslash-n becomes a newline and "<C>" becomes a comma. The text is then
		// trimmed, and after that each underscore becomes CRLF.
		string iBuff = item.Strings[m_LanguageIndex].Replace("\\n", "\n").Replace("<C>", ",").Trim();
		//実改行は表示改行に変換する
		iBuff = iBuff.Replace("_", "\r\n");
		if (useKana && Property.IsJP()) {
			int j = iBuff.IndexOf("(");
			if (j >= 0) {
				if(size) {
					iBuff = iBuff.Insert (j, string.Empty) + string.Empty;
				}
			}
		}
		return iBuff;
	}
	

	public static List<string> GetSerifs(Customer.SERIF_GENRE genre)
	{
		List<string> res = new List<string>();
		foreach (LocalStrings ls in sSerifList) {
			if (ls.SerifGenre == genre) {
				res.Add (ls.ID);
			}
		}
		return res;
	}
	
	
	public static string GetJpString(string iID)
	{
		
		if (!sStringMap.ContainsKey(iID))
		{
			return null;
		}
		
		
		LocalStrings item = sStringMap[iID];
		
		// Always reads column 0, whatever the current language.
		string iBuff = item.Strings[0].Replace("\\n" , "\n").Replace("<C>", ",").Trim();
		
		//実改行は表示改行に変換する
		iBuff = iBuff.Replace("_" , "\r\n");
		

		return iBuff;
		
	}
	
	protected override void Initialize()
	{
		GameString.sStrings = Strings;
		// Entries with an empty ID are skipped, and for duplicate IDs the first one is kept.
		GameString.sStringMap = new EL_IDMap<string, LocalStrings>(sStrings, string.Empty);

		m_LanguageIndex = (int)Property.LanguageIndex;

		this.enabled = false;

		/// 特殊キャラのセリフリストを作成
		sSerifList = new List<LocalStrings>();
		foreach (LocalStrings ls in sStringMap.Values) {
			if (ls.SerifGenre != Customer.SERIF_GENRE.NONE) {
				sSerifList.Add(ls);
			}
		}

	}
	
	/// <summary>
	/// Returns -1 for an unknown ID or an out-of-range language index. The length is taken before
	/// underscores are expanded, so "a_b" counts as 3 even though GetString returns 4 characters.
	/// </summary>
	public static int GetStringLength(string iID)
	{
		if (!sStringMap.ContainsKey(iID))
		{
			return -1;
		}
		
		LocalStrings item = sStringMap[iID];
		
		if (m_LanguageIndex >= item.Strings.Length) {
			return -1;
		}

		string iBuff = item.Strings[m_LanguageIndex].Replace("\\n" , "\n").Replace("<C>", ",").Trim();
		return iBuff.Length;
	}
}
