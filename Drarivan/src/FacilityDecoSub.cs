/*
 * Registers its ObjectManager with FacilityDecoBox on Awake and unregisters it on destroy.
 * ReqEffect searches the parent's children for main furniture whose table row lists this item as a
 * sub piece, and asks each of them to play its effect.
 */
using UnityEngine;

/// <summary>
/// 家具(FacilityDecoMain)に付ける小物。置かれると、自分を小物に持つ家具にレベルアップ演出を頼む
/// </summary>
public class FacilityDecoSub : MonoBehaviour
{
	private void Awake()
	{
		GameController.sInstance.FacilityDecoBox.Register(GetComponent<ObjectManager>());
	}

	private void OnDestroy()
	{
		GameController.sInstance.FacilityDecoBox.Unregister(GetComponent<ObjectManager>());
	}

	public void ReqEffect()
	{
		ObjectManager objManager = GetComponent<ObjectManager>();
		if (objManager == null || transform.parent == null) {
			return;
		}
		// Siblings and their descendants are all searched, so every matching main piece under the
		// same parent gets the request, not only the first.
		foreach (FacilityDecoMain main in transform.parent.GetComponentsInChildren<FacilityDecoMain>()) {
			var param = GameController.GetFacilityDecoParam(main.FacilityDecoID);
			if (param != null && System.Array.IndexOf(param.GetSubDeco(), objManager.m_Item) >= 0) {
				main.ReqEffect();
			}
		}
	}
}
