/*
 * Marks a water park fountain and exposes its Transform, fetched on first read and cached.
 */
using UnityEngine;

/// <summary>
/// ウォーターパークの噴水。猫が近くの噴水を見て喜ぶ
/// </summary>
public class WaterParkFountainAnimation : MonoBehaviour
{
	private Transform m_CacheTrans;

	// 非アクティブのまま Awake が来ないこともあるので、初めて使う時に取る
	public Transform CacheTrans
	{
		get
		{
			if (m_CacheTrans == null)
			{
				m_CacheTrans = transform;
			}
			return m_CacheTrans;
		}
	}
}
