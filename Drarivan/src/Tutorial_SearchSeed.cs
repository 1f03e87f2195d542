/*
 * Teaches seed searching with a butterfly. After a speech and a how-to dialog, it spawns a
 * tutorial butterfly on the first cached flowerbed, points an arrow at it, and waits until it is
 * touched or finishes. The butterfly and the flowerbed list are fields shared by the step methods
 * and Update, which spawns and watches the butterfly.
 */
using UnityEngine;

public class Tutorial_SearchSeed : TutorialBase2<Tutorial_SearchSeed>
{
	public enum StateList
    {
		DELAY,
		SPEECH30,
		BUTTERFLY_DIALOG,
		APPER_BUTTERFLY,
		WAIT_TAP_BUTTERFLY,
		SPEECH31,
	}
	
	public void DELAY()	{
		SaveProgress();
		NextTutorial(2f);
	}
	
	public void SPEECH30()	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 30);
	}
	
	public void BUTTERFLY_DIALOG() {
		OpenDialog("FLOWERSEEDTUTORIALTITLE1", "FLOWERSEEDTUTORIALCOMMENT1", "TutorialAnime_HowToButterfly", "Tutorial_HowToButterfly", true);
	}

	public void APPER_BUTTERFLY() {
		SaveProgress();
	}
	
	public void WAIT_TAP_BUTTERFLY() {
		Vector3 offset = new Vector3(0, 2, -1);
		// The arrow aims at the butterfly's "Sprite" child, offset 2 on y and -1 on z.
		Transform target = m_Butterfly.transform.FindChild("Sprite");
		line.ActiveGameArrow(offset, target);
	}
	
	public void SPEECH31()	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 31);
	}

	//////

	protected override void Update()
	{
		base.Update();
		// The advance check runs before the spawn, so the step moves on the frame after the
		// butterfly appears.
		if (Progress == (int)StateList.APPER_BUTTERFLY)
		{
			if (m_Butterfly != null)
			{
				NextTutorial(0.1f);
			}

			// The cache is rebuilt only when the flowerbed box's child count differs from the list
			// size, for example after a new bed is placed.
			if (m_Flowerbeds.Count != GameController.sInstance.m_FlowerBedBox.transform.childCount)
				UpdateCachedFlowerbed();

			// The butterfly spawns only once, because a non-null m_Butterfly blocks a second
			// spawn. With no flowerbeds, no butterfly appears yet.
			if (m_Flowerbeds.Count > 0 && m_Butterfly == null)
			{
				m_Butterfly = AnimalController.sInstance.AppearButterflyForTutorial(m_Flowerbeds[0]);
			}
		}
		else if (Progress == (int)StateList.WAIT_TAP_BUTTERFLY)
		{
			// A touched or finished butterfly clears the arrow and advances with a delay of 3.
			if (m_Butterfly.State == ButterflyAnimationManager.AnimeState.TOUCH || m_Butterfly.State == ButterflyAnimationManager.AnimeState.END)
			{
				line.DeactiveGameArrow();
				NextTutorial(3);
			}
		}
	}

	//////
	private int m_SetUppedFlowerBedCount;
	private ButterflyAnimationManager m_Butterfly;

	private void UpdateCachedFlowerbed()
	{
		// A fresh list replaces the old one, and children without a FlowerBedManager are left out.
		m_Flowerbeds = new System.Collections.Generic.List<FlowerBedManager>();
		foreach (Transform t in GameController.sInstance.m_FlowerBedBox.transform)
		{
			var manager = t.GetComponent<FlowerBedManager>();
			if (manager != null)
			{
				m_Flowerbeds.Add(manager);
			}
		}
	}
	
	private System.Collections.Generic.List<FlowerBedManager> m_Flowerbeds = new System.Collections.Generic.List<FlowerBedManager>();
}
