using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Drarivan;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Login = Drarivan.Models.Apis.Login;

// The island collection boots the game once and runs after the collections that set up their own objects.
[assembly: TestCollectionOrderer("IslandLastOrderer", "Tests")]

public class IslandLastOrderer : ITestCollectionOrderer
{
	public IslandLastOrderer(IMessageSink sink) { }

	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		return collections.OrderBy(c => c.DisplayName == "Island").ThenBy(c => c.DisplayName, StringComparer.Ordinal);
	}
}

/// <summary>The game booted once through the Host, from a fresh data folder to the island.</summary>
public class IslandFixture : IDisposable
{
	public readonly bool Booted;

	public IslandFixture()
	{
		EngineLoop.LogOutput = null;
		Host.Boot(Path.Combine(Path.GetTempPath(), "IslandJobTests-" + Guid.NewGuid().ToString("N")));
		Booted = Host.RunUntil(() => Host.OnIsland, 1500);
		Host.RunFrames(30);
	}

	public void Dispose() { Host.Shutdown(); }
}

[CollectionDefinition("Island")]
public class IslandCollection : ICollectionFixture<IslandFixture> { }

[Collection("Island")]
public class IslandJobTests
{
	public IslandJobTests(IslandFixture island) { Assert.True(island.Booted, "the boot did not reach the island"); }

	// A row of the item table, as the scene's asset held it.
	static void Row(ItemList item, string field, object value)
	{
		typeof(ItemListParam.InnerClass).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameController.GetItemParam(item), value);
	}

	// The item's prefab, as Resources held it: an object named after the item with its ObjectManager.
	static void Prefab(ItemList item)
	{
		EngineLoop.RegisterResource(item.ToString(), () => { var go = new GameObject(item.ToString()); go.AddComponent<ObjectManager>(); return go; });
	}

	// An api call through the game's client, answered within 300 frames.
	static T Send<T>(Api<T> api)
	{
		Error error = null;
		T result = default(T);
		api.Request((e, r) => { error = e; result = r; });
		Assert.True(Host.RunUntil(() => error != null, 300));
		Assert.False(error.hasError);
		return result;
	}

	// ---- 1 boot and start
	[Fact]
	public void TheBootReachesTheIslandWithAnAccountOnTheServerAndTheServerParameters()
	{
		Assert.Equal(0, Host.Exceptions);
		Assert.Equal("game_newIsland", Application.loadedLevelName);
		Assert.True(PlayerController.GetUserId() > 0);
		Assert.Equal(PlayerController.GetUserId(), Send(new Login()).user.id);
		Assert.True(ServerParameterLoadState.m_HasServerParamLoaded && ServerParameterLoadState.m_IsServerRequestSuccess);
		Assert.True(FunctionCheckState.m_HasServerParamLoaded && FunctionCheckState.m_IsServerRequestSuccess);
		Assert.True(TutorialSkipController.I.m_HasServerParamLoaded && TutorialSkipController.I.m_IsServerRequestSuccess);
	}
}
