using UnityEngine;

/// <summary>
/// A balloon floating over the field; a tap makes it bob.
/// </summary>
public class BalloonAnimationManager : MonoBehaviour
{
	/// <summary>
	/// Plays its touch animation, with the tap sound when playSE.
	/// </summary>
	public void OnTouch(bool playSE)
	{
		Animation anime = GetComponent<Animation>();
		if (anime != null)
		{
			anime.Play();
		}
		if (playSE)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
		}
	}
}
