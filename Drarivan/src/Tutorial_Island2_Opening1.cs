using UnityEngine;

/// <summary>
/// 島2 チュートリアル「クルーズ船」: the first arrival on the second island; the cruise ship is let
/// out to sea and shown. Once it is done TutorialController unlocks the ship on every start.
/// </summary>
public class Tutorial_Island2_Opening1 : TutorialBase2<Tutorial_Island2_Opening1>
{
	public enum StateList
	{
		WAIT_2_SEC = 0,
		SPEECH60,
		UNLOCK_CRUISESHIP,
		SPEECH61,
	}

	public static Tutorial_Island2_Opening1 sInstance;

	/// <summary>
	/// The cruise ship counts as unlocked from the step that lets it out.
	/// </summary>
	public bool IsCruiseShipUnlocked()
	{
		return Progress >= (int)StateList.UNLOCK_CRUISESHIP;
	}

	public void WAIT_2_SEC()
	{
		SaveProgress();
		NextTutorial(2.0f);
	}

	public void SPEECH60()
	{
		SaveProgress();
		Speech(SpeechCatType.RED_EPRON_CAT, 60, 0f, true);
	}

	public void UNLOCK_CRUISESHIP()
	{
		SaveProgress();
		// クルーズ船を出港
		CruiseShipManager.sInstance.SetNormalPosition();
		MoveCamera(GameCamera.POSITION_CRUISESHIP);
		NextTutorial(1.5f);
	}

	public void SPEECH61()
	{
		SaveProgress();
		Speech(SpeechCatType.RED_EPRON_CAT, 61, 0f, true);
	}

	protected override void Update()
	{
		base.Update();
		if (sInstance == null)
		{
			sInstance = this;
		}
	}
}
