using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 経路ノード: a point of a part's walking graph, searched by SearchPathUtil. A part that is turned
/// pushes the turn correction in as an offset, so the node's own position stays the same.
/// </summary>
public class TransNode : MonoBehaviour
{
	[SerializeField]
	public List<TransNode> connectNodes = new List<TransNode>();	// つながっているノード

	private Vector3 m_offset = Vector3.zero;

	public void SetOffset(Vector3 offset)
	{
		m_offset = offset;
	}

	/// <summary>
	/// 回転補正込みのローカル座標
	/// </summary>
	public Vector3 Position
	{
		get { return transform.localPosition + m_offset; }
	}
}
