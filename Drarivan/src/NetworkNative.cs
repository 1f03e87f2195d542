using UnityEngine;

//ネイティブの通信機能にアクセスするためのクラス（ネイティブコードをシムレート）
//実機で作動するときはここにコードを書く
public static class NetworkNative
{
    //シミュレート時の端末ID保存キー
    const string DEVICE_ID_KEY = "SimulatedUniqueDeviceId";
    //シミュレート時のプッシュ通知登録ID保存キー
    const string REGISTRATION_ID_KEY = "SimulatedRegistrationId";

    //Androidのみ
    static int versionCode = 1;

    /// <summary>
    /// 端末固有IDの取得
    /// </summary>
    /// <remarks>
    /// Simulated: made once as a new GUID and kept in PlayerPrefs, so this device keeps its id.
    /// </remarks>
    public static string getUniqueDeviceId()
    {
        if (!Property.release)
        {
            string id = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = System.Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(DEVICE_ID_KEY, id);
            }
            return id;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkHelper");
        return obj.CallStatic<string>("getUniqueDeviceId");
    }

    /// <summary>
    /// インストールされているアプリのバージョンコード
    /// </summary>
    public static int getNativeVersionCode()
    {
        if (!Property.release)
        {
            return versionCode;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkHelper");
        return obj.CallStatic<int>("getVersionCode");
    }

    /// <summary>
    /// X-Apv ヘッダの値: the version code as text, as the web views send it.
    /// </summary>
    public static string getApv()
    {
        return getNativeVersionCode().ToString();
    }

    /// <summary>
    /// プッシュ通知の登録IDを発行する。結果は NativeReceiver.setGCMRegistrationId に届く
    /// </summary>
    /// <remarks>
    /// Simulated: made once as a new GUID and kept in PlayerPrefs, as the device id is, and handed on at once.
    /// </remarks>
    public static void createRegistrationId()
    {
        if (!Property.release)
        {
            string id = PlayerPrefs.GetString(REGISTRATION_ID_KEY, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = System.Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(REGISTRATION_ID_KEY, id);
            }
            Singleton<NativeReceiver>.I.setGCMRegistrationId(id);
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkHelper");
        obj.CallStatic("createRegistrationId");
    }

    /// <summary>
    /// 課金処理が通信するサーバーをネイティブに渡す
    /// </summary>
    public static void setHost()
    {
        if (!Property.release)
        {
            return;
        }
        var credentials = Drarivan.Networking.Credentials.Instance;
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkHelper");
        obj.CallStatic("setHost", credentials.scheme + "://" + credentials.apiHost);
    }

    /// <summary>
    /// 課金処理の認証トークンをネイティブに渡す
    /// </summary>
    public static void setSidToken(string token)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkHelper");
        obj.CallStatic("setSidToken", token);
    }
}
