/*
 * Checks the client's login refusal and cookie rules on the booted island, as part of the shared
 * Island collection. Send starts an Api request and runs Host frames until its callback has set an
 * error object. Each test that changes the cookie reads it first and puts it back.
 */
using System;
using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;
using Login = Drarivan.Models.Apis.Login;

// The engine stand-in's objects and frame loop are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The client's account, error and cookie rules, on the booted island's network objects.</summary>
[Collection("Island")]
public class GameServerTests
{
	public GameServerTests(IslandFixture island) { Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log); }

	static void Run(Func<bool> done) { Assert.True(Host.RunUntil(done, 300), "no answer within 300 frames"); }

	static (Error error, T result) Send<T>(Api<T> api)
	{
		Error error = null;
		T result = default(T);
		api.Request((Error e, T r) => { error = e; result = r; });
		// Completion is detected only by a non-null error, so a callback that passes a null error
		// fails Run after 300 frames.
		Run(() => error != null);
		return (error, result);
	}

	[Fact]
	public void ARefusalIsAnApplicationError()
	{
		string cookie = CookieManager.GetCookie();
		CookieManager.SetCookie(string.Empty);
		var refused = Send(new Login());
		// Restored before the asserts, so a failing assert still leaves the original cookie for
		// later tests.
		CookieManager.SetCookie(cookie);
		Assert.True(refused.error.hasError);
		Assert.False(refused.error.isWWWError);
	}

	[Fact]
	public void SessionCookieIsKeptOnlyForTheGameDomainAndBeforeItExpires()
	{
		string path = "; path=/; expires=";
		// The "R" format gives RFC1123 dates, the form expires= uses: one day ahead and one day
		// past.
		string later = DateTime.UtcNow.AddDays(1).ToString("R"), earlier = DateTime.UtcNow.AddDays(-1).ToString("R");
		Assert.True(CookieManager.IsValidCookie("nyankopt=t%3A1; domain=game-host.example" + path + later));
		// The same cookie is refused for another domain, with no domain, or once expired.
		Assert.False(CookieManager.IsValidCookie("nyankopt=t%3A1; domain=other.example" + path + later));
		Assert.False(CookieManager.IsValidCookie("nyankopt=t%3A1" + path + later));
		Assert.False(CookieManager.IsValidCookie("nyankopt=t%3A1; domain=game-host.example" + path + earlier));
	}

	[Fact]
	public void ThePtCookieValueIsTheOneOfTheCookieLastSet()
	{
		string cookie = CookieManager.GetCookie();
		CookieManager.SetCookie("nyankopt=first%3A1; domain=game-host.example; path=/");
		string first = CookieManager.I.GetPtCookieValue();
		CookieManager.SetCookie("nyankopt=second%3A2; domain=game-host.example; path=/");
		string second = CookieManager.I.GetPtCookieValue();
		CookieManager.SetCookie(cookie);
		Assert.Equal("first%3A1", first);
		Assert.Equal("second%3A2", second);
	}
}
