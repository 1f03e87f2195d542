/*
 * Moves the lift at m_Speed toward liftPoints[liftPointNum] each frame, then steps on to the next
 * index, wrapping at the end. At the boarding and leaving points it pauses for m_StopTime seconds,
 * with busy false.
 */
using UnityEngine;

/// <summary>
/// スキー場のリフト: Ski の liftPoints を順に回り、乗り場と降り場で少し止まる
/// </summary>
public class SkiLift : MonoBehaviour
{
	public const int GET_ON_POINT = 10;		// 乗り場
	public const int GET_OFF_POINT = 8;		// 降り場

	[SerializeField] private float m_Speed = 1f;
	[SerializeField] private float m_StopTime = 2f;
	public int liftPointNum;		// 向かっている(止まっている)ポイント
	public bool busy = true;		// 動いている間 true
	public bool arrive;				// 降り場に止まっている間 true
	private Ski m_Ski;
	private float m_StopTimer;

	void Awake()
	{
		// Needs a Ski component on the parent; the lift points are read from it each frame.
		m_Ski = transform.parent.GetComponent<Ski>();
	}

	void Start()
	{
		transform.localPosition = m_Ski.liftPoints[liftPointNum];
	}

	void Update()
	{
		Vector3[] points = m_Ski.liftPoints;
		if (m_StopTimer > 0f) {
			m_StopTimer -= Time.deltaTime;
			if (m_StopTimer > 0f) {
				return;
			}
			arrive = false;
			busy = true;
			liftPointNum = (liftPointNum + 1) % points.Length;
		}
		Vector3 to = points[liftPointNum];
		Vector3 v = to - transform.localPosition;
		float step = m_Speed * Time.deltaTime;
		// At speed 1 and a 0.02 s frame the lift moves 0.02. Once the remaining gap is no longer
		// than that, it snaps onto the point.
		if (v.magnitude > step) {
			transform.localPosition += v.normalized * step;
			return;
		}
		transform.localPosition = to;
		if (liftPointNum == GET_ON_POINT || liftPointNum == GET_OFF_POINT) {
			busy = false;
			arrive = liftPointNum == GET_OFF_POINT;
			m_StopTimer = m_StopTime;
		}
		else {
			liftPointNum = (liftPointNum + 1) % points.Length;
		}
	}
}
