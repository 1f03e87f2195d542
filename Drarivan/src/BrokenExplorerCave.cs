/*
 * Handles a tap on the broken explorer cave: the tutorial is told first, then a field caution is
 * shown if the player's level is below the cave's unlock level or, on the first map, the broken
 * bridge has not been opened yet. Otherwise the cave's ExtendBuildingObject decides the result:
 * the grow meter while an extension is running, or the extend dialog when none is.
 */
using UnityEngine;

public class BrokenExplorerCave : MonoBehaviour
{
	public void OnTap()
	{
		// Called before any check, so the tutorial hears about every tap, including blocked ones.
		Tutorial_LetsExplorer.OnTapBrokenExplorerCave();
		// Item parameter 1243 holds the level the cave needs.
		if (PlayerController.sInstance.m_Level < GameController.sInstance.m_ItemList.Param[(int)ItemList.EXPLORERCAVE].UnLockLevel)
		{
			TouchController.sInstance.CreateFieldCaution(base.transform, string.Format(GameString.GetString("FIELDCAUTION0"), GameController.sInstance.m_ItemList.Param[(int)ItemList.EXPLORERCAVE].UnLockLevel), Color.black, -1);
		}
		else if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP && !MapController.sInstance.GetFirstMapManager().GetBrokenBridge().HasOpenedBridge())
		{
			TouchController.sInstance.CreateFieldCaution(base.transform, GameString.GetString("HINT17"), Color.black, -1);
		}
		else
		{
			ExtendBuildingObject extendBuilding = base.transform.GetComponent<ExtendBuildingObject>();
			// Without an ExtendBuildingObject on the same object, a tap that passes both checks
			// does nothing.
			if (extendBuilding != null)
			{
				if (extendBuilding.IsExtending())
				{
					// Converts the cave's world position to UI space so the grow meter appears
					// beside it, offset by (-100, -20).
					Vector3 position = GameCamera.Get().WorldToScreenPoint(base.transform.position);
					Vector3 uiPosition = UICamera.Get().ScreenToWorldPoint(position);
					Vector3 meterPosition = new Vector3(uiPosition.x - 100f, uiPosition.y - 20f, -50f);
					UIController.GrowMeterActiveOn(extendBuilding, meterPosition);
				}
				else
				{
					UIController.OpenExplorerExtendDialog(extendBuilding);
				}
			}
		}
	}
}
