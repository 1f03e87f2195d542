/*
 * Puts the cord at the start point, turns it about z toward the end point, and sets y scale to
 * their 2D distance over m_DefaultLength; an end point straight below gives angle 0.
 */
using UnityEngine;

/// <summary>
/// ブランコのヒモ: 始点に置いて終点の方へ向け、長さに合わせて伸ばす
/// </summary>
public class BalancoCord : MonoBehaviour
{
	[SerializeField]
	private float m_DefaultLength = 1f;		// スケール1の時のヒモの長さ

	public void SetPoint(Vector3 from, Vector3 to)
	{
		Vector3 v = to - from;
		transform.localPosition = new Vector3(from.x, from.y, transform.localPosition.z);
		float angle = Mathf.Atan2(v.x, -v.y) * Mathf.Rad2Deg;
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		Vector3 scale = transform.localScale;
		scale.y = ((Vector2)v).magnitude / m_DefaultLength;
		transform.localScale = scale;
	}
}
