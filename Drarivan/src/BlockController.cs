using UnityEngine;

/// <summary>
/// ブロック(ギミック)
/// </summary>
public class BlockController : MonoBehaviour {

	/// <summary>
	/// ブロックされた時の表示用テキスト.
	/// </summary>
	[SerializeField] private string m_blockText;

	/// <summary>
	/// もし、ブロックされた時の命令あったら.
	/// </summary>
	public void OnBlocked(){
	}
}
