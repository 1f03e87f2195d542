/*
 * Spins the object about local z by m_DegreePerSec times the rate each frame; a rate of 0 stops it
 * and a negative rate reverses it.
 */
using UnityEngine;

/// <summary>
/// 表示枠の後ろで回る後光エフェクト
/// </summary>
public class BackLightAnimation : MonoBehaviour
{
	[SerializeField]
	private float m_DegreePerSec = 360f;	// 等倍時の1秒あたりの回転角

	private float m_SpeedRate = 1f;

	public void SetSpeedRate(float rate)
	{
		m_SpeedRate = rate;
	}

	void Update()
	{
		transform.localRotation = transform.localRotation * Quaternion.Euler(0f, 0f, m_DegreePerSec * m_SpeedRate * Time.deltaTime);
	}
}
