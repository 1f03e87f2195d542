using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>More jobs of the booted island (the "Island" collection's fixture), each through the game's own entry points.</summary>
[Collection("Island")]
public class IslandMoreJobTests
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public IslandMoreJobTests(IslandFixture island) { Assert.True(island.Booted, "the boot did not reach the island"); }

	static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, ALL).GetValue(o); }

	// ---- 33 traveler cats: a traveler the server sends joins the island's visitors (no cat lands at a base not yet
	// repaired); kicked out, it leaves the list
	[Fact]
	public void AReceivedTravelerJoinsTheVisitorsAndLeavesWhenKickedOut()
	{
		var travelers = EL_Singleton<TravelerController>.GetInstance();
		Func<int> staying = () => travelers.GetServerData().comeList.Count;
		int before = staying();
		NyankoDebugCommands.ReceiveTraveler();
		Assert.True(Host.RunUntil(() => staying() == before + 1, 300));
		if (!travelers.IsRepair()) Assert.Empty(Get<System.Collections.IList>(travelers, "m_travelerList"));
		NyankoDebugCommands.KickOutTraveler();
		Assert.True(Host.RunUntil(() => staying() == 0, 300));
	}
}
