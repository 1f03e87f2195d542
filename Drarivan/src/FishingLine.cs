/*
 * Draws a fishing line as a flat ribbon mesh between two tracked ends, sagging it along a parabola
 * whose depth depends on the mode. SetBeginPoint and SetEndPoint choose the ends, and an unset end
 * falls back to this transform's position. Setup picks the character the line is drawn just in
 * front of. LateUpdate advances the mode timer and then rebuilds the points and mesh every frame,
 * and the computed points are exposed through Points.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 竿先から浮き（魚）までの釣り糸。たるみ具合をモードで変える
/// </summary>
public class FishingLine : MonoBehaviour
{
	public enum MODE
	{
		Tight,			// 張っている
		Dangle2,		// 大きくたるむ
		Dangle2To1,		// 大きいたるみから小さいたるみへ
	}

	/// <summary>
	/// Segment count: the line has m_Division + 1 points and twice that many vertices.
	/// </summary>
	[SerializeField] private int	m_Division = 16;
	[SerializeField] private float	m_Width = 0.03f;
	[SerializeField] private float	m_Dangle1 = 0.3f;
	[SerializeField] private float	m_Dangle2 = 1.5f;
	[SerializeField] private float	m_TransitionTime = 1.0f;

	private Transform	m_Begin;
	private Vector3		m_BeginOffset;
	private Transform	m_End;
	private Vector3		m_EndOffset;
	private Character	m_Chara;
	private MODE		m_Mode = MODE.Tight;
	/// <summary>
	/// Seconds spent in the current mode. It resets only when Mode is set to a different value, and
	/// it drives the Dangle2To1 blend.
	/// </summary>
	private float		m_ModeTime;
	private Vector3[]	m_Points = new Vector3[0];

	public MODE Mode
	{
		get { return m_Mode; }
		set
		{
			if (m_Mode != value)
			{
				m_ModeTime = 0f;
			}
			m_Mode = value;
		}
	}

	public Vector3[] Points { get { return m_Points; } }

	public void SetBeginPoint(Transform target, Vector3 offset)
	{
		m_Begin = target;
		m_BeginOffset = offset;
	}

	public void SetEndPoint(Transform target, Vector3 offset)
	{
		m_End = target;
		m_EndOffset = offset;
	}

	/// <summary>
	/// 糸を持つ猫（猫の手前に描く）
	/// </summary>
	public void Setup(Character chara)
	{
		m_Chara = chara;
		UpdateLine();
	}

	Vector3 _BeginPosition() { return (m_Begin != null) ? m_Begin.position + m_BeginOffset : transform.position; }
	Vector3 _EndPosition() { return (m_End != null) ? m_End.position + m_EndOffset : transform.position; }

	public float GetLength2D()
	{
		return ((Vector2)(_EndPosition() - _BeginPosition())).magnitude;
	}

	float _GetDangle()
	{
		switch (m_Mode)
		{
		case MODE.Dangle2:		return m_Dangle2;
		// Blends the sag from m_Dangle2 down to m_Dangle1 over m_TransitionTime, and Lerp clamps
		// so the sag then stays at m_Dangle1. With the defaults, 0.5 s in gives 1.5 + (0.3 - 1.5)
		// * 0.5 = 0.9.
		case MODE.Dangle2To1:	return Mathf.Lerp(m_Dangle2, m_Dangle1, (m_TransitionTime > 0f) ? m_ModeTime / m_TransitionTime : 1f);
		default:				return 0f;
		}
	}

	void LateUpdate()
	{
		m_ModeTime += Time.deltaTime;
		UpdateLine();
	}

	/// <summary>
	/// 両端の間を放物線でたるませた点を作り、メッシュにする
	/// </summary>
	void UpdateLine()
	{
		Vector3 begin = _BeginPosition();
		Vector3 end = _EndPosition();
		float dangle = _GetDangle();
		// Puts every point at one depth: 0.1 below the character's z when one is set, otherwise
		// the smaller z of the two ends.
		float z = (m_Chara != null) ? m_Chara.transform.position.z - 0.1f : Mathf.Min(begin.z, end.z);
		if (m_Points.Length != m_Division + 1)
		{
			m_Points = new Vector3[m_Division + 1];
		}
		for (int i = 0; i <= m_Division; i++)
		{
			float t = (float)i / m_Division;
			Vector3 p = Vector3.Lerp(begin, end, t);
			// 4t(1-t) is 0 at both ends and 1 at the middle, so the midpoint drops by exactly
			// dangle. For example, dangle 1.5 at t = 0.25 drops 1.5 * 0.75 = 1.125.
			p.y -= dangle * 4f * t * (1f - t);
			p.z = z;
			m_Points[i] = p;
		}

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null) return;
		if (filter.mesh == null)
		{
			filter.mesh = new Mesh();
		}
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		for (int i = 0; i <= m_Division; i++)
		{
			// The tangent comes from the neighbouring points, with a one-sided difference at the
			// ends. Its 2D perpendicular, scaled to half the width, offsets the two edge vertices.
			Vector3 dir = m_Points[Mathf.Min(i + 1, m_Division)] - m_Points[Mathf.Max(i - 1, 0)];
			Vector3 normal = new Vector3(-dir.y, dir.x, 0f).normalized * (m_Width * 0.5f);
			// The points are in world space, so vertices are converted into this object's local
			// space for the mesh.
			vertices.Add(transform.InverseTransformPoint(m_Points[i] + normal));
			vertices.Add(transform.InverseTransformPoint(m_Points[i] - normal));
			if (i > 0)
			{
				// Point i owns vertices 2i and 2i+1, one on each side. Two triangles join them to
				// the previous point's pair.
				int v = i * 2;
				triangles.Add(v - 2); triangles.Add(v); triangles.Add(v - 1);
				triangles.Add(v - 1); triangles.Add(v); triangles.Add(v + 1);
			}
		}
		filter.mesh.SetVertices(vertices);
		filter.mesh.SetTriangles(triangles, 0);
	}
}
