using UnityEngine;

/// <summary>
/// ウエディングエフェクト: the flower shower played where the couple stands.
/// </summary>
public class WeddingEffect : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem m_Particle;

	public void EffectStart(Vector3 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		m_Particle.Stop();
		m_Particle.Clear();
		m_Particle.Play();
	}
}
