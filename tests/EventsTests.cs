using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Event buildings, point, score and collection events and the tutorials, on the shared island.</summary>
[Collection("Island")]
public class EventsTests
{
	readonly IslandFixture m_Island;

	public EventsTests(IslandFixture island) { m_Island = island; }

	// ---- 29 tutorials

	[Fact]
	public void AFreshIslandRunsTheFirstTutorialThroughThePlayersPressesAndRecordsItsEnd()
	{
		Assert.True(m_Island.Booted);
		// Its bubble and its panel each went on at a press.
		Assert.True(m_Island.TutorialPressed >= 2);
		Assert.True(TutorialController.IsEnded());
		Assert.Equal(TutorialLine.QUIT_TUTORIAL, TutorialSaveManager.GetCurrentTutorialName("Opening.param"));
		Assert.True(SaveDataManager.IsTutorialEnd("Opening"));
		Assert.Equal(0, m_Island.BootExceptions);
	}

	// ---- 28 point, score and collection events

	[Fact]
	public void AHideAndSeekCharacterComesOnTheIslandAndATapOnItSeeksItForTheEventsReward()
	{
		PlayerController.SetLevel(HideSeekEventConfig.MIN_LEVEL);
		int coins = PlayerController.GetItemCount(ItemList.PANDACOIN);
		HideSeekEventObjectManager seek = null;
		Assert.True(Host.RunUntil(() => (seek = Object.FindObjectOfType<HideSeekEventObjectManager>()) != null, 1500), "no cell free for it: " + MapController.sInstance.GetTransientPuttableCoords(true).Count);
		int left = HideSeekEventController.GetInstance().GetModel()[0].seeks.First(x => x.islandId == 1).remainingCount;
		Host.Press(seek.transform);
		// The server gives the reward (a panda coin icon counts 10) and counts the seek off the island's seeks.
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(ItemList.PANDACOIN) > coins, 300), IslandFixture.Log);
		Assert.Equal(coins + 10, PlayerController.GetItemCount(ItemList.PANDACOIN));
		Assert.Equal(left - 1, HideSeekEventController.GetInstance().GetModel()[0].seeks.First(x => x.islandId == 1).remainingCount);
	}
}
