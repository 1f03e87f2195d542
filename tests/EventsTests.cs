using System.Linq;
using UnityEngine;
using Xunit;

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
}
