using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;
using Login = Drarivan.Models.Apis.Login;

/// <summary>The start area's tests on the shared island: account, settings, save, login bonus, presents, serial codes and resource loads.</summary>
[Collection("Island")]
public class StartTests
{
	readonly IslandFixture m_island;
	readonly int m_exceptions = Host.Exceptions;

	public StartTests(IslandFixture island)
	{
		m_island = island;
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
	}

	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	// An api call through the game's client, answered within 300 frames.
	internal static T Send<T>(Api<T> api)
	{
		Error error = null;
		T result = default(T);
		api.Request((e, r) => { error = e; result = r; });
		Assert.True(Host.RunUntil(() => error != null, 300), "no answer from " + api.GetURL() + " (requests in flight: " + ApiRequester.Instance.isWorking + ")" + IslandFixture.Log);
		Assert.False(error.hasError);
		return result;
	}

	// A button of an open dialog, pressed.
	internal static void Press(string dialog, string path)
	{
		var button = UIController._GetDialog(dialog).transform.Find(path);
		Assert.True(button != null && button.gameObject.activeInHierarchy, dialog + "/" + path + IslandFixture.Log);
		Host.Press(button);
	}

	// A text field of a dialog pressed and the text typed on the keyboard that opens.
	internal static void Type(string dialog, string path, string text)
	{
		EngineLoop.FeedKeyboard(text);
		Press(dialog, path);
		Host.RunFrames(2);
	}

	static bool Open(string dialog) { var go = UIController._GetDialog(dialog); return go != null && go.activeSelf; }

	// Waits until a dialog is in front and shows the part at path.
	internal static void Shown(string dialog, string path)
	{
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == dialog
			&& UIController._GetDialog(dialog).GetComponent<DialogBase>().GetState() == PanelState.OPENED
			&& UIController._GetDialog(dialog).transform.Find(path).gameObject.activeInHierarchy, 300), dialog + "/" + path + " front " + Singleton<DialogManager>.I.ForefrontPanel
			+ " open " + Open(dialog) + " part " + UIController._GetDialog(dialog).transform.Find(path).gameObject.activeSelf + IslandFixture.Log);
		// Its open animation ends (the part stands still where it shows); then it takes presses.
		var part = UIController._GetDialog(dialog).transform.Find(path);
		Vector3 at = Vector3.zero, size = Vector3.zero;
		Assert.True(Host.RunUntil(() => { bool still = part.position == at && part.lossyScale == size; at = part.position; size = part.lossyScale; return still; }, 120), dialog + "/" + path + " moves" + IslandFixture.Log);
		Host.RunFrames(3);
	}

	// Waits until no dialog is in front and the island takes touches.
	static void Idle()
	{
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, 300), "in front: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
	}

	static AdvancedModel Status()
	{
		AdvancedModel status = null;
		WebRequest.sInstance.GetAdvancedStatus(s => status = s);
		Assert.True(Host.RunUntil(() => status != null, 300));
		return status;
	}

	static PresentListModel Presents()
	{
		PresentListModel list = null;
		WebRequest.sInstance.GetPresentList(r => list = r);
		Assert.True(Host.RunUntil(() => list != null, 300));
		return list;
	}

	static bool Closing(string dialog) { return UIController._GetDialog(dialog).GetComponent<DialogBase>().GetState() >= PanelState.START_CLOSE; }

	// A dialog closed with its close button, once it is in front.
	internal static void Close(string dialog)
	{
		Shown(dialog, "CloseButton");
		// Pressed again while a dialog still grows into place, not once it closes (a press then reaches the one behind).
		for (int i = 0; i < 10 && Open(dialog) && !Closing(dialog); i++)
		{
			Press(dialog, "CloseButton");
			Host.RunUntil(() => !Open(dialog), 30);
		}
		Assert.True(Host.RunUntil(() => !Open(dialog), 300), dialog);
	}

	// The error dialog that a refusal opens, if any, closed with its OK button.
	internal static void CloseError()
	{
		var front = Singleton<DialogManager>.I.ForefrontPanel;
		if (front == null || front.name != "DialogNetworkError") return;
		Shown("DialogNetworkError", "OKButton");
		Press("DialogNetworkError", "OKButton");
		Assert.True(Host.RunUntil(() => !Open("DialogNetworkError"), 300));
	}

	// ---- boot and start
	[Fact]
	public void TheBootReachesTheIslandWithAnAccountOnTheServerAndTheServerParameters()
	{
		Assert.True(m_island.BootExceptions == 0, IslandFixture.Log);
		Assert.True(Host.OnIsland);
		Assert.True(PlayerController.GetUserId() > 0);
		Assert.Equal(PlayerController.GetUserId(), Send(new Login()).user.id);
		Assert.True(ServerParameterLoadState.m_HasServerParamLoaded && ServerParameterLoadState.m_IsServerRequestSuccess);
		Assert.True(FunctionCheckState.m_HasServerParamLoaded && FunctionCheckState.m_IsServerRequestSuccess);
		Assert.True(TutorialSkipController.I.m_HasServerParamLoaded && TutorialSkipController.I.m_IsServerRequestSuccess);
	}

	// The settings, as the player opens them: the HUD shutter's grip tapped (unless the shutter stands open), the shutter
	// slides open until its Config button shows and stands still, that button pressed.
	internal static void OpenConfig()
	{
		Idle();
		var shutter = GameObject.Find("UI").transform.Find("Shutter/ShutterParent");
		Func<bool> shown = () => { float x = UICamera.Get().WorldToScreenPoint(shutter.Find("Config").position).x; return x >= 0f && x <= Screen.width; };
		if (!shown()) Host.Press(shutter.Find("Grip"));
		float last = float.NaN;
		Assert.True(Host.RunUntil(() => { bool still = shutter.localPosition.x == last; last = shutter.localPosition.x; return still && shown(); }, 120), "shutter at " + last + IslandFixture.Log);
		Host.Press(shutter.Find("Config"));
	}

	// The settings' account page: an e-mail account entered with its password, the second secret question and its answer.
	internal static void MakeAccount(string mail, string password, string answer)
	{
		OpenConfig();
		Shown("DialogConfig", "TopGroup/AdvancedButton");
		Press("DialogConfig", "TopGroup/AdvancedButton");
		Shown("DialogAdvanced", "First");
		Press("DialogAdvanced", "First/NyankoEntryButton");
		Type("DialogAdvanced", "NyankoEntry/MailInputButton", mail);
		Type("DialogAdvanced", "NyankoEntry/PassWordInputButton", password);
		Type("DialogAdvanced", "NyankoEntry/RePassWordInputButton", password);
		Press("DialogAdvanced", "NyankoEntry/QuestionButton");
		Press("DialogAdvanced", "NyankoEntry/Questions/Question2");
		Type("DialogAdvanced", "NyankoEntry/QuestionAnswerInputButton", answer);
		Press("DialogAdvanced", "NyankoEntry/EntryButton");
		// The entry succeeds: the game marks the device as having an account.
		Assert.True(Host.RunUntil(() => PlayerPrefs.GetInt("Advanced", 0) == 1, 300), IslandFixture.Log);
		// Its message, closed with its button.
		Close("DialogOk");
		Close("DialogAdvanced");
	}

	// ---- account: settings → account → entry; the account's password changed
	[Fact]
	public void AnAccountMadeInTheSettingsIsKeptByTheServerAndItsPasswordChanges()
	{
		MakeAccount("tama@example.com", "nyanko12", "mike");
		var status = Status();
		Assert.False(status.isNotOpen);
		Assert.Equal(PlayerController.GetUserId(), status.guestUser.userId);
		Assert.Equal("tama@example.com", status.account.email);
		Assert.Equal(1, status.account.secretQuestionType);

		// The registered page: a wrong current password is refused, the right one changes it.
		foreach (var current in new[] { "wrong123", "nyanko12" })
		{
			Shown("DialogConfig", "TopGroup/AdvancedButton");
			Press("DialogConfig", "TopGroup/AdvancedButton");
			Shown("DialogAdvanced", "NyankoRegistered");
			Press("DialogAdvanced", "NyankoRegistered/ChangePasswordButton");
			Type("DialogAdvanced", "ChangePassword/OldPassWordInputButton", current);
			Type("DialogAdvanced", "ChangePassword/NewPassWordInputButton", "kuroneko3");
			Type("DialogAdvanced", "ChangePassword/ChangePasswordRePassWordInputButton", "kuroneko3");
			Press("DialogAdvanced", "ChangePassword/RegistrerPassWordButton");
			// (read once the server has answered the change: its refusal's error or its message shows)
			Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel != null && (Singleton<DialogManager>.I.ForefrontPanel.name == "DialogNetworkError" || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogOk"), 300);
			Assert.Equal(current == "wrong123" ? "nyanko12" : "kuroneko3", Status().account.password);
			// The refusal's error, or the change's message.
			CloseError();
			if (current != "wrong123") Close("DialogOk");
			Close("DialogAdvanced");
		}
		// The registered page's secret-question button opens the change page, and makes no new account.
		Shown("DialogConfig", "TopGroup/AdvancedButton");
		Press("DialogConfig", "TopGroup/AdvancedButton");
		Shown("DialogAdvanced", "NyankoRegistered");
		Press("DialogAdvanced", "NyankoRegistered/ChangeSecretQuestionButton");
		Shown("DialogAdvanced", "ChangePassword");
		Assert.Equal("kuroneko3", Status().account.password);
		Close("DialogAdvanced");
		Close("DialogConfig");
		NoExceptions();
	}

	// ---- account: a sign-in the server refuses (an unknown address) tells its caller it failed
	[Fact]
	public void ASignInTheServerRefusesTellsItsCallerItFailed()
	{
		bool failed = false, signedIn = false;
		GameController.AuthAdvancedAccount("nobody@example.com", "wrong123", () => signedIn = true, () => failed = true);
		Assert.True(Host.RunUntil(() => failed, 300), IslandFixture.Log);
		Assert.False(signedIn);
		CloseError();
		NoExceptions();
	}

	// ---- loads: a queued load cancelled before it starts ends at its time-out (30 s a command) with no resources
	[Fact]
	public void ALoadWhoseCommandIsCancelledEndsAtItsTimeOut()
	{
		bool ended = false;
		Dictionary<string, ResourceHolder> got = new Dictionary<string, ResourceHolder>();
		var command = new LoadCommand("test/cancelled", DynamicAtlas.ResourceLoader.PRIORITY.LOW, 0);
		Singleton<ResourceManager>.I.Load(new List<LoadCommand> { command }, r => { got = r; ended = true; });
		Assert.True(Singleton<ResourceManager>.I.CancelLoad(command.Path));
		Assert.True(Host.RunUntil(() => ended, 1000), IslandFixture.Log);
		Assert.Null(got);
		NoExceptions();
	}

	// ---- settings: the push switch hands the device's token and choice to the server; Help shows its page in the web view
	[Fact]
	public void ThePushSwitchReachesTheServerAndHelpOpensItsPageInTheWebView()
	{
		int level = PlayerController.GetLevel();
		// Push is offered from its level on.
		PlayerController.SetLevel(PlayerController.UNLOCK_NOTIFY_LEVEL);
		OpenConfig();
		foreach (bool on in new[] { !PrefsAccessor.GetUsePush(), PrefsAccessor.GetUsePush() })
		{
			Shown("DialogConfig", "TopGroup/PushButton");
			Press("DialogConfig", "TopGroup/PushButton");
			for (int i = 0; i < 10 && Send(new Login()).user.setting.useNotify != on; i++) Host.RunFrames(10);
			Assert.Equal(on, Send(new Login()).user.setting.useNotify);
		}
		Press("DialogConfig", "TopGroup/HelpButton");
		Shown("DialogWebView", "CloseButton");
		var page = UIController.GetDialog<WebViewDialog>("DialogWebView").m_WebViewObject;
		Assert.True(page.visibility);
		Assert.EndsWith("/help/inquiry", page.url);
		Close("DialogWebView");
		Close("DialogConfig");
		PlayerController.SetLevel(level);
		NoExceptions();
	}

	// ---- going to the background saves and backs up to the server (the reload from it: StartTestsOnTheirOwnStarts)
	[Fact]
	public void GoingToTheBackgroundBacksTheSaveUpToTheServer()
	{
		long money = PlayerController.GetMoney();
		PlayerController.SetMoney(1234);
		EngineLoop.Pause(true);
		Host.RunFrames(30);
		EngineLoop.Pause(false);
		var backup = Send(new GetBackup { userId = PlayerController.GetUserId() });
		Assert.Contains("\"money\":1234", backup.common);
		Host.RunFrames(60);
		CloseLoginBonus();
		PlayerController.SetMoney(money);
		NoExceptions();
	}

	// A backup asked for with a completion callback hears that the server kept it.
	[Fact]
	public void ABackupTellsItsCallerWhenTheServerHasIt()
	{
		bool? kept = null;
		SaveDataManager.Backup(SaveDataManager.GetAllSaveData(), ok => kept = ok);
		Assert.True(Host.RunUntil(() => kept != null, 300), "no answer to the backup" + IslandFixture.Log);
		Assert.True(kept.Value);
		NoExceptions();
	}

	// The login bonus dialog that a resume may have opened, closed as the player closes it.
	static void CloseLoginBonus()
	{
		if (Open("DialogLoginBonus")) Close("DialogLoginBonus");
	}

	// ---- login bonus: the first login of a new day grants that day's row, once; then the news
	[Fact]
	public void TheLoginBonusOfANewDayIsGrantedOnceAndThenTheNewsOpen()
	{
		// The server's calendar comes to the day the first news item not read yet is published.
		Host.Server.clock = Host.Server.news.Where(n => n.id > PlayerController.GetLatestNewsId()).Min(n => n.date) - DateTime.Now.Date;
		Assert.True(Host.Server.latestNewsId > PlayerController.GetLatestNewsId());
		long money = PlayerController.GetMoney();
		int ruby = PlayerController.GetRuby();
		int presents = Presents().list.Count;
		PlayerController.SetLevel(2);
		// The bonus waits while a tutorial's speech holds the touch: the player's back key closes each bubble.
		for (int i = 0; i < 40 && !TouchController.m_TouchableFlag; i++)
		{
			EngineLoop.FeedKey(KeyCode.Escape, true);
			Host.RunFrames(1);
			EngineLoop.FeedKey(KeyCode.Escape, false);
			Host.RunFrames(5);
		}
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Assert.True(Host.RunUntil(() => Open("DialogLoginBonus"), 300), "front " + Singleton<DialogManager>.I.ForefrontPanel + " touch " + TouchController.m_TouchableFlag + IslandFixture.Log);
		var bonus = UIController._GetDialog("DialogLoginBonus").GetComponent<LoginBonusDialog>().m_LoginBonusModel;
		Assert.True(bonus.isAdd && bonus.mark >= 1);
		// Ruby is granted at once, the other rows come as a present.
		if (bonus.addItem.id == (int)LoginBonusDialog.ItemType.RUBYID) Assert.Equal(ruby + bonus.addItem.count, PlayerController.GetRuby());
		else Assert.Equal(presents + 1, Presents().list.Count);
		// Today's item pops up at full size; a press on the star closes it.
		var popup = UIController._GetDialog("DialogLoginBonus").GetComponent<LoginBonusDialog>().m_ItemDetailPopup.transform;
		Assert.True(Host.RunUntil(() => popup.localScale == Vector3.one, 300), "popup " + popup.localScale);
		Press("DialogLoginBonus", "Star");
		Assert.True(Host.RunUntil(() => popup.localScale == new Vector3(0f, 0f, 1f), 30), "popup " + popup.localScale);
		CloseLoginBonus();
		Assert.False(Open("DialogLoginBonus"));
		Assert.True(Host.RunUntil(() => Open("DialogNews"), 60));
		Assert.Equal(Host.Server.latestNewsId, PlayerController.GetLatestNewsId());
		Close("DialogNews");

		// The same day again: nothing more.
		int after = Presents().list.Count;
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Host.RunFrames(60);
		Assert.False(Open("DialogLoginBonus"));
		Assert.Equal(after, Presents().list.Count);
		PlayerController.SetMoney(money);
		NoExceptions();
	}

	// A serial code typed in the settings' serial dialog and sent; its refusal or the dialog closed after.
	static void EnterSerial(string code)
	{
		Shown("DialogConfig", "TopGroup/SerialButton");
		Press("DialogConfig", "TopGroup/SerialButton");
		Shown("DialogSerialInput", "SendButton");
		Type("DialogSerialInput", "SerialInputButton", code);
		Press("DialogSerialInput", "SendButton");
		Host.RunFrames(30);
		CloseError();
		if (Open("DialogSerialInput")) Close("DialogSerialInput");
	}

	// ---- serial code: settings → serial → code; a wrong code and a used one are refused
	[Fact]
	public void ASerialCodeFromTheSettingsPutsItsPresentInTheBoxOnce()
	{
		int presents = Presents().list.Count;
		OpenConfig();
		foreach (var code in new[] { "NOT-A-CODE", "CAT-0002", "CAT-0002" })
			EnterSerial(code);
		var list = Presents().list;
		Assert.True(presents + 1 == list.Count, IslandFixture.Log);
		Assert.Equal(((int)ItemList.PICKAX).ToString(), list.Last().nm);
		Close("DialogConfig");
		NoExceptions();
	}

	// ---- presents: one taken from its slot, the rest with accept-all; coins, cat coins, ruby, items and a decoration
	[Fact]
	public void PresentsAreAcceptedFromTheirSlotAndAllAtOnceAndEachKindIsCredited()
	{
		// The presents a serial code grants, entered in the settings.
		OpenConfig();
		EnterSerial("CAT-0001");
		Close("DialogConfig");
		var held = Presents().list;
		Assert.Contains(held, p => p.type == "catcoin");
		Func<string, string, int> sum = (type, nm) => held.Where(p => p.type == type && (nm == null || p.nm == nm)).Sum(p => int.Parse(p.count));
		long money = PlayerController.GetMoney() + sum("money", null);
		int catCoin = PlayerController.GetCatCoin() + sum("catcoin", null), ruby = PlayerController.GetRuby() + sum("gold", null);
		int ax = PlayerController.GetItemCount(ItemList.AX) + sum("product", ((int)ItemList.AX).ToString());
		int boxed = PlayerController.GetCountInBox(ItemList.BLUEBENCH) + sum("product", ((int)ItemList.BLUEBENCH).ToString());
		// The HUD's present box button, once the island takes touches.
		Idle();
		Host.Press(GameObject.Find("UI").transform.Find("DefaultUI/PresentBox"));
		Shown("DialogPresentBox", "AcceptMultiple");
		var first = UIController._GetDialog("DialogPresentBox").transform.Find("Present1").GetComponent<PresentDetail>().m_PresentDetail;
		Press("DialogPresentBox", "Present1");
		Assert.True(Host.RunUntil(() => Open("DialogPresentGet"), 300), IslandFixture.Log);
		Assert.DoesNotContain(Presents().list, p => p.id == first.id);
		Close("DialogPresentGet");
		Shown("DialogPresentBox", "AcceptMultiple");
		Press("DialogPresentBox", "AcceptMultiple");
		Assert.True(Host.RunUntil(() => Open("DialogPresentGet"), 300), IslandFixture.Log);
		Assert.Equal(money, PlayerController.GetMoney());
		Assert.Equal(catCoin, PlayerController.GetCatCoin());
		Assert.Equal(ruby, PlayerController.GetRuby());
		Assert.Equal(ax, PlayerController.GetItemCount(ItemList.AX));
		Assert.Equal(boxed, PlayerController.GetCountInBox(ItemList.BLUEBENCH));
		Close("DialogPresentGet");
		Close("DialogPresentBox");
		NoExceptions();
	}
}

/// <summary>
/// Starts of their own, one data folder after another: a second start, a start on a broken save, another device
/// taking the account over at its first start, and a start whose save and backups are all broken.
/// </summary>
public class StartTestsOnTheirOwnStarts
{
	static string NewFolder() { return Path.Combine(Path.GetTempPath(), "StartTestsOnTheirOwnStarts-" + Guid.NewGuid().ToString("N")); }

	static void Boot(string folder)
	{
		foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
		EngineLoop.LogOutput = null;
		Host.Boot(folder);
	}

	// The start's end, with no exception logged since it booted.
	static void Stop()
	{
		int exceptions = Host.Exceptions;
		Host.Shutdown();
		Assert.Equal(0, exceptions);
	}

	static void Break(string folder, Func<string, bool> which)
	{
		foreach (var file in Directory.GetFiles(Path.Combine(folder, "persistent"), "*.dat").Where(which))
			File.WriteAllText(file, "size[6]broken");
	}

	// Pressed until done, as the player presses again a button that took no press yet.
	static void PressUntil(Transform button, Func<bool> done)
	{
		for (int i = 0; i < 30 && !done(); i++)
		{
			Host.Press(button);
			Host.RunUntil(done, 10);
		}
		Assert.True(done(), button.name + IslandFixture.Log);
	}

	// ---- The title: the player reads the agreement's terms and agrees, then opens the settings and the energy saving from
	// the title's buttons; the start's login bonus, asked as the title opens, finds the server down: the island shows the
	// no-connection notice, whose OK lets the held tutorial go on; on the island the same settings and web view take presses
	[Fact]
	public void TheTitlesSettingsAndEnergySavingOpenOverTheTitleAndKeepTheirSwitches()
	{
		Func<string, bool> open = d => UIController._GetDialog(d) != null && UIController._GetDialog(d).activeSelf;
		Host.PlayBoot = false;
		try
		{
			Boot(NewFolder());
			Func<AgreementDialog> agreement = () => UnityEngine.Object.FindObjectOfType<AgreementDialog>();
			// Shown, unticked.
			Assert.True(Host.RunUntil(() => agreement() != null && agreement().gameObject.activeInHierarchy && !agreement().CheckIcon.activeSelf, 600), IslandFixture.Log);
			// The terms link: the terms page in the web view.
			PressUntil(agreement().transform.Find("AgreementTextButton"), () => open("DialogWebView"));
			StartTests.Shown("DialogWebView", "CloseButton");
			var page = UIController.GetDialog<WebViewDialog>("DialogWebView").m_WebViewObject;
			Assert.True(page.visibility);
			Assert.EndsWith("/help/terms", page.url);
			StartTests.Close("DialogWebView");
			PressUntil(agreement().transform.Find("CheckBox"), () => agreement().CheckIcon.activeSelf);
			Host.Press(agreement().transform.Find("AgreeButton"));
			Assert.True(Host.RunUntil(() => WebRequest.sInstance.m_CreateFlag, 300), "agreed" + IslandFixture.Log);
			// The server stops answering until the login bonus's request has gone unanswered (its connecting mark set, then
			// cleared by its failure).
			Host.Server.Stop();
			Assert.True(Host.RunUntil(() => !WebRequest.sInstance.m_VisibleConnectingPanel, 300), "login bonus asked" + IslandFixture.Log);
			Assert.True(Host.RunUntil(() => WebRequest.sInstance.m_VisibleConnectingPanel, 300), "login bonus failed" + IslandFixture.Log);
			Host.Server.Start();
			var title = Title.sInstance.transform;
			bool se = PrefsAccessor.GetUseSE(), sound = PrefsAccessor.GetSavingSound();
			PressUntil(title.Find("Config"), () => open("DialogConfig"));
			StartTests.Shown("DialogConfig", "TopGroup/SEButton");
			StartTests.Press("DialogConfig", "TopGroup/SEButton");
			Assert.Equal(!se, PrefsAccessor.GetUseSE());
			StartTests.Close("DialogConfig");
			PressUntil(title.Find("Saving"), () => open("DialogSaving"));
			StartTests.Shown("DialogSaving", "SoundButton");
			StartTests.Press("DialogSaving", "SoundButton");
			Assert.Equal(!sound, PrefsAccessor.GetSavingSound());
			StartTests.Close("DialogSaving");
		}
		finally { Host.PlayBoot = true; }
		// Then Start, and the island, where the no-connection notice shows; its OK closes it.
		Assert.True(Host.RunUntil(() => Host.OnIsland, 1500), IslandFixture.Log);
		Assert.True(Host.RunUntil(() => open("DialogNetworkNoConnection"), 300), IslandFixture.Log);
		Assert.True(TutorialLine.StopTutorialByNews);
		StartTests.Shown("DialogNetworkNoConnection", "OKButton");
		StartTests.Press("DialogNetworkNoConnection", "OKButton");
		Assert.True(Host.RunUntil(() => !open("DialogNetworkNoConnection"), 300), IslandFixture.Log);
		Assert.False(TutorialLine.StopTutorialByNews);
		// The settings and the web view, made over the title, stand on the island's screen: its Config's Help and close buttons.
		IslandFixture.PassTutorial();
		StartTests.OpenConfig();
		StartTests.Press("DialogConfig", "TopGroup/HelpButton");
		StartTests.Close("DialogWebView");
		StartTests.Close("DialogConfig");
		Stop();
	}

	[Fact]
	public void ASecondStartLogsInToTheSameUserOnABrokenSaveAndAnotherDeviceTakesTheAccountOver()
	{
		string first = NewFolder();
		Boot(first);
		Assert.True(Host.RunUntil(() => Host.OnIsland, 1500), IslandFixture.Log);
		int user = PlayerController.GetUserId();
		PlayerController.SetMoney(4321);
		IslandFixture.PassTutorial();
		StartTests.MakeAccount("hachi@example.com", "shiro123", "tora");
		StartTests.Close("DialogConfig");
		StartTests.Send(new AddGold { itemCount = 25 });
		// (The shop's NEW badge shows from level 10.)
		PlayerController.SetLevel(10);
		EngineLoop.Pause(true);
		Host.RunFrames(30);
		Stop();

		// Second start on a broken save: the same user, the server's ruby, the save repaired from its local backup.
		File.WriteAllText(Path.Combine(first, "persistent", Path.GetFileName(SaveDataManager.ToolGetCommonDataPath())), "size[6]broken");
		Boot(first);
		Assert.True(Host.RunUntil(() => Host.OnIsland && PlayerController.GetRuby() == 25, 1500), IslandFixture.Log);
		Assert.Equal(user, PlayerController.GetUserId());
		Assert.Equal(4321, PlayerController.GetMoney());
		// The server's badge version is newer than the save's: the HUD's shop shows its NEW badge; the shop's open clears it.
		var badges = UIController.sInstance.m_ShopBadges;
		Assert.True(Host.RunUntil(() => badges[(int)UIController.BadgeType.NEW].badge.gameObject.activeSelf, 300), IslandFixture.Log);
		OrdersTests.PressFor<ShopDialog>(GameObject.Find("UI/DefaultUI/SHOP").transform, "DialogSHOP");
		Assert.DoesNotContain(badges, b => b.badge.gameObject.activeSelf);
		Assert.False(ServerParamManager.I.IsNewBadge());
		StartTests.Close("DialogSHOP");
		Stop();

		// Another device on the same server: the agreement's transfer button, a wrong password, then the right one.
		string other = NewFolder();
		Directory.CreateDirectory(other);
		File.Copy(Path.Combine(first, "server.dat"), Path.Combine(other, "server.dat"));
		Host.PlayBoot = false;
		try
		{
			Boot(other);
			Func<Transform> transfer = () => UnityEngine.Object.FindObjectOfType<AgreementDialog>()?.transform.Find("AdvancedButton");
			Assert.True(Host.RunUntil(() => transfer() != null && transfer().gameObject.activeInHierarchy, 600));
			Host.Press(transfer());
			Assert.True(Host.RunUntil(() => UIController._GetDialog("DialogModelChange") != null && UIController._GetDialog("DialogModelChange").activeSelf, 60));
			foreach (var password in new[] { "kuro1234", "shiro123" })
			{
				StartTests.Type("DialogModelChange", "Mail/MailInputButton", "hachi@example.com");
				StartTests.Type("DialogModelChange", "Mail/PassWordInputButton", password);
				StartTests.Press("DialogModelChange", "Mail/LoginButton");
				Host.RunFrames(60);
				Assert.Equal(password == "shiro123", WebRequest.sInstance.m_CreateFlag);
				if (password == "shiro123") continue;
				// The refusal's notice over the agreement, closed with its OK button.
				Assert.Equal("DialogNetworkError", Singleton<DialogManager>.I.ForefrontPanel?.name);
				StartTests.CloseError();
			}
		}
		finally { Host.PlayBoot = true; }
		Assert.True(Host.RunUntil(() => Host.OnIsland, 1500), IslandFixture.Log);
		Assert.Equal(user, PlayerController.GetUserId());
		Assert.Equal(4321, PlayerController.GetMoney());
		Stop();

		// The save and every local backup broken: the start gives up.
		Break(first, f => true);
		Boot(first);
		Assert.True(Host.RunUntil(() => EngineLoop.QuitRequested, 600));
		Assert.False(Host.OnIsland);
		Stop();
	}
}
