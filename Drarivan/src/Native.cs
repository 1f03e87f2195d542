/*
 * Gives game code static access to Android features such as billing, clipboard, notifications,
 * sharing, version lookup and device checks. It does this by calling static methods on Java helper
 * classes through AndroidJavaClass, and most helper class names are built from
 * Property.BundleIdentifier plus a suffix. Many methods first test Property.release and, when it
 * is false, return a fixed stub value without touching Java, so callers get predictable results
 * outside a release build. Each call creates a new AndroidJavaClass and caches no Java handle. The
 * only shared state is versionName, which getVersion refreshes. Several methods chain together:
 * PostLine and PostWhatsApp call checkInstallPackage before opening a URL, and ShareTwitter runs
 * its own install check before handing over an encoded image.
 */
using UnityEngine;

//ネイティブ機能にアクセスするためのクラス（ネイティブコードをシムレート）
//実機で作動するときはここにコードを書く
public static class Native
{
    //Androidのみ
    static string versionName = "1.0.0";

    public static int GetNativeUsedMemorySize()
    {
        if (!Property.release)
        {
            return 0;
        }

        return 0;
    }

    public static int GetMarketId()
    {
        return 1;
    }

    public static void ShowIndicator()
    {
        if (!Property.release)
        {
            return;
        }
    }

    public static void HideIndicator()
    {
        if (!Property.release)
        {
            return;
        }
    }

    /// <summary>
    /// MarketのURL遷移
    /// </summary>
    public static bool RequestPurchase(string productName, string productId, string currentUrl)
    {
        if (!Property.release)
        {
            return false;
        }
        // The Java side receives product name, product id and current URL in that order. The true
        // result only means the call was handed to Java past the release check; nothing here waits
        // for a purchase outcome.
        AndroidJavaClass nCls = new AndroidJavaClass(Property.BundleIdentifier + ".InAppBillingHelper");
        nCls.CallStatic("requestMarket", productName, productId, currentUrl);
        return true;
    }

    public static void ShowMessage(string title, string message, string positiveButtonCaption)
    {
        if (!Property.release)
        {
            return;
        }
    }

    public static void TrackPageView(string page)
    {
        // There is no release guard here, so the Java call is attempted in every build.
        AndroidJavaClass plugin = new AndroidJavaClass(Property.BundleIdentifier + ".AnalyticsHelper");
        plugin.CallStatic("trackPageView", page);
    }

    /// <summary>
    /// ロックできない端末かを判定
    /// </summary>
    /// <returns>ロックできない場合はtrueを返却</returns>
    public static bool getScreenLockMode()
    {
        if (!Property.release)
        {
            // Outside release builds the device is reported as one that cannot lock.
            return true;
        }
        bool flg = true;
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            string r = obj.CallStatic<string>("getScreenLockMode");
            // The Java side answers with a string, and only the exact text "true" gives true; any
            // other text, such as "True" or "1", gives false.
            flg = r.Equals("true");
        }
        return flg;
    }

    /// <summary>
    ///  スクリーンロックの指示
    /// </summary>
    public static void setScreenLockMode(bool flag)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            // The flag is sent as the string "true" or "false", the same form that
            // getScreenLockMode reads back.
            obj.CallStatic("setScreenLockMode", flag ? "true" : "false");
        }
    }

    public static int getSoundResume()
    {
        if (!Property.release)
        {
            return 0;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            // The Java int is returned unchanged; non-release builds always get 0.
            return obj.CallStatic<int>("getSoundResume");
        }
        return 0;
    }

    /// <summary>
    /// アドネットワークの広告削除を
    /// </summary>
    public static bool IsAdsRemoved()
    {
        if (!Property.release)
        {
            // Outside release builds ads are reported as removed. In release builds only a Java
            // result of exactly 1 counts as removed, and 0, 2 or -1 all give false.
            return true;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            int r = obj.CallStatic<int>("isAdsRemoved");
            return r == 1;
        }
        return false;
    }

    public static void SetShopMenuButton(bool flag)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        // The bool is passed as is, unlike setScreenLockMode, which sends a string.
        obj.CallStatic("setShopMode", flag);
        return;
    }



    /// <summary>
    /// アプリを終了させる
    /// </summary>
    public static void applicationQuit()
    {
        if (!Property.release)
        {
            Debug.Log("quit");
            return;
        }
        // SaveAll runs only once SaveDataManager reports that loading has finished. It runs before
        // the Java quit call is made.
        if (SaveDataManager.GetLoadFinishFlag())
        {
            GameController.SaveAll();
        }

        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        obj.CallStatic("quit");
    }

    public static void agecheck()
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        obj.CallStatic("agecheck");
    }

    /// <summary>
    /// アプリケーションを強制終了する
    /// </summary>
    public static void ProcessKillCommit()
    {
        // Quits through Unity directly, with no release guard and none of the saving that
        // applicationQuit does.
        Application.Quit();
    }

    public static bool CheckReferrerSendToAppBrowser()
    {
        if (!Property.release)
        {
            return false;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        return obj.CallStatic<bool>("CheckReferrerSendToAppBrowser");
    }

    public static void BootBrowser(string url)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        obj.CallStatic("BootBrowserIntent", url);
    }


    public static void RestorePurchasedItem(bool showErrorDialog)
    {
        if (!Property.release)
        {
            return;
        }
        // Uses the same billing helper class as RequestPurchase. showErrorDialog is forwarded
        // unchanged.
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".InAppBillingHelper");
        obj.CallStatic("restorePurchasedItem", showErrorDialog);
    }

    public static void OpenURL(string url)
    {
        if (!Property.release)
        {
            return;
        }

        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if(obj != null)
        {
            obj.CallStatic("OpenURL", url);
        }
        return;
    }

    /// <summary>
    /// パッケージがインストールされているかを取得
    /// </summary>
    /// <param name="pacakg_name">パッケージ名</param>
    /// <returns>インストールされているならtrueを返却</returns>
    public static bool checkInstallPackage(string pacakg_name, bool chkSystem=true)
    {
        // Outside release builds nothing counts as installed, so PostLine and PostWhatsApp do
        // nothing there.
        if (!Property.release)
        {
            return false;
        }

        int retValue = 0;
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            // The Java side returns an int, and only 1 means installed. chkSystem is forwarded;
            // ShareTwitter passes false, while other callers use the default true.
            retValue = obj.CallStatic<int>("checkInstallPackage", pacakg_name, chkSystem);
        }
        return retValue == 1;
    }

    [System.Flags]
    public enum InjusticeKind : uint
    {
        MASK_NONE = 0,
        MASK_ROOTED = 1u << 31, //rooted flag
        MASK_JAILBROKEN = 1u << 30, //jailbroken flag
        MASK_ON_BLUESTACKS = 1u << 29, //bluestacks flag

        MASK_HAS_SUPERUSER = 1u << 0, // hasSuperuser
        MASK_HAS_DEVICEFAKER = 1u << 1, // hasDeviceFaker
        MASK_HAS_MEMSPECTOR = 1u << 2, // hasMemspector
        MASK_HAS_GAMECIH = 1u << 3, // hasGameCih
    }

    /// <summary>
    /// 改造端末の判別結果を取得
    /// </summary>
    public static InjusticeKind checkRootedDevice()
    {
        if (!Property.release)
        {
            return InjusticeKind.MASK_NONE;
        }
        InjusticeKind retVal = InjusticeKind.MASK_NONE;
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".CheatAppsChecker");
        if (obj != null)
        {
            // Java returns a signed int, and the cast through uint keeps the bit pattern. A
            // negative result therefore carries MASK_ROOTED: -2147483647 is 0x80000001, which is
            // MASK_ROOTED | MASK_HAS_SUPERUSER.
            retVal = (InjusticeKind)(uint)(obj.CallStatic<int>("checkRooted"));
        }
        return retVal;
    }

    public static void CancelAllNotification()
    {
        if (!Property.release)
        {
            return;
        }

        // This plugin is looked up by a fixed, fully qualified class name rather than the bundle
        // identifier prefix used elsewhere.
        AndroidJavaClass obj = new AndroidJavaClass("jp.colopl.unity.LocalNotificationPlugin");
        if (obj != null)
        {
            obj.CallStatic("CancelAll");
        }
        else
        {
            Debug.Log("not to be found:jp.colopl.unity.LocalNotificationPlugin");
        }
    }

    public static void RegisterNotification(int id, string title, string body, int afterSeconds)
    {
        if (!Property.release)
        {
            return;
        }

        AndroidJavaClass obj = new AndroidJavaClass("jp.colopl.unity.LocalNotificationPlugin");
        if (obj != null)
        {
            // Arguments go to Java in the order id, title, body, then the delay in seconds.
            obj.CallStatic("Register", id, title, body, afterSeconds);
        }
        else
        {
            Debug.Log("not to be found:jp.colopl.unity.LocalNotificationPlugin");
        }
    }

    public static void goReview()
    {
        if (!Property.release)
        {
            return;
        }

        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("goReview");
        }

    }

    public static UserFromAttributeData GetInstallReferrer()
    {
        UserFromAttributeData fromData;
        if (!Property.release)
        {
            // Outside release builds all three fields are set to empty strings. In release builds
            // only the keys found in the referrer are set.
            fromData = new UserFromAttributeData();
            fromData.fromAffiliate = "";
            fromData.fromCode = "";
            fromData.fromParam = "";
            return fromData;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        fromData = new UserFromAttributeData();
        string referrer = obj.CallStatic<string>("GetInstallReferrerAtInstall");
        Debug.Log("Selected Referrer:" + referrer);

        // The referrer is parsed like a query string: split on '&', then each part on '='. Only
        // parts that split into exactly two pieces are used, and the keys a, p and c fill
        // affiliate, param and code. For example, "a=x&c=y" sets fromAffiliate to "x" and fromCode
        // to "y". A later duplicate key overwrites an earlier one. A referrer with no '&', such as
        // "a=x", is not parsed at all.
        if (referrer.Contains("&"))
        {
            string[] datas = referrer.Split('&');
            foreach (string str in datas)
            {
                if (str.Contains("="))
                {
                    Debug.LogError(str);
                    string[] keyValue = str.Split('=');
                    if (keyValue.Length == 2)
                    {
                        if (keyValue[0] == "a")
                        {
                            fromData.fromAffiliate = keyValue[1];
                        }
                        if (keyValue[0] == "p")
                        {
                            fromData.fromParam = keyValue[1];
                        }
                        if (keyValue[0] == "c")
                        {
                            fromData.fromCode = keyValue[1];
                        }
                    }
                }
            }
        }
        return fromData;
    }

    public static void CopyText(string text)
    {
        // クリップボードコピー
        if (!Property.release)
        {
            return;
        }
        Debug.Log("COPY:" + text);
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("copyToClipboard", text);
        }
        else
        {
            Debug.Log("not to be found:AppHelper");
        }
    }

    public static string PasteText()
    {
        // クリップボード貼り付け
        string strpaste = string.Empty;
        if (!Property.release)
        {
            return string.Empty;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");

        strpaste = string.Empty;
        if (obj != null)
        {
            // Returns whatever text the Java clipboard call gives back; non-release builds return
            // an empty string before reaching Java.
            strpaste = obj.CallStatic<string>("pasteFromClipboard");
        }
        else
        {
            Debug.Log("not to be found:AppHelper");
            strpaste = string.Empty;
        }
        return strpaste;
    }

    public static bool PublishInstallToFacebook()
    {
        bool flg = false;
        if (!Property.release)
        {
            return false;
        }
        return flg;
    }

    public static void PostLine(string message, System.Action action = null)
    {
        string fbPackage = "jp.naver.line.android";
        if (checkInstallPackage(fbPackage))
        {
            string url = "line://msg/text/{0}";
            var escapedMsg = string.Format(url, System.Uri.EscapeDataString(message));
            OpenURL(escapedMsg);

        }

    }

    public static void PostWhatsApp(string message, System.Action action = null)
    {
        string whatsAppPackage = "com.whatsapp";
        if (checkInstallPackage(whatsAppPackage))
        {
            // Unlike PostLine, the message is passed through unescaped and used directly as the
            // URL.
            string url = message;
            OpenWhatsAppURL(url);

        }

    }
    private static void OpenWhatsAppURL(string url)
    {
        if (!Property.release)
        {
            return;
        }

        // Private helper for PostWhatsApp, guarded by the release check like OpenURL but calling a
        // separate Java method.
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("OpenWhatsAppURL", url);
        }
        return;
    }

    public static void OpenMail(string Title, string ShowText, string Address)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("OpenMail", Title, ShowText, Address);
        }
        else
        {
            Debug.Log("not to be found:AppHelper");
        }
    }

    /// <summary>
    /// テキストでtwitterにポストします
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="action">Action.</param>
    public static void PostTwitter(string message, System.Action action = null)
    {
        // There is no install check and no release guard here. The escaped message fills the text
        // parameter, so "hi there" gives text=hi%20there, and Unity opens the result itself.
        string url = "https://twitter.com/intent/tweet?text={0}";
        var escapedMsg = string.Format(url, System.Uri.EscapeDataString(message));

        Application.OpenURL(escapedMsg);
    }

    public static void openLocationSettings()
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("openLocationSettings");
        }
    }

    public static void googlePlusLogin()
    {
        // This method and the two that follow have no release guard and call Java in every build.
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("googlePlayGamesPluginSignin");
        }
    }


    public static void googlePlusConnect()
    {
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("googlePlayGamesPluginConnect");
        }
    }

    public static void googlePlusShowAchievement()
    {
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("googlePlayGamesPluginShowAchievementsList");
        }
    }

    // FBに投稿
    public static void postFacebook(string link_url, string name, string description, string caption, string picture_url)
    {
        if (!Property.release)
        {
            return;
        }

        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("postFacebookWall", link_url, name, description, caption, picture_url);
        }
    }

    public static void SetImage(byte[] bytedata)
    {
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            // The byte array is passed to Java unchanged, unlike ShareTwitter, which
            // Base64-encodes its image first.
            obj.CallStatic("SetImage", bytedata);
        }
    }

    /// <summary>
    /// バージョンの取得
    /// </summary>
    /// <returns>端末にインストールされているアプリのバージョン</returns>
    public static string getVersion()
    {
        // 毎回ロードする
        try
        {
            // The version name is read from Java on every call. Any exception is swallowed, and
            // the last value stored in versionName is returned instead. That is the field's
            // initial value until a read succeeds, and each successful read replaces it for later
            // failures.
            AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".NetworkHelper");
            if (obj != null)
            {
                versionName = obj.CallStatic<string>("getVersionName");
            }
        }
        catch (System.Exception)
        {
        }

        return versionName;
    }

    /// <summary>
    /// 限られたデバイスにのみ処理を個別対応するモノを精査して作成し使用してください。
    /// </summary>
    /// <returns>The in low device.</returns>
    public static bool IsLowDevice()
    {
        // The int from getDeviceType is cast straight to NativeDeviceType, so its values must
        // follow that enum's numbering.
        NativeUtils.NativeDeviceType _eNativeDeviceType = (NativeUtils.NativeDeviceType)getDeviceType();

        switch (_eNativeDeviceType)
        {
            // 残りの iphone は4Sまで
            case NativeUtils.NativeDeviceType.iPhone:
            case NativeUtils.NativeDeviceType.iPhone3G:
            case NativeUtils.NativeDeviceType.iPhone3GS:
            case NativeUtils.NativeDeviceType.iPhone4:
            case NativeUtils.NativeDeviceType.iPhone4S:
            case NativeUtils.NativeDeviceType.iPad:      // 重い
            case NativeUtils.NativeDeviceType.iPad2:  // 重い
            case NativeUtils.NativeDeviceType.iPadMini:
            case NativeUtils.NativeDeviceType.iPod1://ipodの全部類
            case NativeUtils.NativeDeviceType.iPod2:
            case NativeUtils.NativeDeviceType.iPod3:
            case NativeUtils.NativeDeviceType.iPod4:
            case NativeUtils.NativeDeviceType.iPod5:
                return true;
            default:
                break;
        }
        return false;
    }

    public static int getDeviceType()
    {
        int type = 0;
        try
        {
        }
        catch (System.Exception)
        {
        }
        return type;
    }

    public static bool FileExists(string path)
    {
        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            // Only the file name part of path is checked, so "a/b/c.png" is looked up as "c.png".
            return obj.CallStatic<bool>("AssetsFileExists", System.IO.Path.GetFileName(path));
        }
        return false;
    }

    public static bool CheckTwitterEnable()
    {
        return true;
    }

    public enum ErrorCode
    {
        SUCCESS = 1,    // 処理は成功
        CANT_USE = -1,   // 機能が使えない
        NOT_INSTALL = -10000,  // 対象アプリケーションがインストールされていない
    }

    public static ErrorCode ShareTwitter(string msg, byte[] img)
    {
        // The checks run in order: a non-release build returns CANT_USE, then a missing app
        // returns NOT_INSTALL with system packages excluded, and only after that is the image
        // encoded.
        if (!Property.release)
        {
            return ErrorCode.CANT_USE;
        }
        if (checkInstallPackage("com.twitter.android", false) == false)
        {
            return ErrorCode.NOT_INSTALL;
        }
        // The image travels as a Base64 string to the Java call. A null img makes
        // Convert.ToBase64String throw ArgumentNullException.
        string _base64 = System.Convert.ToBase64String(img);

        AndroidJavaClass obj = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (obj != null)
        {
            obj.CallStatic("shareTwitter", msg, _base64);
        }
        // SUCCESS means the call was handed to Java; it does not report whether the share went
        // through.
        return ErrorCode.SUCCESS;
    }
}
