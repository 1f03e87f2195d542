/*
 * Runs the same star flight as the fishing version, but on arrival it adds m_AddExpPoint as dummy
 * experience, refreshes the displayed experience and shakes the gauge's Experience child. Progress
 * past 1 triggers this once, and past 2 the object is destroyed.
 */
using UnityEngine;

public class UIExpStarAnimation : MonoBehaviour
{
	private float m_AddTime = 0.001f;

	private float m_DeltaTime;

	private float m_AddTimeLimit;

	private Vector3 m_UIStarFirstPos;

	private Vector3 m_UIStarGoalPos;

	private bool m_DisableFlag;

	private float m_RandomX;

	public int m_AddExpPoint;

	public ItemList m_AddExpItem;

	public bool m_OrderFlag;

	public int m_OrderId;

	public ParticleEmitter m_Spark1;

	private void Start()
	{
		m_UIStarFirstPos = base.transform.localPosition;
		m_RandomX = Random.Range(-0.8f, 0f);
		m_UIStarGoalPos = new Vector3(m_RandomX, -2f, -5f);
		m_AddTimeLimit = 0.02f;
	}

	private void Update()
	{
		StarAnimation();
	}

	public void StarAnimation()
	{
		if (m_DeltaTime > 0.1f)
		{
			m_AddTime *= 1.3f;
		}
		if (m_AddTime > m_AddTimeLimit)
		{
			m_AddTime = m_AddTimeLimit;
		}
		m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
		base.transform.localPosition = Vector3.Slerp(m_UIStarFirstPos, m_UIStarGoalPos, m_DeltaTime);
		if (m_DeltaTime > 1f && !m_DisableFlag)
		{
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;
			// m_AddExpPoint is public, must be set before progress reaches 1, and is read only
			// here.
			PlayerController.AddDummyExperience(m_AddExpPoint);
			UIController.UpdateDisplayExp();
			Transform experience = UIController.sInstance.m_ExperienceGauge.transform.FindChild("Experience");
			// The Experience child is found under the gauge on every landing, and its ExpStarShake
			// clip is played.
			experience.GetComponent<Animation>().Play("ExpStarShake");
		}
		else if (m_DeltaTime > 2f)
		{
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}

	private void DestroyThis()
	{
		Object.Destroy(base.gameObject);
	}
}
