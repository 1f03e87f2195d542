/*
 * Tutorial animation for sowing astragalus. ResetAnimation hides the tile textures, popup and icon
 * and sets both counters to 4. Each Action(i) reveals tile i, spawns an astragalus use-item effect
 * there and lowers the counter; ActiveWheatIcon swaps the popup icon for the icon.
 */
using UnityEngine;

public class TutorialAnime_Seed2 : TutorialAnimeBase
{
	public GameObject[] m_Texture;
	public GameObject	m_Popup;
	public GameObject	m_Icon;
	public GameObject	m_PopupIcon;
	public TextMesh		m_WheatCounter1;
	public TextMesh		m_WheatCounter2;
	[SerializeField] GameObject useItemSpritePrefab = null;

	int	counter = 4;

	protected override	void	ResetAnimation()
	{
		base.ResetAnimation();

		for(int i=0; i<m_Texture.Length; ++i)
			m_Texture[i].SetActive(false);
		this.counter = 4;
		this.m_WheatCounter2.text = this.m_WheatCounter1.text = "" + counter;

		this.m_Popup.SetActive(false);

		this.m_Icon.SetActive(false);
		this.m_PopupIcon.SetActive(true);
	}

	void	Action(int i)
	{
		GameObject texture = m_Texture[i];
		texture.SetActive(true);

		CreateUseItemAnimation( texture.transform.position, ItemList.ASTRAGALUS, texture.transform );
		
		// The counter is decremented before display, so starting from 4 the fourth Action shows
		// "0".
		this.m_WheatCounter2.text = this.m_WheatCounter1.text = "" + (--this.counter);
	}

	void	ActiveWheatIcon()
	{
		this.m_Icon.SetActive(true);
		this.m_PopupIcon.SetActive(false);

		SoundManager.GetInstance().Play( SoundManager.SE.PopUpTap );
	}
}
