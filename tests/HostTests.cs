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

/// <summary>The shared parts every job rests on: the server record across restarts, the HUD and a dialog pressed through the game's input.</summary>
[Collection("Island")]
public class HostTests
{
	readonly IslandFixture m_island;
	readonly int m_exceptions = Host.Exceptions;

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

	// The HUD's present box button opens the box through ButtonManager and UIController.Open; its accept-all button,
	// pressed over the dialog, takes the server's present into the items; the close buttons close both dialogs.
	[Fact]
	public void TheHudOpensThePresentBoxAndItsButtonTakesThePresent()
	{
		int ax = PlayerController.GetItemCount(ItemList.AX);
		Send(new GetPresent { itemId = (int)ItemList.AX, itemCount = 2 });
		Host.Press(GameObject.Find("UI/DefaultUI/PresentBox").transform);
		var box = UIController.GetDialog<PresentBoxDialog>("DialogPresentBox");
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == box, 300), "in front: " + Singleton<DialogManager>.I.ForefrontPanel + " lock " + UIController.sInstance.IsLockDialog + " moving " + TouchController.IsMovingMode() + " touch " + TouchController.m_TouchableFlag);
		Assert.True(Host.RunUntil(() => box.m_PresentList != null && box.GetState() == PanelState.OPENED, 300), "not open");
		Host.Press(box.transform.Find("AcceptMultiple"));
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(ItemList.AX) == ax + 2, 300), "AX " + PlayerController.GetItemCount(ItemList.AX) + " " + ax);
		// What was taken shows over the box; each closes by its close button.
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel is PresentGetDialog, 300));
		for (var front = Singleton<DialogManager>.I.ForefrontPanel; front != null; front = Singleton<DialogManager>.I.ForefrontPanel)
		{
			Assert.True(Host.RunUntil(() => front.GetState() == PanelState.OPENED, 300));
			Host.Press(front.transform.Find("CloseButton"));
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel != front, 300), front.name);
		}
		Assert.False(box.gameObject.activeSelf);
		Assert.Equal(m_exceptions, Host.Exceptions);
	}
}
