/*
 * Keeps four accessory shop shelves (coordinate, recommend, head and body) as cached lists built
 * from JSON strings read through PrefsAccessor. Each shelf has a private getter for the raw string
 * and a public Get…Space method. The getter falls back to a per-shelf default when the stored
 * value is null or empty. The Get…Space method compares that string with the one it last parsed
 * and rebuilds its list only when they differ. The last-parsed strings are static state shared
 * with IsJsonSameAsBefore, so every caller sees the same caches and the same comparison baseline.
 */
using Drarivan;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクセサリーのネットワークデータをヘルプするやつ
/// </summary>
public class AccessoryNetworkHelper
{
    //! BuyableAccessoryListの更新完了フラグ
    public static bool m_HasUpdateBuyableAccessoryList = true;

    //! 棚デフォルト値（コーディネート）
    static string m_DefaultCoordinateJson = "{\"items\":[]}\n";

    //! 棚デフォルト値（おすすめ）
    static string m_DefaultRecommendJson = "{\"items\":[]}\n";

    //! 棚デフォルト値（ヘッド）
    static string m_DefaultHeadJson = "{\"items\":[]}\n";

    //! 棚デフォルト値（ボディ）
    static string m_DefaultBodyJson = "{\"items\":[1486]}\n";

    //! 保存していたjson（コーディネート）
    static string m_BeforeReadCoordinateJson = string.Empty;

    //! 保存していたjson（おすすめ）
    static string m_BeforeReadRecommendJson = string.Empty;

    //! 保存していたjson（ヘッド）
    static string m_BeforeReadHeadJson = string.Empty;

    //! 保存していたjson（ボディ）
    static string m_BeforeReadBodyJson = string.Empty;

    //! new表示 アクセサリーショップの新着情報を見た時、falseになる
    public static bool m_IsShowAccessoryNews = false;

    //! 各棚の情報のキャッシュを持っておく
    static List<AccessoryCoordinateShelfModel> m_CachedCoordinateSpace = new();
    /// <summary>
    /// One cache per shelf. A Get…Space method returns the same instance until its JSON changes, so
    /// a caller that modifies a returned list also changes the cache.
    /// </summary>
    static List<AccessoryRecommendShelfModel> m_CachedRecommendSpace = new();
    static List<AccessoryHeadShelfModel> m_CachedHeadSpace = new();
    static List<AccessoryBodyShelfModel> m_CachedBodySpace = new();

    /// <summary>
    /// Returns true only when every shelf has been parsed at least once and each shelf's stored
    /// JSON still equals what was parsed. The first shelf that fails either test ends the check
    /// with false. The JSON getters turn a missing value into a non-empty default, so a saved
    /// string is empty only before that shelf's first Get…Space call. All four Get…Space methods
    /// must therefore have run before this can return true.
    /// </summary>
    public static bool IsJsonSameAsBefore()
    {
        if (m_BeforeReadCoordinateJson == string.Empty || GetCoordinateJson() != m_BeforeReadCoordinateJson)
        {
            return false;
        }

        if (m_BeforeReadRecommendJson == string.Empty || GetRecommendJson() != m_BeforeReadRecommendJson)
        {
            return false;
        }

        if (m_BeforeReadHeadJson == string.Empty || GetHeadJson() != m_BeforeReadHeadJson)
        {
            return false;
        }

        if (m_BeforeReadBodyJson == string.Empty || GetBodyJson() != m_BeforeReadBodyJson)
        {
            return false;
        }

        return true;
    }

    private static string GetCoordinateJson()
    {
        // PrefsからJsonを取る
        string json = PrefsAccessor.GetAccessoryCoordinateSpaceList();
        // A null or empty stored value yields the default, so the result is never empty and a
        // cleared preference reads the same as the default shelf.
        if (string.IsNullOrEmpty(json))
        {
            // なければデフォルトJsonを設定
            return m_DefaultCoordinateJson;
        }

        return json;
    }

    /// <summary>
    /// コーディネート棚を取得する
    /// </summary>
    public static List<AccessoryCoordinateShelfModel> GetCoordinateSpace()
    {
        string json = GetCoordinateJson();

        // キャッシュとサーバデータが違う場合、読み直す
        if (m_BeforeReadCoordinateJson != json)
        {
            // Saved before parsing, so the next call with the same string skips the rebuild, and
            // IsJsonSameAsBefore compares against it.
            m_BeforeReadCoordinateJson = json;

            // Split with no arguments breaks the string on whitespace, so each
            // whitespace-separated token is deserialized as one shelf model. For the default
            // string this gives the object followed by an empty token from the trailing newline.
            string[] param = json.Split();

            // A new list is assigned rather than the old one cleared, so a list handed out earlier
            // keeps its previous contents.
            m_CachedCoordinateSpace = new();

            if (param != null && 0 < param.Length)
            {
                for(int i = 0; i < param.Length; i++)
                {
                    string jsonString = param[i];
                    // Empty tokens come from trailing newlines or runs of whitespace and are
                    // skipped, so the default JSON yields a list of exactly one model.
                    if (jsonString != null && jsonString != string.Empty)
                    {
                        m_CachedCoordinateSpace.Add(JSONSerializer.Deserialize<AccessoryCoordinateShelfModel>(jsonString));
                    }
                }
            }
        }

        return m_CachedCoordinateSpace;
    }

    private static string GetRecommendJson()
    {
        // PrefsからJsonを取る
        string json = PrefsAccessor.GetAccessoryRecommendSpaceList();
        if (string.IsNullOrEmpty(json))
        {
            // なければデフォルトJsonを設定
            return m_DefaultRecommendJson;
        }

        return json;
    }

    /// <summary>
    /// おすすめ棚を取得する
    /// </summary>
    public static List<AccessoryRecommendShelfModel> GetRecommendSpace()
    {
        string json = GetRecommendJson();

        // キャッシュとサーバデータが違う場合、読み直す
        if (m_BeforeReadRecommendJson != json)
        {
            // Same rebuild-on-change rule as the coordinate shelf, with its own saved string and
            // cache.
            m_BeforeReadRecommendJson = json;

            string[] param = json.Split();

            m_CachedRecommendSpace = new();

            if (param != null && 0 < param.Length)
            {
                for (int i = 0; i < param.Length; i++)
                {
                    string jsonString = param[i];
                    if (jsonString != null && jsonString != string.Empty)
                    {
                        m_CachedRecommendSpace.Add(JSONSerializer.Deserialize<AccessoryRecommendShelfModel>(jsonString));
                    }
                }
            }
        }

        return m_CachedRecommendSpace;
    }


    private static string GetHeadJson()
    {
        // PrefsからJsonを取る
        string json = PrefsAccessor.GetAccessoryHeadSpaceList();
        if (string.IsNullOrEmpty(json))
        {
            // なければデフォルトJsonを設定
            return m_DefaultHeadJson;
        }

        return json;
    }

    /// <summary>
    /// ヘッド棚を取得する
    /// </summary>
    public static List<AccessoryHeadShelfModel> GetHeadSpace()
    {
        string json = GetHeadJson();

        // キャッシュとサーバデータが違う場合、読み直す
        if (m_BeforeReadHeadJson != json)
        {
            // Same rebuild-on-change rule as the coordinate shelf, with its own saved string and
            // cache.
            m_BeforeReadHeadJson = json;

            string[] param = json.Split();

            m_CachedHeadSpace = new();

            if (param != null && 0 < param.Length)
            {
                for (int i = 0; i < param.Length; i++)
                {
                    string jsonString = param[i];
                    if (jsonString != null && jsonString != string.Empty)
                    {
                        m_CachedHeadSpace.Add(JSONSerializer.Deserialize<AccessoryHeadShelfModel>(jsonString));
                    }
                }
            }
        }

        return m_CachedHeadSpace;
    }

    private static string GetBodyJson()
    {
        // PrefsからJsonを取る
        string json = PrefsAccessor.GetAccessoryBodySpaceList();
        if (string.IsNullOrEmpty(json))
        {
            // なければデフォルトJsonを設定
            return m_DefaultBodyJson;
        }

        return json;
    }

    /// <summary>
    /// ボディ棚を取得する
    /// </summary>
    public static List<AccessoryBodyShelfModel> GetBodySpace()
    {
        // The body default is the only default whose items array is not empty, so an unset body
        // preference still produces a model listing one item.
        string json = GetBodyJson();

        // キャッシュとサーバデータが違う場合、読み直す
        if (m_BeforeReadBodyJson != json)
        {
            m_BeforeReadBodyJson = json;

            string[] param = json.Split();

            m_CachedBodySpace = new();

            if (param != null && 0 < param.Length)
            {
                for (int i = 0; i < param.Length; i++)
                {
                    string jsonString = param[i];
                    if (jsonString != null && jsonString != string.Empty)
                    {
                        m_CachedBodySpace.Add(JSONSerializer.Deserialize<AccessoryBodyShelfModel>(jsonString));
                    }
                }
            }
        }

        return m_CachedBodySpace;
    }
}
