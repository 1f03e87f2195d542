/*
 * Receives results from the native layer and forwards each one to a game system. A push
 * registration id is posted to the server through HTTPRequest2, along with the main token and
 * client version. Achievement JSON is deserialized and passed to AchievementController, sign-in
 * outcomes go to GameService, and a screenshot share result is delivered once to
 * OnScreenShotShareSNS.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NativeReceiver : Singleton<NativeReceiver>
{
    /// <summary>
    /// One-shot handler that is cleared after its first result, so callers must assign it again
    /// before each share.
    /// </summary>
    public Action<bool> OnScreenShotShareSNS;

    protected override void Initialize()
    {
    }



    // プッシュトークンを更新
    public void setGCMRegistrationId(string RegistrationId)
    {
        // パラメーターを用意
        var args = new Dictionary<string, string>();
        // Registration is skipped entirely when there is no main token yet, so the server is never
        // sent a device token without one.
        if (Singleton<CookieManager>.I.MainToken == null) return;

        string cver = null;
        cver = NetworkNative.getNativeVersionCode().ToString();
        args["mainToken"] = Singleton<CookieManager>.I.MainToken;
        args["clientVer"] = cver;
        args["deviceToken"] = RegistrationId;
        // The push preference is sent as "1" or "0".
        args["useNotify"] = PrefsAccessor.GetUsePush() ? "1" : "0";

        Singleton<HTTPRequest2>.I.RequestAPI<NotificationDeviceModel>("/pushnotification/device/post", args, notification =>
        {
            Debug.Log(string.Empty);
            Debug.Log("PUSH DEVICE Token was registered:" + RegistrationId);
        }, () =>
        {
            Debug.Log(string.Empty);
            Debug.Log("PUSH SETTING EROR:" + RegistrationId);

        });
    }

    [System.Serializable]
    public class AchievementResult
    {
        public string achievementId;
        public int statusCode;
        public int percent;
    }

    public void onAchievementUpdated(string resultJson)
    {
        Debug.Log("onAchievementUpdate. " + resultJson);
        // The JSON maps onto the AchievementResult fields. If no AchievementController instance
        // exists, the result is logged and dropped.
        var achievementResult = Drarivan.JSONSerializer.Deserialize<AchievementResult>(resultJson);
        
        if (AchievementController.sInstance != null)
        {
            Debug.Log("Deserialized...");
            AchievementController.sInstance.OnReportAchievement(achievementResult.achievementId, achievementResult.statusCode, achievementResult.percent);
        }
    }

    public void onSignInFailed(string resultJson)
    {
        Singleton<GameService>.I.OnSignInFailed();

    }

    public void onSignInSucceeded(string resultJson)
    {
        Singleton<GameService>.I.OnSignInSucceeded();
    }


    // スクリーンショットのシェア結果が返ってくる
    public void OnScreenShotShare(bool success)
    {
        Debug.Log("SNS share isSuccess:" + success);
        if (OnScreenShotShareSNS != null)
        {
            OnScreenShotShareSNS(success);
            // Clearing the handler after the call keeps a later result from reaching a handler
            // meant for an earlier share.
            OnScreenShotShareSNS = null;
        }
    }

    public void ScreenShotShareSucceed(string success)
    {
        // Only the exact string "true" counts as success; anything else, including "True", is
        // reported as failure.
        OnScreenShotShare(success == "true" ? true : false);
    }
}
