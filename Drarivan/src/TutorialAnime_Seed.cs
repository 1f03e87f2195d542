/*
 * Tutorial animation for sowing wheat. ResetAnimation hides every tile texture, the popup and the
 * wheat icon, and sets both counters to 8. Each Action(i) reveals tile i, spawns a wheat use-item
 * effect there and lowers the counter; ActiveWheatIcon swaps the popup icon for the wheat icon
 * with a tap sound.
 */
using UnityEngine;

public class TutorialAnime_Seed : TutorialAnimeBase
{
	public	GameObject[] m_Texture;
	public	GameObject	m_Popup;
	public	GameObject	m_WheatIcon;
	public	GameObject	m_PopupWheatIcon;
	public	TextMesh	m_WheatCounter1;
	public	TextMesh	m_WheatCounter2;
	[SerializeField] GameObject useItemSpritePrefab = null;

	int	counter = 8;

	protected override	void	ResetAnimation()
	{
		base.ResetAnimation();

		for(int i=0; i<m_Texture.Length; ++i)
			m_Texture[i].SetActive(false);
		this.counter = 8;
		this.m_WheatCounter2.text = this.m_WheatCounter1.text = "8";

		this.m_Popup.SetActive(false);

		this.m_WheatIcon.SetActive(false);
		this.m_PopupWheatIcon.SetActive(true);
	}

	void	Action(int i)
	{
		GameObject texture = m_Texture[i];
		texture.SetActive(true);

		CreateUseItemAnimation( texture.transform.position, ItemList.WHEAT, texture.transform );
		
		// The counter is decremented before display, so the first Action shows "7" and three calls
		// leave "5".
		this.m_WheatCounter2.text = this.m_WheatCounter1.text = "" + (--this.counter);
	}

	void	ActiveWheatIcon()
	{
		this.m_PopupWheatIcon.SetActive(false);
		this.m_WheatIcon.SetActive(true);

		SoundManager.GetInstance().Play( SoundManager.SE.PopUpTap );
	}
}
