using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;
using Login = Drarivan.Models.Apis.Login;

// The engine stand-in's objects and frame loop are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine with the Boot scene's network objects, pointed at a game-server stand-in on a free
/// port, and an account made through the game's own account creation.
/// </summary>
public class GameServerFixture : IDisposable
{
	readonly GameServer m_server;
	string m_exceptions = string.Empty;

	public GameServerFixture()
	{
		string dir = Path.Combine(Path.GetTempPath(), "GameServerTests-" + Guid.NewGuid().ToString("N"));
		EngineLoop.LogOutput = null;
		EngineLoop.SetDataFolder(Path.Combine(dir, "persistent"), Path.Combine(dir, "PlayerPrefs.txt"));
		Application.logMessageReceived += (condition, stack, type) => { if (type == LogType.Exception) m_exceptions += "\n" + condition; };
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		m_server = new GameServer(port);
		m_server.Start();

		var network = new GameObject("Network");
		// The game reaches its hosts through the one Credentials instance, wherever an earlier test made it.
		var credentials = Credentials.Instance;
		credentials.apiHost = credentials.toolHost = "127.0.0.1:" + port;
		network.AddComponent<HTTP>();
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<CookieManager>();
		network.AddComponent<ApiRequester>();
		new GameObject("WebRequest").AddComponent<WebRequest>();
		// What GetUserData touches of the island scene, not woken.
		var scene = new GameObject("game_newIsland");
		scene.SetActive(false);
		UIController.sInstance = scene.AddComponent<UIController>();
		UIController.sInstance.m_NetworkConnectPanel = new GameObject("NetworkConnectPanel");
		var ruby = new GameObject("RubyCount");
		ruby.transform.SetParent(scene.transform, false);
		ruby.AddComponent<TextMesh>();
		UIController.sInstance.RubyCount = ruby.AddComponent<TextMeshHelper>();
		PlayerController.sInstance = scene.AddComponent<PlayerController>();

		WebRequest.sInstance.CreateUserData();
		Run(() => WebRequest.sInstance.m_CreateFlag);
	}

	/// <summary>
	/// Runs frames, about as long in real time as in game time, until done holds.
	/// </summary>
	public void Run(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++)
		{
			EngineLoop.RunFrame(0.02f);
			Thread.Sleep(20);
		}
		Assert.True(done(), "no answer within 400 frames" + m_exceptions);
	}

	public (Error error, T result) Send<T>(Api<T> api)
	{
		Error error = null;
		T result = default(T);
		api.Request((Error e, T r) => { error = e; result = r; });
		Run(() => error != null);
		return (error, result);
	}

	public void Dispose()
	{
		m_server.Stop();
	}
}

public class GameServerTests : IClassFixture<GameServerFixture>
{
	[EntryPoint("/nope")]
	class UnknownApi : Api<int> { }

	readonly GameServerFixture m_game;

	public GameServerTests(GameServerFixture game)
	{
		m_game = game;
	}

	[Fact]
	public void AccountCreationSignsTheDeviceInAndTheSameDeviceIsTakenAsCreatedAgain()
	{
		Assert.True(PlayerController.GetUserId() > 0);
		Assert.True(PrefsAccessor.GetUserCreateSccess());
		Assert.True(CookieManager.HasCookie());
		Assert.NotEmpty(CookieManager.I.MainToken);
		Assert.StartsWith("nyankopt=" + CookieManager.I.MainToken + "%3A" + PlayerController.GetUserId() + ";", CookieManager.GetCookie());

		WebRequest.sInstance.m_CreateFlag = false;
		WebRequest.sInstance.CreateUserData();
		m_game.Run(() => WebRequest.sInstance.m_CreateFlag);
		Assert.Equal(PlayerController.GetUserId(), m_game.Send(new Login()).result.user.id);
	}

	[Fact]
	public void ARefusalIsAnApplicationErrorAndAnUnknownPathAFailure()
	{
		string cookie = CookieManager.GetCookie();
		CookieManager.SetCookie(string.Empty);
		var refused = m_game.Send(new Login());
		CookieManager.SetCookie(cookie);
		Assert.True(refused.error.hasError);
		Assert.False(refused.error.isWWWError);

		var unknown = m_game.Send(new UnknownApi());
		Assert.True(unknown.error.hasError);
		Assert.True(unknown.error.isWWWError);

		bool succeeded = false, failed = false;
		HTTPRequest2.I.RequestAPI<UserMyModel>("/nope", m => succeeded = true, () => failed = true);
		m_game.Run(() => succeeded || failed);
		Assert.True(failed);
	}

	[Fact]
	public void SessionCookieIsKeptOnlyForTheGameDomainAndBeforeItExpires()
	{
		string path = "; path=/; expires=";
		string later = DateTime.UtcNow.AddDays(1).ToString("R"), earlier = DateTime.UtcNow.AddDays(-1).ToString("R");
		Assert.True(CookieManager.IsValidCookie("nyankopt=t%3A1; domain=game-host.example" + path + later));
		Assert.False(CookieManager.IsValidCookie("nyankopt=t%3A1; domain=other.example" + path + later));
		Assert.False(CookieManager.IsValidCookie("nyankopt=t%3A1" + path + later));
		Assert.False(CookieManager.IsValidCookie("nyankopt=t%3A1; domain=game-host.example" + path + earlier));
	}
}
