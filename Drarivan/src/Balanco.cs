/*
 * Plays the swing sound on request, but skips it when the sound is None or when less than
 * m_SEInterval seconds have passed since the last play.
 */
using UnityEngine;

/// <summary>
/// ブランコ: 板(BalancoView)を揺らし、振り切った所できしむ音を鳴らす
/// </summary>
public class Balanco : DecopartsManager
{
	[SerializeField] private SoundManager.SE m_SwingSE = SoundManager.SE.None;
	[SerializeField] private float m_SEInterval = 0.5f;		// 音を続けて鳴らさない間隔
	private float m_LastSETime = -1f;

	public void PlaySwingSE()
	{
		if (m_SwingSE == SoundManager.SE.None || Time.time - m_LastSETime < m_SEInterval) {
			return;
		}
		m_LastSETime = Time.time;
		EL_Singleton<SoundManager>.GetInstance().Play(m_SwingSE, -1);
	}
}
