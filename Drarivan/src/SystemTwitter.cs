using UnityEngine;

/// <summary>
/// Posts to Twitter through the native share. Where the app is missing or sharing is not
/// available, as on the simulated device, nothing is posted and the reason is logged.
/// </summary>
public class SystemTwitter : MonoBehaviour
{
	public void PostTweetMedia(string text, byte[] rawData)
	{
		Native.ErrorCode result = Native.ShareTwitter(text, rawData);
		if (result != Native.ErrorCode.SUCCESS)
		{
			Debug.Log("PostTweetMedia: " + result);
		}
	}
}
