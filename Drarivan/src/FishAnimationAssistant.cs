/*
 * Tints a fish sprite with one of six fixed colours chosen at random in Start. Two methods switch
 * on the ripple particle objects for the start and the end.
 */
using UnityEngine;

public class FishAnimationAssistant : MonoBehaviour {

    private Color[] m_FishColorList = new Color[]{
            new Color( 1.0f, 0.298f, 0.349f, 1.0f ),    //red
            new Color( 0.0f, 0.611f, 1.0f, 1.0f ),      //bleu
            new Color( 0.808f, 0.565f, 0.961f, 1.0f ),  //purple
            new Color( 1.0f, 0.537f, 0.745f, 1.0f ),    //pink
            new Color( 1.0f, 0.816f, 0.086f, 1.0f ),    //yelow
            new Color( 1.0f, 0.184f, 0.078f, 1.0f )     //orange
    };
    public GameObject m_StartRipple;    //開始時のさざなみパーティクル
    public GameObject m_EndRipple;      //終了時のさざなみパーティクル
    
    void Start () {
        // The integer Random.Range excludes its upper bound, so any index from 0 to 5 can come up.
        GetComponent<exSprite>().color = m_FishColorList[ Random.Range( 0, m_FishColorList.Length ) ];
    }

    // 始めのさざなみを描画する
    void StartRipple () {
        m_StartRipple.SetActive( true );
    }
    
    // 終わりのさざなみを描画する
    void EndRipple () {
        // Each ripple is only activated here and is never turned off.
        m_EndRipple.SetActive( true );
    }

}
