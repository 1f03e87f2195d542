/*
 * Drives a mailbox decoration. Opening it picks a random letter amount and plays the open
 * animation, and closing it plays the close animation. Finish stops the animation and restores the
 * boxes before the base Finish runs.
 */
using UnityEngine;

public class PostMailbox : CommonDeco
{
	[SerializeField] private GameObject	m_box1;
	[SerializeField] private GameObject	m_box2;
	[SerializeField] private GameObject	m_box3;
	[SerializeField] private GameObject m_letterLittle;
	[SerializeField] private GameObject m_letterMany;
	[SerializeField] private SequencialAnime    m_anime;

	/// <summary>
	/// 0 means no letters, 1 few and 2 many; it stays 0 until the first OpenMailBox.
	/// </summary>
	private int m_letterType;
	
	//================================================================================
	public int GetLetterType(){
		return m_letterType;
	}
	//-------------------------------------------------
	//ランダムで手紙の量を選択
	//-------------------------------------------------
	private void SetLetter()
    {
		// Integer Random.Range excludes its upper bound, so the result is 0, 1 or 2, and each case
		// sets both letter objects.
		m_letterType = Random.Range(0,3);
		
		switch(m_letterType) {
		case 0:
			m_letterLittle.SetActive( false );
			m_letterMany.SetActive( false );	
			break;
			
		case 1:
			m_letterLittle.SetActive( true );
			m_letterMany.SetActive( false );	
			break;
			
		case 2:
			m_letterLittle.SetActive( false );
			m_letterMany.SetActive( true );	
			break;
		}
    }

	//-------------------------------------------------
	// ポストを開く
	//-------------------------------------------------
	public void OpenMailBox()
    {
		// The letter amount is picked again on every opening.
		SetLetter();
		m_anime.Reset();
		m_anime.Play( "open" );
    }

	//-------------------------------------------------
	// ポストを閉じる
	//-------------------------------------------------
	public void CloseMailBox()
    {
		m_anime.Reset();
		m_anime.Play( "close" );
    }

	//-------------------------------------------------
	// 終了
	//-------------------------------------------------
	public override void Finish( int index )
    {
		ResetMailBox();
        base.Finish( index );
    }
	
	//-------------------------------------------------
	// リセット
	//-------------------------------------------------
	public void ResetMailBox()
    {
		// After stopping the animation, only box1 is left visible.
		m_anime.Stop(true);
		m_box1.SetActive( true );	
		m_box2.SetActive( false );	
		m_box3.SetActive( false );	
    }
}
