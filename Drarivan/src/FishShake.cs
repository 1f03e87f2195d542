/*
 * Wobbles the object around the local position it had when enabled: a sine on x, and a faster
 * cosine at half the amplitude on y. It puts the object back on that position when disabled.
 */
using UnityEngine;

/// <summary>
/// 魚をぶるぶる揺らす（enabledの間だけ）
/// </summary>
public class FishShake : MonoBehaviour
{
	[SerializeField] private float m_Amplitude = 0.05f;
	[SerializeField] private float m_Frequency = 30f;

	private Vector3	m_BasePosition;
	private float	m_Time;

	void OnEnable()
	{
		// The rest point is taken again on every enable, so moves made while disabled become the
		// new rest point.
		m_BasePosition = transform.localPosition;
		m_Time = 0f;
	}

	void Update()
	{
		m_Time += Time.deltaTime;
		float x = Mathf.Sin(m_Time * m_Frequency) * m_Amplitude;
		float y = Mathf.Cos(m_Time * m_Frequency * 1.3f) * m_Amplitude * 0.5f;
		transform.localPosition = m_BasePosition + new Vector3(x, y, 0f);
	}

	void OnDisable()
	{
		transform.localPosition = m_BasePosition;
	}
}
