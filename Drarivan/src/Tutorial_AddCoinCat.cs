/*
 * Sets a one-shot coin flag, calls a shop visitor and quits at once; ForcePresentCoin hands that
 * flag out a single time.
 */
using UnityEngine;

/// <summary>
/// コインキャット追加
/// </summary>
public class Tutorial_AddCoinCat : TutorialBase2<Tutorial_AddCoinCat>
{
	// コイン猫仕様
	static bool forceCoin = false;
	public static bool ForcePresentCoin()
	{
		// On a friend's island it returns false without clearing the flag, so a set flag still
		// waits for the home island.
		if (FriendIslandController.In()) {
			return false;
		}

		var result = forceCoin;
		forceCoin = false;
		return result;
	}

	//--------------------------------------------------------------
	// State

	public enum StateList {
		ADD_CAT = 0,
	}

	//--------------------------------------------------------------
	// チュートリアル本体
	public void ADD_CAT()
	{
		forceCoin = true;

		var shopLineMgr = ShopLineManager.sInstance;
		shopLineMgr.SetVisitor();
		QuitTutorial();
	}
}
