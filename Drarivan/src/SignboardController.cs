/*
 * Keeps the most recently awoken board in sInstance and toggles its children, particle emission
 * and achievement object.
 */
using UnityEngine;

/// <summary>
/// 釣りキャンペーンの看板: shows its children (the board and the achievement object) and its particle.
/// </summary>
public class SignboardController : MonoBehaviour
{
	public static SignboardController sInstance;

	[SerializeField] private GameObject m_AchievementObject;
	[SerializeField] private ParticleEmitter m_Particle;

	private void Awake() { sInstance = this; }

	/// <summary>
	/// Clears the static only if it still points here, so a newer board's Awake is not undone.
	/// </summary>
	private void OnDestroy() { if (sInstance == this) sInstance = null; }

	public void SetEnabledAllChildren(bool enabled)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(enabled);
		}
	}

	public void SetEnabledParticle(bool enabled)
	{
		if (m_Particle != null) m_Particle.emit = enabled;
	}

	public void SetEnableAchievementObject(bool enabled)
	{
		if (m_AchievementObject != null) m_AchievementObject.SetActive(enabled);
	}
}
