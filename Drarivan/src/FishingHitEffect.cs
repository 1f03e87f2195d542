/*
 * Copies the UIStar child into the UI layer and flies it to the cat icon on the fight gauge. The
 * world position goes to screen space through the main camera and back to world through the UI
 * camera, then is set to local z -6. After a 1 s tween starts, the original sprite is hidden.
 */
using UnityEngine;

public class FishingHitEffect : MonoBehaviour {

	void _SetUIStar(){
		GameObject uiStar = UnityEngine.Object.Instantiate(transform.FindChild("UIStar").gameObject);
		uiStar.SetParent(GameObject.Find("UI").transform.FindChild("UIFishingFight/FishGauge/CatIcon"));
		uiStar.SetActive(true);


		Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
		uiStar.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x,screenPos.y,0));
		uiStar.transform.localPosition = new Vector3(uiStar.transform.localPosition.x,uiStar.transform.localPosition.y,-6);


		iTween.MoveTo(uiStar,iTween.Hash(
			"position",uiStar.transform.parent.position,
			"time",1,
			"easetype","easeOutCubic"
			));
		GetComponent<exSprite>().enabled = false;
	}
}
