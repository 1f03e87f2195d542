using UnityEngine;

/// <summary>
/// 投げられた雪玉 (羽根): follows its Bezier curve as iTween.ValueTo feeds 0 to 1, and is removed on arrival.
/// </summary>
public class SnowBall : MonoBehaviour
{
	private Bezier2 m_Bezier;

	public void SetBezier(Bezier2 bezier)
	{
		m_Bezier = bezier;
		transform.localPosition = bezier.GetPointAtTime(0f);
	}

	void OnUpdatePosition(float t)
	{
		transform.localPosition = m_Bezier.GetPointAtTime(t);
	}

	void OnCompleteUpdatePosition()
	{
		Destroy(gameObject);
	}
}
