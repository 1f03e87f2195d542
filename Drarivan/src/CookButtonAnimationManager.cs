/*
 * Pulses a button sprite, an optional icon sprite and an optional text transform on a repeating
 * two-second timeline. The timeline is one second idle, then two grow-and-shrink beats to 110%
 * scale, then a short hold. Start records the default scales and switches the pulse on, and Update
 * advances it while m_AnimateFlag is set. StartAnimate and StopAnimate both rewind the timer and
 * snap every part back to its recorded default. Awake publishes the instance in a static field.
 */
using UnityEngine;

public class CookButtonAnimationManager : MonoBehaviour {

	public static CookButtonAnimationManager sInstance;

	public bool m_AnimateFlag = false;
	public exSprite m_ButtonSprite;
	public exSprite m_CookIconSprite;	
	public Transform m_ButtonText;

	private Vector2 m_ButtonDefScale;
	private Vector2 m_IconDefScale;
	private Vector3 m_ButtonTextDefScale;
	/// <summary>
	/// Phase boundaries in seconds: 0–1.0 idle, 1.0–1.2 grow, 1.2–1.4 shrink, 1.4–1.6 grow, 1.6–1.8
	/// shrink, 1.8–2.0 hold.
	/// </summary>
	float[] m_Key = { 1.0f, 1.2f, 1.4f, 1.6f, 1.8f, 2.0f };
	private float m_Timer = 0.0f;

	void Awake() {
		sInstance = this;
	}

	// Use this for initialization
	void Start () {
		m_ButtonDefScale = m_ButtonSprite.scale;
		if (m_CookIconSprite != null) {
			m_IconDefScale = m_CookIconSprite.scale;
		}
		// The text's resting scale is taken as one, not read from the transform, so a text
		// authored at another scale jumps to one when the pulse resets it.
		m_ButtonTextDefScale = Vector3.one;

		m_AnimateFlag = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (m_AnimateFlag) {
			Animate();
		}
	}

	private void Animate() {
		m_Timer += Time.deltaTime;
		
		// Each branch maps the time inside its 0.2 s phase to 0..1. For example, at m_Timer 1.1
		// the factor is (1.1 - 1.0) / 0.2 = 0.5, so the button is halfway to 1.1x.
		if (m_Timer < m_Key[0]) {
			
		} else if (m_Timer < m_Key[1]) {
			m_ButtonSprite.scale = Vector2.Lerp(m_ButtonDefScale, m_ButtonDefScale * 1.1f, (m_Timer-m_Key[0]) / (m_Key[1]-m_Key[0]) );
			if (m_CookIconSprite != null) {
				m_CookIconSprite.scale = Vector2.Lerp(m_IconDefScale, m_IconDefScale * 1.1f, (m_Timer-m_Key[0]) / (m_Key[1]-m_Key[0]) );
			}
			if (m_ButtonText != null) {
				// Only x and y grow; z is held at 1 so the text never scales in depth.
				m_ButtonText.localScale = Vector3.Lerp(m_ButtonTextDefScale, new Vector3(m_ButtonTextDefScale.x * 1.1f, m_ButtonTextDefScale.y * 1.1f, 1.0f), (m_Timer-m_Key[0]) / (m_Key[1]-m_Key[0]) );
			}
		} else if (m_Timer < m_Key[2]) { 
			m_ButtonSprite.scale = Vector2.Lerp(m_ButtonDefScale * 1.1f, m_ButtonDefScale, (m_Timer-m_Key[1]) / (m_Key[2]-m_Key[1]) );
			if (m_CookIconSprite != null) {
				m_CookIconSprite.scale = Vector2.Lerp(m_IconDefScale * 1.1f, m_IconDefScale, (m_Timer-m_Key[1]) / (m_Key[2]-m_Key[1]) );
			}
			if (m_ButtonText != null) {
				m_ButtonText.localScale = Vector3.Lerp(new Vector3(m_ButtonTextDefScale.x * 1.1f, m_ButtonTextDefScale.y * 1.1f, 1.0f), m_ButtonTextDefScale, (m_Timer-m_Key[1]) / (m_Key[2]-m_Key[1]) );
			}
		} else if (m_Timer < m_Key[3]) { 
			m_ButtonSprite.scale = Vector2.Lerp(m_ButtonDefScale, m_ButtonDefScale * 1.1f, (m_Timer-m_Key[2]) / (m_Key[3]-m_Key[2]) );
			if (m_CookIconSprite != null) {
				m_CookIconSprite.scale = Vector2.Lerp(m_IconDefScale, m_IconDefScale * 1.1f, (m_Timer-m_Key[2]) / (m_Key[3]-m_Key[2]) );
			}
			if (m_ButtonText != null) {
				m_ButtonText.localScale = Vector3.Lerp(m_ButtonTextDefScale, new Vector3(m_ButtonTextDefScale.x * 1.1f, m_ButtonTextDefScale.y * 1.1f, 1.0f), (m_Timer-m_Key[2]) / (m_Key[3]-m_Key[2]) );
			}
		} else if (m_Timer < m_Key[4]) { 
			m_ButtonSprite.scale = Vector2.Lerp(m_ButtonDefScale * 1.1f, m_ButtonDefScale, (m_Timer-m_Key[3]) / (m_Key[4]-m_Key[3]) );
			if (m_CookIconSprite != null) {
				m_CookIconSprite.scale = Vector2.Lerp(m_IconDefScale * 1.1f, m_IconDefScale, (m_Timer-m_Key[3]) / (m_Key[4]-m_Key[3]) );
			}
			if (m_ButtonText != null) {
				m_ButtonText.localScale = Vector3.Lerp(new Vector3(m_ButtonTextDefScale.x * 1.1f, m_ButtonTextDefScale.y * 1.1f, 1.0f), m_ButtonTextDefScale, (m_Timer-m_Key[3]) / (m_Key[4]-m_Key[3]) );
			}
		} else if (m_Timer < m_Key[5]) { 

		} else {
			// The timer resets to zero instead of carrying over the overshoot, so every cycle
			// starts again with the full one-second idle.
			m_Timer = 0;
		}
	}

	/// <summary>
	/// This relies on Start having recorded the default scales. Called before Start, the sprites
	/// would be set to the zero vectors the fields still hold.
	/// </summary>
	public void StartAnimate() {
		m_AnimateFlag = true;
		m_Timer = 0.0f;
		m_ButtonSprite.scale = m_ButtonDefScale;
		if (m_CookIconSprite != null) {
			m_CookIconSprite.scale = m_IconDefScale;
		}
		if (m_ButtonText != null) {
			m_ButtonText.localScale = m_ButtonTextDefScale;
		}
	}

	/// <summary>
	/// Leaves every part at its default size, so stopping mid-beat does not freeze a part enlarged.
	/// </summary>
	public void StopAnimate() {
		m_AnimateFlag = false;
		m_Timer = 0.0f;
		m_ButtonSprite.scale = m_ButtonDefScale;
		if (m_CookIconSprite != null) {
			m_CookIconSprite.scale = m_IconDefScale;
		}	
		if (m_ButtonText != null) {
			m_ButtonText.localScale = m_ButtonTextDefScale;
		}
	}
}
