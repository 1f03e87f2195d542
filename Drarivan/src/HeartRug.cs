/*
 * Each frame, shows and plays the heart animation when the ExtendedPicnicseat on the same object
 * is all busy, and stops and hides it when it is not; Awake must fetch the seat first.
 */
using UnityEngine;

public class HeartRug : MonoBehaviour {
    [SerializeField] private Animation          m_HeartAnimation;
	private ObjectManager objManager;
	private ExtendedPicnicseat seat;
	private void Awake() {
		objManager = transform.GetComponent<ObjectManager>();
		seat = transform.GetComponent<ExtendedPicnicseat>();
	}
	private void Update() {
		if (seat.IsAllBusy() && ! m_HeartAnimation.IsPlaying("NyankoCupidStatueHeart")) {
			m_HeartAnimation.gameObject.SetActive(true);
			m_HeartAnimation.Play();
		}
		if (! seat.IsAllBusy() && m_HeartAnimation.IsPlaying("NyankoCupidStatueHeart")) {
			m_HeartAnimation.Stop();
			m_HeartAnimation.gameObject.SetActive(false);
		}
	}
}
