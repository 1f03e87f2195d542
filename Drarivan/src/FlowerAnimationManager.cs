/*
 * Fades the flower sprite out and spawns a UI crop icon over the flower's spot on screen, then
 * passes the item to that icon's UICropAnimation.
 */
using UnityEngine;

public class FlowerAnimationManager : MonoBehaviour {
	public Transform m_Harvest;

	EX2D_AlphaAnimation m_AlphaScript;
	public GameObject m_UICropObj;
    public ItemList m_GrowItem;
    //道理で花の収穫時のアニメーションに統一性がなかった
	public bool m_IsSetCrops = true;
	
	private void StartAlphaAnimation() {
		exSprite fadeTarget = GetComponent<exSprite>();
		// An exSprite and an EX2D_AlphaAnimation must both sit on this object.
		m_AlphaScript = GetComponent<EX2D_AlphaAnimation>();
		// アニメ再生　フェードアウト
		m_AlphaScript.SetAnimation( fadeTarget, EX2D_AlphaAnimation.AnimationType.FADE_OUT, 0.2f );
	}

	public void SetUIFlower( ItemList item ){
        if( m_IsSetCrops == false )
                return;
        GameObject objPrefab = Instantiate( m_UICropObj );
        // The icon is parented first, so the local z of 1 set below is measured in the shutter
        // icon's space.
        objPrefab.transform.parent = UIController.sInstance.m_ShutterIcon;
        // The main camera maps the flower to screen pixels, and the UI camera maps those pixels
        // back into the UI world.
        Vector3 ScreenPosition = GameController.sInstance.m_MainCamera.WorldToScreenPoint( this.transform.position );
        objPrefab.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint( new Vector3( ScreenPosition.x, ScreenPosition.y, 0.0f ) );
        objPrefab.transform.localPosition = new Vector3( objPrefab.transform.localPosition.x, objPrefab.transform.localPosition.y, 1.0f );
        UICropAnimation objPrefabUICA = objPrefab.GetComponent<UICropAnimation>();
        objPrefabUICA.SetCropItemSprite( item, Vector2.zero, true );
    }
}
