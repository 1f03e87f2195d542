/*
 * Helpers for the accessory shop building. They open the shop dialog for a nearby cat, turn worn
 * accessories into name strings, and decide whether a cat may show the shop name plate. Shop
 * readiness depends on the shop building found under the amuse box, which is cached in two static
 * fields shared by every call.
 */
using Drarivan.Models;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AccessoryUtil
{
	/// <summary>
	/// Both fields are filled together by IsShopReady, which searches again only while
	/// m_TargetAmuse compares equal to null.
	/// </summary>
	private static AmuseBuildingManager m_TargetAmuse;

	private static ObjectManager m_TargetAmuseObjectManager;

	public static int BEGIN_ITEM_ID = 1434;

	public static void OpenAccessoryShopDialog(GameObject amuse)
	{
		// The first cat, in the returned order, whose state passes IsAccessoryShopEnableState is
		// chosen. If none passes, the empty-cat dialog opens instead.
		Character[] nearFreeCat = CatController.GetNearFreeCat(amuse.transform.localPosition, int.MaxValue, null, false);
		Character character = null;
		Character[] array = nearFreeCat;
		for (int i = 0; i < array.Length; i++) {
			Character nearCat = array[i];
			if (AccessoryUtil.IsAccessoryShopEnableState(nearCat.State)) {
				character = nearCat;
				break;
			}
		}
		if (character == null) {
			UIController.OpenCatEmptyDialog();
		} else {
			Tutorial_BuyAccessoryShop.HasTappedAmuse = true;
			// A release version of zero skips this step; otherwise the stored version is raised to
			// it and never lowered.
			if (EventController.ACCESSORY_NEW_RELEASE_VERSION != 0 && PrefsAccessor.GetAccessoryVersion() < EventController.ACCESSORY_NEW_RELEASE_VERSION) {
				PrefsAccessor.SetAccessoryVersion(EventController.ACCESSORY_NEW_RELEASE_VERSION);
			}
			UIController.OpenDialogAccessoryShop(character);
			CatController.Amuse(amuse, character);
			UIController.AllPopUpClose();
		}
	}

	public static List<string> ToGearNames(WearAccessoryInfo accessoriesList)
	{
		List<string> gearNames = new List<string>();
		using (List<Accessory>.Enumerator enumerator = accessoriesList.AccessoryList.GetEnumerator()) {
			while (enumerator.MoveNext()) {
				Accessory accessory = enumerator.Current;
				// Removes every "CL" in the name's string form, not only a prefix.
				gearNames.Add(accessory.name.ToString().Replace("CL", string.Empty));
			}
		}
		return gearNames;
	}

	public static bool IsShopReady()
	{
		if (AccessoryUtil.m_TargetAmuse == null) {
			Transform shopTransform = GameController.sInstance.AmuseBox.transform.FindChild(ItemList.ACCESSORYSHOP.ToString());
			if (shopTransform != null) {
				AccessoryUtil.m_TargetAmuse = shopTransform.GetComponent<AmuseBuildingManager>();
				AccessoryUtil.m_TargetAmuseObjectManager = shopTransform.GetComponent<ObjectManager>();
			}
		}
		// Ready means both components exist, the object manager reports fixed, and the building is
		// neither under construction nor holding a pending completion.
		return AccessoryUtil.m_TargetAmuse != null && AccessoryUtil.m_TargetAmuseObjectManager != null && AccessoryUtil.m_TargetAmuseObjectManager.IsFixed() && !AccessoryUtil.m_TargetAmuse.IsBuilding && !AccessoryUtil.m_TargetAmuse.HasBuildingCompletion;
	}

	public static bool IsNamePlateEnableState(CharacterState state)
	{
		return AccessoryUtil.IsShopReady() && AccessoryUtil.IsAccessoryShopEnableState(state);
	}

	/// <summary>
	/// Only Walk, Glad, Sleep and Focus allow the shop; all other states return false.
	/// </summary>
	public static bool IsAccessoryShopEnableState(CharacterState state)
	{
		switch (state) {
		case CharacterState.Walk:
		case CharacterState.Glad:
		case CharacterState.Sleep:
		case CharacterState.Focus:
			return true;
		default:
			return false;
		}
	}
}
