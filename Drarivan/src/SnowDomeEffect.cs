using UnityEngine;

/// <summary>
/// スノードームをタップした時の雪: plays the dome's snow particles once from the start.
/// </summary>
public class SnowDomeEffect : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem m_Snow;

	public void EffectStart()
	{
		m_Snow.Stop();
		m_Snow.Clear();
		m_Snow.Play();
	}
}
