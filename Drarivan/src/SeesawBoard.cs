using UnityEngine;

/// <summary>
/// シーソーの板: tilts about its pivot and gives where a rider sits along it.
/// </summary>
public class SeesawBoard : MonoBehaviour
{
	/// <summary>
	/// 板の上のキャラの位置と回転
	/// </summary>
	public struct CharaTransform
	{
		public Vector3 position;
		public float rotate;
	}

	[SerializeField] private float m_HalfLength = 1.5f;	// 支点から端までの長さ

	public float Angle { get; set; }						// 板の角度 (度)

	/// <summary>
	/// Rider at ratio t along the board (0 = left end, 1 = right end), relative to the pivot.
	/// </summary>
	public CharaTransform GetCharaTransform(float t)
	{
		float d = (t * 2f - 1f) * m_HalfLength;
		float rad = Angle * Mathf.Deg2Rad;
		CharaTransform ct;
		ct.position = transform.localPosition + new Vector3(d * Mathf.Cos(rad), d * Mathf.Sin(rad), 0f);
		ct.rotate = Angle;
		return ct;
	}
}
