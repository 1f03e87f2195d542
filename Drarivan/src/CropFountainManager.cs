/*
 * Plays a particle fountain and then releases up to five experience stars from the parent object
 * before disabling itself. Update runs the emit phase until m_FountainAnimFlag flips, then the
 * timed star phase. Both phases advance a fixed 0.1 per frame rather than by elapsed time, so
 * their length depends on frame count. Reactivating the object starts the cycle again because the
 * flag is cleared before disabling.
 */
using UnityEngine;

public class CropFountainManager : MonoBehaviour
{
	private float m_AddTime = 0.1f;
	private float m_DeltaTime = 0;
	public ParticleEmitter m_Emitter;
	private bool[] m_StarAnimatedFlag = new bool[5];
	private bool m_FountainAnimFlag = false;
	public ItemList m_GrowItem;
	public int m_RandomStarCount = 0;
	// Update is called once per frame
	void Update ()
	{
		if (!m_FountainAnimFlag) {
			Animate ();
		} else {
			AfterAnimTimer ();
		}
	}

	public void Animate ()
	{
		m_Emitter.emit = true;
		// At 0.1 per frame, the emit phase ends after about ten frames.
		m_DeltaTime += m_AddTime;
		if (m_DeltaTime > 1.0f) {
			GetComponent<ParticleAnimator> ().force = new Vector3 (0, -30, 0);
			// The count is always set to 5 before the star phase, so the fourth and fifth stars
			// are released.
			m_RandomStarCount = 5;
			m_FountainAnimFlag = true;
			// Fresh flags let each star fire once per cycle.
			m_StarAnimatedFlag = new bool[5];
			m_DeltaTime = 0;
		}
	}

	public void AfterAnimTimer ()
	{
		m_DeltaTime += m_AddTime;
		if (m_DeltaTime > 0.5f && !m_StarAnimatedFlag [0]) {
			m_StarAnimatedFlag [0] = true;
			// Stars fire on frames past 0.5, 1.0, 1.5, 2.0 and 2.5 progress. Each star is offset
			// randomly within a small circle around the parent.
			GameController.CreateExpStar (gameObject.transform.parent.gameObject, Random.insideUnitCircle * 0.25f, m_GrowItem, false);
		}
		if (m_DeltaTime > 1.0f && !m_StarAnimatedFlag [1]) {
			m_StarAnimatedFlag [1] = true;
			GameController.CreateExpStar (gameObject.transform.parent.gameObject, Random.insideUnitCircle * 0.25f, m_GrowItem, false);
		}
		if (m_DeltaTime > 1.5f && !m_StarAnimatedFlag [2]) {
			m_StarAnimatedFlag [2] = true;
			GameController.CreateExpStar (gameObject.transform.parent.gameObject, Random.insideUnitCircle * 0.25f, m_GrowItem, false);
		}
		if (m_DeltaTime > 2.0f && !m_StarAnimatedFlag [3]) {
			if (m_RandomStarCount > 3) {
				m_StarAnimatedFlag [3] = true;
				GameController.CreateExpStar (gameObject.transform.parent.gameObject, Random.insideUnitCircle * 0.25f, m_GrowItem, false);
			} else {
				m_Emitter.emit = false;
			}
		}
		if (m_DeltaTime > 2.5f && !m_StarAnimatedFlag [4]) {
			if (m_RandomStarCount > 4) {
				m_StarAnimatedFlag [4] = true;
				GameController.CreateExpStar (gameObject.transform.parent.gameObject, Random.insideUnitCircle * 0.2f, m_GrowItem, false);
			} else {
				m_Emitter.emit = false;
			}
		}
		if (m_DeltaTime > 3.0f) {
			m_Emitter.emit = false;
		}
		// At 8.0 progress, about 80 frames, the downward force is cleared so the next play starts
		// without it.
		if (m_DeltaTime > 8.0f) {
			GetComponent<ParticleAnimator> ().force = new Vector3 (0, 0, 0);
			m_DeltaTime = 0;
			m_FountainAnimFlag = false;
			gameObject.SetActive (false);
		}
	}
}
