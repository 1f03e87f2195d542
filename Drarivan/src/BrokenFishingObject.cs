/*
 * A tap does nothing without an ExtendBuildingObject. During an extension it shows a grow meter at
 * the spot's screen position mapped into UI space; otherwise it opens the extend dialog.
 */
using UnityEngine;

/// <summary>
/// 釣り場[破損状態]
/// </summary>
public class BrokenFishingObject : MonoBehaviour
{
	/// <summary>
	/// 修復中なら完了までのメーター、そうでなければ修復ダイアログを出す
	/// </summary>
	public void OnTap()
	{
		ExtendBuildingObject extend = this.transform.GetComponent<ExtendBuildingObject>();
		if (extend == null)
		{
			return;
		}
		if (extend.IsExtending())
		{
			Vector3 buildingPos = GameCamera.Get().WorldToScreenPoint(this.transform.position);
			Vector3 uiBasePos = UICamera.Get().ScreenToWorldPoint(buildingPos);
			// The meter is placed 100 left of and 20 below the mapped point, at z -50.
			UIController.GrowMeterActiveOn(extend, new Vector3(uiBasePos.x - 100f, uiBasePos.y - 20f, -50f));
		}
		else
		{
			UIController.OpenFishingExtendDialog(extend);
		}
	}
}
