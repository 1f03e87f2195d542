/*
 * Drives a tutorial in which the player buys and builds the accessory shop, taps it, picks a
 * target accessory and confirms the purchase; it ends with speeches and a panel. Most waits are
 * polled in Update, which finds the shop dialog and the ACCESSORYSHOP building the first time they
 * exist. Update then checks the condition for the current Progress and calls NextTutorial when
 * that condition holds. Other code talks to it through static members: HasTappedAmuse,
 * OnTapAccessoryMannequin and m_IsAutoScrollRequest. Because these are static, they are shared by
 * every instance.
 */
using UnityEngine;
using System;

public class Tutorial_BuyAccessoryShop : TutorialBase2<Tutorial_BuyAccessoryShop>
{
	public enum StateList
	{
		WAIT_UNLOCK_FUNCTION,
		AKINDOSPEECH43,
		OPEN_SHOP0,
		OPEN_SHOP1,
		WAIT_PURCHASE_AMUSE,
		WAIT_BUILD_START_AMUSE,
		WAIT_BUILD_END_AMUSE,
		WAIT_BUILD_PARTICLE,
		AKINDOSPEECH44,
		WAIT_TAP_AMUSE,
		TAILORSPEECH1,
		WAIT_SELECT_ACCESSORY,
		WAIT_TAP_OK_BUTTON,
		WAIT_AFTER_PURCHASE,
		TAILORSPEECH2,
		SHOW_PANEL
	}

	/// <summary>
	/// Set by other code; WAIT_TAP_AMUSE advances once this is true.
	/// </summary>
	public static bool HasTappedAmuse { get; set; }

	public static float TUTORIAL_SCROLL_OFFSET;

	/// <summary>
	/// The accessory the selection step steers the player to, compared against the last tapped
	/// mannequin.
	/// </summary>
	public static ItemList TARGET_ITEM = ItemList.CLBODYAPRON1BLUE;

	private AmuseBuildingManager m_TargetAmuse;

	private ObjectManager m_TargetAmuseObjectManager;

	/// <summary>
	/// Keeps Update from issuing the in-world arrow again on every frame of WAIT_TAP_AMUSE.
	/// </summary>
	private bool m_HasArrowedTarget;

	private AccessoryDialogBase m_ShopDialog;

	/// <summary>
	/// Several steps set this flag, and WAIT_SELECT_ACCESSORY forces it true on each frame; no code
	/// in this class clears it.
	/// </summary>
	public static bool m_IsAutoScrollRequest;

	/// <summary>
	/// The last mannequin the player tapped, recorded by OnTapAccessoryMannequin; it starts as NONE
	/// so the selection step first shows the arrow.
	/// </summary>
	private static ItemList m_CurrentSelectingWear = ItemList.NONE;

	public void WAIT_UNLOCK_FUNCTION()
	{
	}

	public void AKINDOSPEECH43()
	{
		this.SaveProgress();
		this.Speech(Tutorial.SpeechCatType.AKINDO, 43, 0f, true);
	}

	public void OPEN_SHOP0()
	{
		this.SaveProgress();
		this.SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}

	public void OPEN_SHOP1()
	{
		this.SetArrowOnShopItemAndWait("ACCESSORYSHOP", true, false, false, false);
	}

	public void WAIT_PURCHASE_AMUSE()
	{
		this.WaitPurchaseObjectIfEndForceDisposition("ACCESSORYSHOP");
	}

	public void WAIT_BUILD_START_AMUSE()
	{
		this.SaveProgress();
	}

	public void WAIT_BUILD_END_AMUSE()
	{
		this.SaveProgress();
	}

	public void WAIT_BUILD_PARTICLE()
	{
		this.SaveProgress();
		this.NextTutorial(2f);
		Tutorial_BuyAccessoryShop.m_IsAutoScrollRequest = true;
	}

	public void AKINDOSPEECH44()
	{
		this.SaveProgress();
		this.Speech(Tutorial.SpeechCatType.AKINDO, 44, 0f, true);
		Tutorial_BuyAccessoryShop.m_IsAutoScrollRequest = true;
	}

	public void WAIT_TAP_AMUSE()
	{
		this.line.ActiveGameArrow(new Vector3(0f, 30f, -3f), this.m_TargetAmuse.transform);
	}

	public void TAILORSPEECH1()
	{
		this.SaveProgress();
		this.Speech(Tutorial.SpeechCatType.TAILOR, 1, 0f, false);
	}

	public void WAIT_SELECT_ACCESSORY()
	{
		this.SaveProgress();
	}

	public void WAIT_TAP_OK_BUTTON()
	{
	}

	public void WAIT_AFTER_PURCHASE()
	{
		this.NextTutorial(3f);
	}

	public void TAILORSPEECH2()
	{
		this.SaveProgress();
		this.Speech(Tutorial.SpeechCatType.TAILOR, 2, 0f, true);
	}

	public void SHOW_PANEL()
	{
		base.OpenDialog("ACCESSORYTUTORIALTITLE1", "ACCESSORYTUTORIALCOMMENT1", "TutorialAnime_LongTapNyanko", "Tutorial_LongTapNyanko", true);
	}

	protected override void Update()
	{
		base.Update();
		// Both lookups are retried on each frame until they succeed, which is why the later cases
		// check for null before using them.
		if (this.m_ShopDialog == null)
		{
			GameObject dialogObject = UIController._GetDialog("DialogAccessoryShop");
			if (dialogObject != null)
			{
				this.m_ShopDialog = dialogObject.GetComponent<AccessoryDialogBase>();
			}
		}
		if (this.m_TargetAmuse == null)
		{
			Transform accessoryShop = GameController.sInstance.AmuseBox.transform.FindChild("ACCESSORYSHOP");
			if (accessoryShop != null)
			{
				this.m_TargetAmuse = accessoryShop.GetComponent<AmuseBuildingManager>();
				this.m_TargetAmuseObjectManager = accessoryShop.GetComponent<ObjectManager>();
			}
		}
		switch (this.Progress)
		{
		// WAIT_UNLOCK_FUNCTION advances on the first frame in which it is current.
		case (int)StateList.WAIT_UNLOCK_FUNCTION:
			this.NextTutorial(0f);
			break;
		case (int)StateList.OPEN_SHOP0:
		case (int)StateList.OPEN_SHOP1:
		case (int)StateList.WAIT_PURCHASE_AMUSE:
			// While the accessory shop building exists, each of these three steps calls
			// NextTutorial as soon as it is current, even if the arrows were never followed.
			if (this.HasBoughtAccessoryShop())
			{
				this.NextTutorial(0f);
			}
			break;
		case (int)StateList.WAIT_BUILD_START_AMUSE:
			// Build start needs the building placed and under construction. Build end needs it
			// placed, no longer building and with no completion pending.
			if (this.m_TargetAmuse != null && this.m_TargetAmuseObjectManager.IsFixed() && this.m_TargetAmuse.IsBuilding)
			{
				this.NextTutorial(0f);
			}
			break;
		case (int)StateList.WAIT_BUILD_END_AMUSE:
			if (this.m_TargetAmuse != null && this.m_TargetAmuseObjectManager.IsFixed() && !this.m_TargetAmuse.IsBuilding && !this.m_TargetAmuse.HasBuildingCompletion)
			{
				this.NextTutorial(0f);
			}
			break;
		case (int)StateList.WAIT_TAP_AMUSE:
			if (!this.m_HasArrowedTarget && this.m_TargetAmuse != null)
			{
				this.m_HasArrowedTarget = true;
				this.line.ActiveGameArrow(new Vector3(0f, 10f, -3f), this.m_TargetAmuse.transform);
			}
			if (Tutorial_BuyAccessoryShop.HasTappedAmuse)
			{
				this.NextTutorial(0f);
			}
			break;
		case (int)StateList.WAIT_SELECT_ACCESSORY:
			if (!Tutorial_BuyAccessoryShop.m_IsAutoScrollRequest)
			{
				Tutorial_BuyAccessoryShop.m_IsAutoScrollRequest = true;
			}
			// Until the tapped mannequin matches TARGET_ITEM, a UI arrow is aimed at the target's
			// mannequin inside the scroll object, using the rotation and offset the dialog
			// supplies for that item.
			if (Tutorial_BuyAccessoryShop.m_CurrentSelectingWear != Tutorial_BuyAccessoryShop.TARGET_ITEM)
			{
				if (this.m_ShopDialog != null && this.m_ShopDialog.GetMannequinForTutorial(Tutorial_BuyAccessoryShop.TARGET_ITEM) != null)
				{
					Quaternion tutorialArrowQuaternion = this.m_ShopDialog.GetTutorialArrowQuaternion(Tutorial_BuyAccessoryShop.TARGET_ITEM);
					Vector3 tutorialArrowOffset = this.m_ShopDialog.GetTutorialArrowOffset(Tutorial_BuyAccessoryShop.TARGET_ITEM);
					this.line.ActiveUIArrow(tutorialArrowOffset, tutorialArrowQuaternion, this.m_ShopDialog.m_ScrollObj.transform);
				}
			}
			else
			{
				this.NextTutorial(0f);
			}
			break;
		case (int)StateList.WAIT_TAP_OK_BUTTON:
			// Owning any accessory counts as the purchase; until then the arrow stays on the
			// dialog's OK button.
			if (Tutorial_BuyAccessoryShop.HasAnyAccessory())
			{
				this.NextTutorial(0f);
			}
			else if (this.m_ShopDialog != null)
			{
				this.line.ActiveUIArrow(new Vector3(0f, 100f, -0.5f), this.m_ShopDialog.GetOKButton().transform);
			}
			break;
		}
	}

	private bool HasBoughtAccessoryShop()
	{
		return GameController.GetAmuseTransform(ItemList.ACCESSORYSHOP.ToString()) != null;
	}

	public static bool HasAnyAccessory()
	{
		// Scans every item definition and reads the player's count at the item's ObjectName index.
		// For example, an ACCESSORIES_BUYABLE item with a count of 1 makes this return true.
		foreach (ItemListParam.InnerClass innerClass in GameController.sInstance.m_ItemList.Param)
		{
			if ((innerClass.ShopType == ShopType.ACCESSORIES_BUYABLE || innerClass.ShopType == ShopType.ACCESSORIES_NONBUYABLE) && 0 < PlayerController.sInstance.m_ItemCount[(int)innerClass.ObjectName])
			{
				return true;
			}
		}
		return false;
	}

	public static void OnTapAccessoryMannequin(WearAccessoryInfo wearAccessoryInfo)
	{
		// The mannequin's name is mapped to an ItemList value, which Update compares against
		// TARGET_ITEM.
		Tutorial_BuyAccessoryShop.m_CurrentSelectingWear = GameController.GetItemNameByName(wearAccessoryInfo.name);
	}

	public override void OnTutorialSkipFromServer()
	{
		base.OnTutorialSkipFromServer();
	}
}
