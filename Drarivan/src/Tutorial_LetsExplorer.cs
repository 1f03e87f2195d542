/*
 * Runs a nineteen-step state machine that Update polls every frame. Some steps wait on game state:
 * the explorer function being unlocked, the cave being repaired, or owning a scoop. Others wait on
 * static flags that the On hooks set. When the current step's condition holds, the game arrow is
 * hidden and the tutorial advances. Steps without a case in the switch never advance from Update.
 * A skip request is handled once, at the start of the next Update. sInstance is refreshed every
 * frame so the static hooks can reach the running tutorial.
 */
using UnityEngine;

/// <summary>
/// 孤島探索チュートリアル: repair the explorer cave, make a scoop, explore once (the haul is fixed
/// while this runs, see ExplorerManager) and turn the silver and gold into jewelry. The steps wait
/// on static flags set by the explorer code; a skip passes over the part the player has already
/// done.
/// </summary>
public class Tutorial_LetsExplorer : TutorialBase2<Tutorial_LetsExplorer>
{
	public enum StateList
	{
		WAIT_UNLOCK,
		AKINDOSPEECH34,
		WAIT_TAP_BROKEN_CAVE,
		WAIT_REPAIR_CAVE,
		AKINDOSPEECH35,
		WAIT_TAP_SCOOP_FACTORY,
		WAIT_TAP_SCOOP,
		WAIT_TAP_SCOOP_COOK,
		WAIT_SCOOP,
		AKINDOSPEECH36,
		WAIT_TAP_CAVE,
		WAIT_USE_SCOOP,
		WAIT_FINISH_EXPLORING,
		WAIT_TAP_SANDBAG,
		AKINDOSPEECH37,
		WAIT_OPEN_STUDIO,
		WAIT_TAP_JEWELRY,
		WAIT_TAP_JEWELRY_COOK,
		WAIT_CLOSE_STUDIO,
	}

	/// <summary>
	/// Owning any one of these scoops counts as having made a tool. WAIT_SCOOP passes on the first
	/// nonzero count.
	/// </summary>
	private static readonly ItemList[] TOOLS = { ItemList.EXPLORERSCOOP, ItemList.EXPLORERSCOOPGOOD, ItemList.EXPLORERSCOOPBEST, ItemList.EXPLORERSCOOPSTAR };
	/// <summary>
	/// IsExistJewelryItem checks these; closing the studio before any of them is owned restarts the
	/// studio steps.
	/// </summary>
	private static readonly ItemList[] JEWELRIES = { ItemList.EXPLORERAMETHYST, ItemList.EXPLORERBROOCH, ItemList.EXPLORERDIAMOND, ItemList.EXPLOREREMERALD, ItemList.EXPLORERTOPAZ };

	/// <summary>
	/// Assigned in every Update, so it stays null until the first frame. The static queries treat
	/// null as "no tutorial running".
	/// </summary>
	private static Tutorial_LetsExplorer sInstance;
	private static bool HasTappedBrokenCave;
	private static bool HasTappedScoopFactory;
	private static bool HasTappedCave;
	private static bool HasUsedScoop;
	private static bool HasFinishedExploring;
	private static bool HasTappedSandbag;
	private static bool HasOpenedStudio;
	private static bool HasClosedStudio;
	/// <summary>
	/// Set by OnTutorialSkip and cleared by the next Update, so one request is acted on at most
	/// once.
	/// </summary>
	private static bool IsTutorialSkip;

	public void WAIT_UNLOCK()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH34()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 34);
	}

	public void WAIT_TAP_BROKEN_CAVE()
	{
		// If no broken cave is present, no arrow is shown. Update still lets this step pass once
		// _IsCaveRepaired is true.
		var cave = FindObjectOfType<BrokenExplorerCave>();
		if (cave != null)
		{
			ActiveArrowOnField(cave.transform, Vector3.up * 2);
		}
	}

	public void WAIT_REPAIR_CAVE()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH35()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 35);
	}

	public void WAIT_TAP_SCOOP_FACTORY()
	{
		// Cleared on entry so only a tap made during this step counts.
		HasTappedScoopFactory = false;
		_ArrowOnFacility(ItemList.SCOOPFACTORY);
	}

	public void WAIT_TAP_SCOOP()
	{
		ActiveArrowOnPopupItemAndWait(PopupType.FACILITY, "Button_0");
	}

	public void WAIT_TAP_SCOOP_COOK()
	{
		ActiveArrowAndWaitTapButton(ButtonType.FACILITY_COOK);
	}

	public void WAIT_SCOOP()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH36()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 36);
	}

	public void WAIT_TAP_CAVE()
	{
		// All four exploring flags are cleared together on entering the cave step. Otherwise a tap
		// or finish from an earlier run would skip straight through WAIT_USE_SCOOP,
		// WAIT_FINISH_EXPLORING and WAIT_TAP_SANDBAG.
		HasTappedCave = HasUsedScoop = HasFinishedExploring = HasTappedSandbag = false;
		var cave = FindObjectOfType<ExplorerManager>();
		if (cave != null)
		{
			ActiveArrowOnField(cave.transform, Vector3.up * 2);
		}
	}

	public void WAIT_USE_SCOOP()
	{
	}

	public void WAIT_FINISH_EXPLORING()
	{
		SaveProgress();
	}

	public void WAIT_TAP_SANDBAG()
	{
		var cave = FindObjectOfType<ExplorerManager>();
		if (cave != null)
		{
			ActiveArrowOnField(cave.transform, Vector3.up * 2);
		}
	}

	public void AKINDOSPEECH37()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 37);
	}

	public void WAIT_OPEN_STUDIO()
	{
		// Both studio flags are reset here, including the close flag that OnColseJewelryStudio may
		// have set during an earlier attempt.
		HasOpenedStudio = HasClosedStudio = false;
		_ArrowOnFacility(ItemList.JEWELRYSTUDIO);
	}

	public void WAIT_TAP_JEWELRY()
	{
		ActiveArrowOnPopupItemAndWait(PopupType.FACILITY, "Button_0");
	}

	public void WAIT_TAP_JEWELRY_COOK()
	{
		ActiveArrowAndWaitTapButton(ButtonType.FACILITY_COOK);
	}

	public void WAIT_CLOSE_STUDIO()
	{
	}

	/// <summary>
	/// Moves the camera to the placed facility and points at it. If the facility is not on the
	/// field, it does nothing and the step waits without an arrow.
	/// </summary>
	private void _ArrowOnFacility(ItemList facility)
	{
		Transform target = GameController.GetFacilityTransform(facility.ToString());
		if (target != null)
		{
			MoveCamera(target.position);
			ActiveArrowOnField(target, new Vector3(0f, 3.5f, 4f));
		}
	}

	protected override void Update()
	{
		base.Update();
		sInstance = this;
		if (IsTutorialSkip)
		{
			// Example: a skip at WAIT_TAP_SCOOP (6) jumps to AKINDOSPEECH36 (9). A skip at
			// AKINDOSPEECH37 (14) or later quits the tutorial. At any other step the skip is
			// dropped and normal polling continues.
			IsTutorialSkip = false;
			// 作り終えている部分を飛ばす
			if (Progress >= (int)StateList.WAIT_TAP_SCOOP_FACTORY && Progress <= (int)StateList.WAIT_SCOOP)
			{
				MoveTutorial((int)StateList.AKINDOSPEECH36);
				return;
			}
			if (Progress >= (int)StateList.AKINDOSPEECH37)
			{
				QuitTutorial();
				return;
			}
		}

		bool next = false;
		switch (Progress)
		{
		case (int)StateList.WAIT_UNLOCK:
			next = FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER);
			break;
		case (int)StateList.WAIT_TAP_BROKEN_CAVE:
			// Either a tap or an already repaired cave passes this step. A repaired cave then also
			// passes WAIT_REPAIR_CAVE on a later frame.
			next = HasTappedBrokenCave || _IsCaveRepaired();
			break;
		case (int)StateList.WAIT_REPAIR_CAVE:
			next = _IsCaveRepaired();
			break;
		case (int)StateList.WAIT_TAP_SCOOP_FACTORY:
			next = HasTappedScoopFactory;
			break;
		case (int)StateList.WAIT_SCOOP:
			next = IsExistExplorerTool();
			break;
		case (int)StateList.WAIT_TAP_CAVE:
			next = HasTappedCave;
			break;
		case (int)StateList.WAIT_USE_SCOOP:
			next = HasUsedScoop;
			break;
		case (int)StateList.WAIT_FINISH_EXPLORING:
			next = HasFinishedExploring;
			break;
		case (int)StateList.WAIT_TAP_SANDBAG:
			next = HasTappedSandbag;
			break;
		case (int)StateList.WAIT_OPEN_STUDIO:
			next = HasOpenedStudio;
			break;
		case (int)StateList.WAIT_CLOSE_STUDIO:
			next = HasClosedStudio;
			break;
		}
		if (next)
		{
			// Hiding the arrow before each advance keeps it from pointing at a target from the
			// step just left.
			DeactiveGameArrow();
			NextTutorial();
		}
	}

	// 壊れた洞窟が直っていれば(無ければ)修理済み
	private static bool _IsCaveRepaired()
	{
		// With no broken cave, the repair counts as done only when the working cave (an
		// ExplorerManager) exists.
		var cave = FindObjectOfType<BrokenExplorerCave>();
		if (cave == null)
		{
			return FindObjectOfType<ExplorerManager>() != null;
		}
		var building = cave.GetComponent<ExtendBuildingObject>();
		// A broken cave counts as repaired only if its ExtendBuildingObject reports HasExtended.
		return building != null && building.HasExtended();
	}

	/// <summary>
	/// Returns true at the first item with a count above zero. An empty array gives false.
	/// </summary>
	private static bool _HasAny(ItemList[] items)
	{
		foreach (var item in items)
		{
			if (PlayerController.GetItemCount(item) > 0)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsExistExplorerTool()
	{
		return _HasAny(TOOLS);
	}

	public static bool IsExistJewelryItem()
	{
		return _HasAny(JEWELRIES);
	}

	public static bool IsFinishExploring()
	{
		return HasFinishedExploring;
	}

	/// <summary>
	/// True while the tutorial waits for the jewelry studio to be opened (its UI is closed).
	/// </summary>
	public static bool IsOnCloseJewelryStudioUI()
	{
		// False whenever no tutorial instance has run Update yet.
		return sInstance != null && sInstance.Progress == (int)StateList.WAIT_OPEN_STUDIO;
	}

	public static void OnTapCreateScoop()
	{
		// Sets the flag that WAIT_OPEN_STUDIO waits on.
		HasOpenedStudio = true;
	}

	public static void OnColseJewelryStudio()
	{
		// Set at any step. Only WAIT_CLOSE_STUDIO reads it, and WAIT_OPEN_STUDIO clears it on
		// entry.
		HasClosedStudio = true;
		// 作る前に閉じたら開くところからやり直す
		if (sInstance != null && !IsExistJewelryItem()
		    && (sInstance.Progress == (int)StateList.WAIT_TAP_JEWELRY || sInstance.Progress == (int)StateList.WAIT_TAP_JEWELRY_COOK))
		{
			// Sends the player back to opening the studio, which also resets both studio flags.
			sInstance.MoveTutorial((int)StateList.WAIT_OPEN_STUDIO);
		}
	}

	public static void OnTapBrokenExplorerCave()
	{
		HasTappedBrokenCave = true;
	}

	public static void OnTapScoopFactory()
	{
		HasTappedScoopFactory = true;
	}

	public static void OnTapExplorerCave()
	{
		HasTappedCave = true;
	}

	public static void OnTapUseScoop()
	{
		HasUsedScoop = true;
	}

	public static void OnFinishExploring()
	{
		HasFinishedExploring = true;
	}

	public static void OnTapSandbag()
	{
		HasTappedSandbag = true;
	}

	public static void OnTutorialSkip()
	{
		IsTutorialSkip = true;
	}
}
