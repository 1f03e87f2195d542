using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The cat and farm jobs (C13-C15, D16-D19) on the one booted island, through the player's presses.</summary>
[Collection("Island")]
public class FarmTests
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	readonly int m_exceptions = Host.Exceptions;

	public FarmTests(IslandFixture island)
	{
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
	}

	// No exception logged since the test started.
	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	// A drag as the player makes it: pressed on a pop-up's item (UI camera), moved over the target (game camera), released.
	static void Drag(Transform item, Transform target)
	{
		EngineLoop.FeedMouse(UICamera.Get().WorldToScreenPoint(item.position), true, false);
		Host.RunFrames(2);
		EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(target.position), true, false);
		Host.RunFrames(3);
		EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(target.position), false, false);
		Host.RunFrames(2);
	}

	// ---- D16 crops: a ripe start field is harvested by a tap; a seed dragged from the pop-up grows for its grow time
	[Fact]
	public void ATappedRipeFieldGivesTwoCropsAndADraggedSeedGrowsForItsTime()
	{
		var field = UnityEngine.Object.FindObjectsOfType<FieldManager>().First(f => f.m_State == FieldManager.FieldState.FINISH && f.m_GrowItem == ItemList.WHEAT);
		int wheat = PlayerController.GetItemCount(ItemList.WHEAT), exp = PlayerController.GetExperience();
		Host.Press(field.transform);
		Assert.Equal(wheat + 2, PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.Equal(exp + GameController.GetItemParam(ItemList.WHEAT).ExperiencePoint, PlayerController.GetExperience());
		Assert.Equal(FieldManager.FieldState.NONE, field.m_State);

		// The empty field's tap opens the pop-up; the wheat seed dragged onto it is planted.
		Host.Press(field.transform);
		Assert.True(UIController.sInstance.m_HarvestPopUp.activeSelf);
		Drag(UIController.sInstance.m_HarvestPopUp.transform.Find("WHEAT"), field.transform);
		Assert.Equal(wheat + 1, PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.Equal(FieldManager.FieldState.GROWING, field.m_State);
		float grow = GameController.GetItemParam(ItemList.WHEAT).WaitTime;
		Host.RunFrames((int)(grow * 30) / 2);
		Assert.Equal(FieldManager.FieldState.GROWING, field.m_State);
		Assert.True(Host.RunUntil(() => field.m_State == FieldManager.FieldState.FINISH, (int)(grow * 30)));
		NoExceptions();
	}
}
