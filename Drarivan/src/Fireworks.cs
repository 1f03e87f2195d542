/*
 * Starts every child particle system in Start. Outside review mode it also plays the sound effect
 * and destroys itself after m_LifeTime seconds. SetReviewMode has to be called before Start for it
 * to take effect.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 打ち上げ花火1発: 子のパーティクルを再生して音を鳴らし、終わったら消える。プレビューでは消えずに音も鳴らさない
/// </summary>
public class Fireworks : MonoBehaviour
{
	[SerializeField] private float m_LifeTime = 3f;
	[SerializeField] private SoundManager.SE m_SE = SoundManager.SE.FireWorks1;
	private bool m_ReviewMode = false;

	public void SetReviewMode()
	{
		m_ReviewMode = true;
	}

	void Start()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>()) {
			particle.Play();
		}
		if (!m_ReviewMode) {
			EL_Singleton<SoundManager>.GetInstance().Play(m_SE, -1);
			StartCoroutine(_Vanish());
		}
	}

	private IEnumerator _Vanish()
	{
		yield return new WaitForSeconds(m_LifeTime);
		Destroy(gameObject);
	}
}
