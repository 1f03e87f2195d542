/*
 * Each time more than m_Time seconds pass, every non-null target flips its own active state, so
 * targets that start in different states stay out of step.
 */
using UnityEngine;

public class ObjectOnOffTimer : MonoBehaviour
{

	[SerializeField]
	private GameObject[] m_TargetObject = null;

	[SerializeField]
	private float m_Time = 0f;
	private float m_DeltTime = 0f;

	void Update()
	{
		m_DeltTime += Time.deltaTime;

		if(m_DeltTime > m_Time)
		{
			TargetObjectActiveSelf();
			m_DeltTime = 0f;
		}
	}

	void TargetObjectActiveSelf()
	{
		for(int i = 0; i < m_TargetObject.Length; i++)
		{
			if(m_TargetObject [i] != null) m_TargetObject [i].SetActive(!m_TargetObject [i].activeSelf);
		}
	}
}
