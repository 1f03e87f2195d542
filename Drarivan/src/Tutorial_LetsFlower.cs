using UnityEngine;

/// <summary>
/// 花壇チュートリアル: points at the first flower bed, waits for its seed picker, then explains
/// flowers with a picture.
/// </summary>
public class Tutorial_LetsFlower : TutorialBase2<Tutorial_LetsFlower>
{
	public enum StateList
	{
		WAIT_FLOWERBED,
		AKINDOSPEECH28,
		WAIT_TAP_FLOWERBED,
		FLOWER_DIALOG,
	}

	/// <summary>
	/// Set by FlowerBedPopUpHelper when the seed picker of a flower bed is shown.
	/// </summary>
	public static bool HasTappedFlowerBed;

	public void WAIT_FLOWERBED()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH28()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 28);
	}

	public void WAIT_TAP_FLOWERBED()
	{
		SaveProgress();
		HasTappedFlowerBed = false;
		ActiveArrowOnField(_GetFlowerBed(), Vector3.up);
	}

	public void FLOWER_DIALOG()
	{
		OpenDialog("FLOWERTUTORIALTITLE1", "FLOWERTUTORIALCOMMENT1", "Tutorial_LetsFlower", string.Empty);
	}

	private Transform _GetFlowerBed()
	{
		Transform box = GameController.sInstance.m_FlowerBedBox.transform;
		return (box.childCount > 0) ? box.GetChild(0) : null;
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_FLOWERBED && _GetFlowerBed() != null)
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.WAIT_TAP_FLOWERBED && HasTappedFlowerBed)
		{
			DeactiveGameArrow();
			NextTutorial();
		}
	}
}
