/*
 * Places copies of a prefab at another transform's position. The rotation comes from that
 * transform, or from the prefab itself when the mode is KeepRotate. The copy can then be parented
 * under that transform or beside it.
 */
using UnityEngine;

namespace DecopartsUtil
{
	/// <summary>
	/// Unityでよく使う内部で使ってないけどgにょうやつ
	/// </summary>
	public class PrefabController : MonoBehaviour {

	/// <summary>
	/// prefabのコピーをシーン上に配置します。
	/// SpriteAnimationの下へどうぞ。
	/// </summary>
		
	// プレハブをコピーする.
		public static GameObject Clone( GameObject pPrefab, Transform pParent, CloneMode mode = CloneMode.FollowParent ) {
			return Object.Instantiate( pPrefab, pParent.position, (mode == CloneMode.KeepRotate ? pPrefab.transform : pParent).rotation );
		}
	
	//コピーを子供に持たせる.
	public static GameObject CloneAsChildren(GameObject prefab, Transform parent, CloneMode mode = CloneMode.FollowParent)	{
		GameObject clone	= Clone(prefab, parent, mode);
		
		// Parenting happens after instantiation, so the copy keeps the world position and rotation
		// that Clone chose.
		clone.transform.parent = parent ;
		return clone;
	}

	//コピーを兄弟にする.
	public static GameObject CloneAsSibling(GameObject prefab, Transform sibling, CloneMode mode = CloneMode.FollowParent)	{
		GameObject clone	= Clone(prefab, sibling, mode);
		
		// A sibling whose parent is null leaves the copy at the scene root.
		clone.transform.parent = sibling.parent ;
		return clone;
	}
	}

}
