/*
 * Saves each target's starting localPosition as its slot in Awake. UpdatePosition first calls
 * Reposition on every ScreenPlacement child, inactive ones included. It then packs the active
 * targets into the slots in array order. Example: with targets A, B and C and B hidden, A takes
 * slot 0 and C takes slot 1.
 */
using UnityEngine;

/// <summary>
/// 画面端のUIを並べ直す。表示中のボタンだけを上の枠から詰めて置くので、非表示のボタンの分だけ隙間が空くことはない。
/// </summary>
public class UIPositionSetter : MonoBehaviour
{
	public static UIPositionSetter sInstance;

	/// <summary>
	/// 並べるUI。並び順が枠の順で、初期位置がその枠の位置になる。
	/// </summary>
	[SerializeField]
	private Transform[] m_Targets = new Transform[0];

	private Vector3[] m_SlotPositions;

	void Awake()
	{
		sInstance = this;
		m_SlotPositions = new Vector3[m_Targets.Length];
		for (int i = 0; i < m_Targets.Length; i++)
		{
			m_SlotPositions[i] = m_Targets[i].localPosition;
		}
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void UpdatePosition()
	{
		// 画面サイズやカメラに合わせて配置し直す
		foreach (ScreenPlacement placement in GetComponentsInChildren<ScreenPlacement>(true))
		{
			placement.Reposition();
		}

		int slot = 0;
		for (int i = 0; i < m_Targets.Length; i++)
		{
			// Uses activeSelf, so a target hidden only through its parent still takes a slot.
			if (m_Targets[i] == null || !m_Targets[i].gameObject.activeSelf)
			{
				continue;
			}
			// slot never runs ahead of i, so the index stays within m_SlotPositions.
			m_Targets[i].localPosition = m_SlotPositions[slot++];
		}
	}
}
