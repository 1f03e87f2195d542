/*
 * Wraps Google Play Games calls on Android through the native class named by the bundle identifier
 * plus ".GooglePlayGamesHelper". It also remembers in PlayerPrefs whether automatic sign-in is
 * enabled. OnSignInSucceeded and OnSignInFailed set that flag, so AutoLogInGameService signs in
 * again only after an earlier success. Sign-in is checked before achievements are shown or
 * reported.
 */
using UnityEngine;
using System;

public class GameService : Singleton<GameService>
{
	protected override void Initialize()
	{

	}

    /// <summary>
    /// Static, so every instance shares the same model.
    /// </summary>
    private static GameServiceModel savedata = new GameServiceModel();

	void Update()
	{

	}
	
	public void SetSaveData(GameServiceModel model)
	{
		savedata = model;
	}
	
	public GameServiceModel GetSaveData()
	{
		return savedata;
	}


	public void SaveAutoLogin(bool isEnable)
	{
		if(isEnable)
		{
			PlayerPrefs.SetInt("GS_AUTOLOGIN", 1);
		}
		else
		{
			PlayerPrefs.SetInt("GS_AUTOLOGIN", 0);
		}
	}
	
	public bool IsAutoLoginEnable()
	{
		// A missing key reads as 0, so auto-login stays off until a sign-in succeeds.
		return (PlayerPrefs.GetInt("GS_AUTOLOGIN", 0) == 1);
	}
	
	public bool IsUserAuthenticated()
	{
		AndroidJavaClass androidHelper = new AndroidJavaClass(Property.BundleIdentifier + ".GooglePlayGamesHelper");
		if (androidHelper != null){
			return androidHelper.CallStatic<bool>("isSignIn");
		}
		return false;
	}

	public void AutoLogInGameService()
	{
		Debug.Log("GameService ReInitialize. Is enable auto login ? " + IsAutoLoginEnable());
		if(IsAutoLoginEnable())
		{
			LogIn();
		}
	}

	public void ShowAchievements()
	{        
		// Show achievements list
		AndroidJavaClass androidHelper = new AndroidJavaClass(Property.BundleIdentifier + ".GooglePlayGamesHelper");
		if (androidHelper != null){
			// When the user is not signed in, this only starts sign-in; the list is not shown
			// until a later call.
			if(!IsUserAuthenticated())
			{
                LogIn();
			}
			else
			{
				androidHelper.CallStatic("showAchievementsList");
			}
		}
	}

	public void ReportAchievement(string achieveID, float percent, Action<string, float> onSuccess = null)
	{
		Debug.Log("GameService::ReportAchievement(" + percent + ")");

		if(!IsUserAuthenticated())
		{
			Debug.Log("GameService::ReportAchievement. User isn't authenticated...");
			return;
		}
		
		// Percent is floored to an integer, so 0.9 is dropped while 42.7 is reported as 42.
		if((int)Mathf.Floor(percent) == 0)
		{
			return;
		}
		
		AndroidJavaClass androidHelper = new AndroidJavaClass(Property.BundleIdentifier + ".GooglePlayGamesHelper");
		if (androidHelper != null){
			androidHelper.CallStatic("reportAchievement", achieveID, (int)Mathf.Floor(percent));
		}
	}

	private void LogIn()
	{
		AndroidJavaClass androidHelper = new AndroidJavaClass(Property.BundleIdentifier + ".GooglePlayGamesHelper");
		if (androidHelper != null){
			androidHelper.CallStatic("signin");
		}
	}

	public void ResetAchievements()
	{
	}
    
    public void OnSignInSucceeded()
    {
        SaveAutoLogin(true);
    }
    
    public void OnSignInFailed()
    {
        SaveAutoLogin(false);
    }
}
