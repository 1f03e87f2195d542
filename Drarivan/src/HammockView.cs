/*
 * Holds a hammock's type and shifts its net from the local position recorded in Awake.
 */
using UnityEngine;

/// <summary>
/// ハンモック View: 種類と、キャラに合わせて揺らす網
/// </summary>
public class HammockView : MonoBehaviour
{
	public enum HammockType
	{
		STANDARD,
		PALMHAMMOCK,
		RASCALHAMMOCK,
	}

	public HammockType hammockType;

	[SerializeField]
	private Transform hammockNet;

	private Vector3 netBasePosition;

	void Awake()
	{
		if (hammockNet != null)
		{
			// Without a net, this and SetHammockNetPositoin do nothing.
			netBasePosition = hammockNet.localPosition;
		}
	}

	/// <summary>
	/// 網を元の位置から offset だけずらす。Vector3.zero で元に戻る。
	/// </summary>
	public void SetHammockNetPositoin(Vector3 offset)
	{
		if (hammockNet != null)
		{
			// Each call replaces the previous offset rather than adding to it.
			hammockNet.localPosition = netBasePosition + offset;
		}
	}
}
