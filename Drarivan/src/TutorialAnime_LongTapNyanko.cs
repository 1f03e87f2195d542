/*
 * Tutorial animation with no behaviour beyond TutorialAnimeBase's Awake and reset.
 */
using UnityEngine;

public class TutorialAnime_LongTapNyanko : TutorialAnimeBase {

	[SerializeField] private Transform  hand;
	

	protected override	void	Awake()
	{
		base.Awake();
	}
	protected override	void	ResetAnimation()
	{
		base.ResetAnimation();
			
	}

}
