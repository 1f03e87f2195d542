using UnityEngine;
using Drarivan;
using Drarivan.Networking;

public class LINEMatching {
	public const string AppOpenURL = "http://app.example/r/h/"; 
	
	private const string PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN = "lt";

	public string m_UserId = null;

	/// <summary>
	/// Return invitation URL from userId to generate URL and token-generation with encryption module.
	/// </summary>
	/// <returns>The invitation URL.</returns>
	/// <param name="userId">User identifier.</param>
	public static string GetInvitationUrl(string userId){
		string value = Encryption.EncryptRJ256 (userId);
		// The same key string serves as the k value in the link and as the settings key for the
		// partner token.
		return Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + "/r?k=" +  PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN + "&v=" + value;	
	}

	/// <summary>
	/// Gets the lobby token from PlayerPrefs if user have matching partner.
	/// </summary>
	/// <returns>The lobby token.</returns>
	public static string GetPartnerLineToken()
	{
		return PlayerPrefs.GetString (PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN);		
	}

	/// <summary>
	/// Clears the lobby token.
	/// </summary>
	public static void ClearPartnerLineToken()
	{
		PlayerPrefs.DeleteKey (PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN);			
		PlayerPrefs.Save (); 
	}

	/// <summary>
	/// Gets the user id from the scheme.
	/// </summary>
	/// <returns>The user id.</returns>
	/// <param name="scheme">Scheme.</param>
	public static string GetUserIdInScheme(string scheme){
		// If the marker is missing, LastIndexOf gives -1 and Substring starts at marker length
		// minus one, so the wrong text is decrypted.
		int index = scheme.LastIndexOf (PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN + "&v=");
		return Encryption.DecryptRJ256(scheme.Substring(index + (PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN + "&v=").Length));
	}

	/// <summary>
	/// Checks whether a partner line token is saved.
	/// </summary>
	public static bool CheckLineMatchingToken(){
		if (string.IsNullOrEmpty (GetPartnerLineToken ())) {
			return false;
		}
		return true;
	}

	public static void ActionLineMatching()
	{
	}
}
