/*
 * Periodically flips a group of objects together: each time more than m_Time seconds pass, every
 * non-null target takes the inverse of the first target's active state.
 */
using UnityEngine;

public class ObjectActiveTimer : MonoBehaviour
{

	[SerializeField]
	private GameObject[] m_TargetObject = null;

	[SerializeField]
	private float m_Time = 0f;
	private float m_DeltTime = 0f;

	// Update is called once per frame
	void Update()
	{
		m_DeltTime += Time.deltaTime;

		if(m_DeltTime > m_Time)
		{
			TargetObjectActiveSelf(!m_TargetObject [0].activeSelf);
			// Resetting to zero drops any overshoot past m_Time.
			m_DeltTime = 0f;
		}
	}

	void TargetObjectActiveSelf(bool active)
	{
		for(int i = 0; i < m_TargetObject.Length; i++)
		{
			if(m_TargetObject [i] != null) m_TargetObject [i].SetActive(active);
		}
	}
}
