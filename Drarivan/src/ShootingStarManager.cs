using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shooting stars of the title: while emit is on, a star from m_StarPrefab crosses the sky every m_Interval seconds.
/// </summary>
public class ShootingStarManager : MonoBehaviour
{
	public bool emit = true;
	public GameObject m_StarPrefab;
	public float m_Interval = 1.5f;
	public float m_LifeTime = 1.0f;
	public Vector3 m_Velocity = new Vector3(-8.0f, -4.0f, 0.0f);
	public Vector2 m_Area = new Vector2(10.0f, 5.0f);

	private float m_Timer;
	private List<KeyValuePair<GameObject, float>> m_Stars = new List<KeyValuePair<GameObject, float>>();

	void Update()
	{
		if (emit && m_StarPrefab != null)
		{
			m_Timer += Time.deltaTime;
			if (m_Timer >= m_Interval)
			{
				m_Timer = 0.0f;
				GameObject star = Instantiate(m_StarPrefab);
				star.transform.parent = transform;
				star.transform.localPosition = new Vector3(Random.Range(-m_Area.x, m_Area.x), Random.Range(-m_Area.y, m_Area.y), 0.0f);
				star.SetActive(true);
				m_Stars.Add(new KeyValuePair<GameObject, float>(star, 0.0f));
			}
		}
		for (int i = m_Stars.Count - 1; i >= 0; i--)
		{
			GameObject star = m_Stars[i].Key;
			float age = m_Stars[i].Value + Time.deltaTime;
			if (star == null || age >= m_LifeTime)
			{
				if (star != null) Destroy(star);
				m_Stars.RemoveAt(i);
				continue;
			}
			star.transform.localPosition += m_Velocity * Time.deltaTime;
			m_Stars[i] = new KeyValuePair<GameObject, float>(star, age);
		}
	}

	/// <summary>
	/// Every star in the sky is taken as tapped and goes away.
	/// </summary>
	public void AllStarTap()
	{
		foreach (var pair in m_Stars)
		{
			if (pair.Key != null) Destroy(pair.Key);
		}
		m_Stars.Clear();
	}
}
