using UnityEngine;

/// <summary>
/// The fishing spot inside the fishing demo: the cat walks from its start to the spot, then casts.
/// Reset puts both back for the next loop.
/// </summary>
public class TutorialFishingPoint : MonoBehaviour
{
	[SerializeField] private Transform m_Cat = null;
	[SerializeField] private Transform m_CatStart = null;
	[SerializeField] private GameObject m_Float = null;
	[SerializeField] private float m_WalkTime = 1.0f;

	private float m_Timer = -1.0f;

	public void Reset()
	{
		m_Timer = -1.0f;
		m_Cat.position = m_CatStart.position;
		m_Cat.gameObject.SetActive(false);
		m_Float.SetActive(false);
	}

	public void SummonCat()
	{
		m_Cat.gameObject.SetActive(true);
		m_Timer = 0.0f;
	}

	public void StartFishing()
	{
		m_Timer = -1.0f;
		m_Cat.position = transform.position;
		m_Float.SetActive(true);
		var anime = m_Float.GetComponent<Animation>();
		if (anime != null)
		{
			anime.Play();
		}
	}

	void Update()
	{
		if (m_Timer < 0.0f)
		{
			return;
		}
		// 呼ばれた猫が釣り場まで歩く
		m_Timer += Time.deltaTime;
		m_Cat.position = Vector3.Lerp(m_CatStart.position, transform.position, Mathf.Clamp01(m_Timer / m_WalkTime));
	}
}
