// The start: what the boot scene held, built in code.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Drarivan;
using Drarivan.Networking;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	// ---- Boot
	static void BuildBoot()
	{
		// What lasts across scenes: the server client, the sprite animation driver and the EL_Singletons.
		var lasting = new GameObject("Network");
		Object.DontDestroyOnLoad(lasting);
		var credentials = lasting.AddComponent<Credentials>();
		string host = "127.0.0.1:" + s_Server.port;
		credentials.scheme = "http";
		credentials.apiHost = credentials.toolHost = credentials.assetHost = credentials.webHost = host;
		credentials.hostType = Credentials.HostType.LOCAL;
		lasting.AddComponent<HTTP>();
		lasting.AddComponent<HTTPRequest2>();
		lasting.AddComponent<CookieManager>();
		lasting.AddComponent<ApiRequester>();
		Object.DontDestroyOnLoad(Add<UpdateManager>("UpdateManager").gameObject);
		// The string table from Data/strings*.tsv: each key the code asks for, its text the key in every language.
		// It reads its table when it wakes, so the object wakes once the table is set.
		var strings = new GameObject("GameString");
		strings.SetActive(false);
		strings.AddComponent<GameString>().Strings = DataRows("strings").Select(r =>
		{
			var local = new GameString.LocalStrings { ID = r["key"] };
			for (int i = 0; i < local.Strings.Length; i++) local.Strings[i] = r["key"];
			r.Remove("key");
			return Fill(local, r);
		}).ToArray();
		strings.SetActive(true);
		foreach (var t in new[] { typeof(SoundManager), typeof(FunctionController), typeof(ServerParameterController),
			typeof(TutorialSkipController), typeof(ServerParamManager), typeof(EventController) })
			Wire(new GameObject(t.Name).AddComponent(t));
		foreach (var t in new[] { typeof(GameService), typeof(LocationManager), typeof(NativeReceiver), typeof(ShopReceiver) })
			Object.DontDestroyOnLoad(new GameObject(t.Name).AddComponent(t).gameObject);
		Add<WebRequest>("WebRequest");
		Add<DialogManager>("DialogManager");
		Add<ResourceManager>("ResourceManager");
		Add<TextureDownloader>("TextureDownloader");

		var titleCamera = Add<Camera>("TitleCamera");
		// In front of the dialogs, which the dialog manager brings forward to z -600 and nearer. The title and its dialogs stand
		// where the island's UI will.
		titleCamera.transform.position = UI_PLACE + new Vector3(0f, 0f, -1000f);
		titleCamera.gameObject.AddComponent<TitleCamera>();
		// The title and the dialogs over it count in the UI's pixels, as the island's UI camera does.
		titleCamera.gameObject.AddComponent<CameraSizeSwitch>();

		var title = Add<Title>("Title");
		title.transform.position = UI_PLACE;
		Set(title, "shootingStart", Add<ShootingStarManager>("ShootingStar", title.transform));
		Wire(title);
		Button("Start", title.transform, new Vector3(0f, -200f, 0f), title.gameObject);
		// Its other buttons: the opening movie, the settings, the friend's invitation, the cache clear and the energy saving.
		var titleButtons = new[] { "PlayMovie", "Config", "Friend", "CacheClear", "Saving" };
		for (int i = 0; i < titleButtons.Length; i++)
			Button(titleButtons[i], title.transform, new Vector3(i * 150f - 300f, -350f, 0f), title.gameObject);
		// The boot scene's UI root, where the dialogs opened over the agreement and the title go, with the parts of the common
		// UI the dialog manager finds there and the dimmed background it lays behind an opening dialog; it goes as the game
		// starts, before the island's own.
		var bootUI = At(title.transform, "UI");
		foreach (var part in new[] { "Ruby", "Money", "CatCoin", "EventCurrency", "UIUpgradeEvent" })
			At(bootUI.transform, "DefaultUI/" + part);
		Wire(Add<BackGroundAnimation>("DialogBackGround", bootUI.transform));
		bootUI.AddComponent<Animation>();
		Set(title, "fallObjectsWhenGameStart", new[] { new Title.FallObjectInfo { obj = bootUI, clip = new AnimationClip(), hideDisplay = true } });

		var agreement = Add<AgreementDialog>("DialogAgreement");
		agreement.transform.position = UI_PLACE;
		agreement.AgreeButtonBoxCollider = Button("AgreeButton", agreement.transform, new Vector3(200f, 0f, 0f), agreement.gameObject);
		agreement.AgreeButton = agreement.AgreeButtonBoxCollider.gameObject.AddComponent<exSpriteBorder>();
		Button("CheckBox", agreement.transform, new Vector3(-200f, 0f, 0f), agreement.gameObject);
		agreement.gameObject.AddComponent<Animation>();
		Wire(agreement);

		var boot = Add<BootController>("BootController");
		Set(boot, "m_Title", title);
		boot.m_AgreementDialog = agreement;
		boot.openingCamera = titleCamera;
		Set(boot, "titleCamera", titleCamera);
		boot.m_opening = Add<Opening>("Opening");
		boot.Opening = boot.m_opening.gameObject;
		Wire(boot);
		BuildBootStart();
		BuildBootBuild();
		BuildBootFarm();
		BuildBootOrders();
		BuildBootFishing();
		BuildBootEvents();
		BuildBootFriends();
		BuildBootDebug();
	}
}
