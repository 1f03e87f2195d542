/*
 * Holds the game's raw cookie string in a singleton, saves it to PlayerPrefs under
 * COOKIE_STORE_KEY and parses it when asked. SetCookie stores and saves a new value and empties
 * the shared key/value cache. GetCookie reloads from PlayerPrefs while the in-memory value is
 * empty and refreshes MainToken. GetCookieValue rebuilds the cache from the current cookie the
 * first time it is read after a change, and IsValidCookie checks a candidate cookie's domain and
 * expiry without touching the stored state.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CookieManager : Singleton<CookieManager>
{
    public const string COOKIE_STORE_KEY = "COOKIE_STORE";

    private const string COOKIE_KEY_DOMAIN = "domain";

    private const string COOKIE_KEY_EXPIRES = "expires";

    private const string COOKIE_KEY_PATH = "path";

    private const string COOKIE_KEY_PT = "nyankopt";

    private const string DOMAIN_KEY_PT = "game-host.example";

    private string m_Cookie = string.Empty;

    /// <summary>
    /// main_token の値を返します
    /// </summary>
    public string MainToken = string.Empty;

    /// <summary>
    /// Static and filled only while empty; cleared when a new cookie is set, so the values reflect
    /// the current cookie.
    /// </summary>
    private static Dictionary<string, string> cookieDictionary = new Dictionary<string, string>();

    /// <summary>
    /// Remembers the cookie and MainToken from the last extraction, so ExtractMainToken skips the
    /// regex while both are unchanged.
    /// </summary>
    private Pair<string, string> m_tokenCache = new Pair<string, string>(string.Empty, string.Empty);

    /// <summary>
    /// Cookieを返します
    /// </summary>
    public string Cookie
    {
        get { return m_Cookie; }
        private set { m_Cookie = value; }
    }

    /// <summary>
    /// Loads the stored cookie and extracts MainToken as soon as the singleton starts.
    /// </summary>
    protected override void Initialize()
    {
        GetCookie();
    }

    /// <summary>
    /// Cookieを検証します
    /// </summary>
    /// <param name="rawCookie">Cookie</param>
    /// <returns>Cookie判定結果</returns>
    public static bool IsValidCookie(string rawCookie)
    {
        // Parsed into a throwaway dictionary so that validating a candidate never disturbs the
        // cached pairs of the current cookie.
        Dictionary<string, string> dic = new Dictionary<string, string>();

        GenerateCookieDictionary(rawCookie, dic);

        if (!dic.ContainsKey(COOKIE_KEY_DOMAIN))
        {
            Debug.LogError("CookieManager IsValidCookie Error domain is null");
            return false;
        }

        if (!(Singleton<CookieManager>.I.GetCookieDomain().Equals(dic[COOKIE_KEY_DOMAIN])))
        {
            Debug.LogError("CookieManager IsValidCookie Error domain is inValid" +
                "\trowCookieDomain=" + dic[COOKIE_KEY_DOMAIN] +
                "\tcorrectCookie=" + Singleton<CookieManager>.I.GetCookieDomain());
            return false;
        }

        DateTime DateTime;
        // A missing or unparseable expires entry passes; only a parsed date earlier than the local
        // clock rejects the cookie.
        if (dic.ContainsKey(COOKIE_KEY_EXPIRES)
            && DateTime.TryParse(dic[COOKIE_KEY_EXPIRES], out DateTime)
            && DateTime.Now > DateTime)
        {
            Debug.LogError("CookieManager Error expires over" +
                " rowCookieExpired=" + DateTime.ToString() +
                "\tcurrentDateTime=" + System.DateTime.Now.ToString());
            return false;
        }

        return true;
    }

    /// <summary>
    /// 生Cookieから要素を取得しやすいようにバラして保存します
    /// </summary>
    private static void GenerateCookieDictionary(string rawCookie, Dictionary<string, string> dic)
    {
        // Example: "a=1; domain=x" yields a→1 and domain→x. Segments without '=' are dropped, a
        // later duplicate key overwrites an earlier one, and text after a second '=' in a segment
        // is discarded.
        string[] rowCookies = rawCookie.Split(new char[] { ';' });
        foreach (string cookie in rowCookies)
        {
            if (string.IsNullOrEmpty(cookie))
            {
                continue;
            }
            string[] keyvalue = cookie.Split(new char[] { '=' });
            if (2 <= keyvalue.Length)
            {
                dic[keyvalue[0].Trim()] = keyvalue[1].Trim();
            }
        }
    }

    private string GetCookieDomain()
    {
        return DOMAIN_KEY_PT;
    }

    /// <summary>
    /// MainTokenを取り出します
    /// </summary>
    private static void ExtractMainToken()
    {
        // 前回の抽出結果と同一の場合は更新しない
        if (string.Equals(Singleton<CookieManager>.I.Cookie, Singleton<CookieManager>.I.m_tokenCache.Key)
            && string.Equals(Singleton<CookieManager>.I.MainToken, Singleton<CookieManager>.I.m_tokenCache.Value))
        {
            return;
        }

        // 正規表現でmainTokenを抽出する
        MatchCollection match = Regex.Matches(Singleton<CookieManager>.I.Cookie, "=(?<mainToken>.+)%3A");
        foreach (Match m in match)
        {
            string value = m.Groups["mainToken"].Value;
            if (!string.IsNullOrEmpty(value))
            {
                Singleton<CookieManager>.I.MainToken = value;
            }
        }

        // 抽出結果をキャッシュへ格納する
        Singleton<CookieManager>.I.m_tokenCache.Key = Singleton<CookieManager>.I.Cookie;
        Singleton<CookieManager>.I.m_tokenCache.Value = Singleton<CookieManager>.I.MainToken;
    }

    /// <summary>
    /// Cookieを設定する
    /// </summary>
    /// <param name="cookie">cookie</param>
    public static void SetCookie(string cookie)
    {
        Singleton<CookieManager>.I.Cookie = cookie;
        // Empties the static cache so the next GetCookieValue reparses the new cookie.
        cookieDictionary.Clear();

        // 保存する
        PlayerPrefs.SetString(CookieManager.COOKIE_STORE_KEY, cookie);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 指定したCookieを取得する
    /// </summary>
    public string GetCookieValue(string name)
    {
        // An empty cache triggers parsing; a cookie with no key=value pairs leaves it empty, so it
        // is reparsed on every call.
        if (cookieDictionary.Count <= 0)
        {
            GenerateCookieDictionary(Singleton<CookieManager>.I.Cookie, cookieDictionary);
        }

        if (!(cookieDictionary.ContainsKey(name)))
        {
            // Absent names give null, not an empty string.
            return null;
        }

        return cookieDictionary[name];
    }

    public string getPtCookieName()
    {
        return COOKIE_KEY_PT;
    }

    /// <summary>
    /// PtCookieを取得する
    /// </summary>
    /// <returns>PtCookieValue</returns>
    public string GetPtCookieValue()
    {
        return GetCookieValue(COOKIE_KEY_PT);
    }

    /// <summary>
    /// Cookieが有るかを判定します
    /// </summary>
    /// <returns>Cookieの有無</returns>
    public static bool HasCookie()
    {
        // Goes through GetCookie, so it also loads the stored cookie and refreshes MainToken.
        return (CookieManager.GetCookie().Length > 0);
    }

    /// <summary>
    /// Cookieを取得します
    /// </summary>
    /// <returns>Cookie</returns>
    public static string GetCookie()
    {
        // Reads PlayerPrefs only while nothing is held in memory; a missing key yields an empty
        // string.
        if (string.IsNullOrEmpty(Singleton<CookieManager>.I.Cookie))
        {
            Singleton<CookieManager>.I.Cookie = PlayerPrefs.GetString(CookieManager.COOKIE_STORE_KEY, string.Empty);
        }

        ExtractMainToken();

        return Singleton<CookieManager>.I.Cookie;
    }

    /// <summary>
    /// アプリケーションが終了するときに呼ばれます
    /// </summary>
    public void OnApplicationQuit()
    {
        // Writes the current cookie again on quit so PlayerPrefs holds the latest in-memory value.
        PlayerPrefs.SetString(CookieManager.COOKIE_STORE_KEY, Singleton<CookieManager>.I.Cookie);
        PlayerPrefs.Save();
    }
}
