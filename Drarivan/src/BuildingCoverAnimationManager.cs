using UnityEngine;

/// <summary>
/// The cover over a building under construction; each hammer strike gives its parts a small shake.
/// </summary>
public class BuildingCoverAnimationManager : MonoBehaviour
{
	public float m_ShakeScale = 0.05f;

	/// <summary>
	/// Plays the shake on every child of parent: an Animation of its own if it has one, else a small random scale.
	/// </summary>
	public void AnimateChildren(Transform parent)
	{
		foreach (Transform child in parent)
		{
			Animation anime = child.GetComponent<Animation>();
			if (anime != null)
			{
				anime.Play();
			}
			else
			{
				child.localScale = Vector3.one * (1.0f + Random.Range(-m_ShakeScale, m_ShakeScale));
			}
		}
	}
}
