/*
 * Makes the book's scene object pop, with particles, while CustomerBookManager reports any event;
 * when there is none it stops and restores the position captured at start, with zero rotation.
 * sInstance is set in Awake, and the page dialog calls Check when it closes.
 */
using UnityEngine;

public class CustomerBookGameObject : MonoBehaviour
{
	public static CustomerBookGameObject sInstance;

	private Vector3 m_DefaultPosition;

	[SerializeField]
	private ParticleEmitter m_Particle;

	private void Awake()
	{
		sInstance = this;
		m_DefaultPosition = base.transform.localPosition;
	}

	private void Start()
	{
		m_DefaultPosition = base.transform.localPosition;
		Check();
	}

	public void Check()
	{
		if (CustomerBookManager.sInstance.HasAnyEvent())
		{
			base.transform.GetComponent<Animation>().Play("DictionaryPop");
			m_Particle.emit = true;
		}
		else
		{
			base.transform.GetComponent<Animation>().Stop();
			base.transform.localPosition = sInstance.m_DefaultPosition;
			base.transform.localEulerAngles = Vector3.zero;
			m_Particle.emit = false;
		}
	}
}
