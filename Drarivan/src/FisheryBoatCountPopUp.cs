/*
 * Places the popup over a world point: the point goes through the game camera to the screen, then
 * back out through the UI camera, and the popup keeps its own z. It then shows itself and plays
 * OpenPopUp if that clip exists. Close shrinks it to zero scale and hides it.
 */
using UnityEngine;

/// <summary>
/// 漁船の残り使用回数の吹き出し（船の上に出す）
/// </summary>
public class FisheryBoatCountPopUp : MonoBehaviour
{
	/// <summary>
	/// 船のワールド座標の上にUIとして開く
	/// </summary>
	public void Open(Vector3 worldPosition)
	{
		Vector3 screenPos = GameCamera.Get().WorldToScreenPoint(worldPosition);
		Vector3 uiPos = UICamera.Get().ScreenToWorldPoint(screenPos);
		transform.position = new Vector3(uiPos.x, uiPos.y, transform.position.z);
		transform.localScale = Vector3.one;
		gameObject.SetActive(true);
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim["OpenPopUp"] != null)
		{
			anim.Play("OpenPopUp");
		}
	}

	public void Close()
	{
		transform.localScale = new Vector3(0, 0, 1);
		gameObject.SetActive(false);
	}
}
