using UnityEngine;

/// <summary>
/// 友達の島チュートリアル: on a friend's island the sailor cat tells how to sail home and points at
/// the ship until it is tapped.
/// </summary>
public class Tutorial_InFriendIsland : TutorialBase2<Tutorial_InFriendIsland>
{
	public enum StateList
	{
		SAILORSPEECH1,
		WAIT_TAP_SHIP,
	}

	private static bool HasTappedShip;

	public void SAILORSPEECH1()
	{
		Speech(SpeechCatType.SAILOR_CAT, 1);
	}

	public void WAIT_TAP_SHIP()
	{
		HasTappedShip = false;
		ActiveArrowOnField(ShipController.I.transform, Vector3.up * 2);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_TAP_SHIP && HasTappedShip)
		{
			NextTutorial();
		}
	}

	public override bool IsAbort()
	{
		return !FriendIslandController.In();
	}

	public static void OnTapShip()
	{
		HasTappedShip = true;
	}
}
