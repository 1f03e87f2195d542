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
		// The front one of the start fields (they overlap on the screen).
		var field = UnityEngine.Object.FindObjectsOfType<FieldManager>().Where(f => f.m_State == FieldManager.FieldState.FINISH && f.m_GrowItem == ItemList.WHEAT).OrderBy(f => f.transform.position.z).First();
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

	// ---- C13 cats: the shop's accept takes the price (it counts the cats); the cat lands by balloon, is glad, then goes about its work
	[Fact]
	public void ABoughtCatCostsItsPriceArrivesByBalloonAndLeavesItsPurchaseState()
	{
		int cats = PlayerController.GetAllCatCount();
		int price = GameController.GetCoinPrice(ItemList.NYANKO);
		Assert.True(price > 0);
		PlayerController.SetMoney(price + 10);
		var before = UnityEngine.Object.FindObjectsOfType<Character>();
		UIController.GetDialog<ShopDialog>("DialogSHOP").OnTappedPurchaseButton(ItemList.NYANKO);
		Assert.Equal(10, PlayerController.GetMoney());
		Assert.True(Host.RunUntil(() => PlayerController.GetAllCatCount() == cats + 1, 150));
		Assert.True(GameController.GetCoinPrice(ItemList.NYANKO) > price, "price " + price + " now " + GameController.GetCoinPrice(ItemList.NYANKO));
		Character cat = null;
		Assert.True(Host.RunUntil(() => (cat = UnityEngine.Object.FindObjectsOfType<Character>().Except(before).FirstOrDefault(c => c.State == CharacterState.Purchase)) != null, 300), "new " + string.Join(",", UnityEngine.Object.FindObjectsOfType<Character>().Except(before).Select(c => c.State)));
		Assert.True(Host.RunUntil(() => cat.State != CharacterState.Purchase, 300), IslandFixture.Log);

		// Short of coins: refused, nothing taken, no cat.
		UIController.GetDialog<ShopDialog>("DialogSHOP").OnTappedPurchaseButton(ItemList.NYANKO);
		Host.RunFrames(150);
		Assert.Equal(10, PlayerController.GetMoney());
		Assert.Equal(cats + 1, PlayerController.GetAllCatCount());
	}

	// ---- C14 taps: a tap on a cat plays the reaction of its state
	[Fact]
	public void TappingACatPlaysTheReactionOfItsState()
	{
		var cat = UnityEngine.Object.FindObjectsOfType<Character>().First(c => c.IsNormal() && Reaction(c) != null);
		var reaction = Reaction(cat);
		cat.lastTapReaction = null;
		Host.Press(cat.transform);
		Assert.Same(reaction, cat.lastTapReaction);
		NoExceptions();
	}

	// The reaction of the character's current state (the top of its context stack).
	static object Reaction(Character c)
	{
		var top = ((System.Collections.IEnumerable)typeof(Character).GetField("contextStack", ALL).GetValue(c)).Cast<object>().FirstOrDefault();
		return top == null ? null : top.GetType().GetField("reaction", ALL).GetValue(top);
	}
}
