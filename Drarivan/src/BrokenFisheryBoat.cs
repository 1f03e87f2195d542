/*
 * Handles a tap on the broken fishing boat. Two checks come first: the broken fishing point must
 * be extended, and the fishing level must reach FisherySettings.FISHERY_UNLOCK_FISHING_LEVEL. If
 * either fails, a field caution is shown and nothing else runs. Otherwise the LetsFishery tutorial
 * is notified if it has not ended. Then the boat's ExtendBuildingObject gets a progress meter
 * while it is extending, or the extend dialog when it is not.
 */
using UnityEngine;

/// <summary>
/// 漁業船[破損状態] 
/// </summary>
public class BrokenFisheryBoat : MonoBehaviour
{
	public void OnTap()
	{
        // 修復式場が立っていない
        if (FishingController.sInstance.m_BrokenFishingPoint.HasExtended() == false)
        {
            // 漁業基地を立てること
            TouchController.sInstance.CreateFieldCaution(this.transform, GameString.GetString("HINT17"), Color.black, -1);
            // Returning here also skips the tutorial hook and the repair UI below.
            return;
        }

        // 修復式場レベル
        if (FishingController.GetLevel() < FisherySettings.FISHERY_UNLOCK_FISHING_LEVEL)
        {
            // 釣りレベル
            TouchController.sInstance.CreateFieldCaution(this.transform, string.Format(GameString.GetString("FIELDCAUTION5"), FisherySettings.FISHERY_UNLOCK_FISHING_LEVEL), Color.black, -1);
            return;
        }

        // チュートリアル
		if (TutorialController.IsTutorialEnd("LetsFishery") == false)
        {
            // The tutorial hook does not end the tap, so the meter or dialog below still opens.
            Tutorial_LetsFishery.OnTapBrokenFisheryHarbor();
        }

        //--------------------------------------------------------------

        // 修復中
        ExtendBuildingObject boatObj = this.transform.GetComponent<ExtendBuildingObject>();
        // If the boat has no ExtendBuildingObject, the tap does nothing after the checks.
        if (boatObj != null)
        {
            //--------------------------------------------------------------

            if (boatObj.IsExtending())
            {
                //----------------------------------------------------------
                // 完了までのメーターを表示

                // 吹き出しの位置を取得
                Vector3 buildingPos = GameCamera.Get().WorldToScreenPoint(this.transform.position);
                // The world position goes to the screen through the game camera, then back to
                // world space through the UI camera, so the meter sits over the boat on the UI
                // layer.
                Vector3 uiBasePos = UICamera.Get().ScreenToWorldPoint(buildingPos);
                // The meter is placed 100 units left of and 20 units below the boat's UI point, at
                // z -50.
                Vector3 offsetPos = new Vector3(uiBasePos.x - 100f, uiBasePos.y - 20, -50f);

                // メーターを表示
                UIController.GrowMeterActiveOn(boatObj, offsetPos);
                //----------------------------------------------------------
            }
            else
            {
				UIController.OpenFisheryExtendDialog(boatObj);
            }
            //--------------------------------------------------------------
        }
        //--------------------------------------------------------------
    }
}
