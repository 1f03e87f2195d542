using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Drarivan;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;
using Login = Drarivan.Models.Apis.Login;

/// <summary>The shared parts every job rests on: the server record across restarts.</summary>
[Collection("Island")]
public class HostTests
{
	readonly IslandFixture m_island;

	public HostTests(IslandFixture island)
	{
		m_island = island;
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
	}

	static T Send<T>(Api<T> api)
	{
		Error error = null;
		T result = default(T);
		api.Request((e, r) => { error = e; result = r; });
		Assert.True(Host.RunUntil(() => error != null, 300));
		Assert.False(error.hasError, error.message);
		return result;
	}

	// A1: a server started again on the record file knows the user by the session the game keeps, with its ruby.
	[Fact]
	public void TheServerRecordOutlastsARestart()
	{
		int gold = Send(new AddGold { itemCount = 7 });
		string copy = Path.Combine(m_island.Folder, "server-again.dat");
		File.Copy(Path.Combine(m_island.Folder, "server.dat"), copy, true);
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		var again = new GameServer(port, copy);
		again.Start();
		var credentials = Credentials.Instance;
		string host = credentials.apiHost;
		credentials.apiHost = credentials.toolHost = "127.0.0.1:" + port;
		try
		{
			Assert.Equal(PlayerController.GetUserId(), Send(new Login()).user.id);
			Assert.Equal(gold, Send(new AddGold { itemCount = 0 }));
		}
		finally
		{
			credentials.apiHost = credentials.toolHost = host;
			again.Stop();
		}
	}
}
