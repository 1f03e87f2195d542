/*
 * Shows one event currency count on a TextMeshHelper, either set at once or counted up over about
 * a second. SetEventCurrency picks the source by id, either event currency or an item count. While
 * the flag is set, Update runs Animate, and SetLastCurrencyCount moves the start value without
 * redrawing. The last instance to wake becomes sInstance.
 */
using UnityEngine;

public class EventCurrencyCounterManager : MonoBehaviour {

	public enum EventId {
		NONE = 0,
		SNOOPYCOIN = 1,
		PEARFUNASSYI = 2,
		PKIDSCOIN = 3,
	};

	public static EventCurrencyCounterManager sInstance;
	TextMeshHelper					m_CurrencyCount;

	bool m_AnimationFlag = false;
	int m_LastCurrencyCount;
	int m_TargetCurrencyCount;
	float m_Timer = 0.0f;
	
	// Use this for initialization
	void Awake () {
		sInstance = this;	
	}

	void Start () {
		m_CurrencyCount = GetComponent<TextMeshHelper>();
	}

	void Update () {
		if(m_AnimationFlag) {
			Animate ();
		}
	}

	void Animate () {
		m_Timer += Time.deltaTime;
		// Interpolates linearly by the timer: with last 100 and target 200, a timer of 0.5 gives
		// 150.
		m_CurrencyCount.SetText((m_LastCurrencyCount + (int)((m_TargetCurrencyCount - m_LastCurrencyCount) * m_Timer)).ToString());

		// After one second, writes the exact target, makes it the new start value and stops
		// animating.
		if (m_Timer > 1.0f) {
			SetEventCurrencyText(m_TargetCurrencyCount.ToString());
			m_LastCurrencyCount = m_TargetCurrencyCount;
			m_Timer = 0.0f;
			m_AnimationFlag = false;
		}
	}

	/// <summary>
	/// When animating, only the target is stored and Animate counts up from the current last value;
	/// otherwise the text jumps and last is updated. An id outside the three cases changes only the
	/// flag.
	/// </summary>
	public void SetEventCurrency(int id, bool isAnimate = false) {
		m_AnimationFlag = isAnimate;

		switch (id) {
			case (int)EventId.SNOOPYCOIN : 
				if (m_AnimationFlag) {
					m_TargetCurrencyCount = EventController.GetEventCurrency(id);
				} else {
					m_LastCurrencyCount = EventController.GetEventCurrency(id);
					SetEventCurrencyText( m_LastCurrencyCount.ToString());
				}
				break;
			case (int)EventId.PEARFUNASSYI :
				if (m_AnimationFlag) {
					m_TargetCurrencyCount = PlayerController.GetItemCount(ItemList.PEARFUNASSYI);
				} else { 
					m_LastCurrencyCount = PlayerController.GetItemCount(ItemList.PEARFUNASSYI);
					SetEventCurrencyText( m_LastCurrencyCount.ToString());
				}
				break;
			case (int)EventId.PKIDSCOIN :
				if (m_AnimationFlag) {
					m_TargetCurrencyCount = PlayerController.GetItemCount(ItemList.PKIDSCOIN);
				} else { 
					m_LastCurrencyCount = PlayerController.GetItemCount(ItemList.PKIDSCOIN);
					SetEventCurrencyText( m_LastCurrencyCount.ToString());
				}
				break;
		}

	}
	/// <summary>
	/// Sets the starting value for a later animation without touching the text.
	/// </summary>
	public void SetLastCurrencyCount( int id ){
		switch (id) {
		case (int)EventId.SNOOPYCOIN : 
			m_LastCurrencyCount = EventController.GetEventCurrency(id);
			break;
		case (int)EventId.PEARFUNASSYI :
			m_LastCurrencyCount = PlayerController.GetItemCount(ItemList.PEARFUNASSYI);
			break;
		case (int)EventId.PKIDSCOIN :
			m_LastCurrencyCount = PlayerController.GetItemCount(ItemList.PKIDSCOIN);
			break;
		}
	}

	public void SetEventCurrencyText(string count) {
		if (m_CurrencyCount != null) {
			// Strings of up to six characters use size 10 and longer ones 8. Does nothing until
			// Start has cached the helper.
			m_CurrencyCount.GetComponent<TextMesh>().characterSize = ( count.Length <= 6 ? 10 : 8);  
			m_CurrencyCount.SetText(count);
		}
	}
}
