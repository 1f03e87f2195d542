/*
 * Spawns a UI crop icon under the shutter icon at the screen point where this object is seen and
 * starts its item animation. It also reports whether the assigned Animation is playing.
 */
using UnityEngine;

public class GetItemAnimationManager : MonoBehaviour {
    [SerializeField]
	private GameObject m_UICropObj;
    [SerializeField]
	private Animation m_Animation;

    public void SetUIItems( ItemList item ){
        GameObject objPrefab = Instantiate( m_UICropObj );
        objPrefab.transform.parent = UIController.sInstance.m_ShutterIcon;
        // Main-camera screen coordinates are reused in the UI camera with z 0, and the local z is
        // then forced to 1 under the shutter icon.
        Vector3 ScreenPosition = GameController.sInstance.m_MainCamera.WorldToScreenPoint( this.transform.position );
        objPrefab.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint( new Vector3( ScreenPosition.x, ScreenPosition.y, 0.0f ) );
        objPrefab.transform.localPosition = new Vector3( objPrefab.transform.localPosition.x, objPrefab.transform.localPosition.y, 1.0f );
        UICropAnimation objPrefabUICA = objPrefab.GetComponent<UICropAnimation>();
        objPrefabUICA.SetCropItemSprite( item, Vector2.zero, true );
    }
    
    // シャッターに飛ばしてる間はタッチを無効にする

    public bool IsAnimationPlaying() {
        // True while the fly-to-shutter clip plays, during which taps are meant to be ignored.
        return m_Animation.isPlaying;
    }
}
