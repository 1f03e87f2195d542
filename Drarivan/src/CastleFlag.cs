/*
 * Swings the object's y rotation out and back in repeated random cycles. Each cycle picks a
 * length, a turning time as a fraction of that length, and a peak angle. Rotation moves linearly
 * from 0 to the peak, then back to 0. Once the cycle length is passed, rotation snaps to 0 and the
 * next frame starts a new cycle.
 */
using UnityEngine;

public class CastleFlag : MonoBehaviour
{
	private float m_TotalTime = 0;

	[SerializeField]
	private float m_Min_Y_Rotation = 10;

	[SerializeField]
	private float m_Max_Y_Rotation = 40;

	[SerializeField]
	private float m_Fast_Leach_Rotation_Time = 0.4f;

	[SerializeField]
	private float m_Slow_Leach_Rotation_Time = 0.6f;
	// それ以下の値は取らない。
	[SerializeField]
	private float m_Min_Interval_Time = 1.0f;
	// それ以上の値は取らない。
	[SerializeField]
	private float m_Max_Interval_Time = 2.0f;

	private float m_LimitTime   = 0;
	private float m_CenterTime  = 0;
	private float m_ToYRotation = 0;
	
	private void Update()
	{
		if (m_TotalTime == 0) {
			m_LimitTime    = Random.Range(m_Min_Interval_Time , m_Max_Interval_Time);
			// Example: a limit of 1.5 s and a factor of 0.5 put the peak at 0.75 s.
			m_CenterTime   = m_LimitTime * Random.Range(m_Fast_Leach_Rotation_Time , m_Slow_Leach_Rotation_Time);
			m_ToYRotation  = Random.Range(m_Min_Y_Rotation,m_Max_Y_Rotation);
		}

		m_TotalTime += Time.deltaTime;

		if (m_LimitTime < m_TotalTime) {
			m_TotalTime = 0;
			transform.localRotation = Quaternion.Euler(0,0,0);
		} else if (m_CenterTime < m_TotalTime) {
			transform.localRotation = Quaternion.Euler(0, Mathf.Lerp(m_ToYRotation,0,(m_TotalTime - m_CenterTime) / (m_LimitTime - m_CenterTime)),0);
		} else {
			transform.localRotation = Quaternion.Euler(0, Mathf.Lerp(0, m_ToYRotation,m_TotalTime / m_CenterTime),0);
		}
	}
}
