/*
 * Spawns a UI crop icon at the screen point where this seed object appears, under an optional
 * parent, and passes it the item and icon scale to animate. Setting m_IsSetCrops to false turns
 * the whole call into a no-op.
 */
using UnityEngine;

public class FlowerSeedAnimationManager : MonoBehaviour {
	EX2D_AlphaAnimation m_AlphaScript;
	public GameObject m_UICropObj;
    //どの種類の種であるか判定するため
    public FlowerSeed m_FlowerSeed;
    public bool m_IsSetCrops = true;
    //道理で種の収穫時のアニメーションに統一性がなかった
    
	private void StartAlphaAnimation() {
	}
    
    //種のアニメーションを再生する
	public void SetUICrops( ItemList item, Transform toParent, Vector2 iconScale ) {
        if( m_IsSetCrops == false )
                return;
        Vector3 ScreenPosition = GameController.sInstance.m_MainCamera.WorldToScreenPoint( this.transform.position );
	    GameObject objPrefab = Instantiate( m_UICropObj );
        // With a null parent the icon stays at the scene root, so the depth set below becomes its
        // world z rather than a parent-relative one.
        if( toParent != null )
            objPrefab.transform.parent = toParent;    //UICamera内なら、 UIController.sInstance.m_ShutterIcon
        // The screen point is taken before the object is created, but both come from the same
        // frame.
        objPrefab.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint( new Vector3( ScreenPosition.x, ScreenPosition.y, 0.0f ) );
        objPrefab.transform.localPosition = new Vector3( objPrefab.transform.localPosition.x, objPrefab.transform.localPosition.y, 1.0f );
        UICropAnimation objPrefabUICA = objPrefab.GetComponent<UICropAnimation>();
        objPrefabUICA.SetCropItemSprite( item, iconScale, false );
    }
}
