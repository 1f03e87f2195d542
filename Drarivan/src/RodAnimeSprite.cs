/*
 * Bends a rod by rotating each joint about z from the rest rotation saved in Awake. Tip joints
 * turn more than root joints. GetTopPointTransform exposes the tip object.
 */
using UnityEngine;

/// <summary>
/// しなる釣竿のスプライト（関節ごとに曲げる）
/// </summary>
public class RodAnimeSprite : MonoBehaviour
{
	// 関節（根元から先の順）
	[SerializeField] private Transform[]	m_Joints = new Transform[0];
	[SerializeField] private Transform		m_TopPoint;
	// しなり1あたりの竿全体の曲がり（度）
	[SerializeField] private float			m_BendAngle = 30f;

	private Quaternion[]	m_BaseRotations;
	private float			m_Bend;

	void Awake()
	{
		// SetBend relies on these rest rotations, so it can run only after Awake.
		m_BaseRotations = new Quaternion[m_Joints.Length];
		for (int i = 0; i < m_Joints.Length; i++)
		{
			m_BaseRotations[i] = m_Joints[i].localRotation;
		}
	}

	public Transform GetTopPointTransform()
	{
		return m_TopPoint;
	}

	public float GetBend()
	{
		return m_Bend;
	}

	/// <summary>
	/// 先に行くほど大きく曲げ、合計がbend*m_BendAngleになる
	/// </summary>
	public void SetBend(float bend)
	{
		m_Bend = bend;
		int count = m_Joints.Length;
		// This is the triangular number of the joint count. With 4 joints and bend 1 at 30
		// degrees, sum is 10 and the joints turn -3, -6, -9 and -12 degrees, totalling -30.
		float sum = count * (count + 1) / 2f;
		for (int i = 0; i < count; i++)
		{
			float angle = -bend * m_BendAngle * (i + 1) / sum;
			m_Joints[i].localRotation = m_BaseRotations[i] * Quaternion.Euler(0f, 0f, angle);
		}
	}
}
