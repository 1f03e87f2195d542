// The start, area Fishing: what the island scene held for the fishing point, the fishery harbour and the explorer cave, their dialogs and their tables.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	const int FISHING_BUTTONS = 4;
	const int EXPLORER_HAUL_MAX = 12;

	static partial void RegisterFishing()
	{
		// The haul of a dig: one icon, count and count base a place.
		Dialog<ExplorerItemDialog>("DialogExplorerItem", d =>
		{
			d.m_ItemSprites = new List<ItemIconSprite>();
			d.m_ItemCountFonts = new List<TextMeshHelper>();
			d.m_ItemCountBgs = new List<exSpriteBorder>();
			for (int i = 0; i < EXPLORER_HAUL_MAX; i++)
			{
				var item = At(d.transform, "Items/Item_" + i);
				d.m_ItemSprites.Add(Icon(item));
				var bg = At(item.transform, "CountBg").AddComponent<exSpriteBorder>();
				d.m_ItemCountBgs.Add(bg);
				d.m_ItemCountFonts.Add(Text(At(bg.transform, "Count")));
			}
			var special = At(d.transform, "SpecialPresentParent");
			d.m_SpecialPresentSprite = Icon(At(special.transform, "Item"));
			d.m_SpecialPresentCountBg = At(special.transform, "CountBg").AddComponent<exSpriteBorder>();
			d.m_SpecialPresentCountFont = Text(At(special.transform, "CountBg/Count"));
			d.m_CloseButton = d.transform.Find("CloseButton").GetComponent<BoxCollider>();
			// The open clip's event lets the close button work.
			OnClipEnd(d.gameObject, "OpenExplorerItemDialog", false, "FinishEffects");
		}, "CloseButton");
		// The rod box's dialog: the rods a page, the chosen rod's info with its equip and repair buttons and, while it is
		// repaired, its time meter with the button that finishes the repair for rubies.
		Dialog<FishingRodDialog>("FishingRodPopUp", d =>
		{
			AddChildren(d.transform, "Info:A Info/Name:T Info/Status Info/BrokenText Info/TimeMeter/MeterBtm/MeterMid:B Info/TimeMeter/MeterBtm/Count:T",
				"Info/TimeMeter/ShortTimeBtn/RubyBase/Number:T Info/Count/CounterFont:T Info/RepairTime/CounterFont:T Menu:A");
			// The menu's open clip, which the dialog rewinds before it plays it.
			d.transform.Find("Menu").GetComponent<Animation>().clip = new AnimationClip { name = "OpenPopUp" };
			Wire(d.transform.Find("Info/Status").gameObject.AddComponent<RodStatus>());
			// The chosen rod's info opens to its full size and, once no rod is chosen, closes to nothing.
			OnClipEnd(d.transform.Find("Info").gameObject, "OpenDialog", true, null);
			OnClipEnd(d.transform.Find("Info").gameObject, "CloseDialog", true, null).m_EndScale = new Vector3(0f, 0f, 1f);
			MenuButtons<FacilityButton>(d, "Menu/FrontPage", "Check:A Batsu Bg:B New Item:I");
			// A rod button's icon shows the prefab's placeholder picture until its rod's is loaded.
			foreach (var icon in d.transform.Find("Menu/FrontPage").GetComponentsInChildren<exSprite>(true))
			{
				icon.atlas.elements.Add(new exAtlas.Element { name = "Item0000" });
				Set(icon, "m_Index", 0);
			}
		}, "CloseButton", "Info/EquipButton", "Info/RepairButton", "Menu/AddPage", "Menu/DegPage", "Info/TimeMeter/ShortTimeBtn");
		// The result of a catch, and the star that carries the fish's experience to the fishing gauge once it has opened (in the
		// fishing event, another carries its size to the signboard).
		Dialog<FishingResultUI>("UIFishingResult", d =>
		{
			Set(d, "m_UIFishPrefab", EngineLoop.BuildAsset(() => new GameObject("UIFish", typeof(exSprite), typeof(UIExpFishingAnimation))));
			Set(d, "m_GameEventFishPrefab", EngineLoop.BuildAsset(() => new GameObject("GameEventFish", typeof(exSprite), typeof(EventExpFishingAnimation))));
			AddChildren(d.transform,
			"Bg:B DetailContents:A DetailContents/FishName:T DetailContents/Stars PhotoContents/Photo/Fish:S PhotoContents/Get PhotoContents/New RareLight RecordSizeBaseText/RecordSizeText:TA",
			"Achieve_1:SA Achieve_1/AnimIcon Achieve_2:SA Achieve_2/AnimIcon Achieve_3:SA Achieve_3/AnimIcon",
			"AchieveDetail_1:A AchieveDetail_1/Light AchieveDetail_1/ClearText_us AchieveDetail_1/AchieveText:T",
			"AchieveDetail_2:A AchieveDetail_2/Light AchieveDetail_2/ClearText_us AchieveDetail_2/AchieveText:T",
			"AchieveDetail_3:A AchieveDetail_3/Light AchieveDetail_3/ClearText_us AchieveDetail_3/AchieveText:T");
			d.transform.Find("RareLight").gameObject.AddComponent<ParticleEmitter>();
		}, "CloseButton");
		// The fishing level-up: its unlocked items and rewards a slot.
		Dialog<LvUpFishingDialog>("DialogFishingLevelUp", d =>
		{
			d.m_UnlockItemList = Enumerable.Range(0, 3).Select(i =>
			{
				var slot = At(d.transform, "UnlockItem_" + i).transform;
				slot.gameObject.AddComponent<exSpriteBorder>();
				AddChildren(slot, "Item:I Present/Item:I New BackLight Name:T ItemCount:T");
				return slot;
			}).ToArray();
			AddChildren(d.transform, "AnimalBox/MainItem:S LankText:A CloseButton:A");
			d.gameObject.AddComponent<exSpriteBorder>();
			d.m_AnimalBox = d.transform.Find("AnimalBox");
			d.m_LankText = d.transform.Find("LankText");
			d.m_CloseButton = d.transform.Find("CloseButton");
			// The close button's clip gives it back its collider at its end.
			OnClipEnd(d.m_CloseButton.gameObject, "CloseButtonAnimation", false, "SetEnableCollider");
			d.m_LevelBackLight = Add<BackLightAnimation>("LevelBackLight", d.transform);
		}, "CloseButton");
		// The fish dictionary: a page scrolled up and down with a photo a fish, made from the photo prefab; its button to the
		// event's dictionary shows while one is held.
		Dialog<FishDictionaryDialog>("DialogFishDictionary", d =>
		{
			d.m_PhotoObject = Photos(d);
			Set(d, "m_EventButton", d.transform.Find("EventButton").gameObject);
		}, "CloseButton", "EventButton");
		// The event's fish dictionary: the same page of the fish caught in the event, its buttons to the fish dictionary and to
		// the event's news.
		Dialog<EventFishDictionaryDialog>("DialogEventFishDictionary", d => d.m_PhotoObject = Photos(d), "CloseButton", "NormalButton", "EventPageButton");
		// A fish's page in the dictionary: its photo and shadow, name, tips and records, its three achievements with their
		// stamps, the bait that draws it and its rarity stars.
		Dialog<FishDictionaryDetailDialog>("DialogFishDictionaryDetail", d =>
		{
			d.gameObject.AddComponent<exSpriteBorder>();
			AddChildren(d.transform, "PhotoBg/FishSprite:S PhotoBg/FishShadow:S NumberText:T PhotoBg/NameBg/NameText:T DetailBg/TipsText:T DetailBg/LureText PhotoBg/Bubbles",
				"RecordBg/RecordSizeTitleText:T RecordBg/RecordSizeTitleText/RecordSizeText:T RecordBg/RecordCountTitleText:T RecordBg/RecordCountTitleText/RecordCountText:T");
			for (int i = 1; i <= 3; i++)
			{
				AddChildren(d.transform, "AchieveBg/Achieve_" + i + ":S AchieveBg/Achieve_" + i + "/Light AchieveBg/Achieve_" + i + "/AchieveText:T AchieveBg/AchieveStamp_" + i + ":SA AchieveBg/AchieveStamp_" + i + "_us");
				d.transform.Find("AchieveBg/Achieve_" + i).GetComponent<exSprite>().atlas.elements.AddRange(new[] { "achieve_off", "achieve_on" }.Select(n => new exAtlas.Element { name = n }));
				AddChildren(d.transform, "DetailBg/Lures/Lure_" + i + ":S");
			}
			for (int star = 0; star < 5; star++)
				AddChildren(d.transform, "PhotoBg/Stars/star_" + star + ":S");
			foreach (Transform star in d.transform.Find("PhotoBg/Stars"))
				star.GetComponent<exSprite>().atlas.elements.AddRange(Enumerable.Range(1, 3).Select(n => new exAtlas.Element { name = "rare_star_" + n }));
			Set(d, "m_LureTextPos", Enumerable.Range(0, 3).Select(i => new Vector3(i * -50f, 0f, 0f)).ToArray());
		}, "CloseButton");
		// What the server answered to an achievement's reward: taken, taken before, or no answer.
		Dialog<FishingAchieveAcceptDialog>("DialogFishingAchieveAccept", d => AddChildren(d.transform, "MessageText:T AchieveAccept AchieveExist AchieveNetworkError"), "CloseButton");
		// The rods the cat holds, loaded by the rod's item name: the rod's sprite that bends at its joint and the tip the line hangs from.
		foreach (var rod in Rows<FishingRodParam.Param>("FishingRodParam"))
			EngineLoop.RegisterResource(rod.Name.ToString(), () =>
			{
				var go = new GameObject(rod.Name.ToString());
				var joint = At(go.transform, "Joint").transform;
				var sprite = go.AddComponent<RodAnimeSprite>();
				Set(sprite, "m_Joints", new[] { joint });
				Set(sprite, "m_TopPoint", At(joint, "TopPoint").transform);
				sprite.transform.Find("Joint/TopPoint").localPosition = new Vector3(-1f, 1.5f, 0f);
				var fishingRod = go.AddComponent<FishingRod>();
				fishingRod.MinLineLength = 1f;
				fishingRod.MaxLineLength = 10f;
				fishingRod.MaxBendSyncLineLength = 1f;
				return go;
			});
		// The notice of a rod broken by its last catch (the fishing goes on once it is closed).
		Dialog<FishingBrokenDialog>("DialogFishingBroken", d => Set(d, "m_RodIcon", Icon(At(d.transform, "RodIcon"))), "CloseButton");
		// The notice of a boat broken by its last trip: the broken boat and its summon icon.
		Dialog<DialogFisheryBoatBroken>("DialogFisheryBoatBroken", d => AddChildren(d.transform, "BoatSprite:I Hint/Sprite:I"), "CloseButton");
		// A rod bought in the shop: its icon, name and uses, and the button that equips it at once.
		Dialog<GetFishingRodDialog>("DialogGetFishingRod", d =>
		{
			Set(d, "m_RodIcon", Icon(At(d.transform, "RodIcon")));
			Set(d, "m_RodName", Text(At(d.transform, "RodName")));
			Set(d, "m_CountText", Text(At(d.transform, "CountText")));
		}, "EquipButton", "CloseButton");
		// The merchant's offer of the shop's next boat: its icon, name and price, and the buy and don't-buy buttons (the shop
		// dialog takes their presses).
		Dialog<ShopAkindoDialog>("DialogSHOPAkindoFisheryBoat", d =>
		{
			AddChildren(d.transform, "Purchase/ItemIcon:I Purchase/ItemName:T Purchase/PriceIcon:I Purchase/PriceIcon/PriceText:T");
			var buttons = new[] { "FisheryBoatBuyButton", "PurchaseText", "NonPurchaseBoatButton", "NonPurchaseText" };
			for (int i = 0; i < buttons.Length; i += 2)
				Text(At(Button(buttons[i], d.transform.Find("Purchase"), new Vector3(150f - i * 150f, -300f, -1f), d.gameObject).transform, buttons[i + 1]));
			WireSettings(d);
		});
	}

	// The shop's speech of a rod on its shelf: its tips, icon, uses, name, price and status, and the buy and back buttons.
	static void FishingShopSpeech(ShopDialog shop)
	{
		var info = At(shop.transform, "FishingShopSpeech/Info").transform;
		AddChildren(info, "TipsText:T ItemIcon:I CounterText:T ItemName:T PriceIcon:I PriceIcon/PriceText:T");
		Wire(At(info, "Status").AddComponent<RodStatus>());
		var buttons = new[] { "FishingBuyButton", "FishingBackButton" };
		for (int i = 0; i < buttons.Length; i++)
			Text(At(Button(buttons[i], info, new Vector3(150f - i * 300f, -300f, -1f), shop.gameObject).transform, "Text"));
	}

	static partial void BuildIslandFishing()
	{
		var game = GameObject.Find("Game").transform;
		var ui = GameObject.Find("UI").transform;
		var uic = Object.FindObjectOfType<UIController>();
		// The cat's rod holder, its object animation, and the cast clip's event at its fifth frame that throws the float.
		var chara = Object.FindObjectOfType<CatController>().characterPrefab;
		if (chara.transform.Find("FishingRod") == null) At(chara.transform, "FishingRod").AddComponent<ObjectAnimation>().clips = new ObjectAnimationClip[0];
		if (chara.GetComponent<ObjectAnimationManager>() == null) chara.AddComponent<ObjectAnimationManager>();
		var cast = new[] { Character.DIRECTION.Front, Character.DIRECTION.Back }.Select(d => CharacterAnimeManager.GetAnimeName(CharaAnime.FishingStart, d)).ToList();
		foreach (var clip in chara.GetComponent<exSpriteAnimation>().animations.Where(c => cast.Contains(c.name) && c.eventInfos.Count == 0))
		{
			var frame = clip.frameInfos[0];
			clip.frameInfos.Clear();
			for (int i = 0; i < 6; i++) clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { atlas = frame.atlas, index = frame.index, length = 1f / 12f });
			clip.eventInfos.Add(new exSpriteAnimClip.EventInfo { time = 5f / 12f, methodName = "AnimeEvent", intParam = 5 });
		}
		BuildFishingPoint(game, ui);
		BuildFishery(game, ui, uic);
		BuildExplorer(game, uic);
	}

	// ---- the fishing point: bait bucket, rod box, dictionary book, signboard, the sea to cast into and the broken point
	static void BuildFishingPoint(Transform game, Transform ui)
	{
		var baits = ui.Find("FishingPopUp").GetComponent<FishingPopup>();
		var baitButtons = new ButtonManager[FISHING_BUTTONS];
		for (int i = 0; i < baitButtons.Length; i++)
		{
			// (no release method: the pop-up's Open wires their press)
			baitButtons[i] = Button("Bait_" + i, baits.transform, new Vector3(i * 150f - 200f, 0f, 0f), baits.gameObject, "").GetComponent<ButtonManager>();
			Icon(At(baitButtons[i].transform, "Item"));
			Text(At(baitButtons[i].transform, "Count"));
		}
		Set(baits, "m_Buttons", baitButtons);
		Button("CloseButton", baits.transform, new Vector3(0f, -200f, 0f), baits.gameObject);
		baits.gameObject.SetActive(false);

		var fishing = Add<FishingController>("FishingController", game);
		fishing.fishRodParam = Params<FishingRodParam, FishingRodParam.Param>();
		fishing.fishBaitParam = Params<FishingBaitParam, FishingBaitParam.Param>();
		fishing.fishingLevelParam = Params<FishingLevelParam, FishingLevelParam.Param>();
		fishing.fishListParam = Table<FishListParam>(Rows<FishListParam.InnerClass>("FishListParam"));
		fishing.fishMoveParam = Params<FishMoveParam, FishMoveParam.Param>();
		fishing.fishFightParam = Params<FishFightParam, FishFightParam.Param>();

		var locater = At(game, "FishingPointLocater").transform;
		locater.localPosition = new Vector3(-5f, 2f, -20f);
		var point = Add<FishingPoint>("FishingPoint", locater);
		point.Routes = new[] { Vector3.zero };
		point.watchPoint = new FishingPoint.WatchPoint[0];
		Set(point, "usedMaterial", new Material[0]);
		point.bucket = GameTap("Bucket", point.transform, new Vector3(-1f, 0f, 0f), point.gameObject, "TapBucket");
		At(point.bucket.transform, "image");
		// The dictionary's book, which pops while a record has something to take.
		Wire(GameTap("Book", point.transform, new Vector3(1f, 0f, 0f), point.gameObject, "TapBook").AddComponent<Animation>().gameObject.AddComponent<FishDictionaryObject>());
		GameTap("Sea", point.transform, new Vector3(0f, -1.5f, 0f), point.gameObject, "TapSea");
		var rodBox = Add<FishingRodBox>("RodBox", point.transform);
		Set(rodBox, "FishingPoint", point);
		rodBox.ExtendGoPath = new[] { Vector3.zero };
		point.rodBox = GameTap("RodBox", point.transform, new Vector3(0f, 1f, 0f), rodBox.gameObject, "PushRodBox");
		// The fishing event's signboard (the event puts up its board), which plays its clip as a catch's star reaches it.
		var sign = Add<SignboardController>("Signboard", point.transform);
		sign.gameObject.AddComponent<Animation>();
		AddChildren(sign.transform, "Board:S");
		Wire(sign);
		Workshop(point.transform, ItemList.FISHBAITFACTORY, new Vector3(-3.5f, 0f, 0f));
		var fishManager = Add<FishManager>("FishManager", point.transform);
		// The fish swim round the sea in front of the point.
		fishManager.gameObject.AddComponent<FishPath>().Points = new[] { new Vector3(-2f, -1f, 0f), new Vector3(2f, -1f, 0f), new Vector3(2f, -3f, 0f), new Vector3(-2f, -3f, 0f) };
		Set(fishManager, "point", point);
		// A fish: its movers, its shadow, body and name plate.
		Set(fishManager, "fishPrefab", EngineLoop.BuildAsset(() =>
		{
			var fish = new GameObject("Fish", typeof(LookToFront));
			Text(At(fish.transform, "NamePlate"));
			var shadow = At(fish.transform, "Shadow");
			shadow.AddComponent<MeshRenderer>();
			Set(shadow.AddComponent<exSprite>(), "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			Wire(shadow.AddComponent<FishShadowAnimeSprite>(), false);
			// Its swim; its approach to the float and its fight, off until they start; its jump and its shake.
			Wire(fish.AddComponent<FishMover2>(), false);
			// (it sees the float within its vision times this radius)
			Set(Wire(fish.AddComponent<FishMover5>(), false), "discoveryRadius", 1f);
			fish.GetComponent<FishMover5>().enabled = false;
			Wire(fish.AddComponent<FishMover7>(), false).enabled = false;
			// The icon of the catch that flies to the shutter once the result closes (off in the prefab).
			var got = At(fish.transform, "UIGetItem");
			AddChildren(Icon(got).transform, "UIGetItemOption:S BackLight:S Particle");
			got.SetActive(false);
			var component = fish.AddComponent<Fish>();
			Set(component, "jump", Wire(fish.AddComponent<FishJump>(), false));
			Set(component, "shake", Wire(fish.AddComponent<FishShake>(), false));
			component.GetComponent<FishShake>().enabled = false;
			component.shadow = Wire(shadow.AddComponent<FishShadow>(), false);
			return Wire(component, false).gameObject;
		}));
		Set(point, "m_FishManager", fishManager);
		// The float: fish whose head enters its trigger (through the field's depth) come to it.
		var fishingFloat = Add<Float>("Float", point.transform);
		var near = fishingFloat.gameObject.AddComponent<BoxCollider>();
		near.isTrigger = true;
		near.size = new Vector3(4f, 4f, 1000f);
		Set(point, "fishingFloat", Wire(fishingFloat));
		// The fight in the sea before the point: its rings (the fish circles their centre), the tap pointer, the hit marks,
		// the paths its camera frames; the gauge in the UI; the screen-wide collider that takes the taps.
		var fight = Add<FightController>("FightController", point.transform);
		fight.transform.localPosition = new Vector3(0f, -2f, 0f);
		AddChildren(fight.transform, "CircleBox HitEffectBox CameraSuport Point:SA HitEffectObjects/StarSmall HitEffectObjects/StarBig HitEffectObjects/Batsu FishingCircle/CircleList/Circle_0");
		fight.transform.Find("Point").GetComponent<Animation>().clip = new AnimationClip { name = "PointerAnimation", length = 0.5f };
		foreach (var mark in fight.transform.Find("HitEffectObjects")) ((Transform)mark).gameObject.SetActive(false);
		At(fight.transform, "FishingCircle/Particle").AddComponent<ParticleSystem>();
		At(fight.transform, "FightPath").AddComponent<FishPath>().Points = new[] { new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(0f, 2f, 0f) };
		Set(point, "fightController", Wire(fight, false));
		At(ui, "UIFishingFight/FishGauge/MeterInner/FishIcon").transform.parent.gameObject.AddComponent<exSpriteBorder>();
		Set(point, "fishingCircle", Wire(fight.transform.Find("FishingCircle").gameObject.AddComponent<FishingCircleController>()));
		At(ui, "UIFishingFight/FishingExp/FishIcon").AddComponent<Animation>();
		At(ui, "ShutterEntryPoint");
		var taps = ui.Find("FishingCollider");
		taps.gameObject.tag = "Button";
		taps.gameObject.AddComponent<BoxCollider>().size = new Vector3(10000f, 10000f, 1f);
		taps.localPosition = new Vector3(0f, 0f, 5f);
		taps.gameObject.SetActive(false);
		Set(point, "linePrefab", EngineLoop.BuildAsset(() => new GameObject("FishingLine", typeof(FishingLine))));
		// The return button shown while the cat waits for a tap on the sea: it grows in (its clip), pressed it sends the cat home.
		var back = GameTap("ReturnButton", point.transform, new Vector3(2f, 1f, 0f), point.gameObject, "_PushReturnButton");
		OnClipEnd(back, "OpenButton", true, null);
		back.SetActive(false);
		Set(point, "returnButton", back);
		fishing.m_FishingPoint = Wire(point);

		var broken = Add<ExtendBuildingObject>("BrokenFishingPoint", locater);
		broken.gameObject.AddComponent<BrokenFishingObject>();
		GameTap(null, broken.transform, Vector3.zero, broken.gameObject, "OnTap");
		Set(broken, "m_Price", 100);
		Set(broken, "m_BuildTime", 2);
		fishing.m_BrokenFishingPoint = Wire(broken);
		Wire(fishing);
	}

	// ---- the fishery harbour: its boats (named by item), the route pop-up and the result dialog
	static void BuildFishery(Transform game, Transform ui, UIController uic)
	{
		var fisheries = Add<FisheryController>("FisheryController", game);
		fisheries.m_FisheryBoatParam = Params<FisheryBoatParam, FisheryBoatParam.Param>();
		fisheries.m_FisheryRouteParam = Params<FisheryRouteParam, FisheryRouteParam.Param>();
		fisheries.m_FisheryResultParam = Params<FisheryResultParam, FisheryResultParam.Param>();
		var locater = At(game, "FisheryLocater").transform;
		locater.localPosition = new Vector3(0f, -3f, -20f);
		Set(fisheries, "m_FisheryLocater", locater.gameObject);
		var boats = Add<FisheryManager>("FisheryBoat", At(locater, "FisheryHarbor").transform);
		boats.m_BuoyParent = Wire(Add<Buoy>("Buoy", boats.transform)).gameObject;
		boats.m_Bollard = At(boats.transform, "Bollard");
		// Where the crew waits on the pier, one point a cat in boarding order.
		boats.m_WaitPoint = Enumerable.Range(0, FISHING_BUTTONS).Select(i => new Vector3(i * 0.5f, 0f, 0f)).ToList();
		fisheries.m_FisheryManager = Wire(boats);
		Set(fisheries, "m_Boats", fisheries.m_FisheryBoatParam.Params.Select((p, i) =>
		{
			var boat = Add<FisheryBoat>(p.Name.ToString(), boats.transform);
			boat.transform.localPosition = new Vector3(i * 1.5f, 0f, 0f);
			Tap(boat.gameObject);
			Set(boat, "m_OutsidePosition", boat.transform.position + new Vector3(-20f, 0f, 0f));
			boat.m_OriginPosition = boat.transform.position;
			// A cat's way aboard (straight from the pier) with its one action and one result pose.
			var pose = new List<FisheryBoat.CharaAnimeData> { new FisheryBoat.CharaAnimeData { minActionTime = 1f, maxActionTime = 2f } };
			Set(boat, "m_CompleteRoute", new FisheryBoat.CompleteRouteParam { middlePoint = new List<Vector3>(), boatMiddlePoint = new List<FisheryBoat.PointData>(),
				boatReturnPoint = new List<FisheryBoat.PointData>(), actionAnime = pose, resultAnime = pose, jumpMoveSpeed = 5f });
			return Wire(boat);
		}).ToArray());
		var broken = Add<ExtendBuildingObject>("BrokenFisheryHarbor", locater);
		broken.gameObject.AddComponent<BrokenFisheryBoat>();
		GameTap(null, broken.transform, Vector3.zero, broken.gameObject, "OnTap");
		Set(broken, "m_Price", 300);
		Set(broken, "m_BuildTime", 2);
		Set(fisheries, "m_BrokenFisheryHarbor", Wire(broken));
		Wire(fisheries);

		// The route pop-up: the routes a page with their icons, the chosen route's info with its start and repair buttons.
		var popup = ui.Find("FisheryPopup").GetComponent<FisheryBoatDialog>();
		popup.gameObject.AddComponent<Animation>();
		AddChildren(popup.transform, "Info:A Info/Name:T Info/AccountText:T Info/People/CounterFont:T Info/Time/CounterFont:T Info/Materials Menu:A",
			"Info/Materials/Material_0/Item:I Info/Materials/Material_0/Count:T Info/Materials/Material_1/Item:I Info/Materials/Material_1/Count:T",
			"Info/Materials/Material_2/Item:I Info/Materials/Material_2/Count:T Count/CounterFont:T Count/Item:I");
		// Each button at its own place: the collapsed info (its repair button still shown after a repair) stands under none.
		var popupButtons = new[] { "Info/StartButton", "Info/RepairButton", "Menu/AddPage", "Menu/DegPage", "CloseButton" };
		foreach (var path in popupButtons)
			Button(path.Substring(path.LastIndexOf('/') + 1), path.Contains('/') ? At(popup.transform, path.Substring(0, path.LastIndexOf('/'))).transform : popup.transform,
				new Vector3(Array.IndexOf(popupButtons, path) * 150f - 400f, -300f, 0f), popup.gameObject);
		MenuButtons<FacilityButtonExtend>(popup, "Menu/FrontPage", "Batsu Bg:B New Item:I");
		// The route's info opens to its full size and, once no route is chosen, closes to nothing.
		OnClipEnd(popup.transform.Find("Info").gameObject, "OpenDialog", true, null);
		OnClipEnd(popup.transform.Find("Info").gameObject, "CloseDialog", true, null).m_EndScale = new Vector3(0f, 0f, 1f);
		popup.gameObject.SetActive(false);
		uic.m_FisheryPopUp = popup.gameObject;

		var result = Add<FisheryResultDialog>("FisheryResultDialog", ui);
		result.gameObject.AddComponent<Animation>();
		Set(result, "m_usedMaterial", new Material[0]);
		for (int i = 0; i < 6; i++)
			AddChildren(result.transform, string.Join(" ", "AB Inner:B Inner/Item:I Inner/Mask:I Name:T Count:TA New Achieve:SA BackLight RareLight Stars:A".Split(' ')
				.Select(part => "Menu/FrontPage/Result_" + i + (part == "AB" ? ":AB" : "/" + part))));
		// A slot pressed shows its catch in UIFisheryResult.
		for (int i = 0; i < 6; i++)
			Button(result.transform.Find("Menu/FrontPage/Result_" + i).gameObject, result.gameObject).GetComponent<ButtonManager>().MethodToInvoke = "ButtonPressed";
		for (int i = 0; i < 6; i++)
			for (int star = 0; star < 7; star++)
			{
				var sprite = At(result.transform, "Menu/FrontPage/Result_" + i + "/Stars/star_" + star).AddComponent<exSprite>();
				Set(sprite, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
				sprite.atlas.elements.AddRange(Enumerable.Range(1, 3).Select(n => new exAtlas.Element { name = "rare_star_" + n }));
			}
		var resultButtons = new[] { "CloseButton", "AddPage", "DegPage" };
		foreach (var name in resultButtons)
			Button(name, At(result.transform, "Menu").transform, new Vector3(700f - Array.IndexOf(resultButtons, name) * 200f, -400f, 0f), result.gameObject);
		Set(result, "m_UIExpFishPrefab", EngineLoop.BuildAsset(() => Wire(new GameObject("UIExpFish", typeof(exSprite), typeof(Animation)).AddComponent<UIExpFishingAnimation>()).gameObject));
		Wire(result);
		result.gameObject.SetActive(false);
		uic.m_FisheryResultPopUp = result.gameObject;

		// One catch of the result: its photo, name, tip, size, rarity stars and achievements, with its close button.
		var one = Add<UIFisheryResult>("UIFisheryResult", ui);
		one.gameObject.AddComponent<Animation>();
		AddChildren(one.transform, "Bg:B DetailContents:A DetailContents/FishName:T DetailContents/Stars PhotoContents/Photo/Fish:S PhotoContents/Get PhotoContents/New RareLight RecordSizeBaseText/RecordSizeText:T");
		for (int i = 1; i <= 3; i++)
			AddChildren(one.transform, "Achieve_" + i + ":SA Achieve_" + i + "/AnimIcon AchieveDetail_" + i + ":A AchieveDetail_" + i + "/Light AchieveDetail_" + i + "/ClearText_us AchieveDetail_" + i + "/AchieveText:T");
		one.transform.Find("RareLight").gameObject.AddComponent<ParticleEmitter>();
		one.m_AccountText = Text(At(one.transform, "AccountText"));
		Button("CloseButton", one.transform, new Vector3(400f, 300f, 0f), one.gameObject);
		one.gameObject.SetActive(false);
	}

	// ---- the explorer cave (broken until repaired) with the digger, and the scoops of its pop-up, dragged onto it
	static void BuildExplorer(Transform game, UIController uic)
	{
		var explorer = Add<ExplorerController>("ExplorerController", game);
		var locater = At(game, "ExplorerLocater").transform;
		locater.localPosition = new Vector3(5f, 2f, -20f);
		var cave = At(locater, "ExplorerCave");
		// The digger with its truck, its sandbag and the haul's sprite.
		var digger = Add<ExplorerManager>("ExplorerManager", cave.transform);
		Tap(digger.gameObject);
		digger.m_TruckParam = new ExplorerManager.TruckParam();
		digger.m_SandbagParent = Add<Animation>("SandbagParent", digger.transform).gameObject;
		digger.m_Deliverables = new[] { Add<exSprite>("Deliverable", digger.transform) };
		var truck = Wire(Add<ExplorerTruck>("TruckParent", digger.transform));
		foreach (var part in truck.GetComponentsInChildren<exSprite>())
			part.atlas.elements.AddRange(new[] { "truck_back1", "truck_front1", "truck_wheel1" }.Select(n => new exAtlas.Element { name = n }));
		// The truck's parts each play their first clip (one blank frame, played once) going into the cave and their second
		// coming out; the cave's clip and its "_Off", the sandbag's drop and the digger's sandbag's clips play as it goes round.
		foreach (var part in truck.GetComponentsInChildren<exSpriteAnimation>())
			foreach (var name in new[] { "TruckIn", "TruckOut" })
			{
				var clip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
				clip.name = name;
				clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { length = 1f / 3f });
				part.animations.Add(clip);
			}
		OnClipEnd(digger.gameObject, "Cave", false, null);
		ClipsEnd(digger.gameObject, null, "Cave_Off");
		ClipsEnd(truck.sandbag, null, "sandbag_animation");
		ClipsEnd(digger.m_SandbagParent, null, "SandbagParent_Working", "SandbagParent_Finish");
		Workshop(cave.transform, ItemList.SCOOPFACTORY, new Vector3(3.5f, 0f, 0f));
		Set(explorer, "m_ExplorerLocater", locater.gameObject);
		Set(explorer, "m_ExplorerCave", cave);
		Set(explorer, "m_ExplorerManager", Wire(digger));
		// ExtendBuildingObject.FinishExtend knows the cave by this name.
		var broken = Add<ExtendBuildingObject>("BrokenCave", locater);
		broken.gameObject.AddComponent<BrokenExplorerCave>();
		GameTap(null, broken.transform, Vector3.zero, broken.gameObject, "OnTap");
		Set(broken, "m_Price", 200);
		Set(broken, "m_BuildTime", 2);
		Set(explorer, "m_BrokenExplorerCave", Wire(broken));
		Wire(explorer);

		// The scoops' pop-up: its helper shows and lays out the scoops the level unlocks each time it opens (a drag hides the
		// others).
		var popup = uic.m_ExplorerPopUp;
		popup.AddComponent<Animation>();
		var helper = popup.AddComponent<ExplorerPopUpHelper>();
		helper.m_Icons = popup.transform.Cast<Transform>().Select(tool =>
		{
			tool.gameObject.tag = "UIObject";
			tool.gameObject.AddComponent<BoxCollider>();
			tool.gameObject.AddComponent<Animation>();
			return tool.gameObject.AddComponent<exSprite>();
		}).ToArray();
		helper.m_Bg = Add<exSprite>("Bg", popup.transform);
	}

	// ---- building helpers of the area
	// A workshop fixed to its place (bait at the point, scoops at the cave): the item's object as the shop's facilities are
	// built from their rows (ItemPrefab and Farm's Facility), under the name the code finds it by.
	static void Workshop(Transform parent, ItemList item, Vector3 position)
	{
		var workshop = (GameObject)Object.Instantiate(Resources.Load(item.ToString()));
		workshop.name = item.ToString();
		workshop.transform.SetParent(parent, false);
		workshop.transform.localPosition = position;
		// (the scene's own: its item's type, and it is not lifted to be moved)
		var manager = workshop.GetComponent<ObjectManager>();
		manager.m_ObjectType = (int)item;
		manager.m_MoveObjectFlag = false;
		// Its cat comes in from the island's cell nearest it, as to the rod box, once its sprites are loaded as the map's are.
		workshop.GetComponent<ProcessingFacilityManager>().ExtendGoPath = new[] { Vector3.zero };
		manager.SpriteLoad(MapController.AREA.NONE, null);
	}

	// A dictionary's page, scrolled up and down, and the photo its photos are copied from (it stands out of view; its copies
	// take their places on the page).
	static GameObject Photos(DialogBase d)
	{
		d.m_ScrollObj = At(d.transform, "ScrollObj");
		d.m_ScrollState = ScrollState.HEIGHT;
		var photo = At(d.transform, "PhotoObject");
		photo.transform.localPosition = new Vector3(0f, 5000f, 0f);
		var press = Button("Photo", photo.transform, Vector3.zero, d.gameObject);
		press.gameObject.AddComponent<exSpriteBorder>();
		AddChildren(press.transform, "FishSprite:S NumberText:T New Achieve_1:S Achieve_1/Light Achieve_2:S Achieve_2/Light Achieve_3:S Achieve_3/Light");
		foreach (var mark in press.GetComponentsInChildren<exSprite>(true).Where(m => m.name.StartsWith("Achieve")))
			mark.atlas.elements.AddRange(new[] { "achieve_off", "achieve_on" }.Select(n => new exAtlas.Element { name = n }));
		return photo;
	}

	/// <summary>
	/// What a clip of the scene did at its end (the stand-in plays none): once the clip, played, has stopped, the object
	/// takes the clip's end scale and the clip's event (a method of the object) is sent.
	/// </summary>
	public class ClipEnd : MonoBehaviour
	{
		public string m_Clip, m_Event;
		public bool m_Scale, m_OnEnable;
		// (full size, or (0,0,1) at a closing clip's end)
		public Vector3 m_EndScale = Vector3.one;
		bool m_Playing;

		// (a clip played by default as its object shows, as a shed's experience star's)
		void OnEnable() { if (m_OnEnable) GetComponent<Animation>().Play(m_Clip); }

		void LateUpdate()
		{
			bool playing = GetComponent<Animation>().IsPlaying(m_Clip);
			if (m_Playing && !playing)
			{
				if (m_Scale) transform.localScale = m_EndScale;
				if (!string.IsNullOrEmpty(m_Event)) SendMessage(m_Event);
			}
			m_Playing = playing;
		}
	}

	// The object's clip (a few frames long; a second one stands beside its first) and what it did at its end.
	static ClipEnd OnClipEnd(GameObject go, string clip, bool scale, string method)
	{
		var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		var made = new AnimationClip { name = clip, length = 0.1f };
		if (animation.clip == null) animation.clip = made; else animation.AddClip(made, clip);
		var end = go.AddComponent<ClipEnd>();
		end.m_Clip = clip;
		end.m_Scale = scale;
		end.m_Event = method;
		return end;
	}

	// A table whose rows stand in its Params array, read from Data/<table class>.tsv and its area files, then enabled.
	static T Params<T, P>() where T : ScriptableObject where P : new()
	{
		var table = ScriptableObject.CreateInstance<T>();
		Set(table, "Params", Rows<P>(typeof(T).Name));
		typeof(T).GetMethod("OnEnable", ALL)?.Invoke(table, null);
		return table;
	}

	// An item icon: its renderer, sprite and ItemIconSprite.
	static ItemIconSprite Icon(GameObject go)
	{
		go.AddComponent<MeshRenderer>();
		Set(go.AddComponent<exSprite>(), "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		return go.AddComponent<ItemIconSprite>();
	}

	// The children a dialog's code finds by path: "path:kinds", kinds T text, S sprite, I item icon, B border, A animation.
	static void AddChildren(Transform root, params string[] specs)
	{
		foreach (var spec in specs.SelectMany(s => s.Split(' ')))
		{
			var parts = spec.Split(':');
			var go = At(root, parts[0]);
			foreach (char kind in parts.Length > 1 ? parts[1] : string.Empty)
				switch (kind)
				{
				case 'T': Text(go); break;
				case 'S': go.AddComponent<MeshRenderer>(); Set(go.AddComponent<exSprite>(), "m_Atlas", ScriptableObject.CreateInstance<exAtlas>()); break;
				case 'I': Icon(go); break;
				case 'B': go.AddComponent<exSpriteBorder>(); break;
				case 'A': go.AddComponent<Animation>(); break;
				}
		}
	}

	// The list buttons of a page (Button_0 ..): pressed, they call the dialog's ButtonPressed; each with its parts.
	static void MenuButtons<B>(Component dialog, string page, string parts) where B : Component
	{
		for (int i = 0; i < FISHING_BUTTONS; i++)
		{
			var button = Button("Button_" + i, At(dialog.transform, page).transform, new Vector3(i * 150f - 200f, 100f, 0f), dialog.gameObject);
			button.GetComponent<ButtonManager>().MethodToInvoke = "ButtonPressed";
			button.gameObject.AddComponent<exSpriteBorder>();
			button.gameObject.AddComponent<Animation>();
			AddChildren(button.transform, parts);
			Wire(button.gameObject.AddComponent<B>(), false);
		}
	}

	// What the touch path picks on the island: a collider tagged as a game object.
	static void Tap(GameObject go)
	{
		go.AddComponent<BoxCollider>();
		go.tag = "NonColorChangGameObject";
	}

	// A tap target on the island: its collider and a ButtonOnGame that sends method to target (on name's child, or on parent itself).
	static GameObject GameTap(string name, Transform parent, Vector3 position, GameObject target, string method)
	{
		var go = name == null ? parent.gameObject : At(parent, name);
		if (name != null) go.transform.localPosition = position;
		Tap(go);
		var tap = go.AddComponent<ButtonOnGame>();
		Set(tap, "callbackObject", target);
		Set(tap, "method", method);
		return go;
	}
}
