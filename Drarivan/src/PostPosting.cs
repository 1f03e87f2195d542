/*
 * Shows or hides pink and white letter sprites on a posting decoration, mirrors them by shear when
 * the part is turned, and hides both on Finish.
 */
using UnityEngine;

public class PostPosting : CommonDeco
{
    [SerializeField] private exSprite m_letterPink;
    [SerializeField] private exSprite m_letterWhite;

    //================================================================================
    // 継承したメソッドオーバーライド
    //-------------------------------------------------
    // 終了
    //-------------------------------------------------
    public override void Finish( int index )
    {
        // Both letters are hidden before the base Finish runs.
        m_letterPink.gameObject.SetActive( false );
        m_letterWhite.gameObject.SetActive( false );
        base.Finish( index );
    }
	//-------------------------------------------------
	// 封筒を表示する
	//-------------------------------------------------
	public void ShowLetter( bool isPink, bool isEnable )
    {
		//封筒を表示する場合
		//ピンクの場合
		if(isPink){
			m_letterPink.gameObject.SetActive( isEnable );
			// A turned part uses the negated shear, which mirrors the letter.
			if(IsTurned()) {
				m_letterPink.shear = new Vector2( -0.57f, 0.72f );
			} else {
				m_letterPink.shear = new Vector2( 0.57f, -0.72f );
			}
		}
		//白の場合
		else {
			m_letterWhite.gameObject.SetActive( isEnable );
			if(IsTurned()) {
				m_letterWhite.shear = new Vector2( -0.57f, 0.72f );
			} else {
				m_letterWhite.shear = new Vector2( 0.57f, -0.72f );
			}
		}
    }
	
}
