/*
 * Scores how close the fish is to the centre during a fight, using concentric rings. GetStarCount
 * turns the fish's world offset into path coordinates and finds the innermost ring that holds it.
 * HitAnimation plays Hit on that ring and starts a timer. While the timer runs,
 * PlayDefaultAnimation only counts down instead of restarting Default.
 */
using UnityEngine;

/// <summary>
/// ファイト中の輪（中心ほど星が多い）
/// 半径は魚の移動(FishMover7)の座標系での値、輪は縦が半分の楕円
/// </summary>
public class FishingCircleController : MonoBehaviour
{
	// 内側から順の半径
	[SerializeField] private float[]	m_Radius = new float[] { 1f, 2f, 3f, 4f };
	// 魚の移動座標から画面への縮尺（FishMover7.pathScaleと同じ）
	[SerializeField] private Vector2	m_PathScale = new Vector2(0.5f, 0.5f);
	// 輪（"CircleList/Circle_N"、Nは内側から）
	[SerializeField] private Animation[]	m_Circles = new Animation[0];
	[SerializeField] private float		m_HitAnimationTime = 0.5f;

	private float m_HitTimer;

	public float GetRadius(int level)
	{
		// Out-of-range levels are clamped, so a negative level gives the innermost radius and a
		// level that is too large gives the outermost.
		return m_Radius[Mathf.Clamp(level, 0, m_Radius.Length - 1)];
	}

	public float GetMaxRadius()
	{
		return m_Radius[m_Radius.Length - 1];
	}

	/// <summary>
	/// 魚の位置の星の数。一番内側の輪の中が最大、どの輪の外でも0
	/// </summary>
	public int GetStarCount(Transform fish)
	{
		Vector2 offset = (Vector2)(fish.position - transform.position);
		// Divides by the path scale and doubles y because the ring is half as tall as it is wide.
		// Example: scale 0.5 and offset (0.5, 0.25) give (1, 1), a distance of about 1.41, and
		// with radii {1,2,3,4} that is 3 stars.
		offset = new Vector2(offset.x / m_PathScale.x, offset.y / m_PathScale.y * 2f);
		float distance = offset.magnitude;
		for (int i = 0; i < m_Radius.Length; i++)
		{
			if (distance <= m_Radius[i])
			{
				// Index 0 gives Length stars, which is 4 with the default radii.
				return m_Radius.Length - i;
			}
		}
		return 0;
	}

	public void ResetCircleParam()
	{
		m_HitTimer = 0f;
		foreach (Animation circle in m_Circles)
		{
			if (circle != null)
			{
				circle.Stop();
				circle.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// 当たりの演出中でなければ輪の通常アニメを流す
	/// </summary>
	public void PlayDefaultAnimation()
	{
		if (m_HitTimer > 0f)
		{
			// Counts down by the frame time, so it must be called every frame for the hit pause to
			// end on time.
			m_HitTimer -= Time.deltaTime;
			return;
		}
		foreach (Animation circle in m_Circles)
		{
			if (circle != null && circle["Default"] != null && !circle.IsPlaying("Default"))
			{
				circle.Play("Default");
			}
		}
	}

	/// <summary>
	/// 星の数の輪を光らせる
	/// </summary>
	public void HitAnimation(int starCount)
	{
		if (starCount <= 0) return;
		// The inverse of GetStarCount: 4 stars with four radii picks index 0. This relies on
		// m_Circles being in the same inner-to-outer order as m_Radius.
		int index = m_Radius.Length - starCount;
		if (index < 0 || index >= m_Circles.Length || m_Circles[index] == null) return;
		m_HitTimer = m_HitAnimationTime;
		if (m_Circles[index]["Hit"] != null)
		{
			m_Circles[index].Play("Hit");
		}
	}
}
