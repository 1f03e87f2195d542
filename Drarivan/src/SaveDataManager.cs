using Drarivan;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// セーブデータマネージャ
/// </summary>
public class SaveDataManager
{
    /// <summary>
    /// セーブデータキー
    /// </summary>
    public const string SAVE_DATA_KEY = "savedata";

    /// <summary>
    /// バックアップセーブデータキー
    /// </summary>
    public const string BACKUP_SAVE_DATA_KEY = "savedata_backup";

    /// <summary>
    /// マップの最大列数(旧セーブデータ用)
    /// </summary>
    public const int m_OldMaxMapColumn = 30;

    // ========================================================= //
    // ローカルファイル用バックアップ
    // ========================================================= //

    // ファイル名
    private static readonly string LOCAL_BACKUP_FILE = "qtpzn6easq6xt";
    private static readonly string COMMON_DATA_FILENAME = "dfkasxug2w";
    private static readonly string MAP_DATA_FILENAME = "af6b33ee063e8c72";

    // キャッシュ
    private static string m_commonDataCachePath = string.Empty;

    // キー種類
    private static readonly string OLD_DATA_HASH_KEY = "OLD";
    private static readonly string COMMON_DATA_HASH_KEY = "CMM";
    private static readonly string ISLAND_DATA_HASH_KEY = "LAND";

    // バックアップファイルパス
    private static Dictionary<string, string> m_localDataFilename =
        new Dictionary<string, string>()
    {
        { OLD_DATA_HASH_KEY, LOCAL_BACKUP_FILE },
        { COMMON_DATA_HASH_KEY, LOCAL_BACKUP_FILE + "cm" },
        { ISLAND_DATA_HASH_KEY + "1", LOCAL_BACKUP_FILE + "1" },
        { ISLAND_DATA_HASH_KEY + "2", LOCAL_BACKUP_FILE + "2" }
    };

    /// <summary>
    /// 2列目以降の島のにゃんこ総数
    /// </summary>
    public static readonly int ISLAND2_NYANKO = 2;

    // セーブデータ
    private static SaveDataModel_2 m_saveData = null;

    // 図鑑にある物を地図上に置くと図鑑には既に積まれている。
    // 今積んでいるものを地図上から外すと再度積まれるのでそれをチェックする為
    // 何個積んでも図鑑には最大１つまでしか加算されない
    private static Dictionary<MAP_TYPE, Dictionary<Vector2Int, int>> m_gridObjList;

    /// <summary>
    /// セーブデータをロードしたときのフィールド状態
    /// </summary>
    private static Dictionary<MAP_TYPE, List<int>> m_fieldCropList;

    /// <summary>
    /// 一個目の島のタイマー情報
    /// </summary>
    private static IslandObjectTime m_firstIslandTime = new IslandObjectTime();
    /// <summary>
    /// 二個目の島のタイマー情報
    /// </summary>
    private static IslandObjectTime m_secondIslandTime = new IslandObjectTime();

    /// <summary>
    /// セーブデータロードフラグ
    /// </summary>
    public static bool LoadFinishFlag = false;

    /// <summary>
    /// 他人の島のロードかどうか(表示のみ)
    /// </summary>
    static bool m_isFriendSaveData = false;

    // デバッグ用
    private static string debug_secondMapPath1 = string.Empty;
    private static string debug_secondMapPath2 = string.Empty;
    private static string debug_secondMapPath3 = string.Empty;
    private static string debug_secondMapJson1 = string.Empty;
    private static string debug_secondMapJson2 = string.Empty;
    private static string debug_secondMapJson3 = string.Empty;

    public static bool IsFriendSaveData() { return m_isFriendSaveData; }
    public static void SetFriendSaveData(bool isFriend) { m_isFriendSaveData = isFriend; }

    /// <summary>
    /// セーブデータのロードが終わったかどうか
    /// </summary>
    /// <returns></returns>
    public static bool GetLoadFinishFlag()
    {
        return LoadFinishFlag;
    }

    /// <summary>
    /// 図鑑一個持ち支援のデータセットを取得する
    /// </summary>
    /// <returns></returns>
    public static Dictionary<Vector2Int, int> GetObjectList(MAP_TYPE _type)
    {
        if (!m_gridObjList.ContainsKey(_type))
        {
            return null;
        }

        return m_gridObjList[_type];
    }

    public static List<int> GetCropList(MAP_TYPE _type)
    {
        if (!m_fieldCropList.ContainsKey(_type))
        {
            return null;
        }

        return m_fieldCropList[_type];
    }

    public static IslandObjectTime GetTimerList(MAP_TYPE _type)
    {
        switch(_type)
        {
            case MAP_TYPE.FIRST_MAP:
                return m_firstIslandTime;
            case MAP_TYPE.SECOND_MAP:
                return m_secondIslandTime;
            default:
                return null;
        }
    }

    /// <summary>
    /// セーブデータ削除
    /// </summary>
    public static void DeleteSaveData()
    {
        try
        {
			string persistentPath = Application.persistentDataPath;
			foreach(string filepath in Directory.GetFiles(persistentPath))
			{
				File.Delete(filepath);
			}
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public static void SetDirty()
    {
        /// 直近のデータを取ってくる
        var localData = LoadFromBackupData();
        if (!localData.ContainsKey(OLD_DATA_HASH_KEY) || string.IsNullOrEmpty(localData[OLD_DATA_HASH_KEY]))
        {
            var bkData = PlayerPrefs.GetString(BACKUP_SAVE_DATA_KEY);
            if (localData.ContainsKey(OLD_DATA_HASH_KEY))
            {
                localData[OLD_DATA_HASH_KEY] = bkData;
            }
            else
            {
                localData.Add(OLD_DATA_HASH_KEY, bkData);
            }
        }
        
        /// セーブデータへ記録
        PlayerPrefs.SetString(SAVE_DATA_KEY, localData[OLD_DATA_HASH_KEY]);

        // 共通情報データの処理
        if (localData.ContainsKey(COMMON_DATA_HASH_KEY) && !string.IsNullOrEmpty(localData[COMMON_DATA_HASH_KEY]))
        {
            // ファイルへ書き込み
            WriteCommonDataJson(localData[COMMON_DATA_HASH_KEY], false);
        }

        // 第一マップの処理
        if (localData.ContainsKey(ISLAND_DATA_HASH_KEY + "1") && !string.IsNullOrEmpty(localData[ISLAND_DATA_HASH_KEY + "1"]))
        {
            // ファイルへ書き込み
            var mapPath = GetMapDataPath(MAP_TYPE.FIRST_MAP);
            File.WriteAllText(mapPath, localData[ISLAND_DATA_HASH_KEY + "1"]);
        }

        // 第二マップの処理
        if (localData.ContainsKey(ISLAND_DATA_HASH_KEY + "2") && !string.IsNullOrEmpty(localData[ISLAND_DATA_HASH_KEY + "2"]))
        {
            // ファイルへ書き込み
            var mapPath = GetMapDataPath(MAP_TYPE.SECOND_MAP);
            File.WriteAllText(mapPath, localData[ISLAND_DATA_HASH_KEY + "2"]);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// セーブデータバックアップ
    /// 引き継ぎ用に相変わらずPlayerPrefsにも保存する
    /// </summary>
    public static void Backup(Dictionary<string, string> jsonData, Action<bool> onFinished = null, bool isCheckAdvanced = false)
    {
        // フレンド島の場合は処理しない
        if (FriendIslandController.In())
        {
            if (null != onFinished) { onFinished(true); }
            return;
        }

        // ※念のため、PlayerPrefsにも書き込む
        if (jsonData.ContainsKey(OLD_DATA_HASH_KEY))
        {
            // ※念のため、PlayerPrefsにも書き込む
            PlayerPrefs.SetString(BACKUP_SAVE_DATA_KEY, jsonData[OLD_DATA_HASH_KEY]);
        }
        PlayerPrefs.Save();

        /// サーバーへバックアップ
        _BackupToServer(jsonData, onFinished, isCheckAdvanced);
    }


    /// <summary>
    /// ローカルにJSONテキストを保存
    /// </summary>
    /// <param name="data"></param>
    public static void WriteLocalData(SaveDataModel_2 data)
    {
    }

    /// <summary>
    /// JSONテキストを保存
    /// </summary>
    /// <param name="_json"></param>
    /// <returns>成功したかどうか</returns>
    public static bool BackupToLocalData(Dictionary<string, string> _json)
    {
        return true;
    }

    /// <summary>
    /// ローカルファイルからバックアップロード
    /// </summary>
    private static Dictionary<string, string> LoadFromBackupData()
    {
        Dictionary<string, string> jsonData = new Dictionary<string, string>();

        try
        {
            foreach (var pair in m_localDataFilename)
            {
                // ローカルに保存されているデータを取得して再保存する
                string path = GetLocalBackupPath(pair.Key);
                if (string.IsNullOrEmpty(path)) { continue; }
                if (!File.Exists(path))
                {
                    continue;
                }
                var json = File.ReadAllText(path);
                jsonData.Add(pair.Key, json);
            }
        }
        catch (Exception)
        {
            return null;
        }

        return jsonData;
    }

    /// <summary>
    /// バックアップファイル名取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private static string GetLocalBackupPath(string key)
    {
        if (!m_localDataFilename.ContainsKey(key)) { return null; }
        StringBuilder sbPath = new StringBuilder(Application.persistentDataPath);
        sbPath.Append("/").Append(m_localDataFilename[key]).Append(".dat");
        return sbPath.ToString();
    }

    /// <summary>
    /// マップデータのパスを返す
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    private static string GetMapDataPath(MAP_TYPE _type)
    {
        StringBuilder sbMap = new StringBuilder(Application.persistentDataPath);
        sbMap.Append("/");
        sbMap.Append(MAP_DATA_FILENAME).Append((int)_type).Append(".dat");
        return sbMap.ToString();
    }

    public static string ToolGetMapDataPath(MAP_TYPE _type)
    {
        return GetMapDataPath(_type);
    }

    /// <summary>
    /// 現在のセーブデータの内容を返す
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, string> GetAllSaveData()
    {
        var json = new Dictionary<string, string>();
        json.Add(OLD_DATA_HASH_KEY, PlayerPrefs.GetString(SAVE_DATA_KEY));

        string commonJson = GetCommonDataJson();
        json.Add(COMMON_DATA_HASH_KEY, commonJson);

        for (int mapType = 0; mapType < 2; mapType++)
        {
            json.Add(ISLAND_DATA_HASH_KEY + (mapType + 1), LoadMapJsonData((MAP_TYPE)mapType));
        }
        return json;
    }

    /// <summary>
    /// サーバーにバックアップ
    /// </summary>
    /// <param name="jsonData"></param>
    private static void _BackupToServer(Dictionary<string, string> jsonData, Action<bool> onFinished, bool isCheckAdvanced)
    {
        // フレンド島の場合は処理しない
        if (FriendIslandController.In())
        {
            if (null != onFinished) onFinished(true);
            return;
        }

        if (jsonData.ContainsKey(COMMON_DATA_HASH_KEY))
        {
            var commonJson = jsonData[COMMON_DATA_HASH_KEY];
            var masetedData = new BackupIslandList();
            var hash = string.Empty;

            hash = ISLAND_DATA_HASH_KEY + "1";
            masetedData.island_1 = jsonData.ContainsKey(hash) ? jsonData[hash] : string.Empty;

            hash = ISLAND_DATA_HASH_KEY + "2";
            masetedData.island_2 = jsonData.ContainsKey(hash) ? jsonData[hash] : string.Empty;

            WebRequest.sInstance.SaveBackupPartial(
                commonJson,
                masetedData,
                !isCheckAdvanced ? 0 : 1,
                onFinished
                );
        }
    }

    public static void debug_WriteSecondIsland(bool isCommon, bool isFirst, bool isSecond)
    {
        if(string.IsNullOrEmpty(debug_secondMapJson1))
        {
            var data = Encryption.EncryptRJ256(
                JSONSerializer.Serialize(m_saveData.m_commonData));

            int size = data.Length;
            debug_secondMapJson1 = "size[" + size + "]" + data;
        }

        if (string.IsNullOrEmpty(debug_secondMapJson2))
        {
            var data = Encryption.EncryptRJ256(
                JSONSerializer.Serialize(m_saveData.m_firstIslandData));

            int size = data.Length;
            debug_secondMapJson2 = "size[" + size + "]" + data;
        }

        if (string.IsNullOrEmpty(debug_secondMapJson3))
        {
            var data = Encryption.EncryptRJ256(
                JSONSerializer.Serialize(m_saveData.m_secondIslandData));

            int size = data.Length;
            debug_secondMapJson3 = "size[" + size + "]" + data;
        }

        if (string.IsNullOrEmpty(debug_secondMapPath1))
        {
            debug_secondMapPath1 = GetCommonDataPath();
        }

        if (string.IsNullOrEmpty(debug_secondMapPath2))
        {
            debug_secondMapPath2 = GetMapDataPath(MAP_TYPE.FIRST_MAP);
        }

        if (string.IsNullOrEmpty(debug_secondMapPath3))
        {
            debug_secondMapPath3 = GetMapDataPath(MAP_TYPE.SECOND_MAP);
        }

        if (isCommon && !string.IsNullOrEmpty(debug_secondMapJson1) && !string.IsNullOrEmpty(debug_secondMapPath1))
        {
            File.WriteAllText(debug_secondMapPath1, debug_secondMapJson1);
        }

        if (isFirst && !string.IsNullOrEmpty(debug_secondMapJson2) && !string.IsNullOrEmpty(debug_secondMapPath2))
        {
            File.WriteAllText(debug_secondMapPath2, debug_secondMapJson2);
        }

        if (isSecond && !string.IsNullOrEmpty(debug_secondMapJson3) && !string.IsNullOrEmpty(debug_secondMapPath3))
        {
            File.WriteAllText(debug_secondMapPath3, debug_secondMapJson3);
        }
    }

    /// <summary>
    /// セーブデータの書き込み
    /// </summary>
    /// <param name="data"></param>
    private static void write(SaveDataModel_2 data)
    {
        if (data == null) { return; }

        var commonData = data.m_commonData;
        var json = JSONSerializer.Serialize(commonData);
        var encrypted = Encryption.EncryptRJ256(json);

        // データ容量をサイズごと暗号化に付け加える
        int common_length = encrypted.Length;
        encrypted = "size[" + common_length + "]" + encrypted;

        // ファイルへ書き込み
        WriteCommonDataJson(encrypted, true);

        // 島データ
        writeTempSaveData(JSONSerializer.Serialize(data.m_firstIslandData), MAP_TYPE.FIRST_MAP);
        if (data.m_secondIslandData != null)
        {
            writeTempSaveData(JSONSerializer.Serialize(data.m_secondIslandData), MAP_TYPE.SECOND_MAP);
        }
        // データ更新
        FlushSaveData();
    }

    // 文字列データのセーブへ変更
    public static void WriteStringData(string common, List<string> islandList)
    {
        var encrypted = Encryption.EncryptRJ256(common);
        // データ容量をサイズごと暗号化に付け加える
        int common_length = encrypted.Length;
        encrypted = "size[" + common_length + "]" + encrypted;
        // ファイルへ書き込み
        WriteCommonDataJson(encrypted, true);

        // 島データ
        if (islandList.Count >= 1 && !string.IsNullOrEmpty(islandList[0]))
        {
            writeTempSaveData(islandList[0], MAP_TYPE.FIRST_MAP);
        }
        if (islandList.Count >= 2 && !string.IsNullOrEmpty(islandList[1]))
        {
            writeTempSaveData(islandList[1], MAP_TYPE.SECOND_MAP);
        }
        // データ更新
        FlushSaveData();
    }

    private static void writeTempSaveData(string json, MAP_TYPE type)
    {
        if (string.IsNullOrEmpty(json)) { return; }

        var encrypted = Encryption.EncryptRJ256(json);
        if (!string.IsNullOrEmpty(encrypted))
        {
            // データ容量をサイズごと暗号化に付け加える
            int first_length = encrypted.Length;
            encrypted = "size[" + first_length + "]" + encrypted;

            // マップデータは別データ
            string tempFirstPath = GetMapDataPath(type) + "_temp";
            File.WriteAllText(tempFirstPath, encrypted);
        }
    }

    /// <summary>
    /// 一時ファイルの内容を正規データにする
    /// </summary>
    private static void FlushSaveData()
    {
        // 正しく書けた場合
        string newLocalPath, newFirstIslandPath, newSecondIslandPath;
        string commonPath, firstIslandPath, secondIslandPath;

        newLocalPath = GetLocalBackupPath(COMMON_DATA_HASH_KEY);
        newFirstIslandPath = GetLocalBackupPath(ISLAND_DATA_HASH_KEY + "1");
        newSecondIslandPath = GetLocalBackupPath(ISLAND_DATA_HASH_KEY + "2");

        if (File.Exists(newLocalPath))
        {
            File.Delete(newLocalPath);
        }
        if (File.Exists(newFirstIslandPath))
        {
            File.Delete(newFirstIslandPath);
        }
        if (File.Exists(newSecondIslandPath))
        {
            File.Delete(newSecondIslandPath);
        }

        // データ更新
        commonPath = GetCommonDataPath();
        firstIslandPath = GetMapDataPath(MAP_TYPE.FIRST_MAP);
        secondIslandPath = GetMapDataPath(MAP_TYPE.SECOND_MAP);

        if (File.Exists(commonPath))
        {
            File.Move(commonPath, newLocalPath);
        }
        if (File.Exists(firstIslandPath))
        {
            File.Move(firstIslandPath, newFirstIslandPath);
        }
        if (File.Exists(secondIslandPath))
        {
            File.Move(secondIslandPath, newSecondIslandPath);
        }

        // 一時ファイルを書き換え
        string tempCommonPath = GetCommonDataPath() + "_temp";
        string tempFirstPath = GetMapDataPath(MAP_TYPE.FIRST_MAP) + "_temp";
        string tempSecondPath = GetMapDataPath(MAP_TYPE.SECOND_MAP) + "_temp";

        File.Move(tempCommonPath, commonPath);
        File.Move(tempFirstPath, firstIslandPath);
        if (File.Exists(tempSecondPath))
        {
            File.Move(tempSecondPath, secondIslandPath);
        }
    }

    /// <summary>
    /// バックアップからデータ復旧
    /// </summary>
    public static void RepairFromBackup()
    {
        // バックアップの場所
        string localBCPath, localFIPath, localSIPath;
        localBCPath = GetLocalBackupPath(COMMON_DATA_HASH_KEY);
        localFIPath = GetLocalBackupPath(ISLAND_DATA_HASH_KEY + "1");
        localSIPath = GetLocalBackupPath(ISLAND_DATA_HASH_KEY + "2");

        // データの場所
        string commonPath, firstIslandPath, secondIslandPath;
        commonPath = GetCommonDataPath();
        firstIslandPath = GetMapDataPath(MAP_TYPE.FIRST_MAP);
        secondIslandPath = GetMapDataPath(MAP_TYPE.SECOND_MAP);

        if (File.Exists(localBCPath))
        {
            File.Copy(localBCPath, commonPath, true);
        }

        if (File.Exists(localFIPath))
        {
            File.Copy(localFIPath, firstIslandPath, true);
        }

        if (File.Exists(localSIPath))
        {
            File.Copy(localSIPath, secondIslandPath, true);
        }
    }
    
    /// <summary>
    /// 旧データから新データを作成します。
    /// </summary>
    /// <param name="_oldData"></param>
    /// <returns></returns>
    public static SaveDataModel_2 Old2NewData(SaveDataModel _oldData)
    {
        SaveDataModel_2 newData = new SaveDataModel_2();

        //==========================================================//
        // 共通データ情報を作成
        //==========================================================//
        newData.m_commonData = new SaveDataModel_2.CommonSaveData();
        newData.m_commonData.user = _oldData.user;
        newData.m_commonData.akindoshop = _oldData.akindoshop;
        newData.m_commonData.present = _oldData.present;
        newData.m_commonData.news = _oldData.news;
        newData.m_commonData.friendIsland = _oldData.friendIsland;
        newData.m_commonData.fishing = _oldData.fishing;
        newData.m_commonData.achievement = _oldData.achievement;
        newData.m_commonData.gameService = _oldData.gameService;
        newData.m_commonData.version = _oldData.version;
        newData.m_commonData.eventObjects = _oldData.eventObjects;
        newData.m_commonData.functionNote = _oldData.functionNote;
        newData.m_commonData.systemData = _oldData.systemData;
        newData.m_commonData.eventCurrency = _oldData.eventCurrency;
        newData.m_commonData.newEventCurrency = _oldData.newEventCurrency;
        newData.m_commonData.flowerPointEvent = _oldData.flowerPointEvent;
        newData.m_commonData.explorerPointEvent = _oldData.explorerPointEvent;

        // 工房情報を作成
        newData.m_commonData.facilityCommonData.OldToNewFacilityModel(_oldData.facility);

        // 旧バージョンから来た人は現在のマップ側の島データとして作成する
        SaveDataModel_2.IslandDataBase islandSaveData = null;
        if (newData.m_commonData.user.curMap == MAP_TYPE.FIRST_MAP)
        {
            newData.m_firstIslandData = new SaveDataModel_2.FirstIslandData();
            islandSaveData = newData.m_firstIslandData;

            newData.m_firstIslandData.rockstar = _oldData.rockstar;
            
            newData.m_firstIslandData.explorer = _oldData.explorer;

            newData.m_firstIslandData.fishery = _oldData.fishery;
        }
        newData.m_secondIslandData = null;
        if (newData.m_commonData.user.curMap == MAP_TYPE.SECOND_MAP)
        {
            newData.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
            islandSaveData = newData.m_secondIslandData;

            newData.m_secondIslandData.facilityBuild = new FacilityBuildModel();
            newData.m_secondIslandData.customerBook = new CustomerBookModel();
            newData.m_secondIslandData.customerInfo = new CustomerInfo();
            newData.m_secondIslandData.cruiseShipInfo = new CruiseShipInfo();
            newData.m_secondIslandData.catShopInfo = new CatShopInfo();
        }

        // 初期マップ情報作成
        if(islandSaveData != null)
        {
            islandSaveData.map = _oldData.map;
            islandSaveData.ordershop = _oldData.ordershop;
            islandSaveData.field = _oldData.field;
            islandSaveData.animal = _oldData.animal;
            islandSaveData.animalShed = _oldData.animalShed;
            islandSaveData.flowerBed = _oldData.flowerBed;
            islandSaveData.facility.OldToNewFacilityModel(_oldData.facility);
            islandSaveData.amuse = _oldData.amuse;
            islandSaveData.tree = _oldData.tree;
            islandSaveData.obj = _oldData.obj;
            islandSaveData.quitForceDisposition = _oldData.quitForceDisposition;
            islandSaveData.tutorial = _oldData.tutorial;
            islandSaveData.nyanko = _oldData.nyanko;
            islandSaveData.nyanko.total = _oldData.user.all_cat;
        }

        return newData;
    }

    /// <summary>
    ///  JSONファイルを作成
    /// </summary>
    /// <param name="_json"></param>
    private static void WriteCommonDataJson(string _json, bool _isTemp = false)
    {
        var path = GetCommonDataPath();
        if (_isTemp)
        {
            path += "_temp";
        }
        File.WriteAllText(path, _json);
    }

    /// <summary>
    /// 共通データのJSONを取得する
    /// </summary>
    /// <returns></returns>
    public static string GetCommonDataJson()
    {
        var path = GetCommonDataPath();
        if (File.Exists(path))
        {
			string encrypted_json = File.ReadAllText(path);

            // データ容量をサイズごと暗号化に付け加える
            int common_length = CheckEncryptHeader(ref encrypted_json);
            if(common_length > 0 && encrypted_json.Length != common_length)
            {
                Debug.LogError("Data Size is not Match!");
                return string.Empty;
            }

            string json = string.Empty;
            try
            {
                json = Encryption.DecryptRJ256(encrypted_json).TrimEnd('\0');
            }
            catch (Exception)
            {
                Debug.LogError("Decrypt Failed!");
            }
            return json;
        }

        return string.Empty;
    }

    /// <summary>
    /// 共通データのJSONパスを取得する
    /// </summary>
    /// <returns></returns>
    private static string GetCommonDataPath()
    {
        if (string.IsNullOrEmpty(m_commonDataCachePath))
        {
            StringBuilder sbCommon = new StringBuilder(Application.persistentDataPath);
            sbCommon.Append("/").Append(COMMON_DATA_FILENAME).Append(".dat");
            m_commonDataCachePath = sbCommon.ToString();
        }
        return m_commonDataCachePath;
    }

    public static string ToolGetCommonDataPath() {
        return GetCommonDataPath();
    }

    /// <summary>
    /// 旧セーブデータを読み込む
    /// </summary>
    /// <returns></returns>
    public static SaveDataModel readOldData()
    {
        var json = PlayerPrefs.GetString(SAVE_DATA_KEY, string.Empty);
        return JSONSerializer.Deserialize<SaveDataModel>(json);
    }

    public static SaveDataModel_2.CommonSaveData readCommonData()
    {
        return JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(
                GetCommonDataJson());
    }

    public static SaveDataModel_2.CommonSaveData TryReadCommonData()
    {
        SaveDataModel_2.CommonSaveData data = null;

        try
        {
            data = readCommonData();
            if (data == null)
            {
                // システムに見つからなかったら
                // ファイルを確認して、あったら復旧を試みて再読み込み
                var dataPath = GetCommonDataPath();
                if (File.Exists(dataPath))
                {
                    RepairFromBackup();
                    data = readCommonData();
                }
                else
                {
                    // ファイルが存在してなかったら、バックアップからデータ作成(データ破損)
                    var bkPath = GetLocalBackupPath(COMMON_DATA_HASH_KEY);
                    if (File.Exists(bkPath))
                    {
                        RepairFromBackup();
                        data = readCommonData();
                    }
                }
            }
        }
        catch(Exception)
        {
            RepairFromBackup();
            data = readCommonData();
        }

        return data;
    }

    public static bool CheckAndRepairData()
    {
        bool isNeedRepair = false;

        string common = GetCommonDataJson();
        string firstIsland = LoadMapJsonData(MAP_TYPE.FIRST_MAP);
        string secondIsland = LoadMapJsonData(MAP_TYPE.SECOND_MAP);
        if( string.IsNullOrEmpty(common) ||
            string.IsNullOrEmpty(firstIsland) )
        {
            isNeedRepair = true;
        }

        try
        {
            if (!isNeedRepair)
            {
                var data_c = JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(common);
                if(data_c == null)
                {
                    isNeedRepair = true;
                }
                else
                {
                    var data_1 = JSONSerializer.Deserialize<SaveDataModel_2.FirstIslandData>(firstIsland);
                    if(data_1 == null)
                    {
                        isNeedRepair = true;
                    }
                    else if(!string.IsNullOrEmpty(secondIsland))
                    {
                        var data_2 = JSONSerializer.Deserialize<SaveDataModel_2.SecondIslandData>(secondIsland);
                        if (data_2 == null)
                        {
                            isNeedRepair = true;
                        }
                    }
                }
            }
        }
        catch(Exception)
        {
            isNeedRepair = true;
        }

        if(isNeedRepair)
        {
            RepairFromBackup();
            return true;
        }

        var readData = readCommonData();

        // 修復してないと仮定してデータを再チェック
        if (!isNeedRepair)
        {
            bool isNeedSub = false;

            // あるべき島セーブがない
            if(readData.systemData.isCreateSecondMap && string.IsNullOrEmpty(secondIsland))
            {
                isNeedSub = true;
            }
            // 無いはずの島セーブがある
            else if(!readData.systemData.isCreateSecondMap && !string.IsNullOrEmpty(secondIsland))
            {
                isNeedSub = true;

                // バックアップを消してあげる
                var secondServer = GetLocalBackupPath(ISLAND_DATA_HASH_KEY + "2");
                var secondLocal = GetMapDataPath(MAP_TYPE.SECOND_MAP);
                if(File.Exists(secondServer))
                {
                    File.Delete(secondServer);
                }
                if (File.Exists(secondLocal))
                {
                    File.Delete(secondLocal);
                }
            }

            if(isNeedSub)
            {
                RepairFromBackup();
                isNeedRepair = true;
            }
        }

        return isNeedRepair;
    }

    /// <summary>
    /// 新規セーブデータを読み込む
    /// </summary>
    /// <returns></returns>
    public static SaveDataModel_2 readNewData(int _loadMapNo, bool _isMapInit)
    {
        SaveDataModel_2 readData = new SaveDataModel_2();

        // データ内容の整合性チェック, 修復
        CheckAndRepairData();

        // 共通データ読み込み
        var firstIslandJson = LoadMapJsonData(MAP_TYPE.FIRST_MAP);
        var secondIslandJson = LoadMapJsonData(MAP_TYPE.SECOND_MAP);

        // データを作成
        readData.m_commonData = readCommonData();
        readData.m_firstIslandData = JSONSerializer.Deserialize <SaveDataModel_2.FirstIslandData>(firstIslandJson);
        readData.m_secondIslandData = null;
        if (!string.IsNullOrEmpty(secondIslandJson))
        {
            readData.m_secondIslandData = JSONSerializer.Deserialize<SaveDataModel_2.SecondIslandData>(secondIslandJson);
        }

        FunctionController.I.m_FunctionNoteSaveData = readData.m_commonData.functionNote;

        // マップ初期化
        if (_isMapInit)
        {
            MapController.I.Initialize(_loadMapNo == -1 ? readData.m_commonData.user.curMap : (MAP_TYPE)_loadMapNo);
        }

        MAP_TYPE useMap = _loadMapNo == -1 ? readData.m_commonData.user.curMap : (MAP_TYPE)_loadMapNo;
        // 島二がないと仮定してセーブデータを再度作る
        if(useMap == MAP_TYPE.SECOND_MAP && readData.m_secondIslandData == null)
        {
            readData.m_secondIslandData = CreateSecondIslandData();
        }

        return readData;
    }

    private static SaveDataModel_2.SecondIslandData CreateSecondIslandData()
    {
        var data = new SaveDataModel_2.SecondIslandData();

        // 基本グリッド作成(島二では列単位で作成)
        MapController.sInstance.SetUpDefaultMap();
        foreach (var grid in MapController.sInstance.GetAllGrids())
        {
            if (grid.m_ObjectType == 0)
            {
                // 他島の海は扱いが違うので、本値を入れておき、シーン遷移時に競合させない
                grid.m_ObjectType = -1;
            }
        }

        // グリッド作成と同じビルドスタイルで作成
        data.map.grid2 = CreateGridSaveData();
        data.map.gridVersion = 1;

        // ゲットにゃんこ人数は固定で２にゃんこを設定
        data.nyanko.total = ISLAND2_NYANKO;

        // お手伝いさんは島二がないので全初期化
        data.customerInfo = new CustomerInfo();

        return data;
    }

    public static string LoadMapJsonData(MAP_TYPE _mapType)
    {
        var path = GetMapDataPath(_mapType);
        if (File.Exists(path))
        {
			string encrypted_json = File.ReadAllText(path);
			
            // データ容量をサイズごと暗号化に付け加える
            int common_length = CheckEncryptHeader(ref encrypted_json);
            if (common_length > 0 && encrypted_json.Length != common_length)
            {
                Debug.LogError("Data Size is not Match!");
                return string.Empty;
            }

            string json = string.Empty;
            try
            {
                json = Encryption.DecryptRJ256(encrypted_json).TrimEnd('\0');
            }
            catch (Exception)
            {
                Debug.LogError("Decrypt Failed!");
                return string.Empty;
            }
            return json;
        }

        return string.Empty;
    }

    private static int CheckEncryptHeader(ref string str)
    {
        int ret = 0;
        if (str.StartsWith("size["))
        {
            string sizeStr = string.Empty;
            int size = 5;
            for (int i = 5; i < 21; i++)
            {
                if (str[i] == ']')
                {
                    size = i+1;
                    break;
                }
                sizeStr += str[i];
            }
            if (!string.IsNullOrEmpty(sizeStr))
            {
                ret = int.Parse(sizeStr);
            }
            str = str.Remove(0, size);
        }

        return ret;
    }

    /// <summary>
    /// マップマス目データ作成
    /// </summary>
    /// <returns></returns>
    private static MapGridsSaveData CreateGridSaveData()
    {
        MapGridsSaveData grids = new MapGridsSaveData();

        foreach (var grid in MapController.sInstance.GetAllGrids())
        {
            var type = grid.m_ObjectType;
            var coord = grid.m_Coord;
            var isExtend = grid.m_IsExtended;

            // 他島の海はスキップ
            if (type == -1)
            {
                continue;
            }

            if (type == -1004)
            {
                continue;
            }

            // 未初期化はスキップ
            if (type < 0 && !MAP_ID.IsKeepOut(type))
            {
                continue;
            }

            // データリストに登録
            grids.coords.Add(coord);
            grids.extends.Add(isExtend ? (byte)1 : (byte)0);
            grids.type.Add(EncodeMapId(type));
        }

        foreach (var grid in MapController.sInstance.GetAllGrids())
        {
            var type = grid.m_TileType;
            var coord = grid.m_Coord;

            // 未初期化はスキップ
            if (type == -1) { continue; }

            // データリストに登録
            grids.tileCoords.Add(coord);
            grids.tiletype.Add(EncodeMapId(type));
        }

        return grids;
    }

    /// <summary>
    /// 古いIDからXYを算出して取得します
    /// </summary>
    /// <param name="mapid"></param>
    /// <returns></returns>
    private static Vector2Int GetCoordFromOldMapId(int mapid)
    {
        return new Vector2Int(mapid % m_OldMaxMapColumn , mapid / m_OldMaxMapColumn);
    }

    private struct MapIdEncoding
    {
        public int encode;
        public int decode;
    }

    private static MapIdEncoding[] m_MapIdEncodingTable =
    {
        new MapIdEncoding { encode = 1, decode = -1000 },
        new MapIdEncoding { encode = 2, decode = -1100 },
        new MapIdEncoding { encode = 3, decode = -1002 }
    };

    private static int EncodeMapId(int id)
    {
        foreach (var encoding in m_MapIdEncodingTable)
        {
            if (encoding.decode == id)
            {
                return encoding.encode;
            }
        }
        return id;
    }

    public static int DecodeMapId(int id)
    {
        foreach (var encoding in m_MapIdEncodingTable)
        {
            if (encoding.encode == id)
            {
                return encoding.decode;
            }
        }
        return id;
    }

    public class IslandObjectTime
    {
        public long cropLongTime;
        public long treeLongTime;
        public long animalLongTime;
        public long facilityLongTime;

        public bool isNothing;
        public List<long> buildingTimeList = new List<long>();

        public IslandObjectTime()
        {

        }

        public void Clear()
        {
            isNothing = false;
            cropLongTime = 0;
            treeLongTime = 0;
            animalLongTime = 0;
            facilityLongTime = 0;
            buildingTimeList.Clear();
        }
    }

    /// <summary>
    /// セーブデータモデル作成
    /// </summary>
    private static void CreateSaveDataModel()
    {
        // アイテムリスト
        var itemList = GameController.sInstance.m_ItemList;

        // 実行中のマップタイプ
        MAP_TYPE mapType = PlayerController.I.GetMapType();

        // 実行中のマップタイプから正しい方に変更
        SaveDataModel_2.IslandDataBase targetIsland = null;
        switch(mapType)
        {
            case MAP_TYPE.FIRST_MAP:
                {
                    targetIsland = m_saveData.m_firstIslandData;
                }
                break;
            case MAP_TYPE.SECOND_MAP:
                {
                    targetIsland = m_saveData.m_secondIslandData;
                }
                break;
            default:
                {
                    Debug.LogError("Save Error!!! Unknown Map Type!!");
                    return;
                }
        }

        //==========================================================//
        // ユーザー情報を生成
        //==========================================================//
        // 端末固有のIDを登録
        m_saveData.m_commonData.user.deviceId = NetworkNative.getUniqueDeviceId();
        // ユーザーID
        m_saveData.m_commonData.user.id = PlayerController.GetUserId();
        // ユーザーレベル
        m_saveData.m_commonData.user.lv = PlayerController.GetLevel();
        // お金
        m_saveData.m_commonData.user.money = PlayerController.GetMoney();
        // 累計使用金額
        m_saveData.m_commonData.user.all_use_money = PlayerController.GetAllUseMoney();
        // 累計獲得金額
        m_saveData.m_commonData.user.all_get_money= PlayerController.GetAllGetMoney();
        // お金
        m_saveData.m_commonData.user.money = PlayerController.GetMoney();
        // 土星通貨
        m_saveData.m_commonData.user.catCoin = PlayerController.GetCatCoin();
        // ユーザー名
        m_saveData.m_commonData.user.name = string.Empty;
        // ユーザー経験値
        m_saveData.m_commonData.user.exp = PlayerController.GetExperience();
        // ネクスト経験値
        m_saveData.m_commonData.user.next_exp = PlayerController.GetNextLevelExperience();
        // アイテム所有数
        m_saveData.m_commonData.user.itemcount = new int[3900];
        //カタログおよびアイテム所有数を取得
        for (int i = 0; i < 3900; i++) {
            m_saveData.m_commonData.user.itemcount[i] = PlayerController.GetItemCount(itemList.Param[i].ObjectName);
        }
        // 時間情報
        m_saveData.m_commonData.user.delta_time = GameController.sInstance.m_DeltaTime.ToString();
        // 宇宙探索タイム
        m_saveData.m_commonData.user.starrock_create_time = GameController.GetStarRockTime().ToString();
        // マップタイプ
        m_saveData.m_commonData.user.curMap = mapType;
        
        //==========================================================//
        // マス目情報を生成
        //==========================================================//
        // 分解済みデータを削除
        targetIsland.map.grid = new MapGridController[0];
        // 分解済みデータもバージョン2で入れておく
        targetIsland.map.grid2 = CreateGridSaveData();

        // ターンしたオブジェクトを再設定
        targetIsland.obj.object_turn2 = new List<Vector2Int>();
        targetIsland.obj.tile_turn2 = new List<Vector2Int>();
        foreach (ObjectManager _object in ObjectManager.m_AllObject)
        {
            if (null != _object)
             {
                DecoPartTile decoPartTile = _object.GetComponent<DecoPartTile>();
                if (_object.HasTurned && decoPartTile == null)
                {
                    targetIsland.obj.object_turn2.Add(_object.m_Coord);
                }
                else if(_object.HasTurned && decoPartTile != null)
                {
                    targetIsland.obj.tile_turn2.Add(_object.m_Coord);
                }
            }
        }
        if( GameController.sInstance != null)
        {
            foreach(var coord in GameController.sInstance.GetLateObjectMapIDs())
            {
                if (PlayerController.GetTurnObjectMapId().Contains(coord) && !targetIsland.obj.object_turn2.Contains(coord))
                {
                    targetIsland.obj.object_turn2.Add(coord);
                }
                if (PlayerController.GetTurnTileCoord().Contains(coord) && !targetIsland.obj.tile_turn2.Contains(coord))
                {
                    targetIsland.obj.tile_turn2.Add(coord);
                }
            }
        }

        // 最終アクセス日時を登録
        targetIsland.map.leaveTime = MapController.I.GetLeaveTime();

        //エクステンドした看板の情報を取得・保存
        targetIsland.map.extend_area = ExtendFieldManager.m_ExtendedFieldIds;
        targetIsland.map.extend_time = new List<string>();
        BushManager bushmanager = MapController.I.GetBushManager();
        if (bushmanager != null)
        {
            foreach (ExtendFieldManager _extend in bushmanager.GetSignBoards())
            {
                targetIsland.map.extend_time.Add(_extend.GetExtendStartTime().ToString());
            }
        }
        FirstMapManager firstmapmanager = MapController.sInstance.GetFirstMapManager();
        if (firstmapmanager != null)
        {
            targetIsland.map.extend_bridge_time = firstmapmanager.GetBrokenBridge().GetExtendStartTime().ToString();
            targetIsland.map.extend_staircase_time = firstmapmanager.GetBrokenStaircase().GetExtendStartTime().ToString();
            targetIsland.map.extend_sandybeach_time = firstmapmanager.GetBrokenSandyBeach().GetExtendStartTime().ToString();
        }

        if (MapController.I != null)
        {
            targetIsland.mapObject = MapController.I.GetMapObjectData();
        }

        // 島二の場合
        if (mapType != MAP_TYPE.FIRST_MAP)
        {
            //エクステンド時間を取得
            ExtendAreaManager ext = ExtendAreaManager.GetInstance();
            if (ext != null)
            {
                var timeList = ext.GetExtendStartTimes();

                targetIsland.map.extend_area = new List<int>();
                targetIsland.map.extend_time = new List<string>();
                foreach (var pair in timeList)
                {
                    targetIsland.map.extend_area.Add(pair.Key);
                    targetIsland.map.extend_time.Add(pair.Value.ToString());
                }
            }
        }

        //==========================================================//
        // オーダーショップ情報を生成
        //==========================================================//
        // 店レベル
        targetIsland.ordershop.max_shop_lv = ShopLevelController.GetShopLevel();
        // 開店しているかどうか
        targetIsland.ordershop.opened = ShopLevelController.IsOpened();
        // 特殊なお客さんの来訪日
        targetIsland.ordershop.special_order_visit_date = PlayerController.GetSpecialOrderVisitDate().ToString();

        // シーン移動時に訪れるネコは失われるのでオーダーレーンに来てたお客さんも保存を行う
        if (null != ShopLineManager.sInstance)
        {
            // ロイヤルネコ系達
            m_saveData.m_firstIslandData.ordershop.wait_time_list = new List<string>();
            foreach (var time in ShopLineManager.sInstance.m_CatWaitTimeList)
            {
                m_saveData.m_firstIslandData.ordershop.wait_time_list.Add(time.ToString());
            }

            m_saveData.m_firstIslandData.ordershop.visitor_data = new List<OrderShopModel.VisitorData>();
            foreach (var cat in ShopLineManager.sInstance.m_VisitCats)
            {
                m_saveData.m_firstIslandData.ordershop.visitor_data.Add(cat.GetSaveData());
            }
        }

        // シーン移動時に訪れるネコは失われるのでオーダーレーンに来てたお客さんも保存を行う
        if (null != CustomerManager.sInstance
            && m_saveData.m_secondIslandData != null)
        {
            m_saveData.m_secondIslandData.customerInfo = CustomerManager.sInstance.GetSaveData();
        }

        // シーン移動時に訪れるネコは失われるのでオーダーレーンに来てたお客さんも保存を行う
        if (null != CustomerManager.sInstance
            && m_saveData.m_secondIslandData != null)
        {
            // ロイヤルネコ系達
            m_saveData.m_secondIslandData.ordershop.wct = new List<string>();
            foreach (var time in CustomerManager.sInstance.m_CustomerWaitTimeList)
            {
                m_saveData.m_secondIslandData.ordershop.wct.Add(time.ToString());
            }
            m_saveData.m_secondIslandData.ordershop.customer_data = CustomerManager.m_CustomerData;
        }

        //==========================================================//
        // 万屋情報を生成
        //==========================================================//
        // 所有品
        m_saveData.m_commonData.akindoshop.box_item_list = null;
        m_saveData.m_commonData.akindoshop.box_item_list2 = null;
        var boxItemList = new Dictionary<string, int>();
        foreach (var pair in PlayerController.GetBox())
        {
            boxItemList.Add(pair.Key.ToString(), pair.Value);
        }
        m_saveData.m_commonData.akindoshop.box_item_list3 = boxItemList;
        // 取り扱い品
        m_saveData.m_commonData.akindoshop.unlocked_shop_item_list = new List<int>();
        foreach (var item in PlayerController.GetUnlockedShopLineItemList())
        {
            m_saveData.m_commonData.akindoshop.unlocked_shop_item_list.Add((int)item);
        }
        // New品
        m_saveData.m_commonData.akindoshop.new_shop_item_list = new List<int>();
        foreach (var item in PlayerController.GetNewShopItemList())
        {
            m_saveData.m_commonData.akindoshop.new_shop_item_list.Add((int)item);
        }

        //==========================================================//
        // 畑情報を生成
        //==========================================================//
        targetIsland.@field.map_id = new List<int>();
        targetIsland.@field.coords = new List<Vector2Int>();
        targetIsland.@field.time = new List<string>();
        targetIsland.@field.item = new List<int>();
        foreach (var fieldManager in GameController.sInstance.FieldBox)
        {
            var objectManager = fieldManager.m_ObjectMnager;
            targetIsland.@field.coords.Add(objectManager.m_Coord);
            targetIsland.@field.time.Add(fieldManager.m_PlantTime.ToString());
            targetIsland.@field.item.Add((int)fieldManager.m_GrowItem);
        }

        //==========================================================//
        // イベントブリード情報を生成
        //==========================================================//
        // ブリード情報
        targetIsland.eBreed.info = new List<string>();
        foreach (Transform transform in GameController.sInstance.EventBreedBox.transform)
        {
            var eventBreedManager = transform.GetComponent<EventBreedManager>();
            if (null == eventBreedManager)
            {
                continue;
            }
            var data = new StringBuilder().
                Append((int)eventBreedManager.m_EventType).Append(", ").
                Append("1").Append(",").
                Append(eventBreedManager.GetBreedStartAt()).Append(",").
                Append((int)eventBreedManager.m_GrowItem);

            targetIsland.eBreed.info.Add(data.ToString());
        }

        //==========================================================//
        // アップグレードイベント情報を生成
        //==========================================================//
        targetIsland.upgradeE.info = new List<string>();
        foreach (Transform transform in GameController.sInstance.UpgradeEventBox.transform)
        {
            var upgradeEventManager = transform.GetComponent<UpgradeEventManager>();
            if (null == upgradeEventManager)
            {
                continue;
            }
            if (upgradeEventManager.IsActiveEvent())
            {
                var data = new StringBuilder()
                    .Append(upgradeEventManager.model.eventId)
                    .Append(",")
                    .Append(upgradeEventManager.model.upgradeEventItemId)
                    .Append(",")
                    .Append(upgradeEventManager.model.startAt.Ticks)
                    .Append(",")
                    .Append(upgradeEventManager.model.targetId)
                    .Append(",")
                    .Append(upgradeEventManager.model.nextId)
                    .Append(",")
                    .Append(upgradeEventManager.model.needTime.Ticks);
                targetIsland.upgradeE.info.Add(data.ToString());
            }
        }

        //==========================================================//
        // 動物情報を生成
        //==========================================================//
        targetIsland.animal.time = new List<string>();
        Transform content = null;
        Transform trans = null;
        for (int i = 0; i < (int)ANIMAL_SHED_TYPE.MAXNUM; i++)
        {
            switch (i)
            {
                case (int)ANIMAL_SHED_TYPE.CHICKEN:
                    content = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.HONEY_BEE:
                    content = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.COW:
                    content = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.PIG:
                    content = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }
            foreach (Transform isheds in content)
            {
                DomesticAnimalManager domestic = isheds.GetComponent<DomesticAnimalManager>();
                if (domestic != null)
                {
                    trans = domestic.m_AnimalsObject.transform;
                    AnimalManager animal = null;
                    foreach (Transform tran in trans)
                    {
                        animal = tran.GetComponent<AnimalManager>();
                        if (animal != null)
                        {
                            if (animal.gameObject.activeSelf)
                            {
                                targetIsland.animal.time.Add(i + "," + domestic.m_DomesticAnimalProperId + "," + animal.m_ProperId + ",1," + animal.m_CareTime);
                            }
                            else
                            {
                                targetIsland.animal.time.Add(i + "," + domestic.m_DomesticAnimalProperId + "," + animal.m_ProperId + ",0," + animal.m_CareTime);
                            }
                        }
                    }
                }
            }
        }
        targetIsland.animalShed.map_id = new List<int>();
        targetIsland.animalShed.coords = new List<Vector2Int>();
        targetIsland.animalShed.id = new List<int>();
        targetIsland.animalShed.proper_id = new List<int>();
        Transform _content = null;
        for (int j = 0; j < (int)ANIMAL_SHED_TYPE.MAXNUM; j++)
        {
            switch (j)
            {
                case (int)ANIMAL_SHED_TYPE.CHICKEN:
                    _content = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.HONEY_BEE:
                    _content = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.COW:
                    _content = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.PIG:
                    _content = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }
            foreach (Transform shed in _content)
            {
                DomesticAnimalManager _domestic = shed.GetComponent<DomesticAnimalManager>();
                ObjectManager objectManager = shed.GetComponent<ObjectManager>();
                if (_domestic != null&&objectManager!=null)
                {
                    targetIsland.animalShed.coords.Add(objectManager.m_Coord);
                    targetIsland.animalShed.id.Add(_domestic.m_DomesticAnimalId);
                    targetIsland.animalShed.proper_id.Add(_domestic.m_DomesticAnimalProperId);
                }
            }
        }

        //==========================================================//
        // 建物情報を生成
        //==========================================================//
        targetIsland.amuse.data = new List<string>();
        foreach (var amuse in GameController.GetAmuseTransforms())
        {
            var amuseBuildingManager = amuse.GetComponent<AmuseBuildingManager>();
            var objectManager = amuse.GetComponent<ObjectManager>();
            if (objectManager != null &&
                objectManager == ObjectManager.m_MovingObject)
            {
                continue;
            }
            if (amuseBuildingManager == null)
            {
                continue;
            }
            var buildData = new StringBuilder().
                Append((int)amuseBuildingManager.m_AmuseBuildingID).
                Append(",").Append(amuseBuildingManager.m_HasBuildingCompletion ? 1 : 0).
                Append(",").Append(amuseBuildingManager.m_BuildingStartTime);
            targetIsland.amuse.data.Add(buildData.ToString());
        }

        // 落とし物情報
        targetIsland.cdp = GameController.sInstance.CDPBox.GetSaveData();

        //==========================================================//
        // 工房デコ情報を生成
        //==========================================================//
        targetIsland.facilityDeco.time = new List<string>();
        targetIsland.facilityDeco.completion_item = new List<string>();
        FacilityDecoMain facilityDeco = null;
        foreach (Transform facilityTransform in GameController.GetFacilityDecoTransforms())
        {
            facilityDeco = facilityTransform.GetComponent<FacilityDecoMain>();
            if(null == facilityDeco)
            {
                continue;
            }

            // 移動中の物は保存しない
            ObjectManager _objectManager = facilityTransform.GetComponent<ObjectManager>();
            if (_objectManager != null &&
                _objectManager == ObjectManager.m_MovingObject)
            {
                continue;
            }

            var timeData = new StringBuilder().
                Append((int)facilityDeco.FacilityDecoID).Append(",").
                Append(facilityDeco.GetCookingStartTime());
            targetIsland.facilityDeco.time.Add(timeData.ToString());
            for (int i = 0; i < facilityDeco.GetCompleteItemCount; i++)
            {
                var completeData = new StringBuilder().
                    Append((int)facilityDeco.FacilityDecoID).Append(",").
                    Append((int)facilityDeco.GetProductItem());
                targetIsland.facilityDeco.completion_item.Add(completeData.ToString());
            }
        }

        //==========================================================//
        // 工房情報を生成
        //==========================================================//
        targetIsland.facility.time = new List<string>();
        targetIsland.facility.item = new List<string>();
        targetIsland.facility.completion_item = new List<string>();
        foreach (ProcessingFacilityManager facility in GameController.GetFacilityTransforms())
		{
			ObjectManager facilityObject = facility.GetComponent<ObjectManager>();
			if (facilityObject != null && facilityObject == ObjectManager.m_MovingObject)
			{
				// 置こうとして浮いてる工房は保存しない
				continue;
			}

            if (facility.m_HadBroken)
            {
                var facilityData = new StringBuilder().
                    Append(facility.m_ProcessingFacilityId).Append(",").
                    Append((int)FacilityState.BROKEN);
                targetIsland.facility.time.Add(facilityData.ToString());
            }
            else if (facility.IsBuilding)
            {
                var facilityData = new StringBuilder().
                    Append(facility.m_ProcessingFacilityId).Append(",").
                    Append((int)FacilityState.BUILDING).Append(",").
                    Append(facility.IsWrapping()).Append(",").
                    Append(facility.m_BuildingStartTime).Append(",").
                    Append(facility.m_BuildingTimeCoefficient);
                targetIsland.facility.time.Add(facilityData.ToString());
            }
            else
            {
                var facilityData = new StringBuilder().
                        Append(facility.m_ProcessingFacilityId).Append(",").
                        Append((int)FacilityState.COOKING).Append(",").
                        Append(facility.IsWrapping()).Append(",").
                        Append(facility.m_CookingStartTime);
                targetIsland.facility.time.Add(facilityData.ToString());

                // 未完成の物に関して
                for (int i = 0; i < facility.GetWaitItemList().Count; i++)
                {
                    var waitData = new StringBuilder().
                        Append(facility.m_ProcessingFacilityId).Append(",").
                        Append(i).Append(",").
                        Append((int)facility.GetWaitItemList()[i].item).Append(",").
                        Append(facility.GetWaitItemList()[i].timeCoefficient);
                    targetIsland.facility.item.Add(waitData.ToString());
                }
                // 完成品に関して
                for (int i = 0; i < facility.GetCompletionItemList().Count; i++)
                {
                    var completeData = new StringBuilder().
                        Append(facility.m_ProcessingFacilityId).Append(",").
                        Append((int)facility.GetCompletionItemList()[i].item).Append(",").
                        Append(facility.GetCompletionItemList()[i].isRareItem ? 1 : 0);
                    targetIsland.facility.completion_item.Add(completeData.ToString());
                }
            }
        }

        //==========================================================//
        // イベント工房情報を生成
        //==========================================================//
        targetIsland.eventFacility.time = new List<string>();
        targetIsland.eventFacility.item = new List<string>();
        targetIsland.eventFacility.completion_item = new List<string>();
        foreach (EventFacilityManager eventFacility in GameController.GetEventFacilityTransforms())
        {
            // 引越し用工房は情報保存しない
            var eventFacilityObject = eventFacility.GetComponent<ObjectManager>();
            if (eventFacilityObject != null &&
                eventFacilityObject == ObjectManager.m_MovingObject)
            {
                continue;
            }

            var facilityData = new StringBuilder().
                Append((int)eventFacility.eventFacilityId).Append(",").
                Append((int)EventFacilityState.COOKING).Append(",").
                Append(eventFacility.cookingStartTime);
            targetIsland.eventFacility.time.Add(facilityData.ToString());
            for (int i = 0; i < eventFacility.GetWaitItemList().Count; i++)
            {
                var waitData = new StringBuilder().
                    Append((int)eventFacility.eventFacilityId).Append(",").
                    Append(i).Append(",").
                    Append((int)eventFacility.GetWaitItemList()[i].item).Append(",").
                    Append(eventFacility.GetWaitItemList()[i].isFeverItem);
                targetIsland.eventFacility.item.Add(waitData.ToString());
            }
            for (int i = 0; i < eventFacility.GetCompletionItemList().Count; i++)
            {
                var completeData = new StringBuilder().
                    Append((int)eventFacility.eventFacilityId).Append(",").
                    Append((int)eventFacility.GetCompletionItemList()[i].item).Append(",").
                    Append(eventFacility.GetCompletionItemList()[i].isFeverItem ? 1 : 0);
                targetIsland.eventFacility.completion_item.Add(completeData.ToString());
            }
        }

        //@Track 島の二のセーブ
        if (GetSaveData().m_secondIslandData != null)
        {
            m_saveData.m_secondIslandData.facilityBuild = FacilityBuildController.sInstance.CreateSaveData();
            m_saveData.m_secondIslandData.customerBook = CustomerBookManager.sInstance.CreateSaveData();
        }

        // 工房の枠数を管理する配列が足りない場合、初期値で埋めた配列を元に更新する
        if (GetSaveData().m_commonData.facilityCommonData.frame_count == null)
        {
            GetSaveData().m_commonData.facilityCommonData.frame_count = Enumerable.Repeat(3, 40).ToArray();
        }
        if (GetSaveData().m_commonData.facilityCommonData.frame_count.Length < 40)
        {
            int[] newArray = Enumerable.Repeat(3, 40).ToArray();
            GetSaveData().m_commonData.facilityCommonData.frame_count.CopyTo(newArray, 0);
            GetSaveData().m_commonData.facilityCommonData.frame_count = Enumerable.Repeat(3, 40).ToArray();
            newArray.CopyTo(GetSaveData().m_commonData.facilityCommonData.frame_count, 0);
        }

        // セーブ時に読み込んだ工房枠数以上に設定されている場合更新する
        for (int cnt = 0; cnt < GetSaveData().m_commonData.facilityCommonData.frame_count.Length; cnt++)
        {
            if (GetSaveData().m_commonData.facilityCommonData.frame_count[cnt] < PlayerController.GetFacilityReservableCount(cnt))
            {
                GetSaveData().m_commonData.facilityCommonData.frame_count[cnt] = PlayerController.GetFacilityReservableCount(cnt);
            }
        }



        // イベント工房の枠数を管理する配列が足りない場合、初期値で埋めた配列を元に更新する
        if (GetSaveData().m_commonData.eventFacilityCommonData.frame_count == null)
        {
            GetSaveData().m_commonData.eventFacilityCommonData.frame_count = Enumerable.Repeat(3, 2).ToArray();
        }
        if (GetSaveData().m_commonData.eventFacilityCommonData.frame_count.Length < 2)
        {
            int[] newArray = Enumerable.Repeat(3, 2).ToArray();
            GetSaveData().m_commonData.eventFacilityCommonData.frame_count.CopyTo(newArray, 0);
            GetSaveData().m_commonData.eventFacilityCommonData.frame_count = Enumerable.Repeat(3, 2).ToArray();
            newArray.CopyTo(GetSaveData().m_commonData.eventFacilityCommonData.frame_count, 0);
        }
        // セーブ時に読み込んだ工房枠数以上に設定されている場合更新する
        for (int cnt = 0; cnt < GetSaveData().m_commonData.eventFacilityCommonData.frame_count.Length; cnt++)
        {
            if (GetSaveData().m_commonData.eventFacilityCommonData.frame_count[cnt] < PlayerController.GetEventFacilityReservableCount((EVENT_FACILITY_ID)cnt))
            {
                GetSaveData().m_commonData.eventFacilityCommonData.frame_count[cnt] = PlayerController.GetEventFacilityReservableCount((EVENT_FACILITY_ID)cnt);
            }
        }

        SaveFacility();

        //==========================================================//
        // 貴重な木情報を生成
        //==========================================================//
        targetIsland.tree.tree_time = new List<string>();
        TreeManager tree = null;
        int[] fruits = new int[8];
        string fruitsString = string.Empty;
        foreach (Transform trans2 in GameController.sInstance.m_ValuableTreeBox.transform)
        {
            fruitsString = string.Empty;
            tree = trans2.GetComponent<TreeManager>();
            if (tree != null)
            {
                var count = tree.m_HarvestCount;
                fruits = tree.m_RemainingFruits;
                for (int i = 0; i < fruits.Length; i++)
                {
                    fruitsString += fruits[i];
                    fruitsString += ",";
                }
                fruitsString = fruitsString.TrimEnd(',');
                var time = tree.m_PlantTime.ToString();
                var eventCount = tree.m_EventFruitCount;

                Vector2Int v = tree.m_ThisObjectManager.m_Coord;

                int etcData = (tree.m_isSign ? (1 << 0) : 0)
                    | (tree.m_isRegrow ? (1 << 1) : 0);
                targetIsland.tree.tree_time.Add(v.x + "@" + v.y + ","
                    + count + "," + time + "," + fruitsString + "," + eventCount + "," + etcData);
            }
        }

        //==========================================================//
        // 宇宙船与晶石情報を生成
        //==========================================================//
        if (mapType == MAP_TYPE.FIRST_MAP)
        {
            // 連番
            m_saveData.m_firstIslandData.rockstar.rock_star_unique_id = GameController.sInstance.m_RockStarUniqueId;

            // 晶石
            RockManager rock = null;
            ObjectManager objectManager = null;
            m_saveData.m_firstIslandData.rockstar.rock_star_list.Clear();
            foreach (Transform trans2 in GameController.sInstance.m_StarRockBox.transform)
            {
                rock = trans2.GetComponent<RockManager>();
                objectManager = trans2.GetComponent<ObjectManager>();
                if (rock != null && objectManager != null)
                {
                    m_saveData.m_firstIslandData.rockstar.rock_star_list.Add(new RockStarModel.RockStarData
                    {
                        id = rock.m_RockStarId,
                        mapId = 0,
                        coord = objectManager.m_Coord,
                        isBroken = rock.m_IsBroken,
                        isPresent = rock.m_IsNetworkPresent,
                        itemId = (int)rock.m_RockStarItem,
                        itemCount = rock.m_RockStarItemCount
                    });
                }
            }
        }

        //==========================================================//
        // プレゼント情報を生成
        //==========================================================//
        // プレゼントID一覧
        m_saveData.m_commonData.present.presentIds = PlayerController.GetPresentIds();

        //==========================================================//
        //ニュース情報を生成
        //==========================================================//
        m_saveData.m_commonData.news.latestNewsId = PlayerController.GetLatestNewsId();

        if (FishingController.sInstance != null && m_saveData.m_commonData.fishing != null)
        {
            if (m_saveData.m_commonData.fishing.level <= FishingController.sInstance.m_FishingLevel)
            {
                //==========================================================//
                // 釣り情報を生成
                //==========================================================//
                if (m_saveData.m_commonData.fishing.brokenInfo.hasExtended == true && FishingController.sInstance.GetBrokenFishingPointHasExtended() == false)
                { // 釣り場情報が最新でなければ、保存情報の更新を抑止する
                }
                else
                {
                    // ロッド一覧
                    m_saveData.m_commonData.fishing.rod = new Dictionary<string, FishingModel.RodInfo>(FishingController.sInstance.m_RodList);
                    // 釣りレベル
                    m_saveData.m_commonData.fishing.level = FishingController.sInstance.m_FishingLevel;
                    // 釣り経験値
                    m_saveData.m_commonData.fishing.exp = FishingController.sInstance.m_FishingExp;
                    // 使用中のロッド
                    m_saveData.m_commonData.fishing.useRod = FishingController.sInstance.m_UsingRod.ToString();
                    // 時間帯+釣り場
                    m_saveData.m_commonData.fishing.brokenInfo = FishingController.sInstance.GetBrokenInfo();
                    // 木の魚の情報
                    m_saveData.m_commonData.fishing.rareFishLastTime = FishingController.sInstance.RAREFISH_LATEST_GET_TIME;
                    // 図鑑情報
                    m_saveData.m_commonData.fishing.record = FishingController.sInstance.m_FishRecordList;
                    // イベント専用情報
                    m_saveData.m_commonData.fishing.fishevent = FishingController.GetFishingEventModel();
                    // 注文機能の解禁されているかどうか
                    m_saveData.m_commonData.fishing.isUnlockOrder = FishingController.sInstance.IsUnlockFishOrder();
                }
            }
        }
        if (mapType == MAP_TYPE.FIRST_MAP && ExplorerController.sInstance != null)
        {
            m_saveData.m_firstIslandData.explorer.exploringInfo = ExplorerController.sInstance.GetExploringInfo();
            m_saveData.m_firstIslandData.explorer.brokenInfo = ExplorerController.sInstance.GetBrokenInfo();
        }

        //==========================================================//
        // 漁業経営情報を生成
        //==========================================================//
        if (mapType == MAP_TYPE.FIRST_MAP && FisheryController.sInstance != null)
        {
            m_saveData.m_firstIslandData.fishery.fishingInfo = FisheryController.sInstance.GetFishingInfo();
            m_saveData.m_firstIslandData.fishery.brokenInfo = FisheryController.sInstance.GetBrokenInfo();
            m_saveData.m_firstIslandData.fishery.boat = FisheryController.sInstance.GetBoatInfo();
            m_saveData.m_firstIslandData.fishery.route = FisheryController.sInstance.GetRouteInfo();
        }

        var serverParamSaveData = ServerParamManager.I.GetSaveData();
        m_saveData.m_commonData.systemData.lastBadgeVersion = serverParamSaveData.m_lastBadgeVersion;
        //==========================================================//
        // クエスト情報|| 旧モデルに統合してしまった
        //==========================================================//
        targetIsland.quitForceDisposition = ForceDispositionManager.IsEnded;

        //==========================================================//
        // チュートリアル情報を生成
        //==========================================================//
        targetIsland.tutorial = TutorialSaveManager.GetSaveData();

        //==========================================================//
        // 花壇情報を生成
        //==========================================================//
        targetIsland.flowerBed = CreateSaveDataModelFlowerBed();

        //==========================================================//
        // 仲間の島情報を生成
        //==========================================================//
        m_saveData.m_commonData.friendIsland = FriendIslandController.GetFriendIslandSaveData();

        //==========================================================//
        // 実績情報を生成
        //==========================================================//
        m_saveData.m_commonData.achievement = AchievementController.GetSaveData();

        //==========================================================//
        // ゲームサービス情報を生成
        //==========================================================//
        m_saveData.m_commonData.gameService = Singleton<GameService>.I.GetSaveData();
        
        //==========================================================//
        // バージョン情報を生成
        //==========================================================//
        m_saveData.m_commonData.version = Property.SAVE_DATA_VERSION;

        //==========================================================//
        // ネコ図鑑情報を生成
        //==========================================================//
        m_saveData.m_commonData.flowerAchieve = CreateSaveDataModelFlowerBedDictionary();

        EventController.ConvertRecord();

        //==========================================================//
        // わくわくアイテム情報を生成
        //==========================================================//
        m_saveData.m_commonData.evolutionItem = EvolutionItemController.GetSaveData();

        //==========================================================//
        // イベント通貨情報を生成
        //==========================================================//
        m_saveData.m_commonData.eventCurrency = EventController.GetEventCurrencyModel();
        m_saveData.m_commonData.newEventCurrency = EventController.GetNewEventCurrencyModel();
        
        //==========================================================//
        // 花火の日ポイントイベント情報を生成
        //==========================================================//
        m_saveData.m_commonData.flowerPointEvent = FlowerPointEventController.I.m_SaveData;
        m_saveData.m_commonData.explorerPointEvent = ExplorerPointEventController.I.m_SaveData;

        // EventObject
        m_saveData.m_commonData.eventObjects = EventObjectsController.I.m_SaveData;

        m_saveData.m_commonData.functionNote = FunctionController.I.m_FunctionNoteSaveData;

        // オーダーレーン情報を生成
        if (null != CustomerManager.sInstance)
        {
            m_saveData.m_commonData.orderCommonData = new OrderCommonSaveModel();
            m_saveData.m_commonData.orderCommonData.isCruiseShipUnlocked = CustomerManager.sInstance.IsCruiseShipUnlocked;
            m_saveData.m_commonData.orderCommonData.isSecondOrderLineUnlocked = CustomerManager.sInstance.m_IsSecondOrderLineUnlocked;
            m_saveData.m_commonData.orderCommonData.welcomeList = CustomerManager.sInstance.GetWelcomeList();
        }

        targetIsland.nyanko = CatController.CreateSaveData();

        if (null != TravelerController.GetInstance())
        {
            TravelerController.GetInstance().UpdateMasterSaveData(ref m_saveData.m_commonData.traveler);
        }
    }

    /// <summary>
    /// セーブデータ取得
    /// </summary>
    /// <returns>現在のセーブデータ</returns>
    public static SaveDataModel_2 GetSaveData()
	{
		return m_saveData;
	}

    //==========================================================//
    // データ変更系
    //==========================================================//

    /// <summary>
    /// パズルごとのピースを更新
    /// </summary>
    /// <param name="puzzleID"></param>
    /// <param name="pieceBit"></param>
	public static void UpdatePuzzleData(int puzzleID, Bits pieceBit)
	{
        if(m_saveData.m_commonData.puzzleData == null)
        {
            m_saveData.m_commonData.puzzleData = new PuzzleDataModel();
        }

        if(m_saveData.m_commonData.puzzleData.puzzleList == null)
        {
            m_saveData.m_commonData.puzzleData.puzzleList = new List<PuzzleDataModel.Data>();
        }

        int firstIndex = -1;
        for (int i = 0; i < m_saveData.m_commonData.puzzleData.puzzleList.Count; i++)
        {
            if(m_saveData.m_commonData.puzzleData.puzzleList[i].id == puzzleID)
            {
                firstIndex = i;
            }
        }

        if(firstIndex < 0)
        {
            var newData = new PuzzleDataModel.Data();
            newData.id = puzzleID;
            newData.pieces = pieceBit.ToString();
            m_saveData.m_commonData.puzzleData.puzzleList.Add(newData);
        }
        else
        {
            m_saveData.m_commonData.puzzleData.puzzleList[firstIndex].pieces = pieceBit.ToString();
        }
	}

    /// <summary>
    /// 選択したイーゼルを更新
    /// </summary>
    /// <param name="id"></param>
	public static void UpdateEaselID( ItemList id )
	{
        if (m_saveData.m_commonData.puzzleData == null)
        {
            m_saveData.m_commonData.puzzleData = new PuzzleDataModel();
        }

		m_saveData.m_commonData.puzzleData.selectedEasel = (int)id;
	}

    /// <summary>
    /// 選択したパズルを更新
    /// </summary>
    /// <param name="id"></param>
	public static void UpdatePuzzleID( ItemList id )
	{
        if (m_saveData.m_commonData.puzzleData == null)
        {
            m_saveData.m_commonData.puzzleData = new PuzzleDataModel();
        }

		m_saveData.m_commonData.puzzleData.selectedPuzzle = (int)id;
	}

	/// <summary>
	/// 保存
	/// </summary>
	public static void Save()
	{
		// フレンド島の場合は処理しない
		if (FriendIslandController.In())
        {
			FriendIslandController.SaveMyIsland();
			return;
		}

        var readData = readCommonData();
        if (readData != null && readData.user.id != PlayerController.GetUserId() && 0 < readData.user.id && 0 < PlayerController.GetUserId())
        {
            Debug.LogError("Other User ID !!! : " + readData.user.id + " != " + PlayerController.GetUserId());
            Native.TrackPageView("OTHER_ID/Save");
            return;
        }

        CreateSaveDataModel();
        SaveDirect(m_saveData);
    
    }

    public static void SaveDirect(SaveDataModel_2 saveData)
    {
        write(saveData);
    }

    /// <summary>
    /// ロード
    /// </summary>
    public static void Load(int _loadMapNo, bool isFirstGame = false)
    {
        var itemList = GameController.sInstance.m_ItemList;

        bool isNowSaveLoaded = false;
        if (isFirstGame)
        {
            MapController.I.Initialize(MAP_TYPE.FIRST_MAP);
            CreateDefaultSaveData();
        }

        MAP_TYPE useMap;
        if (!FriendIslandController.In())
        {
            var common = TryReadCommonData();
            if (common == null)
            {
                /// 【暫定対処】現在のセーブファイルが読み込めなかったとき、旧モデルを作成する
                SaveDataModel oldModel = readOldData();
                _RenewMapGridSaveData(oldModel);
                _RenewFieldSaveData(oldModel);
                _RenewAnimalShedSaveData(oldModel);
                _RenewFlowerBedSaveData(oldModel);
                m_saveData = Old2NewData(oldModel);
                isNowSaveLoaded = true;
                useMap = m_saveData.m_commonData.user.curMap;
            }
            else
            {
                useMap = common.user.curMap;
            }
        }
        else
        {
            // フレンド島
            m_saveData = FriendIslandController.GetFriendIslandData();
            if (m_saveData == null)
            {
                var oldModel = FriendIslandController.GetOldFriendIslandData();

                _RenewMapGridSaveData(oldModel);
                _RenewFieldSaveData(oldModel);
                _RenewAnimalShedSaveData(oldModel);
                _RenewFlowerBedSaveData(oldModel);

                m_saveData = Old2NewData(oldModel);
            }
            useMap = m_saveData.m_commonData.user.curMap;
        }

        // データを作成
        //　マップ二つ分のグリッドは初期化しているのでそんなに気にしなくて良い
        if (!FriendIslandController.In() && !isNowSaveLoaded)
        {
            m_saveData = readNewData(_loadMapNo, !isFirstGame);
            int firstGridVersion = m_saveData.m_firstIslandData.map.gridVersion;
            int secondGridVersion = m_saveData.m_secondIslandData == null ? -1 : m_saveData.m_secondIslandData.map.gridVersion;
            MapController.I.VersionUp(firstGridVersion, secondGridVersion);
        }
        // メインデータはreadDataで読めるので
        // マップ初期化とメインにゃんこのステータスをロード
        else if (!isFirstGame)
        {
            FunctionController.I.m_FunctionNoteSaveData = m_saveData.m_commonData.functionNote;
            MapController.I.Initialize(_loadMapNo == -1 ? useMap : (MAP_TYPE)_loadMapNo);
        }

        //==========================================================//
        // ゲーム情報を初期化
        //==========================================================//
        // マップ変更
        if(_loadMapNo != -1)
        {
            m_saveData.m_commonData.user.curMap = (MAP_TYPE)_loadMapNo;
            useMap = m_saveData.m_commonData.user.curMap;
        }

        // 目的マップのセーブを見る
        SaveDataModel_2.IslandDataBase targetData;
        if (useMap == MAP_TYPE.SECOND_MAP)
        {
            targetData = m_saveData.m_secondIslandData;
        }
        else
        {
            targetData = m_saveData.m_firstIslandData;
        }

        CatController.Load(targetData.nyanko);
 
        if (useMap == MAP_TYPE.SECOND_MAP
            && m_saveData.m_secondIslandData.customerBook.isUnlocked == true)
        {
            CustomerBookManager.sInstance.ApperCustomerBook();
            CustomerBookGameObject.sInstance.Check();
        }

        if (m_saveData.m_secondIslandData != null && CustomerManager.sInstance != null)
        {
            var data = m_saveData.m_secondIslandData;
            CustomerManager.sInstance.Load(data.customerInfo, m_saveData.m_commonData.orderCommonData.welcomeList);

            CustomerManager.m_CustomerData = data.ordershop.customer_data;
            CustomerManager.sInstance.m_CustomerWaitTimeList = new List<long>();
            foreach (var waitTime in data.ordershop.wct)
            {
                CustomerManager.sInstance.m_CustomerWaitTimeList.Add(long.Parse(waitTime));
            }
        }

        if(useMap == MAP_TYPE.SECOND_MAP)
        {
            CustomerManager.LoadCustomerPartsTexture();
        }

        // 万屋情報
        LoadAkindoShop(m_saveData.m_commonData.akindoshop, itemList);

        // 各データをプレイヤーコントローラーに追加
        PlayerController.SetUserId(m_saveData.m_commonData.user.id);
        PlayerController.SetLevel(m_saveData.m_commonData.user.lv);
        PlayerController.SetMapType(m_saveData.m_commonData.user.curMap);
        long money = FriendIslandController.In() ? FriendIslandController.GetMoneyFromMyIsland() : m_saveData.m_commonData.user.money;
        int catCoin = FriendIslandController.In() ? FriendIslandController.GetCatCoinFromMyIsland() : m_saveData.m_commonData.user.catCoin;
        PlayerController.SetItemCount(m_saveData.m_commonData.user.itemcount);
        PlayerController.SetMoney(money);
        PlayerController.SetDummyMoney(money, false);
        PlayerController.SetAllGetMoney(m_saveData.m_commonData.user.all_get_money);
        PlayerController.SetAllUseMoney(m_saveData.m_commonData.user.all_use_money);
        PlayerController.SetCatCoin(catCoin);
        PlayerController.SetDisplayCatCoin(catCoin, false);
        PlayerController.SetExperience(m_saveData.m_commonData.user.exp);
        PlayerController.SetDummyExperience(m_saveData.m_commonData.user.exp);
        PlayerController.SetNextLevelExperience(m_saveData.m_commonData.user.next_exp);
        PlayerController.SetLatestNewsId(m_saveData.m_commonData.news.latestNewsId);
        PlayerController.SetAllCatCount(targetData.nyanko.total);
        EvolutionItemController.SetSaveData(m_saveData.m_commonData.evolutionItem);
        GameController.sInstance.m_DeltaTime = long.Parse(m_saveData.m_commonData.user.delta_time);
        GameController.SetStarRockTime(long.Parse(m_saveData.m_commonData.user.starrock_create_time));
        GameController.sInstance.CDPBox.SetSaveData(targetData.cdp);

        // マップをロード
        LoadMapData(targetData.map);

        // マップオブジェクトをロード
        LoadMapObject(targetData.mapObject);

        // アンロック演出対象のマップ拡大部分を再表示
        if (useMap == MAP_TYPE.FIRST_MAP)
        {
            UnlockExtendMap();
        }

        // ターン情報をロード
        LoadObjectTurn(targetData.obj, useMap);

        // エクステンドエリアをロード
        if (useMap == MAP_TYPE.FIRST_MAP)
        {
            ExtendFieldManager.m_ExtendedFieldIds = targetData.map.extend_area;
        }
        else
        {
            LoadExtendSecondMap(targetData.map, useMap);
        }
        // エクステンドエリアをマップに反映
        MapController.sInstance.SetExtendView();

        // １回前の情報からデータを整理
        if (useMap == MAP_TYPE.FIRST_MAP)
        {
            BugfixMapIsland1(targetData.map);
        }

        // 機能解放済みオブジェクトをロード
        if (useMap == MAP_TYPE.FIRST_MAP)
        {
            LoadFirstMapObjects(targetData.map);
        }

        ForceDispositionManager.Init(targetData.quitForceDisposition);
        GameController.sInstance.MapSet();
        
        // オーダーショップ情報をロード
        LoadOrderShop(m_saveData.m_firstIslandData.ordershop);

        // 畑情報をロード
        LoadField(targetData.field, itemList);

        // 花壇情報をロード
        LoadFlowerBed(targetData.flowerBed, itemList, useMap);

        // ネコ図鑑情報
        FlowerBedController.I.Achieve = m_saveData.m_commonData.flowerAchieve.achievement ;
        FlowerBedController.I.HasUnited = m_saveData.m_commonData.flowerAchieve.hasUnited;

        // 動物小屋情報をロード
        LoadAnimalShed(targetData.animalShed);

        // 動物情報をロード
        LoadAnimal(targetData.animal);

        LoadEventBreed(targetData.eBreed);

        LoadUpgradeEvent(targetData.upgradeE);

        // 建物情報をロード
        LoadAmuse(targetData.amuse);

        if (GetSaveData().m_secondIslandData != null)
        {
            // @Track 工房開発
            FacilityBuildController.sInstance.Load(m_saveData.m_secondIslandData.facilityBuild);

            // @Track コレクションブック
            CustomerBookManager.sInstance.LoadSaveData(m_saveData.m_secondIslandData.customerBook);
        }

        // 工房情報をロード
        LoadFacility(m_saveData.m_commonData.facilityCommonData, targetData.facility,itemList);

        LoadEventFacility(m_saveData.m_commonData.eventFacilityCommonData, targetData.eventFacility, itemList);

        // 貴重な木をロード
        LoadTree(targetData.tree);

        // 宇宙船
        if( useMap == MAP_TYPE.FIRST_MAP )
        {
            LoadRockstar(m_saveData.m_firstIslandData.rockstar);
        }

        // プレゼント情報をロード
        LoadPresent(m_saveData.m_commonData.present);

        // 釣り情報をロード
        LoadFishing(useMap, m_saveData.m_commonData.fishing);

		// チュートリアル情報
		LoadTutorial(targetData.tutorial);

        // 仲間の島情報
        LoadFriendIsland(m_saveData.m_commonData.friendIsland);

        // 実績
        LoadAchievement(m_saveData.m_commonData.achievement, m_saveData.m_commonData.gameService);

        // イベント
        LoadEvent(m_saveData.m_commonData);

        // オーダーレーン共通情報
        LoadOrderCommon(m_saveData.m_commonData.orderCommonData);

        // 収穫祭
        if (null != TravelerController.GetInstance())
        {
            TravelerController.GetInstance().LoadSaveData(m_saveData.m_commonData.traveler);
        }

        // 船の確認
        if (CruiseShipManager.sInstance != null && useMap == MAP_TYPE.SECOND_MAP)
        {
            CruiseShipManager.sInstance.CreateCruiseShip();
        }

        // ネコ養成所情報をロード
        if (useMap == MAP_TYPE.FIRST_MAP)
        {
            LoadExplorer(m_saveData.m_firstIslandData.explorer);

            // 漁業経営情報をロード
            LoadFishery(m_saveData.m_firstIslandData.fishery);
        }
        // 島二では釣り関連のオブジェクトを非表示にする
        else
        {
            FishingController.sInstance.UndispFishingObjects();
            FisheryController.sInstance.UndispFishingObjects();
        }

        LoadSystemData(m_saveData.m_commonData.systemData);

        // 読み込み内容をまっさらなグリッド情報から配置できるように展開
        m_gridObjList = LoadGridObjects();
        m_fieldCropList = LoadFieldObjects();
        // 各島の完了時間を計算する
        LoadCreateTimes(m_gridObjList);

        // 工房製品情報を初期化
        LoadFacilityDeco(targetData.facilityDeco, itemList);

        Debug.Log("LoadFinish!!!");
        // データ作成
        LoadFinishFlag = true;
    }

    private static void LoadAkindoShop(AkindoShopModel _data, ItemListParam itemParam)
	{
		if (_data == null)
		{
			return;
		}

		// アイテム所有
		if (_data.box_item_list != null && _data.box_item_list.Count > 0)
		{
			// 所有アイテムリストを追加
			foreach (int index in _data.box_item_list)
			{
				if (0 <= index && index < itemParam.Param.Length)
				{
					PlayerController.AddBoxItemList(itemParam.Param[index].ObjectName,1);
				}
			}
		}
		else if (_data.box_item_list2 != null && _data.box_item_list2.Count > 0)
		{
			foreach (var pair in _data.box_item_list2)
			{
				int index = pair.Key;
				int count = pair.Value;
				if (0 <= index && index < itemParam.Param.Length)
				{
					var id = itemParam.Param[index].ObjectName;
					PlayerController.AddBoxItemList(id, count);
				}
			}
		}
        else if(_data.box_item_list3 != null)
        {
            // 所有アイテムリストを追加
            foreach (var pair in _data.box_item_list3)
            {
                try
                {
                    // id
                    var id = (ItemList)Enum.Parse(typeof(ItemList), pair.Key);
                    int count = pair.Value;
                    // 追加
                    PlayerController.AddBoxItemList(id, count);
                }
                catch(Exception)
                {
 
                }
            }
        }

		// 取り扱いアイテム
		foreach (int index in _data.unlocked_shop_item_list)
		{
			if (0 <= index && index < itemParam.Param.Length)
			{
				PlayerController.AddShopLineItemList(itemParam.Param[index].ObjectName);
			}
		}

		// New品
		foreach (int index in _data.new_shop_item_list)
		{
			if (0 <= index && index < itemParam.Param.Length)
			{
				PlayerController.AddNewShopItemList(itemParam.Param[index].ObjectName);
			}
		}
	}

    private static Dictionary<MAP_TYPE, List<int>> LoadFieldObjects()
    {
        Dictionary<MAP_TYPE, List<int>> dict = new Dictionary<MAP_TYPE, List<int>>();

        List<int> firstList = new List<int>();
        List<int> secondList = new List<int>();

        // 1個目
        FieldModel firstFieldModel = m_saveData.m_firstIslandData.field;
        foreach (var coord in m_saveData.m_firstIslandData.map.grid2.coords)
        {
            for (int i = 0; i < firstFieldModel.coords.Count; i++)
            {
                if (coord.x == firstFieldModel.coords[i].x && coord.y == firstFieldModel.coords[i].y)
                {
                    try
                    {
                        if (long.Parse(firstFieldModel.time[i]) != 0 && firstFieldModel.item[i] != -1)
                        {
                            firstList.Add(firstFieldModel.item[i]);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        // 2個目
        if (m_saveData.m_secondIslandData != null)
        {
            FieldModel secondFieldModel = m_saveData.m_secondIslandData.field;
            foreach (var coord in m_saveData.m_secondIslandData.map.grid2.coords)
            {
                for (int i = 0; i < secondFieldModel.coords.Count; i++)
                {
                    if (coord.x == secondFieldModel.coords[i].x && coord.y == secondFieldModel.coords[i].y)
                    {
                        try
                        {
                            if (long.Parse(secondFieldModel.time[i]) != 0 && secondFieldModel.item[i] != -1)
                            {
                                secondList.Add(secondFieldModel.item[i]);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        dict.Add(MAP_TYPE.FIRST_MAP, firstList);
        dict.Add(MAP_TYPE.SECOND_MAP, secondList);

        return dict;
    }

    /// <summary>
    /// 図鑑持ち支援時のデータを作成
    /// </summary>
    private static Dictionary<MAP_TYPE, Dictionary<Vector2Int, int>> LoadGridObjects()
    {
        var dict = new Dictionary<MAP_TYPE, Dictionary<Vector2Int, int>>();

        // 1個目
        Dictionary<Vector2Int, int> firstDict = new Dictionary<Vector2Int, int>();
        if(m_saveData.m_firstIslandData != null)
        {
            MapGridsSaveData gridsData = m_saveData.m_firstIslandData.map.grid2;
            for (int i = 0; i < gridsData.coords.Count; i++)
            {
                firstDict.Add(gridsData.coords[i], DecodeMapId(gridsData.type[i]));
            }
            dict.Add(MAP_TYPE.FIRST_MAP, firstDict);
        }

        // 2個目
        Dictionary<Vector2Int, int> secondDict = new Dictionary<Vector2Int, int>();
        if (m_saveData.m_secondIslandData != null)
        {
            MapGridsSaveData gridsData = m_saveData.m_secondIslandData.map.grid2;
            for (int i = 0; i < gridsData.coords.Count; i++)
            {
                secondDict.Add(gridsData.coords[i], DecodeMapId(gridsData.type[i]));
            }
            dict.Add(MAP_TYPE.SECOND_MAP, secondDict);
        }

        return dict;
    }

    /// <summary>
    /// ロード時から各島の作物・貴重な木・動物・工房・建築が完了する時間の計算
    /// </summary>
    private static void LoadCreateTimes(Dictionary<MAP_TYPE, Dictionary<Vector2Int, int>> dict)
    {
        m_firstIslandTime.Clear();
        m_secondIslandTime.Clear();

        var baseTime = GameController.GetNowTime();
        // 1個目
        if (m_saveData.m_firstIslandData != null)
        {
            // 作物の成長完了時間
            m_firstIslandTime.cropLongTime = GetLongCropTime(m_saveData.m_firstIslandData, baseTime);
            // 動物の成長完了時間
            m_firstIslandTime.animalLongTime = GetLongAnimalTime(m_saveData.m_firstIslandData, baseTime);
            // 貴重な木の成長完了時間
            if (dict.ContainsKey(MAP_TYPE.FIRST_MAP))
            {
                m_firstIslandTime.treeLongTime = GetLongTreeTime(m_saveData.m_firstIslandData, baseTime, dict[MAP_TYPE.FIRST_MAP]);
            }
            // 工房の製造完了時間
            m_firstIslandTime.facilityLongTime = GetLongFacilityTime(m_saveData.m_firstIslandData, baseTime);

            m_firstIslandTime.buildingTimeList = GetLongBuildingTime(m_saveData.m_firstIslandData, baseTime);

            // 何もなければ初回起動時扱い
            if (m_firstIslandTime.cropLongTime == baseTime &&
                m_firstIslandTime.animalLongTime == baseTime &&
                m_firstIslandTime.treeLongTime == baseTime &&
                m_firstIslandTime.facilityLongTime == baseTime &&
                m_firstIslandTime.buildingTimeList.Count() == 0)
            {
                m_firstIslandTime.isNothing = true;
            }
        }

        // 2個目
        if (m_saveData.m_secondIslandData != null)
        {
            // 作物の成長完了時間
            m_secondIslandTime.cropLongTime = GetLongCropTime(m_saveData.m_secondIslandData, baseTime);
            // 動物の成長完了時間
            m_secondIslandTime.animalLongTime = GetLongAnimalTime(m_saveData.m_secondIslandData, baseTime);
            // 貴重な木の成長完了時間
            if (dict.ContainsKey(MAP_TYPE.SECOND_MAP))
            {
                m_secondIslandTime.treeLongTime = GetLongTreeTime(m_saveData.m_secondIslandData, baseTime, dict[MAP_TYPE.SECOND_MAP]);
            }
            // 工房の製造完了時間
            m_secondIslandTime.facilityLongTime = GetLongFacilityTime(m_saveData.m_secondIslandData, baseTime);

            m_secondIslandTime.buildingTimeList = GetLongBuildingTime(m_saveData.m_secondIslandData, baseTime);

            // 何もなければ初回起動時扱い
            if (m_secondIslandTime.cropLongTime == baseTime &&
                m_secondIslandTime.animalLongTime == baseTime &&
                m_secondIslandTime.treeLongTime == baseTime &&
                m_secondIslandTime.facilityLongTime == baseTime &&
                m_secondIslandTime.buildingTimeList.Count() == 0)
            {
                m_secondIslandTime.isNothing = true;
            }
        }
    }

    /// <summary>
    /// ロード時から作物が市場に並ぶ時間を取得
    /// </summary>
    /// <param name="_islandData"></param>
    /// <param name="_baseTime"></param>
    private static long GetLongCropTime(SaveDataModel_2.IslandDataBase _islandData, long _baseTime)
    {
        // 変数
        bool loopFirstFlg = true;            // 初期化用
        long prevRestTime = 0;          // 今までの一番長い残り時間
        long basePerDayTime = _baseTime;

        // データ更新
        FieldModel _fieldModel = _islandData.field;
        foreach (Vector2Int coord in _islandData.map.grid2.coords)
        {
            for (int i = 0; i < _fieldModel.coords.Count; i++)
            {
                if (coord.x == _fieldModel.coords[i].x && coord.y == _fieldModel.coords[i].y)
                {
                    try
                    {
                        long plantTime = long.Parse(_fieldModel.time[i]);
                        // 成長終了している作物もあり得るがその場合はその作物は無視
                        if (0 == plantTime) { continue; }

                        if (-1 == _fieldModel.item[i]) { continue; }

                        long restTime = GetRestTime(_fieldModel.item[i], _baseTime, plantTime);

                        // 一番長い値を記録
                        if (prevRestTime < restTime || loopFirstFlg)
                        {
                            loopFirstFlg = false;
                            prevRestTime = restTime;
                            basePerDayTime = _baseTime + restTime * 10000000L;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        // 最後の作物が市場に並ぶ時間を返す
        return basePerDayTime;
    }

    /// <summary>
    /// ロード時から動物が出来上がる時間を取得
    /// </summary>
    /// <param name="_islandData"></param>
    /// <param name="_baseTime"></param>
    private static long GetLongAnimalTime(SaveDataModel_2.IslandDataBase _islandData, long _baseTime)
    {
        // 変数
        int[] CategoryProductID = { 47, 48, 49, 50 };
        bool loopFirstFlg = true;            // 初期化用
        long prevRestTime = 0;          // 今までの一番長い残り時間
        long basePerDayTime = _baseTime;

        foreach (string animalModel in _islandData.animal.time)
        {
            // データチェック
            int uniqueID = 0;
            string[] data = animalModel.Split(',');
            int categoryId = int.Parse(data[0]);
            if (categoryId < 4)
            {
                uniqueID = CategoryProductID[categoryId];
            }
            if (0 >= uniqueID) { continue; }    // 不正なデータ

            // チェック確認
            if (1 != int.Parse(data[3])) { continue; }

            // 時間算出
            long studyTime = long.Parse(data[4]);
            long restTime = GetRestTime(uniqueID, _baseTime, studyTime);

            // 一番長い値を記録
            if (prevRestTime < restTime || loopFirstFlg)
            {
                loopFirstFlg = false;
                prevRestTime = restTime;
                basePerDayTime = _baseTime + restTime * 10000000L;
            }
        }

        return basePerDayTime;
    }

    /// <summary>
    /// ロード時から貴重な木が実る時間を取得
    /// </summary>
    /// <param name="_islandData"></param>
    /// <param name="_baseTime"></param>
    private static long GetLongTreeTime(SaveDataModel_2.IslandDataBase _islandData, long _baseTime, Dictionary<Vector2Int, int> _gridData)
    {
        // 変数
        bool loopFirstFlg = true;            // 初期化用
        long prevRestTime = 0;          // 今までの一番長い残り時間
        long basePerDayTime = _baseTime;

        // データ更新
        foreach (string treeModel in _islandData.tree.tree_time)
        {
            try
            {
                string[] data = treeModel.Split(',');

                Vector2Int _coord; 
                if(data[0].IndexOf('@') != -1)
                {
                    var coordText = data[0].Split('@');
                    _coord.x = int.Parse(coordText[0]);
                    _coord.y = int.Parse(coordText[1]);
                }
                else
                {
                    _coord = GetCoordFromOldMapId(int.Parse(data[0]));
                }

                if (!_gridData.ContainsKey(_coord))
                {
                    continue;
                }

                int maoObjectId = -1;
                foreach(var pair in _gridData)
                {
                    if(pair.Key.x == _coord.x && pair.Key.y == _coord.y)
                    {
                        maoObjectId = pair.Value;
                        break;
                    }
                }

                // そのデータに対応する貴重な木かどうか判定
                int uniqueID = -1;
                switch (maoObjectId)
                {
                    case 10:
                        uniqueID = 44;
                        break;
                    case 12:
                        uniqueID = 46;
                        break;
                    case 11:
                        uniqueID = 45;
                        break;
                    case 1312:
                        uniqueID = 1313;
                        break;
                    case 2378:
                        uniqueID = 2379;
                        break;
                    case 3729:
                        uniqueID = 3730;
                        break;
                }
                if (uniqueID <= 0) { continue; }    // 不正なデータ

                // 時間算出
                long studyTime = long.Parse(data[2]);
                long restTime = GetRestTime(uniqueID, _baseTime, studyTime);

                // 一番長い値を記録
                if (prevRestTime < restTime || loopFirstFlg)
                {
                    loopFirstFlg = false;
                    prevRestTime = restTime;
                    basePerDayTime = _baseTime + restTime * 10000000L;
                }
            }
            catch(Exception)
            {
                continue;
            }
        }

        return basePerDayTime;
    }

    /// <summary>
    /// ロード時から工房が作物を製作し終える時間を取得
    /// </summary>
    /// <param name="_islandData"></param>
    /// <param name="_baseTime"></param>
    private static long GetLongFacilityTime(SaveDataModel_2.IslandDataBase _islandData, long _baseTime)
    {
        // 変数
        bool loopFirstFlg = true;            // 初期化用
        long prevRestTime = 0;          // 今までの一番長い残り時間
        long basePerDayTime = _baseTime;

        foreach (string facilityModel in _islandData.facility.time)
        {
            long facilityTime = 0;

            // データチェック
            string[] data = facilityModel.Split(',');

            int facilityState = int.Parse(data[1]);
            if (facilityState == 0)
            {
                foreach (string itemModel in _islandData.facility.item)
                {
                    string[] waitData = itemModel.Split(',');
                    int _facilityId = int.Parse(data[0]);
                    int _waitFacilityId = int.Parse(waitData[0]);

                    if (_facilityId == _waitFacilityId)
                    {
                        int state = int.Parse(waitData[1]);
                        int uniqueID = int.Parse(waitData[2]);
                        if (state == 0)
                        {
                            long studyTime = long.Parse(data[3]);
                            facilityTime += System.Math.Max(0, GetRestTime(uniqueID, _baseTime, studyTime));
                        }
                        else
                        {
                            facilityTime += (long)GameController.sInstance.m_ItemList.Param[uniqueID].WaitTime;
                        }
                    }
                }

                // 一番長い値を記録
                if (facilityTime > prevRestTime || loopFirstFlg)
                {
                    loopFirstFlg = false;
                    prevRestTime = facilityTime;
                    basePerDayTime = _baseTime + facilityTime * 10000000L;
                }
            }
        }

        return basePerDayTime;
    }

    /// <summary>
    /// ロード時から工房の建築が終わる時間を取得
    /// </summary>
    /// <param name="_islandData"></param>
    /// <param name="_baseTime"></param>
    private static List<long> GetLongBuildingTime(SaveDataModel_2.IslandDataBase _islandData, long _baseTime)
    {
        List<long> buildingTimeList = new List<long>();

        foreach (string facilityModel in _islandData.facility.time)
        {
            // データチェック
            string[] data = facilityModel.Split(',');
            int facilityId = int.Parse(data[0]);
            int facilityState = int.Parse(data[1]);

            if (facilityState == 1)
            {
                var buildingStartTime = long.Parse(data[3]);
                var facility = FacilityUtil.GetFacilityList()[facilityId];
                var difference = GetRestTime((int)facility, _baseTime, buildingStartTime);
                buildingTimeList.Add(_baseTime + difference * 10000000L);
            }
        }

        return buildingTimeList;
    }

    /// <summary>
    /// アイテムの待ち時間から経過時間を引いた残り時間(秒)を返す
    /// </summary>
    private static long GetRestTime(int itemID, long nowTime, long savedTime)
    {
        var itemLists = GameController.sInstance.m_ItemList.Param;

        // 経過時間
        long renge = (nowTime - savedTime) / 10000000;
        
        return (long)itemLists[itemID].WaitTime - renge;
    }

    /// <summary>
    /// マップをロード
    /// </summary>
    private static void LoadMapData(MapModel _data)
    {
        // 最後アクセス日時
        MapController.I.SetLeaveTime(_data.leaveTime);

        // 古い大航海マップ
        if (_data.grid != null && _data.grid.Length > 0)
        {
            // マスをロード
            for (int i = 0; i < _data.grid.Length; i++)
            {
                MapController.sInstance.SetMapGrid(GetCoordFromOldMapId(i), _data.grid[i]);
            }
        }
        // 新しい大航海マップ
        else
        {
            var gridsData = _data.grid2;

            // 拡張扱いにしないgridのリスト
            var extensionSurfaceCoords = new List<Vector2Int>(); 

            // マスをロード
            for (var j = 0; j < gridsData.coords.Count; j++)
            {
                var coord = gridsData.coords[j];
                var isExtend = gridsData.extends[j] > 0;
                var type = DecodeMapId(gridsData.type[j]);

                // 旧モデルの海を代入させない
                if (type == 234) { continue; }

                var gridObj = MapController.sInstance.GetMapGrid(coord);
                gridObj.m_ObjectType = type;
                gridObj.m_IsExtended = isExtend;

                if (!isExtend)
                {
                    // これら2つのマップは岩場を構成するgridである
                    if (type == 2419 || type == 2422)
                    {
                        // 周辺のgridを拡張扱いにしない対象のリストに入れる
                        extensionSurfaceCoords.Add(new Vector2Int(coord.x - 1, coord.y     ));
                        extensionSurfaceCoords.Add(new Vector2Int(coord.x + 0, coord.y + 1));
                        extensionSurfaceCoords.Add(new Vector2Int(coord.x - 1, coord.y + 1));
                    }
                }
            }
            var ix = 0;
            foreach (var coord in MapController.sInstance.GetAllGridCoords())
            {
                // セーブデータにないgridは拡張扱いにする
                if (ix < gridsData.coords.Count && gridsData.coords[ix] == coord)
                {
                    ix++;
                    continue;
                }

                var extending = false;
                foreach (var dirty in extensionSurfaceCoords)
                {
                    if (coord != dirty) continue;
                    extending = true;
                    break;
                }

                if (extending)
                {
                    continue;
                }

                MapController.sInstance.GetMapGrid(coord).m_IsExtended = true;
            }

            // タイルマップの情報をロード
            for (var k = 0; k < gridsData.tileCoords.Count; k++)
            {
                var coord = gridsData.tileCoords[k];
                var type = DecodeMapId(gridsData.tiletype[k]);

                // 旧モデルの海を代入させない
                if (type == 234) { continue; }

                var gridObj = MapController.sInstance.GetMapGrid(coord);
                gridObj.m_TileType = type;
            }
        }
    }

    /// <summary>
    /// マップオブジェクトのセーブデータをロード
    /// </summary>
    /// <param name="_model"></param>
    private static void LoadMapObject(MapObjectModel _model)
    {
        if (_model.tram != null)
        {
            MapController.I.LoadMapObjectData(_model);
        }
    }

    private static void UnlockExtendMap()
    {
        // 岩山拡張パートが存在しているかどうか
        if (MapController.sInstance.IsNecessaryExtension())
        {
            MapController.sInstance.InitCliffTop();

            MapController.sInstance.PlantCliffTop();
            MapController.sInstance.SetGoddessStatues();
            MapController.sInstance.SetSlope();
            MapController.sInstance.SetNotGrid();
        }

        // 大海原拡張パートが存在しているかどうか
        if (MapController.sInstance.IsNecessaryExtensionSeaside())
        {
            MapController.sInstance.SetGridForSeaside();
        }
    }

    /// <summary>
    /// ターン情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadObjectTurn(ObjectModel _data, MAP_TYPE _mapType)
	{
        try
        {
            HashSet<Vector2Int> objectTurnCoord = new HashSet<Vector2Int>();
            // 古い大航海マップのターン情報
            for (int i = 0; i < _data.object_turn.Count; i++)
            {
                objectTurnCoord.Add(GetCoordFromOldMapId(_data.object_turn[i]));
            }
            // 新しい大航海マップのターン情報
            if(null != _data.object_turn2)
            {
                for (int i = 0; i < _data.object_turn2.Count; i++)
                {
                    objectTurnCoord.Add(_data.object_turn2[i]);
                }
            }

            if (_mapType == MAP_TYPE.FIRST_MAP && MapController.sInstance.IsNecessaryExtension())
            {
                // ゴッデスはロードした段階で向く必要がある
                objectTurnCoord.Add(GameController.GODDESSSTATUES_MAP_COORD);
            }
            PlayerController.SetTurnObjectCoord(objectTurnCoord);

            HashSet<Vector2Int> objectTurnCoordTile = new HashSet<Vector2Int>();
            for (int i = 0; i < _data.tile_turn.Count; i++)
            {
                objectTurnCoordTile.Add(GetCoordFromOldMapId(_data.tile_turn[i]));
            }
            if (null != _data.tile_turn2)
            {
                for (int i = 0; i < _data.tile_turn2.Count; i++)
                {
                    objectTurnCoordTile.Add(_data.tile_turn2[i]);
                }
            }
            PlayerController.SetTurnTileCoord(objectTurnCoordTile);
        }
        catch(Exception e)
        {
            PlayerController.SetTurnObjectCoord(new HashSet<Vector2Int>());
            PlayerController.SetTurnTileCoord(new HashSet<Vector2Int>());

            Debug.LogError(e);
        }
	}

    /// <summary>
    /// 前回のマップ情報に基づいたエクステンド地点のやり直し
    /// </summary>
    /// <param name="_data"></param>
    private static void BugfixMapIsland1(MapModel _data)
    {
        int[] areaid = { 0, 10, 20 };
        int[] timeid = { 0, 2, 4 };
        for (int i = 0; i < 3; i++)
        {
            int id = areaid[i];
            int timelow = timeid[i];
            int count = 0;
            for (int j = id; j < id + 5; j++)
            {
                if (_data.extend_area.Contains(j))
                {
                    count++;
                }
            }

            List<string> strings = _data.extend_time;
            if (count == 5 && null != strings && strings.Count > timelow + 1 &&
                   (strings[timelow] != "0" && strings[timelow + 1] == "0"))
            {
                strings[timelow + 1] = strings[timelow];
                strings[timelow] = "0";
            }
        }
    }

    /// <summary>
    ///  最初の解放物のオブジェクトを表示させる
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadFirstMapObjects(MapModel _data)
    {
        // bushmanagerを取得
        BushManager _bush = MapController.I.GetBushManager();

        // 看板ごとにセーブされた拡張開始時間から再開させる
        for (int i = 0; i <_data.extend_time.Count ; i++)
        {
            if (null != _bush && _bush.GetSignBoards().Count > i)
            {
                _bush.GetSignBoards()[i].RequestResumeExtend(long.Parse(_data.extend_time[i]));
            }
        }

        FirstMapManager _FirstMapManager = MapController.sInstance.GetFirstMapManager();
        _FirstMapManager.GetBrokenBridge().RequestResumeExtend(long.Parse(_data.extend_bridge_time));
        _FirstMapManager.GetBrokenStaircase().RequestResumeExtend(long.Parse(_data.extend_staircase_time));
        _FirstMapManager.GetBrokenSandyBeach().RequestResumeExtend(long.Parse(_data.extend_sandybeach_time));
    }

    /// <summary>
    /// エクステンド情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadExtendSecondMap(MapModel _data, MAP_TYPE _mapType)
    {
        List<int> areaIDs = ExtendAreaManager.GetInstance().GetExtendAreaIDs();
        Dictionary<int, ExtendAreaManager.AreaData> saveData = new Dictionary<int, ExtendAreaManager.AreaData>();
        foreach (int id in areaIDs)
        {
            ExtendAreaManager.AreaData areaData = new ExtendAreaManager.AreaData();

            // areaの時間を修正
            bool newExtendFlag = true;
            for (int i = 0; i < _data.extend_area.Count; i++)
            {
                if (_data.extend_area[i] == id)
                {
                    if(_data.extend_time.Count <= i)
                    {
                        areaData.startTime = -1;
                    }
                    else
                    {
                        areaData.startTime = long.Parse(_data.extend_time[i]);
                    }
                    
                    newExtendFlag = false;
                    break;
                }
            }
            if (newExtendFlag)
            {
                // 存在していない場合は消す
                areaData.startTime = -1;
            }

            saveData.Add(id, areaData);
        }

        ExtendAreaManager.GetInstance().Load((int)_mapType, saveData);
    }

    /// <summary>
    /// オーダーショップ情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadOrderShop(OrderShopModel _data)
    {
        ShopLevelController.Initialize(_data.max_shop_lv, _data.opened);
        if(PlayerController.sInstance.IsFirstMap())
        {
            OrderShopPositionManager.sInstance.SetUpShop();
        }

        // 特殊な来客日
        PlayerController.SetSpecialOrderVisitDate(long.Parse(_data.special_order_visit_date));

        ShopLineManager.sInstance.m_CatWaitTimeList = _data.wait_time_list.ConvertAll<long>(i => long.Parse(i));

        // レーンのお客情報
        foreach (var data in _data.visitor_data)
        {
            if (data.OrderId < 0 || GameController.sInstance.m_OrderList.Param.Length <= data.OrderId) { continue; }

            // 透明度ゼロだったら、ランダムな毛色に置き換える
            if (data.CatColor.a <= 0.0001f)
            {
                var randomColor = CatLooks.GetRandomCatColor();
                data.CatColor = new Color(randomColor.r, randomColor.g, randomColor.b, randomColor.a);
            }

            ShopLineManager.sInstance.SetVisitor(
                new Vector3(data.x, data.y, data.z), data.OrderId, true, new CatLooks(data.CatColor, data.OptionList, data.FlowerColor), data.SpecialItems, data.IsOnline);
        }
    }

    /// <summary>
    /// 畑情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadField(FieldModel _data, ItemListParam itemParam)
	{

        foreach (FieldManager fieldManager in GameController.sInstance.FieldBox)
        {
			ObjectManager objectMnager = fieldManager.m_ObjectMnager;

			for (int j = 0; j < _data.coords.Count; j++)
            {
                if (objectMnager.m_Coord == _data.coords[j])
                {
                    fieldManager.m_FieldId = j;

                    try
                    {
                        if (long.Parse(_data.time[j]) != 0 && _data.item[j] != -1)
                        {
                            fieldManager.m_PlantTime = long.Parse(_data.time[j]);

                            int index = _data.item[j];
                            if (index < 0 || itemParam.Param.Length <= index) { index = 0; }

							ItemListParam.InnerClass item = itemParam.Param[index];
                            fieldManager.m_GrowItem = item.ObjectName;
                        }
                    }
                    catch (Exception)
                    {
                        fieldManager.m_PlantTime = 0;
                        fieldManager.m_GrowItem = ItemList.NONE;
                    }
                }
            }
        }

        // 表示の都合上追加し直し
        FieldManager.ReloadFieldList();
    }

    /// <summary>
    /// 花壇情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadFlowerBed(FlowerBedModel _data, ItemListParam itemParam, MAP_TYPE _mapType)
    {

        foreach (Transform flower in GameController.sInstance.m_FlowerBedBox.transform)
        {
            ObjectManager objectMnager = flower.GetComponent<ObjectManager>();
            FlowerBedManager manager = flower.GetComponent<FlowerBedManager>();

            if (objectMnager != null && manager != null)
            {
                for (int j = 0; j < _data.coords.Count; j++)
                {
                    if (objectMnager.m_Coord == _data.coords[j])
                    {
                        manager.m_FieldId = j;

                        try
                        {
                            if (long.Parse(_data.time[j]) != 0 && _data.item[j] != -1)
                            {
                                manager.m_PlantTime = long.Parse(_data.time[j]);

                                int index = _data.item[j];
                                if (index < 0 || itemParam.Param.Length <= index) { index = 1141; }

                                ItemListParam.InnerClass item = itemParam.Param[index];
                                manager.m_GrowItem = item.ObjectName;

                                int res = _data.rese[j];
                                if (res != -1) {
                                    manager.m_ReserveItem = itemParam.Param[res].ObjectName;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            manager.m_PlantTime = 0;
                            manager.m_GrowItem = ItemList.NONE;
                            manager.m_ReserveItem = ItemList.NONE;
                        }
                    }
                }
            }
        }

        // 表示の都合上追加し直し
        FlowerBedManager.ReloadFieldList();
    }

    private static void LoadAnimalShed(AnimalShedModel _data)
    {
        Transform shedBox = null;

        for (int i = 0; i < ((int)ANIMAL_SHED_TYPE.MAXNUM); i++)
        {
            switch (i)
            {
                case (int)ANIMAL_SHED_TYPE.CHICKEN:
                    shedBox = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.HONEY_BEE:
                    shedBox = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.COW:
                    shedBox = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.PIG:
                    shedBox = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }

            foreach (Transform shedTransform in shedBox)
            {
                DomesticAnimalManager domestic = shedTransform.GetComponent<DomesticAnimalManager>();
                ObjectManager objectManager = shedTransform.GetComponent<ObjectManager>();

                for (int j = 0; j < _data.id.Count; j++)
                {
                    if (i == _data.id[j] && objectManager.m_Coord == _data.coords[j])
                    {
                        domestic.m_DomesticAnimalProperId = _data.proper_id[j];
                    }
                }
            }
        }
    }

    /// <summary>
    /// 動物情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadAnimal(AnimalModel _data)
    {
        HashSet<GameObject> resumeAnimal = new HashSet<GameObject>();

        Transform shedBox = null;
        Transform petBox = null;

        // 動物小屋の動物情報を設定
        foreach (string time in _data.time)
        {
            string[] data = time.Split(',');

            switch (int.Parse(data[0]))
            {
                case (int)ANIMAL_SHED_TYPE.CHICKEN:
                    shedBox = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.HONEY_BEE:
                    shedBox = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.COW:
                    shedBox = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case (int)ANIMAL_SHED_TYPE.PIG:
                    shedBox = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }

            foreach (Transform shedTransform in shedBox)
            {
                DomesticAnimalManager domestic = shedTransform.GetComponent<DomesticAnimalManager>();

                if (domestic != null && domestic.m_DomesticAnimalProperId == int.Parse(data[1]))
                {
                    petBox = domestic.m_AnimalsObject.transform;
                    AnimalManager animal = null;

                    foreach (Transform pet in petBox)
                    {
                        animal = pet.GetComponent<AnimalManager>();

                        if (animal != null && animal.m_ProperId == int.Parse(data[2]))
                        {
                            if (int.Parse(data[3]) == 1)
                            {
                                animal.gameObject.SetActive(true);
                                animal.m_CareTime = long.Parse(data[4]);

                                // 成長中の動物は再開対象にする
                                if (GameController.GetDiffTime(animal.m_CareTime) < animal.GrowTime)
                                {
                                    resumeAnimal.Add(domestic.gameObject);
                                }
                            }
                            else
                            {
                                animal.gameObject.SetActive(false);
                                animal.m_CareTime = long.Parse(data[4]);
                            }
                        }
                    }
                }
            }
        }

        // 動物を管理しているにゃんこに再開データを渡す
        foreach (var pair in resumeAnimal)
        {
            CatController.ResumeAnimal(pair);
        }
    }

    private static void LoadEventBreed(EventBreedSaveDataModel _data)
    {
        HashSet<EventBreedManager> setted = new HashSet<EventBreedManager>();

        foreach (string baseString in _data.info)
        {
            string[] info = baseString.Split(',');

            EventBreedManager.EventType type = (EventBreedManager.EventType)int.Parse(info[0]);
            bool isBreeding = int.Parse(info[1]) == 1;
            long startAt = long.Parse(info[2]);
            int uniqId = int.Parse(info[3]);

            foreach (Transform trans in GameController.sInstance.EventBreedBox.transform)
            {
                var eventBreedManager = trans.GetComponent<EventBreedManager>();
                if (null == eventBreedManager) { continue; }
                if (type != eventBreedManager.m_EventType) { continue; }

                if (isBreeding)
                {
                    eventBreedManager.ResumeBreed((ItemList)uniqId, startAt);
                    if (GameController.GetDiffTime(eventBreedManager.GetBreedStartAt()) < eventBreedManager.GetGrowTime())
                    {
                        setted.Add(eventBreedManager);
                    }
                }
            }
        }

        foreach (var eventBreedManager in setted)
        {
            if (eventBreedManager.m_EventType == EventBreedManager.EventType.RASCAL)
            {
                CatController.ResumeEventBreedRascal(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.MARMOT)
            {
                CatController.ResumeEventBreedMarmot(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.BIRDAREA)
            {
                CatController.ResumeEventBreedBirdArea(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.GIRAFFE)
            {
                CatController.ResumeEventBreedGiraffe(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.RYUGUFISH)
            {
                CatController.ResumeEventBreedRyugufish(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.MOON16RABBIT)
            {
                CatController.ResumeEventBreedMoon16Rabbit(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.HALLOWEEN16TABLE)
            {
                CatController.ResumeEventBreedHalloween16Table(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.NAMEKO)
            {
                CatController.ResumeEventBreedNameko(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.HOTSPRING16MONKEY)
            {
                CatController.ResumeEventBreedHotSpring16Monkey(eventBreedManager);
            }
            else if (eventBreedManager.m_EventType == EventBreedManager.EventType.PENGUIN)
            {
                CatController.ResumeEventBreedPenguin(eventBreedManager);
            }
            else
            {
                CatController.ResumeEventBreed(eventBreedManager, EventBreedSettings.m_Settings[eventBreedManager.m_EventType].m_WorkState);
            }
        }
    }

    private static void LoadUpgradeEvent(UpgradeEventSaveDataModel _data)
    {
        if (null == _data.info) { return; }

        // イベント情報がなければ保存されているマスターから読み込む
        if (null == EventController.sInstance.upgradeEvent || !EventController.sInstance.upgradeEvent.Any())
        {
            // 保存されているマスターを先に開く
            var master = UpgradeEventLocalSaveManager.LoadMaster();
            if (null != master)
            {
                // 文字列データの変換
                EventController.UpgradeEventUpdateMasterData(master);
            }
        }

        foreach (string baseString in _data.info)
        {
            string[] info = baseString.Split(',');

            int eventId = int.Parse(info[0]);
            int nowMasterId = int.Parse(info[1]);
            var startAt = DateTime.FromBinary(long.Parse(info[2]));
            int decoId = int.Parse(info[3]);
            int nextId = int.Parse(info[4]);
            var needTime = TimeSpan.FromTicks(long.Parse(info[5]));

            // イベント内を探す
            bool searchEventModel = false;
            foreach(var model in EventController.sInstance.upgradeEvent)
            {
                if(model.eventData.id == eventId)
                {
                    model.Resume(nowMasterId, startAt, needTime, decoId, nextId, eventId);

                    // グラフィック設定
                    foreach(Transform trans in GameController.sInstance.UpgradeEventBox.transform)
                    {
                        var upgradeEventManager = trans.GetComponent<UpgradeEventManager>();
                        if (null != upgradeEventManager)
                        {
                            upgradeEventManager.ResumeUpgrade(null);
                        }
                    }

                    // データ発見
                    searchEventModel = true;
                    break;
                }
            }

            if (searchEventModel) { continue; }

            // データがなかったら、古いデータで残っている設備名があるかをさがす
            foreach (Transform trans in GameController.sInstance.UpgradeEventBox.transform)
            {
                var upgradeEventManager = trans.GetComponent<UpgradeEventManager>();
                if (null == upgradeEventManager) { continue; }
                if (upgradeEventManager.decoId != decoId) { continue; }

                // データ形成
                UpgradeEventModel model = new UpgradeEventModel();
                model.Resume(nowMasterId, startAt, needTime, decoId, nextId, eventId);
                upgradeEventManager.ResumeUpgrade(model);
            }
        }
    }

    /// <summary>
    /// 建物情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadAmuse(AmuseBuildingModel _data)
    {
        foreach (string amuse in _data.data)
        {
            string[] data = amuse.Split(',');

            int id = int.Parse(data[0]);
            if (id == (int)AMUSE_BUILDING_ID.NONE || Enum.GetNames(typeof(AMUSE_BUILDING_ID)).Length <= id) { continue; }

            AMUSE_BUILDING_ID uniqueID = (AMUSE_BUILDING_ID)id;
            Transform trans = GameController.GetAmuseTransform(uniqueID.ToString());
            if (trans == null) { continue; }

            AmuseBuildingManager amusebuilding = trans.GetComponent<AmuseBuildingManager>();
            if (amusebuilding == null) { continue; }

            amusebuilding.m_HasBuildingCompletion = int.Parse(data[1]) == 1 ? true : false;
            amusebuilding.m_BuildingStartTime = long.Parse(data[2]);

            amusebuilding.StartSet();
        }
    }

    /// <summary>
    /// 工房情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadFacility(FacilityCommonModel _commonData, NewFacilityModel _data, ItemListParam itemParam)
    {
        ProcessingFacilityManager facilityManager = null;
        string key = string.Empty;

        // 読み込み済み施設をチェックする用
        HashSet<string> loaded = new HashSet<string>();

        // データロード
        foreach (string time in _data.time)
        {
            string[] data = time.Split(',');

            int facilityId = int.Parse(data[0]);

            if (FacilityUtil.GetFacilityTable().ContainsKey(facilityId))
            {
                key = FacilityUtil.GetFacilityTable()[facilityId];
            }
            else
            {
                Debug.LogError("Invalid Facility Type " + facilityId);
            }

            if (loaded.Contains(key))
            {
                Debug.LogError(key + " has already loaded.");
                continue;
            }
            loaded.Add(key);

            Transform depositTrans = GameController.GetFacilityTransform(key);
            if (depositTrans == null) { continue; }

            facilityManager = depositTrans.GetComponent<ProcessingFacilityManager>();
            
            if (facilityManager != null)
            {
                try
                {
                    // 完成アイテム情報を取り出し
                    if (int.Parse(data[1]) == 0)
                    {
                        // 調理時間
                        facilityManager.m_CookingStartTime = long.Parse(data[3]);

                        facilityManager.SetBuildingCompletionFlag(bool.Parse(data[2]));


                        //製造が一個もなくて、製造開始時間だけが残っていてマズイので、一個だけ工房製造情報があったら
                        //製造開始時間が0かどうか判定し、ゼロだったら強制的に製造中状態にする
                        if (_data.item.Count > 0 && facilityManager.m_CookingStartTime == 0)
                        {
                            facilityManager.m_CookingStartTime = 1;
                        }

                        //未完成アイテム
                        foreach (string item in _data.item)
                        {
                            string[] itemData = item.Split(',');

                            // 工房IDが違えばスルー
                            int searchFacilityId = int.Parse(itemData[0]);
                            if (searchFacilityId != facilityManager.m_ProcessingFacilityId) { continue; }

                            // 製造中アイテムの登録
                            int waitItemId = int.Parse(itemData[1]);
                            int newItemId = int.Parse(itemData[2]);
                            float timeCoefficient = 1f;
                            if(4 <= itemData.Length) {
                                timeCoefficient = float.Parse(itemData[3]);
                            }
                            if (0 <= newItemId && newItemId < itemParam.Param.Length)
                            {
                                facilityManager.AddWaitItemList(waitItemId,itemParam.Param[newItemId].ObjectName,timeCoefficient);
                            }
                        }
                        // 製造済みアイテム
                        foreach (string item in _data.completion_item)
                        {
                            string[] itemData = item.Split(',');

                            // 工房IDが違えばスルー
                            int searchFacilityId = int.Parse(itemData[0]);

                            if (searchFacilityId != facilityManager.m_ProcessingFacilityId) { continue; }

                            // データを取得
                            int newItemId = int.Parse(itemData[1]);
                            bool multipliers = false;

                            // データ格納
                            if (3 <= itemData.Length)
                            {
                                multipliers = int.Parse(itemData[2]) == 0 ? false : true; 
                            }

                            if (0 <= newItemId && newItemId < itemParam.Param.Length)
                            {
                                facilityManager.SetCompletionItem(itemParam.Param[newItemId].ObjectName, multipliers);
                            }
                        }

                        // 壊れてない
                        facilityManager.m_HadBroken = false;
                    }
                    // 建築中アイテム情報を取り出し
                    else if (int.Parse(data[1]) == 1)
                    {
                        // 建築時間
                        facilityManager.m_BuildingStartTime = long.Parse(data[3]);
                        facilityManager.m_BuildingTimeCoefficient = float.Parse(data[4]);
                        facilityManager.m_HadBroken = false;
                    }
                    else if(int.Parse(data[1]) == (int)FacilityState.BROKEN)
                    {
                        facilityManager.m_HadBroken = true;
                    }

                    if(_commonData.enhance.ContainsKey(facilityManager.m_ProcessingFacilityId.ToString()))
                    {
                        facilityManager.SetEnhanceSaveData(_commonData.enhance[facilityManager.m_ProcessingFacilityId.ToString()]);
                    }
                }
                catch(Exception e)
                {
                    Debug.LogError(e);
                    facilityManager.m_CookingStartTime = 0;
                    facilityManager.SetBuildingCompletionFlag(true);
                }

                facilityManager.StartSet();
            }
        }

        PlayerController.SetFacilityCount(_commonData.frame_count);
    }

    private static void LoadEventFacility(EventFacilityCommonModel _commonData, EventFacilityProductModel _data, ItemListParam itemParam)
    {
        EventFacilityManager eventfacilityManager = null;
        string key = string.Empty;

        // 読み込み済み施設をチェックする用
        HashSet<string> loaded = new HashSet<string>();

        // データロード
        foreach (string time in _data.time)
        {
            string[] data = time.Split(',');

            int facilityId = int.Parse(data[0]);

            if (EventFacilityUtil.GetEventFacilityTable().ContainsKey(facilityId))
            {
                key = EventFacilityUtil.GetEventFacilityTable()[facilityId];
            }
            else
            {
                Debug.LogError("Invalid Facility Type " + facilityId);
            }

            if (loaded.Contains(key))
            {
                Debug.LogError(key + " has already loaded.");
                continue;
            }
            loaded.Add(key);

            Transform depositTrans = GameController.GetEventFacilityTransform(key);
            if (depositTrans == null) { continue; }

            eventfacilityManager = depositTrans.GetComponent<EventFacilityManager>();
            
            if (eventfacilityManager != null)
            {
                try
                {
                    // 完成アイテム情報を取り出し
                    if (int.Parse(data[1]) == 0)
                    {
                        // 調理時間
                        eventfacilityManager.cookingStartTime = long.Parse(data[2]);

                        //製造が一個もなくて、製造開始時間だけが残っていてマズイので、一個だけ工房製造情報があったら
                        //製造開始時間が0かどうか判定し、ゼロだったら強制的に製造中状態にする
                        if (_data.item.Count > 0 && eventfacilityManager.cookingStartTime == 0)
                        {
                            eventfacilityManager.cookingStartTime = 1;
                        }

                        // 未完成アイテム
                        foreach (string item in _data.item)
                        {
                            string[] itemData = item.Split(',');

                            // 工房IDが違えばスルー
                            EVENT_FACILITY_ID searchFacilityId = (EVENT_FACILITY_ID)int.Parse(itemData[0]);

                            if (searchFacilityId != eventfacilityManager.eventFacilityId) { continue; }

                            // 製造中アイテムの登録
                            int waitItemId = int.Parse (itemData[1]);
                            int newItemId = int.Parse(itemData[2]);
                            bool fever = bool.Parse(itemData[3]);
                            if (0 <= newItemId && newItemId < itemParam.Param.Length)
                            {
                                eventfacilityManager.AddWaitItemList(waitItemId,itemParam.Param[newItemId].ObjectName,fever);
                            }
                        }

                        foreach (string item in _data.completion_item)
                        {
                            string[] itemData = item.Split(',');

                            // 工房IDが違えばスルー
                            EVENT_FACILITY_ID searchFacilityId = (EVENT_FACILITY_ID)int.Parse(itemData[0]);

                            if (searchFacilityId != eventfacilityManager.eventFacilityId) { continue; }

                            // データを取得
                            int newItemId = int.Parse(itemData[1]);
                            bool fever = false;

                            // データ格納
                            if (3 <= itemData.Length)
                            {
                                fever = int.Parse(itemData[2]) == 0 ? false : true; 
                            }
                            if (0 <= newItemId && newItemId < itemParam.Param.Length)
                            {
                                eventfacilityManager.SetCompletionItem(itemParam.Param[newItemId].ObjectName, fever, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    eventfacilityManager.cookingStartTime = 0;
                }

                eventfacilityManager.StartSet();
            }
        }

        // 工房枠の初期化処理
        PlayerController.SetEventFacilityCount();
    }

    /// <summary>
    /// 工房製品情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadFacilityDeco(FacilityDecoModel _data, ItemListParam itemParam)
    {
        FacilityDecoMain facilityManager = null;
        string key = string.Empty;

        // データロード
        foreach (string time in _data.time)
        {
            string[] data = time.Split(',');

            int item_id = int.Parse(data[0]);
            if (!Enum.IsDefined(typeof(ItemList), item_id)) { continue; }   // 不正なデータ

            ItemList id = (ItemList)item_id;
            key = id.ToString();

            Transform depositTrans = GameController.GetFacilityDecoTransform(key);
            if (depositTrans == null) { continue; }

            facilityManager = depositTrans.GetComponent<FacilityDecoMain>();

            if (facilityManager != null)
            {
                try
                {
                    facilityManager.SetCookingStartTime(long.Parse(data[1]));

                    foreach (string item in _data.completion_item)
                    {
                        string[] itemData = item.Split(',');

                        // 工房IDが違えばスルー
                        int searchItemId = int.Parse(itemData[0]);

                        if (searchItemId != (int)facilityManager.FacilityDecoID) { continue; }

                        // データを取得
                        int newItemId = int.Parse(itemData[1]);

                        // データ格納
                        if (0 <= newItemId && newItemId < itemParam.Param.Length)
                        {
                            facilityManager.SetCompletionItem(itemParam.Param[newItemId].ObjectName, true);
                        }
                    }
                    
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    facilityManager.SetCookingStartTime(0);
                }
            }
        }
    }

    /// <summary>
    /// 工房の強化状態をセーブデータに入れる
    /// </summary>
    private static void SaveFacility()
    {
        // 状態登録
        if(GetSaveData().m_commonData.facilityCommonData.enhance == null)
        {
            GetSaveData().m_commonData.facilityCommonData.enhance = new Dictionary<string, FacilityCommonModel.FacilityEnhanceSaveDataModel>();
        }

        foreach (ProcessingFacilityManager facility in GameController.sInstance.FacilityBox)
        {
            string keyName = facility.m_ProcessingFacilityId.ToString();
            if (GetSaveData().m_commonData.facilityCommonData.enhance.ContainsKey(keyName))
            {
                GetSaveData().m_commonData.facilityCommonData.enhance[keyName] = facility.GetEnhanceSaveData();
            }
            else
            {
                GetSaveData().m_commonData.facilityCommonData.enhance.Add(keyName, facility.GetEnhanceSaveData());
            }
        }
    }

    /// <summary>
    /// 木をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadTree(TreeModel _data)
    {
        try
        {
            // グリッド上のObjectのキー取得用
            var objectManagerFromGridCoord = new Dictionary<Vector2Int, TreeManager>();
            foreach (Transform trans in GameController.sInstance.m_ValuableTreeBox.transform)
            {
                TreeManager tree = trans.GetComponent<TreeManager>();
                objectManagerFromGridCoord.Add(tree.m_ThisObjectManager.m_Coord, tree);
            }

            foreach (var treeModel in _data.tree_time)
            {
                TreeManager tree = null;
                try
                {
                    string[] data = treeModel.Split(',');

                    // マスの座標を抜き出す
                    Vector2Int coord;
                    // セーブしたデータが新しい座標指定方法かどうか
                    if (data[0].IndexOf('@') != -1)
                    {
                        // XY分解して格納
                        string[] coordStr = data[0].Split('@');
                        coord.x = int.Parse(coordStr[0]);
                        coord.y = int.Parse(coordStr[1]);
                    }
                    else
                    {
                        // 古い座標データから座標を算出
                        int id = int.Parse(data[0]);
                        coord = GetCoordFromOldMapId(id);
                    }

                    // データを更新
                    if(!objectManagerFromGridCoord.TryGetValue(coord, out tree))
                    {
                        continue;
                    }

                    tree.m_HarvestCount = int.Parse(data[1]);
                    tree.m_PlantTime = long.Parse(data[2]);
                    tree.m_RemainingFruits = new int[8];
                    if (11 <= data.Length)
                    {
                        for (int i = 0; i < tree.m_RemainingFruits.Length; i++)
                        {
                            tree.m_RemainingFruits[i] = int.Parse(data[3 + i]);
                        }
                    }
                    if (12 <= data.Length)
                    {
                        tree.m_EventFruitCount = int.Parse(data[11]);
                    }
                    if (13 <= data.Length)
                    {
                        int etcData = int.Parse(data[12]);
                        tree.m_isSign = ((etcData & (1 << 0)) == 0) ? false : true;
                        tree.m_isRegrow = ((etcData & (1 << 1)) == 0) ? false : true;
                    }
                }
                catch (Exception e)
                {
                    if (null != tree)
                    {
                        tree.m_HarvestCount = 0;
                        tree.m_PlantTime = GameController.GetNowTime();
                        tree.m_RemainingFruits = new int[8];
                        tree.m_EventFruitCount = 0;
                    }
                    Debug.LogError(e);
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            // 表示情報の更新
            TreeManager.ReloadTreeList();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// 晶石ロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadRockstar(RockStarModel _data)
    {
        GameController.sInstance.m_RockStarUniqueId = _data.rock_star_unique_id;

        foreach (Transform trans2 in GameController.sInstance.m_StarRockBox.transform)
        {
            RockManager rock = trans2.GetComponent<RockManager>();
            ObjectManager objManager = trans2.GetComponent<ObjectManager>();

            if (rock == null || objManager == null) { continue; }
            if (rock.m_RockType != RockManager.RockType.STAR) { continue; }

            // 新しい座標のデータから復帰する
            var coordInData = from c in _data.rock_star_list where c.coord == objManager.m_Coord select c;
            // 見つからない場合は従来の座標情報から復帰する
            if (coordInData.Count() <= 0)
            {
                coordInData = from c in _data.rock_star_list where (GetCoordFromOldMapId(c.mapId) == objManager.m_Coord) select c;
            }
            foreach (RockStarModel.RockStarData data in coordInData)
            {
                rock.m_RockStarId = data.id;
                rock.m_IsBroken = data.isBroken;
                rock.m_IsNetworkPresent = data.isPresent;
                rock.m_RockStarItem = (ItemList)data.itemId;
                rock.m_RockStarItemCount = data.itemCount;
            }

            rock.SettingRockStar();
        }
    }

    /// <summary>
    /// プレゼントIDの管理リスト情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadPresent(PresentModel _data)
    {
        foreach (long id in _data.presentIds)
        {
            PlayerController.AddPresentId(id);
        }
    }

    /// <summary>
    /// 釣り情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadFishing(MAP_TYPE _mapType, FishingModel _data)
    {
        // ロッド一覧
        FishingController.sInstance.m_RodList = new SortedDictionary<string, FishingModel.RodInfo>(_data.rod);
        // 釣りレベル
        FishingController.sInstance.m_FishingLevel = _data.level;
        // 釣り経験値
        FishingController.sInstance.m_FishingExp = _data.exp;
        // 使用中のロッド
        if ((!GameController.IsExistItem(_data.useRod)) || FishingController.GetRodParam(GameController.GetItemNameByName(_data.useRod)) == null)
        {
            FishingController.sInstance.m_UsingRod = ItemList.NONE;
        }
        else
        {
            FishingController.sInstance.m_UsingRod = GameController.GetItemNameByName(_data.useRod);
        }
        FishingController.sInstance.SetSaveDataToBroken(long.Parse(_data.brokenInfo.extendStartTime), _data.brokenInfo.hasExtended, _mapType == MAP_TYPE.FIRST_MAP);
        FishingController.ResumeRodRepaier();
        if (FishingController.IsRepairingRodExist() == true && _mapType == MAP_TYPE.FIRST_MAP)
        { // 修理中の釣竿が存在しているならば、にゃんこを召還してあげる
            FishingRodBox.SummonCat(true);
        }

        // 木の魚の情報
        FishingController.sInstance.RAREFISH_LATEST_GET_TIME = _data.rareFishLastTime;
        // 図鑑情報
        FishingController.sInstance.m_FishRecordList = _data.record;
        FishingController.SetFishingEventModel(_data.fishevent);
        FishingController.sInstance.SetUnlockFishOrder(_data.isUnlockOrder);
    }

    /// <summary>
    /// チュートリアル情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadTutorial(TutorialModel _data)
	{
		try {
			TutorialSaveManager.SetSaveData(_data);
		} catch (Exception e) {
			Debug.LogError( e );
		}
	}

    /// <summary>
    /// フレンド島情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadFriendIsland(FriendIslandModel _data)
    {
        FriendIslandController.SetFriendIslandSaveData(_data);
    }

    /// <summary>
    /// 実績情報をロード
    /// </summary>
    private static void LoadAchievement(AchievementSaveData _achieve, GameServiceModel _service)
    {
        AchievementController.SetSaveData(_achieve);
        Singleton<GameService>.I.SetSaveData(_service);
    }

    /// <summary>
    /// イベント情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadEvent(SaveDataModel_2.CommonSaveData _data)
    {
        EventController.SetEventCurrencyModel(_data.eventCurrency);
        EventController.SetNewEventCurrencyModel(_data.newEventCurrency);
        EventController.ConvertRecord();

        FlowerPointEventController.I.m_SaveData = _data.flowerPointEvent;

        ExplorerPointEventController.I.m_SaveData = _data.explorerPointEvent;

        EventObjectsController.I.m_SaveData = _data.eventObjects;

        FunctionController.I.m_FunctionNoteSaveData = _data.functionNote;

    }

    private static void LoadOrderCommon(OrderCommonSaveModel _data)
    {
        CustomerManager.sInstance.IsCruiseShipUnlocked = _data.isCruiseShipUnlocked;
        CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = _data.isSecondOrderLineUnlocked;
    }

    /// <summary>
    /// 探検情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadExplorer(ExplorerModel _data)
    {
        try
        {
            ExplorerController.sInstance.SetSaveDataToBroken(long.Parse(_data.brokenInfo.extendStartTime), _data.brokenInfo.hasExtended);
            ExplorerController.sInstance.SetSaveDataToExploring(_data.exploringInfo.item, _data.exploringInfo.time, _data.exploringInfo.deliverables, _data.exploringInfo.isExploring);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return;
        }
    }

    /// <summary>
    /// 漁業経営情報をロード
    /// </summary>
    /// <param name="_data"></param>
    private static void LoadFishery(FisheryModel _data)
    {
        try
        {
            FisheryController.sInstance.SetSaveDataToBrokenInfo(long.Parse(_data.brokenInfo.extendStartTime), _data.brokenInfo.hasExtended);
            FisheryController.sInstance.SetSaveDataToBoatInfo(_data.fishingInfo.boat, new Dictionary<string, FisheryModel.BoatInfo>(_data.boat));
            FisheryController.sInstance.SetSaveDataToRouteInfo(new Dictionary<string, FisheryModel.RouteInfo>(_data.route));
            FisheryController.sInstance.SetSaveDataToFishing(_data.fishingInfo.boat, _data.fishingInfo.route, _data.fishingInfo.isFishing, _data.fishingInfo.startTime, _data.fishingInfo.richLevel);
        }
        catch (Exception e)
        {

            Debug.LogError(e);
        }
    }

    /// <summary>
    /// 初期マップ状態を作成
    /// </summary>
    private static void CreateDefaultSaveData()
    {
        //==========================================================//
        // プレイヤー情報を作成
        //==========================================================//
        UserModel _user = new UserModel();
        _user.deviceId = NetworkNative.getUniqueDeviceId();
        _user.id = PlayerController.GetUserId();
        _user.lv = 1;
        _user.money = 500;
        _user.catCoin = 0;
        _user.name = string.Empty;
        _user.exp = 0;
        _user.next_exp = 0;
        _user.all_cat = 0;
        for (int i = 0; i < _user.itemcount.Length; i++)
        {
            _user.itemcount[i] = 0;
        }
        _user.delta_time = "0";
		_user.starrock_create_time = "0";    // 宇宙の謎タイマーを初期設定
        _user.curMap = MAP_TYPE.FIRST_MAP;
        //==========================================================//
        // マス目情報を作成
        //==========================================================//
        MapModel _map = new MapModel();

        // マップを初期化して古いグリッドタイプを利用して作る
        MapController.sInstance.SetUpDefaultMap();
        foreach (var grid in MapController.sInstance.GetAllGrids())
        {
            if (grid.m_ObjectType == 0)
            {
                // 他島の海は扱いが違うので、本値を入れておき、シーン遷移時に競合させない
                grid.m_ObjectType = -1;
            }
        }
        // 分解済みデータもバージョン2で入れておく
        _map.grid2 = CreateGridSaveData();
        _map.gridVersion = 0;

        //==========================================================//
        // 万屋情報を作成
        //==========================================================//
        AkindoShopModel _akindoshop = new AkindoShopModel();
        _akindoshop.box_item_list = null;
        _akindoshop.box_item_list2 = new Dictionary<int, int>();
        _akindoshop.unlocked_shop_item_list = new List<int>();
        _akindoshop.new_shop_item_list = new List<int>();

        //==========================================================//
        // 図鑑情報を作成
        //==========================================================//
        FlowerDictionaryModel _achievement = new FlowerDictionaryModel();
        _achievement.hasUnited = true;

        //==========================================================//
        // 工房情報を作成
        //==========================================================//
        NewFacilityModel _facility = new NewFacilityModel();

        //==========================================================//
        // eventFacility情報を作成
        //==========================================================//
        EventFacilityProductModel _eventFacility = new EventFacilityProductModel();

        //==========================================================//
        // 宇宙船と晶石情報を作成
        //==========================================================//
        RockStarModel _rockstar = new RockStarModel();
        _rockstar.rock_star_unique_id = 1;

        //==========================================================//
        // 釣り情報を作成
        //==========================================================//
        FishingModel _fishing = new FishingModel();
        _fishing.level = 1;

        // セーブデータ作成
        m_saveData = new SaveDataModel_2();

        m_saveData.m_commonData.flowerAchieve = _achievement;
        m_saveData.m_commonData.user = _user;
        m_saveData.m_commonData.akindoshop = _akindoshop;
        m_saveData.m_commonData.present = new PresentModel();
        m_saveData.m_commonData.fishing = _fishing;
        m_saveData.m_commonData.friendIsland = new FriendIslandModel();
        m_saveData.m_commonData.achievement = new AchievementSaveData();
        m_saveData.m_commonData.gameService = new GameServiceModel();
        m_saveData.m_commonData.version = Property.SAVE_DATA_VERSION;

        m_saveData.m_commonData.eventCurrency = new EventCurrencyModel();
        m_saveData.m_commonData.newEventCurrency = new NewEventCurrencyModel();
        m_saveData.m_commonData.flowerPointEvent = new FlowerPointEventSaveModel();
        m_saveData.m_commonData.explorerPointEvent = new ExplorerPointEventSaveModel();
        m_saveData.m_commonData.eventObjects = new EventObjectsSaveModel();
        m_saveData.m_commonData.functionNote = new FunctionNoteSaveModel();
        m_saveData.m_commonData.systemData = new SystemSaveModel();
        m_saveData.m_commonData.orderCommonData = new OrderCommonSaveModel();

        m_saveData.m_commonData.facilityCommonData = new FacilityCommonModel();
        for (int i = 0; i < 40; i++)
        {
            m_saveData.m_commonData.facilityCommonData.frame_count[i] = 3;
        }

        // イベント工房の枠数を初期化
        m_saveData.m_commonData.eventFacilityCommonData = new EventFacilityCommonModel();
        for (int i = 0; i < 2; i++)
        {
            m_saveData.m_commonData.eventFacilityCommonData.frame_count[i] = 3;
        }

        // 単独マップにセーブデータを入れて第二側には入れない
        m_saveData.m_firstIslandData.map = _map;
        m_saveData.m_firstIslandData.facility = _facility;
        m_saveData.m_firstIslandData.eventFacility = _eventFacility;
        m_saveData.m_firstIslandData.rockstar = _rockstar;
        m_saveData.m_firstIslandData.nyanko.total = 3;

        // 初期値としては第二は存在していないのでNULL
        m_saveData.m_secondIslandData = null;

        write(m_saveData);
    }

    /// <summary>
    /// マス目データの修復
    /// </summary>
    private static void _RenewMapGridSaveData(SaveDataModel readData)
    {
        MapGridsSaveData _data = readData.map.grid2;

        if (_data == null) { return; }

        if (_data.mapIdAndExtended != null && _data.mapIdAndExtended.Count > 0)
        {
            // 型を作成
            _data.coords = new List<Vector2Int>();
            _data.extends = new List<byte>();

            // マス目を再度読み込み
            foreach (var readMapId in _data.mapIdAndExtended)
            {
                // マス座標取得
                var id = Mathf.Abs(readMapId);
                bool extNum = (readMapId > 0);

                // 古い座標データから座標を算出
                _data.coords.Add(GetCoordFromOldMapId(id));
                _data.extends.Add(extNum ? (byte)1 : (byte)0);
            }
        }

        if (_data.tilemapIdAndExtended != null && _data.tilemapIdAndExtended.Count > 0)
        {
            _data.tileCoords = new List<Vector2Int>();
            foreach (var readMapId in _data.tilemapIdAndExtended)
            {
                // マス座標取得
                var id = Mathf.Abs(readMapId);

                // 古い座標データから座標を算出
                _data.tileCoords.Add(GetCoordFromOldMapId(id));
            }
        }
    }

    /// <summary>
    /// 畑データの修復
    /// </summary>
    private static void _RenewFieldSaveData(SaveDataModel readData)
    {
        FieldModel _data = readData.field;

        if (_data == null || _data.map_id == null || _data.map_id.Count <= 0) { return; }

        // 型を作成
        _data.coords = new List<Vector2Int>();
        // 畑を追加
        foreach (var readMapId in _data.map_id)
        {
            _data.coords.Add(GetCoordFromOldMapId(readMapId));
        }
    }

    /// <summary>
    /// 動物データの修復
    /// </summary>
    private static void _RenewAnimalShedSaveData(SaveDataModel readData)
    {
        AnimalShedModel _data = readData.animalShed;

        if (_data == null || _data.map_id == null || _data.map_id.Count <= 0) { return; }

        // 型を作成
        _data.coords = new List<Vector2Int>();
        // 動物小屋を追加
        foreach (var readMapId in _data.map_id)
        {
            _data.coords.Add(GetCoordFromOldMapId(readMapId));
        }
    }

    /// <summary>
    /// セーブデータの修復
    /// </summary>
    /// <param name="readData"></param>
    private static void _RenewFlowerBedSaveData(SaveDataModel readData)
    {
        // 旧モデルに残っているかどうか
        if (readData.flowerBed.map_id != null && readData.flowerBed.map_id.Count > 0)
        {
            if (readData.flowerBed.coords == null || readData.flowerBed.coords.Count <= 0)
            {
                if (readData.flowerBed.coords == null)
                {
                    readData.flowerBed.coords = new List<Vector2Int>();
                }

                foreach (var readMapId in readData.flowerBed.map_id)
                {
                    readData.flowerBed.coords.Add(GetCoordFromOldMapId(readMapId));
                }
            }
        }

    }


    private static void LoadSystemData(SystemSaveModel _data)
    {
        if (ServerParamManager.I != null)
        {
            var serverParamSaveData = ServerParamManager.I.GetSaveData();
            serverParamSaveData.m_lastBadgeVersion = _data.lastBadgeVersion;
        }
    }

    public static void StartUniteFlowerDictionarySaveData() {
        // すでに統合しているかどうか
        if (FlowerBedController.I.HasUnited) { return; }

        var str = PlayerPrefs.GetString(SAVE_DATA_KEY, string.Empty);
        if (string.IsNullOrEmpty(str))
        {
            _UniteFromServerOldData();
        }
        else
        {
            var readModel = JSONSerializer.Deserialize<SaveDataModel>(str);
            if (null == readModel || null == readModel.flowerAchieve || null == readModel.flowerAchieve.achievement)
            {
                _UniteFromServerOldData();
            }
            else
            {
                _UniteFlowerDictionarySaveData(readModel.flowerAchieve.achievement);
            }
        }
    }

    /// <summary>
    /// 旧サーバーデータから図鑑情報を探して統合する
    /// </summary>
    private static void _UniteFromServerOldData()
    {
        var webReq = WebRequest.sInstance;

        var userID = m_saveData.m_commonData.user.id.ToString();
        var onFinish = new Action(() =>
        {
            // 旧セーブロード
            var str = PlayerPrefs.GetString(SAVE_DATA_KEY, string.Empty);
            var old = JSONSerializer.Deserialize<SaveDataModel>(str);
            
            // 統合
            _UniteFlowerDictionarySaveData(old.flowerAchieve.achievement);
        });

        var validateResult = new Action<List<string>>(result =>
        {
            if (null == result) { return; }

            FlowerBedController.I.HasUnited = true;
        });

        webReq.LoadIslandDataOld(
            userID,
            onFinish,
            validateResult
            );
    }

    /// <summary>
    /// 見つかった旧データと現在のセーブモデルで図鑑情報を統合して、統合完了フラグを更新する
    /// </summary>
    /// <param name="oldData"></param>
    private static void _UniteFlowerDictionarySaveData(Dictionary<string, FlowerDictionaryModel.Info> oldData)
    {
        var present = FlowerBedController.I.Achieve;

        // 旧データを複製
        var unitedData = new Dictionary<string, FlowerDictionaryModel.Info>();
        foreach (var key in oldData)
        {
            unitedData.Add(key.Key, key.Value);
        }

        // 複製したデータに現在の状態(present)を統合していく
        foreach (var key in present)
        {
            if (unitedData.ContainsKey(key.Key))
            {
                // 開放が片方でもされていたらされている扱いにする
                if (key.Value.opened) { unitedData[key.Key].opened = true; };

                // 二つのクリア度を比較して大きい方を採用する
                for (int i = 0; i < 2; i++)
                {
                    unitedData[key.Key].isAchieveClearedList[i] = unitedData[key.Key].isAchieveClearedList[i] < key.Value.isAchieveClearedList[i] ?
                                                               key.Value.isAchieveClearedList[i] : unitedData[key.Key].isAchieveClearedList[i];
                }

                // カウントは足す
                unitedData[key.Key].count += key.Value.count;
            }
            else
            {
                // 統合する対象がいないのでそのまま追加
                unitedData.Add(key.Key, key.Value);
            }
        }

        // フラグを立てて統合が完了したことを保持
        FlowerBedController.I.HasUnited = true;

        // リストを置き換え
        FlowerBedController.I.Achieve = unitedData;
    }
    
    /// <summary>
    /// ちゃんとデシリアライズ出来るかどうかを試して、壊れていればバックアップから復旧する
    /// </summary>
    /// <returns></returns>
    public static bool TryDeserialize()
    {
        bool isNeedRepair = false;
        string common = GetCommonDataJson();
        string firstIsland = LoadMapJsonData(MAP_TYPE.FIRST_MAP);
        string secondIsland = LoadMapJsonData(MAP_TYPE.SECOND_MAP);

        if (string.IsNullOrEmpty(common) ||
            string.IsNullOrEmpty(firstIsland))
        {
            isNeedRepair = true;
        }

        try
        {
            if (!isNeedRepair)
            {
                var data_c = JSONSerializer.TryDeserialize<SaveDataModel_2.CommonSaveData>(common);
                if (data_c == null)
                {
                    // ここでnullだとデシリアライズが失敗したとみる
                    isNeedRepair = true;
                }
                else
                {
                    var data_1 = JSONSerializer.TryDeserialize<SaveDataModel_2.FirstIslandData>(firstIsland);
                    if (data_1 == null)
                    {
                        // ここでnullだとデシリアライズが失敗したとみる
                        isNeedRepair = true;
                    }
                    else if (!string.IsNullOrEmpty(secondIsland))
                    {
                        var data_2 = JSONSerializer.TryDeserialize<SaveDataModel_2.SecondIslandData>(secondIsland);
                        if (data_2 == null)
                        {
                            // ここでnullだとデシリアライズが失敗したとみる
                            isNeedRepair = true;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            isNeedRepair = true;
        }

        if(isNeedRepair)
        {
            // バックアップを確認して、問題なければ復旧する
            Debug.LogError("=== ERROR === SaveData is Broken.");
            var comm = GetLocalBackupPath(COMMON_DATA_HASH_KEY);
            var first = GetLocalBackupPath(ISLAND_DATA_HASH_KEY + "1");
            var second = GetLocalBackupPath(ISLAND_DATA_HASH_KEY + "2");

            try
            {
                var c1 = CheckDecrypt(comm);
                var c2 = CheckDecrypt(first);
                if (string.IsNullOrEmpty(c1) || string.IsNullOrEmpty(c2)) { return false; }

                var d1 = JSONSerializer.TryDeserialize<SaveDataModel_2.CommonSaveData>(c1);
                if (d1 == null) { return false; }            
                var d2 = JSONSerializer.TryDeserialize<SaveDataModel_2.FirstIslandData>(c2);
                if (d2 == null) { return false; }
                var data = JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(c1); 

                if (data.systemData.isCreateSecondMap)
                {
                    var c3 = CheckDecrypt(second);
                    if (string.IsNullOrEmpty(c3)) { return false; }
                    var d3 = JSONSerializer.TryDeserialize<SaveDataModel_2.SecondIslandData>(c3);
                    if (d3 == null) { return false; }
                }
            }
            catch(Exception)
            {
                return false;
            }

            RepairFromBackup();
        }

        return true;
    }

    private static string CheckDecrypt(string path)
    {
        if (File.Exists(path))
        {
            string encrypted_json = File.ReadAllText(path);

            // データ容量をサイズごと暗号化に付け加える
            int common_length = CheckEncryptHeader(ref encrypted_json);
            if (common_length > 0 && encrypted_json.Length != common_length)
            {
                throw new Exception("Decrypt Failed.");
            }

            string json = string.Empty;
            try
            {
                json = Encryption.DecryptRJ256(encrypted_json).TrimEnd('\0');
            }
            catch (Exception)
            {
                throw new Exception("Decrypt Failed.");
            }
            return json;
        }
        else
        {
            throw new Exception("File not Found.");
        }
    }

    /// <summary>
    /// チュートリアル終了確認用
    /// </summary>
    /// <returns></returns>
    public static bool IsTutorialEnd(string name)
    {
        name += ".param";
        if(m_saveData.m_firstIslandData.tutorial.progress.ContainsKey(name))
        {
            if(m_saveData.m_firstIslandData.tutorial.progress[name].name == "[Quit]")
            {
                return true;
            }
        }

        if( m_saveData.m_secondIslandData != null &&
            (m_saveData.m_secondIslandData.tutorial != null && m_saveData.m_secondIslandData.tutorial.progress != null) &&
            m_saveData.m_secondIslandData.tutorial.progress.ContainsKey(name))
        {
            if (m_saveData.m_secondIslandData.tutorial.progress[name].name == "[Quit]")
            {
                return true;
            }
        }

        return false;
    }

    #region チェック用実装

    /// <summary>
    /// 花壇のセーブデータモデル作成
    /// </summary>
    /// <returns></returns>
    private static FlowerBedModel CreateSaveDataModelFlowerBed()
    {
        FlowerBedModel _data = new FlowerBedModel();

        foreach (Transform flower in GameController.sInstance.m_FlowerBedBox.transform)
        {
            ObjectManager objectMnager = flower.GetComponent<ObjectManager>();
            FlowerBedManager manager = flower.GetComponent<FlowerBedManager>();

            if (objectMnager != null && manager != null)
            {
                _data.coords.Add(objectMnager.m_Coord);
                _data.time.Add(manager.m_PlantTime.ToString());
                _data.item.Add((int)manager.m_GrowItem);
                _data.rese.Add((int)manager.m_ReserveItem);
            }
        }

        return _data;
    }

    /// <summary>
    /// 図鑑のセーブデータモデル作成
    /// </summary>
    /// <returns></returns>
    private static FlowerDictionaryModel CreateSaveDataModelFlowerBedDictionary()
    {
        FlowerDictionaryModel _data = new FlowerDictionaryModel();

        _data.achievement = FlowerBedController.I.Achieve;
        _data.hasUnited = FlowerBedController.I.HasUnited;
        return _data;
    }

    #endregion チェック用実装


    //工房タイプ
    private enum FacilityState
    {
        COOKING = 0,    //調理中
        BUILDING,       //建築中
        BROKEN          //壊れてる
    }

    private enum EventFacilityState
    {
        COOKING = 0,    //調理中
    }
}
