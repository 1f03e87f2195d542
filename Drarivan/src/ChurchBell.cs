/*
 * Swings a bell around its z axis as a damped sine wave for a random number of periods.
 * StartSwinging starts it; StopSE can stop it early, which also stops the bell sound and resets
 * the rotation.
 */
using System.Collections;
using UnityEngine;

public class ChurchBell : MonoBehaviour {

	[SerializeField]
	public SoundManager.SE m_BellSound;
	[SerializeField]
	public float AngleLimit;			// Bellの振る最大角度
	[SerializeField]
	private float lambda;               // 鐘の振りのタイミング
	[SerializeField]
	private int m_MinSwingCount;        // 鐘を振る回数の最低値
	[SerializeField]
	private int m_MaxSwingCount;        // 鐘を振る回数の最高値

	private bool isAlreadyRinging;

	void Start() {
		isAlreadyRinging = false;
	}

	public void StartSwinging() {
		if (!isAlreadyRinging) {
			Debug.Log("DingDong");
			// Started by name so that StopSE can stop it with StopCoroutine(string).
			StartCoroutine("SwingAndRinging");
		}
	}

	public void StopSE() {
		isAlreadyRinging = false;
		EL_Singleton<SoundManager>.GetInstance().StopSE(m_BellSound);
		StopCoroutine("SwingAndRinging");
		transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	IEnumerator SwingAndRinging() {
		isAlreadyRinging = true;
		float timer = 0.0f;
		float AngleRate = 1.0f;
		// The int overload excludes the maximum, so the count lies between m_MinSwingCount and
		// m_MaxSwingCount - 1.
		int MaxSwingCount = Random.Range(m_MinSwingCount, m_MaxSwingCount);		// 鐘を振る回数を設定
		int swingCount = 0;

		AngleRate = 1.0f;
		EL_Singleton<SoundManager>.GetInstance().Play(m_BellSound, -1);
		timer = 0.0f;
		while (swingCount < MaxSwingCount) {
			timer += Time.deltaTime;
			if (swingCount > 2)
				AngleRate = Mathf.Pow(0.55f, swingCount - 2);			// 2.0回以上揺らしたら角度を減衰していく
			float dTheta = AngleLimit * AngleRate * Mathf.Sin(2.0f * Mathf.PI * timer / lambda);        // 時間に対して次の回転角
			Vector3 rot = new Vector3(0.0f, 0.0f, dTheta);
			transform.rotation = Quaternion.Euler(rot);
			// Counts the full periods of length lambda that have elapsed.
			swingCount = Mathf.FloorToInt(timer / lambda);
			yield return null;
		}
		yield return null;
		isAlreadyRinging = false;
	}
}
