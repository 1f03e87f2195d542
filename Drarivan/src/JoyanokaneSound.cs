/*
 * Plays the configured sound effect through the SoundManager singleton and does nothing when no
 * instance exists.
 */
using UnityEngine;

public class JoyanokaneSound : MonoBehaviour
{
	[SerializeField]
	public SoundManager.SE	se;

	public void PlaySound()
	{
		float pitch = 0.99f;
		if (EL_Singleton<SoundManager>.GetInstance() != null) {
			// 全てのキャラで鳴らすため、distanceでボリューム調整しない
			EL_Singleton<SoundManager>.GetInstance().Play(se, pitch, -1);
		}
	}
}
