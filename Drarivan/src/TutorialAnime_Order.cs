/*
 * Tutorial animation for an order memo. ResetAnimation sets both counters to 3, retitles the memo
 * and shows the label instead of the icon. ActiveIcon swaps to the icon with a tap sound.
 * DeactiveIcon swaps back and drops the counters to 2, and PlayBasketSE plays the basket sound.
 */
using UnityEngine;

public class TutorialAnime_Order : TutorialAnimeBase
{
	public	GameObject	m_icon;
	public	GameObject	m_label;

	public	TextMesh counter1;
	public	TextMesh counter2;
	public	TextMeshHelper title;

	void	SetCounter( int n )
	{
		this.counter2.text = this.counter1.text = "" + n;

		this.title.SetTextByKeyString( "NORMAL_MEMO_TITLE" );
	}

	protected override	void	ResetAnimation()
	{
		base.ResetAnimation();

		this.SetCounter( 3 );

		this.m_icon.SetActive( false );
		this.m_label.SetActive( true );
	}

	void	ActiveIcon()
	{
		this.m_icon.SetActive( true );
		this.m_label.SetActive( false );

		SoundManager.GetInstance().Play( SoundManager.SE.PopUpTap );
	}
	void	DeactiveIcon()
	{
		this.m_icon.SetActive( false );
		this.m_label.SetActive( true );

		this.SetCounter( 2 );
	}
	void	PlayBasketSE()
	{
		SoundManager.GetInstance().Play( SoundManager.SE.BasketTap, -1 );
	}
}
