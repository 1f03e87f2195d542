/*
 * Hides the object at Start; each StartShakeAnimation call shows it, runs a short per-frame shake,
 * then waits a frame-counted delay before hiding it and clearing the accumulated count.
 */
using UnityEngine;

public class ShakeFontAnimation : MonoBehaviour
{
	private int m_AddNumberCounter = 0;

	private Vector2		m_FontDefScale;
	private Vector2		m_FontDefOffset;
	private Color		m_FontDefColor;
	
	private bool		m_AnimateFlag = false;
	private bool		m_ShakeVectorSwitcher = false;
	private float		m_AnimationDeltaTime = 0.0f;
	
	private float		m_DisableTimer = 0.0f;
	private bool		m_DisableWaitFlag = false;

	void Start ()
	{
		this.gameObject.SetActive(false);
	}

	void Update ()
	{
		if(m_AnimateFlag)
			Animate();
		else if(m_DisableWaitFlag)
			DisableWait();
	}

	/// <summary>
	/// The value steps by 0.5 per frame: 0.5, then 1.0 flips direction, then 0.5, then 0.0 ends the
	/// shake, so one shake lasts four frames.
	/// </summary>
	private void Animate()
	{
		if(!m_ShakeVectorSwitcher)
			m_AnimationDeltaTime += 0.5f;
		else
			m_AnimationDeltaTime -= 0.5f;

		if(!m_ShakeVectorSwitcher && m_AnimationDeltaTime >= 1.0f)
		{
			m_ShakeVectorSwitcher = true;
		}
		else if(m_ShakeVectorSwitcher && m_AnimationDeltaTime <= 0.0f)
		{
			m_ShakeVectorSwitcher = false;
			m_AnimationDeltaTime = 0.0f;
			m_DisableWaitFlag = true;
			m_AnimateFlag = false;
		}
	}

	private void DisableWait()
	{
		// Counts frames, not seconds: about 60 frames of 0.05 reach 3.0.
		m_DisableTimer += 0.05f;
		
		if(m_DisableTimer >= 3.0f)
		{
			m_DisableTimer = 0.0f;
			m_AddNumberCounter = 0;
			m_DisableWaitFlag = false;
			this.gameObject.SetActive(false);
		}
	}

	public void StartShakeAnimation(int count)
	{
		this.gameObject.SetActive(true);
		// A repeated call during the wait restarts the full delay.
		m_DisableTimer = 0.0f;
		m_AddNumberCounter += count;
		m_AnimateFlag = true;
	}
}
