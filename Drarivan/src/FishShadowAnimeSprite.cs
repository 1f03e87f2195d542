/*
 * Bends a fish shadow sprite by its bones. Setup records each bone's prefab local rotation, and
 * UpdateBone adds that bone's angle from boneRotate around z on top of it. The color setter pushes
 * one color to every child exSprite, inactive ones included. SetCenterToHead shifts the sprite so
 * the head sits at the parent's origin.
 */
using UnityEngine;

/// <summary>
/// 骨で曲がる魚影のスプライト
/// </summary>
public class FishShadowAnimeSprite : MonoBehaviour
{
	// 骨（頭から尾の順）
	[SerializeField] private Transform[]	m_Bones = new Transform[0];
	[SerializeField] private Transform		m_Head;
	[SerializeField] private Transform		m_FishingLinePoint;

	[HideInInspector] public float[] boneRotate;

	private Quaternion[]	m_BaseRotations;
	private Color			m_Color = Color.white;

	public Transform HeadTransform { get { return m_Head; } }
	public Transform FishingLinePoint { get { return m_FishingLinePoint; } }

	public Color color
	{
		get { return m_Color; }
		set
		{
			m_Color = value;
			foreach (exSprite sprite in GetComponentsInChildren<exSprite>(true))
			{
				sprite.color = value;
			}
		}
	}

	/// <summary>
	/// Prefab内の骨の向きを基準として取る
	/// </summary>
	public void Setup()
	{
		m_BaseRotations = new Quaternion[m_Bones.Length];
		for (int i = 0; i < m_Bones.Length; i++)
		{
			m_BaseRotations[i] = m_Bones[i].localRotation;
		}
	}

	/// <summary>
	/// boneRotate（度）を骨ごとに基準の向きへ足す
	/// </summary>
	public void UpdateBone()
	{
		if (m_BaseRotations == null)
		{
			Setup();
		}
		// The loop stops at the shorter of m_Bones and boneRotate, and a null boneRotate changes
		// nothing.
		for (int i = 0; i < m_Bones.Length && boneRotate != null && i < boneRotate.Length; i++)
		{
			// Each call starts again from the base rotation, so the angle is absolute and does not
			// add up across frames.
			m_Bones[i].localRotation = m_BaseRotations[i] * Quaternion.Euler(0f, 0f, boneRotate[i]);
		}
	}

	/// <summary>
	/// 頭が親（魚）の原点に来るようにずらす
	/// </summary>
	public void SetCenterToHead()
	{
		Vector3 head = transform.parent.InverseTransformPoint(m_Head.position);
		Vector3 position = transform.localPosition;
		// z is kept as it was, so only the flat offset moves.
		transform.localPosition = new Vector3(position.x - head.x, position.y - head.y, position.z);
	}
}
