using UnityEngine;
using System.Collections;

/// <summary>
/// The balloon that brings a bought cat: it comes down onto the given tile, lets the new cat off and flies away.
/// </summary>
public class CatBalloonAnimationManager : MonoBehaviour
{
	public float m_Height = 10.0f;
	public float m_MoveTime = 3.0f;

	public void Initialize(Vector2Int coord)
	{
		StartCoroutine(_Fly(MapController.sInstance.GetPositionByCoord(coord)));
	}

	private IEnumerator _Fly(Vector3 target)
	{
		Vector3 top = target + Vector3.up * m_Height;
		for (float t = 0.0f; t < m_MoveTime; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(top, target, t / m_MoveTime);
			yield return null;
		}
		transform.position = target;
		CatController.PurchaseNewCat();
		yield return new WaitForSeconds(1.0f);
		for (float t = 0.0f; t < m_MoveTime; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(target, top, t / m_MoveTime);
			yield return null;
		}
		Destroy(gameObject);
	}
}
